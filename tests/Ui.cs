/*
 * Helpers for UI tests: running bodies on an STA thread, pumping messages while polling, reading
 * private fields, editing a per-run address space file, and reading or writing OPC DA items
 * through separate DaServerMgt clients. The static constructor copies AddressSpace.txt from the
 * output folder to a unique temp path and sets FENVOVO_ADDRESS_SPACE to it, so the first use of Ui
 * prepares the file. Test parallelization is disabled, so tests that share the registry and this
 * file run one at a time. DialogAnswerer polls open forms on a WinForms timer, closes message
 * boxes and records their title and text, and hands other modal forms to an optional handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Fenvovo.ClientAce.OpcDaClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Fenvovo.Tests
{
	/// <summary>Runs a test body on an STA thread with a message loop, and answers its dialogs.</summary>
	internal static class Ui
	{
		/// <summary>Each test run uses its own copy of the sample address space, which tests may change.</summary>
		public static readonly string AddressSpace = Path.Combine(Path.GetTempPath(), "fenvovo-tests-" + Guid.NewGuid().ToString("N") + ".txt");

		static Ui()
		{
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddressSpace.txt"), AddressSpace);
			Environment.SetEnvironmentVariable("FENVOVO_ADDRESS_SPACE", AddressSpace);
		}

		public static void Run(Action body)
		{
			Exception error = null;
			// An exception thrown by the body is caught on the worker thread and rethrown on the
			// caller with its original stack trace.
			Thread thread = new Thread(() => { try { body(); } catch (Exception ex) { error = ex; } });
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			thread.Join();
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>
		/// Pumps messages and checks every 20 ms until the deadline, then checks once more, so a
		/// condition that turns true at the very end still counts.
		/// </summary>
		public static bool WaitFor(Func<bool> condition, int milliseconds = 8000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				if (condition())
					return true;
				Thread.Sleep(20);
			}
			return condition();
		}

		/// <summary>
		/// Reads a non-public instance field declared on the runtime type; DialogAnswerer uses it
		/// for the message box text.
		/// </summary>
		public static T Field<T>(object target, string name)
		{
			return (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		/// <summary>Replaces a tag's line in the address space file; the server reads the file again.</summary>
		public static void SetTag(string itemId, string definition)
		{
			List<string> lines = new List<string>(File.ReadAllLines(AddressSpace));
			// Matches the item ID followed by a space, so an ID that is a prefix of another ID
			// does not match the longer one.
			int index = lines.FindIndex(l => l.StartsWith(itemId + " "));
			lines[index] = itemId + " " + definition;
			File.WriteAllLines(AddressSpace, lines);
			// The timestamp is moved one second past now, so it differs from that of an earlier
			// write made in the same second.
			File.SetLastWriteTimeUtc(AddressSpace, DateTime.UtcNow.AddSeconds(1));
		}

		/// <summary>Reads the current value of an item through a client of its own.</summary>
		public static object Read(string itemId, string url = "opcda://localhost/FenvoVo.RalneFen.V4")
		{
			// Subscribes to the one item, waits up to 5000 ms for the first data change and
			// returns its value, or null if none arrives.
			DaServerMgt server = new DaServerMgt();
			ConnectInfo info = new ConnectInfo("en-US", false, false, 0);
			bool failed;
			server.Connect(url, 0, ref info, out failed);
			object value = null;
			ManualResetEvent received = new ManualResetEvent(false);
			server.DataChanged += (s, good, ok, values) => { value = values[0].Value; received.Set(); };
			ItemIdentifier[] items = { new ItemIdentifier(itemId, "") };
			int rate, handle;
			server.Subscribe(1, true, 50, out rate, 0, ref items, out handle);
			received.WaitOne(5000);
			server.Disconnect();
			return value;
		}

		/// <summary>
		/// Connects, writes one value and disconnects, without waiting for any data change.
		/// </summary>
		public static void Write(string itemId, object value, string url = "opcda://localhost/FenvoVo.RalneFen.V4")
		{
			DaServerMgt server = new DaServerMgt();
			ConnectInfo info = new ConnectInfo("en-US", false, false, 0);
			bool failed;
			server.Connect(url, 0, ref info, out failed);
			ItemIdentifier[] items = { new ItemIdentifier(itemId, "") };
			server.Write(ref items, new[] { new ItemValue { Value = value } });
			server.Disconnect();
		}
	}

	/// <summary>Answers the dialogs that open on the UI thread while it lives; message boxes are recorded and closed.</summary>
	internal sealed class DialogAnswerer : IDisposable
	{
		public readonly List<string> Messages = new List<string>();
		/// <summary>
		/// A WinForms timer ticks on the thread that created it, and only while that thread pumps
		/// messages, such as inside a modal dialog's loop.
		/// </summary>
		readonly System.Windows.Forms.Timer m_Timer = new System.Windows.Forms.Timer { Interval = 50 };
		readonly Func<Form, bool> m_Handler;

		public DialogAnswerer(Func<Form, bool> handler = null)
		{
			m_Handler = handler;
			m_Timer.Tick += delegate
			{
				// Forms are copied to a list first, because closing one changes OpenForms during
				// the loop.
				foreach (Form form in new List<Form>(Application.OpenForms.Cast()))
				{
					// Skips modeless forms and forms that already have a result, so no dialog is
					// answered twice.
					if (!form.Modal || form.DialogResult != DialogResult.None)
						continue;
					if (form.GetType().Name == "MessageBoxForm")
					{
						Messages.Add(form.Text + ": " + Ui.Field<string>(form, "msgbox_text"));
						// Setting the result of a modal form closes it and returns control to the
						// code that showed it.
						form.DialogResult = DialogResult.OK;
					}
					else if (m_Handler != null)
						m_Handler(form);
				}
			};
			m_Timer.Start();
		}

		public void Dispose()
		{
			m_Timer.Dispose();
		}
	}

	internal static class FormCollectionExtensions
	{
		/// <summary>
		/// FormCollection enumerates only as object, so this yields typed forms for the
		/// List&lt;Form&gt; constructor.
		/// </summary>
		public static IEnumerable<Form> Cast(this FormCollection forms)
		{
			foreach (Form form in forms)
				yield return form;
		}
	}
}
