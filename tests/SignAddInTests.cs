/*
 * Tests the add-in's Sign and Unsign commands by driving its OnConnection, QueryStatus and Exec
 * methods against a VisualStudioHost that records command bars, commands, the project selection,
 * project globals and post-build events. xUnit builds a new instance per test, so each test gets a
 * fresh host and add-in, a registry value with the tool path, and a UI-setup connection made in
 * the constructor. The Status and Exec helpers set the host's selection before each call, so every
 * assertion names the projects it acts on.
 */
using System;
using EnvDTE;
using Extensibility;
using Fenvovo.ClientAce.VS2010AddIn;
using Fenvovo.VisualStudio.StandIn;
using Microsoft.Win32;
using Xunit;

namespace Fenvovo.Tests
{
	public class SignAddInTests
	{
		const string SignCommand = "Fenvovo.ClientAce.VS2010AddIn.Connect.Sign";
		const string UnsignCommand = "Fenvovo.ClientAce.VS2010AddIn.Connect.Unsign";
		const string KeyName = @"SOFTWARE\Fenvovo\ClientAce\Sign";
		const string Tool = "/opt/fenvovo/Sign.exe";
		const string Enabled = "3"; // vsCommandStatusSupported | vsCommandStatusEnabled
		const string Unsupported = "vsCommandStatusUnsupported";

		/// <summary>
		/// The two lines signing adds, joined by CRLF: one for the target and one for its vshost
		/// executable.
		/// </summary>
		static readonly string Lines = "\"" + Tool + "\" \"$(TargetPath)\" \"$(TargetName).lic\"\r\n\"" + Tool + "\" \"$(TargetDir)$(TargetName).vshost.exe\" \"$(TargetName).vshost.lic\"";

		readonly VisualStudioHost m_Host = new VisualStudioHost(typeof(Connect).FullName);
		readonly Connect m_AddIn = new Connect();

		public SignAddInTests()
		{
			// Signing reads the tool path from this value; the last test deletes the key to reach
			// the error path.
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(KeyName))
				key.SetValue("Path", Tool);
			// A UI-setup connection is the one that builds the command bar checked in the first
			// test.
			Connect(ext_ConnectMode.ext_cm_UISetup);
		}

		void Connect(ext_ConnectMode mode)
		{
			Array custom = new object[0];
			m_AddIn.OnConnection(m_Host.Dte, mode, m_Host.AddIn, ref custom);
		}

		/// <summary>
		/// Returns the Sign status, then the Unsign status, joined by " / ", e.g. "3 /
		/// vsCommandStatusUnsupported" for an unsigned project.
		/// </summary>
		string Status(params Project[] selection)
		{
			m_Host.Selection = selection;
			string result = "";
			foreach (string command in new[] { SignCommand, UnsignCommand })
			{
				// Reset for each command so one command's status cannot carry over into the next
				// query.
				vsCommandStatus status = 0;
				object text = null;
				m_AddIn.QueryStatus(command, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
				result += (result.Length > 0 ? " / " : "") + status;
			}
			return result;
		}

		/// <summary>
		/// Returns the add-in's handled flag, which starts false.
		/// </summary>
		bool Exec(string command, params Project[] selection)
		{
			m_Host.Selection = selection;
			object varIn = null, varOut = null;
			bool handled = false;
			m_AddIn.Exec(command, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			return handled;
		}

		[Fact]
		public void UiSetupCreatesTheSignBarOnce()
		{
			Assert.Equal(new[] { SignCommand, UnsignCommand }, m_Host.CommandBars["Fenvovo Sign Bar"]);
			// Connecting again, in UI setup or at startup, must add no second bar and no further
			// commands.
			Connect(ext_ConnectMode.ext_cm_UISetup);
			Connect(ext_ConnectMode.ext_cm_Startup);
			Assert.Single(m_Host.CommandBars);
			Assert.Equal(2, m_Host.Commands.Count);

			// A host first connected after startup gets no bar, so the bar comes only from UI
			// setup.
			VisualStudioHost other = new VisualStudioHost(typeof(Connect).FullName);
			Array custom = new object[0];
			new Connect().OnConnection(other.Dte, ext_ConnectMode.ext_cm_AfterStartup, other.AddIn, ref custom);
			Assert.Empty(other.CommandBars);
		}

		[Fact]
		public void CSharpProjectsAreSignedByTheirPostBuildText()
		{
			Project cs = m_Host.AddProject(VisualStudioHost.CSharp, "App", "echo built");
			Assert.Equal(Enabled + " / " + Unsupported, Status(cs));
			// Signing twice still appends Lines only once, after the existing text and a CRLF.
			Assert.True(Exec(SignCommand, cs));
			Assert.True(Exec(SignCommand, cs));
			Assert.Equal("echo built\r\n" + Lines, VisualStudioHost.PostBuildEvent(cs));
			Assert.Equal(Unsupported + " / " + Enabled, Status(cs));
			// Unsigning removes the tool lines but leaves their line breaks behind.
			Assert.True(Exec(UnsignCommand, cs));
			Assert.Equal("echo built\r\n\r\n", VisualStudioHost.PostBuildEvent(cs));
			Assert.Equal(Enabled + " / " + Unsupported, Status(cs));
			// With nothing selected, both commands are unsupported.
			Assert.Equal(Unsupported + " / " + Unsupported, Status());

			// A null post-build event becomes exactly Lines, with no leading line break.
			Project empty = m_Host.AddProject(VisualStudioHost.CSharp, "Empty", null);
			Exec(SignCommand, empty);
			Assert.Equal(Lines, VisualStudioHost.PostBuildEvent(empty));
		}

		[Fact]
		public void VbProjectsKeepAPersistedSignedGlobal()
		{
			Project vb = m_Host.AddProject(VisualStudioHost.VisualBasic, "Reports", "");
			Assert.Equal(Enabled + " / " + Unsupported, Status(vb));
			Exec(SignCommand, vb);
			// Visual Basic projects also record their state in a persisted "signed" global.
			Assert.Equal("active", vb.Globals["signed"]);
			Assert.True(VisualStudioHost.IsPersisted(vb, "signed"));
			Assert.Equal(Lines, VisualStudioHost.PostBuildEvent(vb));
			Assert.Equal(Unsupported + " / " + Enabled, Status(vb));

			// several selected: Sign while one is unsigned, Unsign while one is signed
			Project cs = m_Host.AddProject(VisualStudioHost.CSharp, "App", "");
			Assert.Equal(Enabled + " / " + Enabled, Status(vb, cs));

			Exec(UnsignCommand, vb);
			Assert.Equal("inactive", vb.Globals["signed"]);
			// As with C#, unsigning leaves a bare line break.
			Assert.Equal("\r\n", VisualStudioHost.PostBuildEvent(vb));
			Assert.Equal(Enabled + " / " + Unsupported, Status(vb));
		}

		[Fact]
		public void ActiveVbProjectsAreSignedAgainWhenTheProjectCountChanges()
		{
			Project active = m_Host.AddProject(VisualStudioHost.VisualBasic, "Active", "");
			Project inactive = m_Host.AddProject(VisualStudioHost.VisualBasic, "Inactive", "");
			active.Globals["signed"] = "active";
			inactive.Globals["signed"] = "inactive";
			// A status query is what re-signs Visual Basic projects whose global is "active";
			// "inactive" ones are left alone.
			Status(active);
			Assert.Equal(Lines, VisualStudioHost.PostBuildEvent(active));
			Assert.Equal("", VisualStudioHost.PostBuildEvent(inactive));

			VisualStudioHost.SetPostBuildEvent(active, "");
			// With the project count unchanged, a further query does not restore the cleared text.
			Status(active);
			Assert.Equal("", VisualStudioHost.PostBuildEvent(active));
			// Adding a project changes the count, so the next query signs the active project
			// again.
			m_Host.AddProject(VisualStudioHost.CSharp, "New", "");
			Status(active);
			Assert.Equal(Lines, VisualStudioHost.PostBuildEvent(active));
		}

		[Fact]
		public void WithoutTheRegistryKeySigningStopsWithAMessage()
		{
			Registry.LocalMachine.DeleteSubKeyTree(KeyName);
			Project cs = m_Host.AddProject(VisualStudioHost.CSharp, "App", "");
			// The message box needs an STA thread with a message loop, which Ui.Run and
			// DialogAnswerer provide.
			Ui.Run(() =>
			{
				using (DialogAnswerer answerer = new DialogAnswerer())
				{
					Exec(SignCommand, cs);
					// The box has an empty title, so the recorded "title: text" starts with ": ".
					Assert.Equal(new[] { ": Sign.exe not found. Please re-install." }, answerer.Messages);
				}
			});
			Assert.Equal("", VisualStudioHost.PostBuildEvent(cs));

			object varIn = null, varOut = null;
			bool handled = true;
			// With the prompt option and no registry key, handled starts true and must come back
			// false.
			m_AddIn.Exec(SignCommand, vsCommandExecOption.vsCommandExecOptionPromptUser, ref varIn, ref varOut, ref handled);
			Assert.False(handled);
		}
	}
}
