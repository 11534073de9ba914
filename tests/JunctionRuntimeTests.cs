/*
 * Runs the example form against a live server and checks the connector at run time. It covers
 * values and quality reaching control properties, error colours and tooltips, writes through
 * button, key and mouse triggers, disconnecting and reconnecting, and the certificate and
 * user-name prompts of UA servers. Each test builds its form through Show, from the example file
 * or from a small XML string made by Config or UaConfig. It then sets server items, waits for the
 * controls to follow, and compares server items after writes. The server's _System._ClientCount
 * item measures how many connections the connector holds. Dialogs the connector opens are answered
 * by DialogAnswerer, so no test waits for a user.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Fenvovo.ClientAce.DA_Junction;
using JunctionExample;
using Xunit;

namespace Fenvovo.Tests
{
	public class JunctionRuntimeTests
	{
		/// <summary>
		/// Loaded once from JunctionExample.xml in the test output folder and shared with the
		/// editor tests. Some tests edit it by string replacement, so they depend on its exact
		/// text.
		/// </summary>
		internal static readonly string ExampleConfig = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JunctionExample.xml"));

		/// <summary>Shows the example form, after a pause with no messages pumped if asked; closing it disconnects its
		/// servers, and so does disposing it here, as Mono's Dispose raises no Closing and would leave the connector to its finalizer.</summary>
		static MainForm Show(string config, int pause = 0)
		{
			MainForm form = new MainForm(config);
			System.Threading.Thread.Sleep(pause);
			form.Show();
			form.Disposed += delegate { form.Connector.Dispose(); };
			return form;
		}

		/// <summary>
		/// Same search as in the editor tests, cast to the expected type. A control of another type
		/// throws InvalidCastException.
		/// </summary>
		static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		static string ToolTip(MainForm form, Control control)
		{
			// m_ToolTips maps each control to an object whose m_toolTip field is the ToolTip that
			// holds that control's text.
			Hashtable tips = Ui.Field<Hashtable>(form.Connector, "m_ToolTips");
			return Ui.Field<ToolTip>(tips[control], "m_toolTip").GetToolTip(control);
		}

		/// <summary>
		/// Builds a one-connection configuration with an update rate of 100 on the localhost DA
		/// server, with an empty triggers element by default. Tests join two of these strings by
		/// cutting the closing tag of one and the opening tag of the other.
		/// </summary>
		static string Config(string control, string property, string access, string item, string triggers = "<triggers />")
		{
			return "<Configuration><Connection IsActive=\"true\" DisableDataChangeOnFocus=\"false\" Access=\"" + access + "\" UpdateRate=\"100\"><Application><Control>" + control
				+ "</Control><Property>" + property + "</Property></Application><Opc><Server>opcda://localhost/FenvoVo.RalneFen.V4</Server><ItemName>" + item
				+ "</ItemName><ItemPath></ItemPath></Opc>" + triggers + "</Connection></Configuration>";
		}

		[Fact]
		public void ValuesReachTheControlProperties()
		{
			Ui.Run(() =>
			{
				// Level and Setpoint are set before the form exists, so the first values the
				// controls receive are known.
				Ui.Write("Channel1.Device1.Level", (short)25);
				Ui.Write("Channel1.Device1.Setpoint", 40);
				// the first data changes come before the form is shown
				using (MainForm form = Show(ExampleConfig, 1000))
				{
					TextBox temperature = Find<TextBox>(form, "textBoxTemperature");
					// The first values arrive asynchronously and are waited for. The direct checks
					// after them rely on the other items having arrived by then.
					Assert.True(Ui.WaitFor(() => temperature.Text == "21.5"));
					Assert.True(Ui.WaitFor(() => Find<Label>(form, "labelCounter").Text == "1000"));
					// An array item shows as braces with bar separators, and a date item as an ISO
					// 8601 UTC string.
					Assert.Equal("{10|20|30}", Find<TextBox>(form, "textBoxRecipe").Text);
					Assert.Equal("2026-12-01T06:00:00.000Z", Find<TextBox>(form, "textBoxStartTime").Text);
					Assert.Equal(40, Find<TrackBar>(form, "trackBarSetpoint").Value);
					// The example configuration also binds Level to the button's flat border size,
					// so 25 appears there too.
					Assert.True(Ui.WaitFor(() => Find<Button>(form, "buttonWrite").FlatAppearance.BorderSize == 25));
					Assert.Equal("25", Find<TextBox>(form, "textBoxLevel").Text);

					TextBox sensor = Find<TextBox>(form, "textBoxSensor");
					// The sensor item has bad quality on the server, so the box takes
					// BackColorQualityBad and its tooltip names the quality.
					Assert.Equal(form.Connector.BackColorQualityBad, sensor.BackColor);
					Assert.Contains("Item Quality - OPC_QUALITY_BAD", ToolTip(form, sensor));
					// ShowTimestampInTooltip: the value, then the time stamp
					Assert.StartsWith("21.5" + Environment.NewLine, ToolTip(form, temperature));
					Assert.NotEqual(form.Connector.BackColorQualityBad, temperature.BackColor);

					Ui.Write("Channel1.Device1.Message", "Batch 2");
					TextBox message = Find<TextBox>(form, "textBoxMessage");
					Assert.True(Ui.WaitFor(() => message.Text == "Batch 2"));
					// disable data change on focus: the first change after the focus comes in, then what the user types stays
					message.Focus();
					Assert.True(Ui.WaitFor(() => message.Focused));
					Ui.Write("Channel1.Device1.Message", "Batch 3");
					Assert.True(Ui.WaitFor(() => message.Text == "Batch 3"));
					message.Text = "typed";
					Ui.Write("Channel1.Device1.Message", "Batch 4");
					Ui.WaitFor(() => false, 1500);
					Assert.Equal("typed", message.Text);
				}
			});
		}

		[Fact]
		public void RejectedItemsAndValuesOfTheWrongTypeShowTheirError()
		{
			Ui.Run(() =>
			{
				// One configuration with two connections: an item the server does not know, and a
				// string item read into the track bar's int Value.
				string config = Config("textBoxTemperature", "Text", "READ", "Channel1.Device1.NoSuchTag").Replace("</Configuration>", "")
					+ Config("trackBarSetpoint", "Value", "READ", "Channel1.Device1.Message").Replace("<Configuration>", "");
				using (MainForm form = Show(config))
				{
					TextBox temperature = Find<TextBox>(form, "textBoxTemperature");
					// The unknown item shows its error as soon as Show returns. The type error
					// only comes with the first value, so it is waited for.
					Assert.Equal(form.Connector.BackColorError, temperature.BackColor);
					Assert.Equal("Item Error - OPC_E_UNKNOWNITEMID", ToolTip(form, temperature));
					TrackBar setpoint = Find<TrackBar>(form, "trackBarSetpoint");
					Assert.True(Ui.WaitFor(() => ToolTip(form, setpoint) == "Item Error - OPC_E_BADTYPE"));
					Assert.Equal(form.Connector.BackColorError, setpoint.BackColor);
				}
			});
		}

		[Fact]
		public void TriggersWriteTheControlValues()
		{
			Ui.Run(() =>
			{
				using (MainForm form = Show(ExampleConfig))
				{
					Assert.True(Ui.WaitFor(() => Find<TextBox>(form, "textBoxTemperature").Text.Length > 0));
					// button Click: both connections of the button in one Write call
					Find<TextBox>(form, "textBoxLevel").Text = "33";
					Find<TextBox>(form, "textBoxCommand").Text = "start";
					Find<Button>(form, "buttonWrite").PerformClick();
					// The click writes synchronously: the server already holds 33 when
					// PerformClick returns.
					Assert.Equal((short)33, Ui.Read("Channel1.Device1.Level"));
					Assert.True(Ui.WaitFor(() => Find<TextBox>(form, "textBoxLevel").Text == "33"));

					// key trigger: Return writes, another key does not
					TextBox message = Find<TextBox>(form, "textBoxMessage");
					message.Text = "by key";
					// triggerKeyHandler is called directly with a KeyEventArgs, so no real keys
					// are sent. Keys.A does not match the Return condition, so nothing is written.
					Ui.Field<KeyEventHandler>(form.Connector, "triggerKeyHandler")(message, new KeyEventArgs(Keys.A));
					Assert.NotEqual("by key", Ui.Read("Channel1.Device1.Message"));
					Ui.Field<KeyEventHandler>(form.Connector, "triggerKeyHandler")(message, new KeyEventArgs(Keys.Return));
					Assert.Equal("by key", Ui.Read("Channel1.Device1.Message"));

					// mouse trigger
					TrackBar setpoint = Find<TrackBar>(form, "trackBarSetpoint");
					setpoint.Value = 77;
					// The same approach for triggerMouseHandler, with a left click on the track
					// bar.
					Ui.Field<MouseEventHandler>(form.Connector, "triggerMouseHandler")(setpoint, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
					Assert.Equal(77, Ui.Read("Channel1.Device1.Setpoint"));

					// a refused write colours the control
					TextBox level = Find<TextBox>(form, "textBoxLevel");
					level.Focus();
					// Text that cannot become the Level item's short is refused on write, and the
					// control takes BackColorError.
					level.Text = "not a number";
					Find<Button>(form, "buttonWrite").PerformClick();
					Assert.Equal(form.Connector.BackColorError, level.BackColor);
				}
			});
		}

		[Fact]
		public void AllKeysAndMouseTriggersOnAnotherControlWrite()
		{
			Ui.Run(() =>
			{
				// Only triggers make this WRITE connection write: any key on the text box, or
				// MouseUp on the button, which is a different control from the one written.
				string config = Config("textBoxMessage", "Text", "WRITE", "Channel1.Device1.Message",
					"<triggers><trigger><control>textBoxMessage</control><event>KeyUp</event><condition>&lt;All Keys&gt;</condition></trigger>"
					+ "<trigger><control>buttonWrite</control><event>MouseUp</event></trigger></triggers>");
				using (MainForm form = Show(config))
				{
					TextBox message = Find<TextBox>(form, "textBoxMessage");
					message.Text = "any key";
					// F7 is written because the condition is "<All Keys>" rather than one key.
					Ui.Field<KeyEventHandler>(form.Connector, "triggerKeyHandler")(message, new KeyEventArgs(Keys.F7));
					Assert.Equal("any key", Ui.Read("Channel1.Device1.Message"));

					message.Text = "by mouse";
					Ui.Field<MouseEventHandler>(form.Connector, "triggerMouseHandler")(Find<Button>(form, "buttonWrite"), new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
					Assert.Equal("by mouse", Ui.Read("Channel1.Device1.Message"));
				}
			});
		}

		[Fact]
		public void ServersConnectOnceAndDisconnectOnClose()
		{
			Ui.Run(() =>
			{
				// The count is taken first, so every check compares against it and not against a
				// fixed number.
				int before = (int)Ui.Read("_System._ClientCount");
				MainForm form = Show(ExampleConfig);
				Assert.Equal(before + 1, (int)Ui.Read("_System._ClientCount"));
				// A second EndInit does not connect again, so the count stays one above the start.
				form.Connector.EndInit();
				Assert.Equal(before + 1, (int)Ui.Read("_System._ClientCount"));
				// Disconnecting and reconnecting move the count down and up by one. The cleared
				// temperature text filling again shows that values flow after the reconnect.
				form.Connector.DisconnectAllServers();
				Assert.Equal(before, (int)Ui.Read("_System._ClientCount"));
				form.Connector.ReconnectAllServers();
				Assert.Equal(before + 1, (int)Ui.Read("_System._ClientCount"));
				TextBox temperature = Find<TextBox>(form, "textBoxTemperature");
				temperature.Text = "";
				Assert.True(Ui.WaitFor(() => temperature.Text == "21.5"));

				// a control coloured by a refused write gets its own colour back after a reconnect
				TextBox level = Find<TextBox>(form, "textBoxLevel");
				System.Drawing.Color own = level.BackColor;
				level.Text = "not a number";
				Find<Button>(form, "buttonWrite").PerformClick();
				Assert.Equal(form.Connector.BackColorError, level.BackColor);
				form.Connector.DisconnectAllServers();
				// The reconnect brings a data change that replaces the refused text, and the
				// control gets back its own colour with it.
				form.Connector.ReconnectAllServers();
				Assert.True(Ui.WaitFor(() => level.Text != "not a number"));
				Assert.Equal(own, level.BackColor);
				form.Close();
				Assert.Equal(before, (int)Ui.Read("_System._ClientCount"));
			});
		}

		[Fact]
		public void MissingControlGivesNoValidConfigurationAndConnectsNothing()
		{
			Ui.Run(() =>
			{
				int before = (int)Ui.Read("_System._ClientCount");
				// The one message box the connector shows for this configuration is collected, and
				// the form still opens.
				using (DialogAnswerer answerer = new DialogAnswerer())
				using (MainForm form = Show(Config("textBoxGone", "Text", "READ", "Channel1.Device1.Temperature")))
				{
					Assert.Single(answerer.Messages);
					Assert.Contains("No valid configuration found", answerer.Messages[0]);
					Assert.Contains("Control configured as connection missing: Channel1.Device1.Temperature <-> textBoxGone", answerer.Messages[0]);
					// A configuration without a valid connection opens no server connection.
					Assert.Equal(before, (int)Ui.Read("_System._ClientCount"));
				}
			});
		}

		[Fact]
		public void AnUnreachableServerLeavesTheOthersWorking()
		{
			Ui.Run(() =>
			{
				// Points only the Recipe connection at an unknown host. The replacement only
				// matches if the example file has exactly this Server and ItemName text.
				string config = ExampleConfig.Replace("<Server>opcda://localhost/FenvoVo.RalneFen.V4/{6e6170f0-ff2d-11d2-8087-00105aa8f840}</Server><ItemName>Channel1.Device1.Recipe",
					"<Server>opcda://plant-server-7/FenvoVo.RalneFen.V4</Server><ItemName>Channel1.Device1.Recipe");
				using (MainForm form = Show(config))
				{
					Assert.True(Ui.WaitFor(() => Find<TextBox>(form, "textBoxTemperature").Text == "21.5"));
					// The Recipe box stays empty while the other connections keep working.
					Assert.Equal("", Find<TextBox>(form, "textBoxRecipe").Text);
				}
			});
		}

		/// <summary>
		/// A read connection for the temperature box on a UA endpoint. The given security and
		/// identity elements are inserted into the Opc element before ItemName.
		/// </summary>
		static string UaConfig(string opc)
		{
			return "<Configuration><Connection IsActive=\"true\" DisableDataChangeOnFocus=\"false\" Access=\"READ\" UpdateRate=\"100\"><Application><Control>textBoxTemperature</Control><Property>Text</Property></Application>"
				+ "<Opc><Server>opc.tcp://localhost:49320</Server><ServerName>Simulation</ServerName>" + opc + "<ItemName>Channel1.Device1.Temperature</ItemName><ItemPath></ItemPath></Opc><triggers /></Connection></Configuration>";
		}

		[Fact]
		public void UaServerWithSecurityGetsACertificateAndTrustsTheServers()
		{
			Ui.Run(() =>
			{
				// A new store name and application URI on every run mean no client certificate
				// exists yet, so the create dialog has to appear.
				string id = Guid.NewGuid().ToString("N");
				Fenvovo.ClientAce.OpcCmn.CertificateConfiguration.setCertificateSource("Tests" + id, Fenvovo.ClientAce.OpcCmn.WinStoreLocation.CurrentUser, "urn:tests:" + id);
				string config = UaConfig("<SecurityPolicyUri>http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256</SecurityPolicyUri><MessageSecurityMode>3</MessageSecurityMode><UserIdentityType>Anonymous</UserIdentityType>");
				System.Collections.Generic.List<string> dialogs = new System.Collections.Generic.List<string>();
				bool trust = false;
				// Each dialog is recorded by type name. The first gets OK and later ones get
				// Cancel until trust is set, so the server certificate is refused in the first
				// round.
				using (new DialogAnswerer(form =>
				{
					dialogs.Add(form.GetType().Name);
					if (form is Fenvovo.ClientAce.BrowseControls.CreateCertificateDialog)
						Assert.Equal("urn:tests:" + id, ((Fenvovo.ClientAce.BrowseControls.CreateCertificateDialog)form).ApplicationURI);
					((Button)form.Controls[trust || dialogs.Count == 1 ? "buttonOK" : "buttonCancel"]).PerformClick();
					return true;
				}))
				{
					// a rejected server certificate: no connection
					int before = (int)Ui.Read("_System._ClientCount");
					using (MainForm form = Show(config))
					{
						Assert.Equal(before, (int)Ui.Read("_System._ClientCount"));
						// False here means no value arrived within a second.
						Assert.False(Ui.WaitFor(() => Find<TextBox>(form, "textBoxTemperature").Text.Length > 0, 1000));
					}
					trust = true;
					using (MainForm form = Show(config))
						Assert.True(Ui.WaitFor(() => Find<TextBox>(form, "textBoxTemperature").Text == "21.5"));
					// One create dialog, then the server certificate shown once for the refused
					// run and once for the trusted one.
					Assert.Equal(new[] { "CreateCertificateDialog", "ShowCertificateDialog", "ShowCertificateDialog" }, dialogs);
					// the client certificate and the trusted server certificate are found in the store next time
					using (MainForm form = Show(config))
						Assert.True(Ui.WaitFor(() => Find<TextBox>(form, "textBoxTemperature").Text == "21.5"));
					// The third form needs no dialog, so the count stays at three.
					Assert.Equal(3, dialogs.Count);
				}
			});
		}

		[Fact]
		public void UaServerAsksForTheUserNameAndRefusesAWrongPassword()
		{
			Ui.Run(() =>
			{
				// The configuration gives a user name but no password, so the connector asks for
				// the password through the user name dialog.
				string config = UaConfig("<UserIdentityType>UserName</UserIdentityType><UserName>operator</UserName>");
				string password = "secret";
				int prompts = 0;
				using (new DialogAnswerer(form =>
				{
					prompts++;
					Fenvovo.ClientAce.BrowseControls.UserNameDlg dialog = (Fenvovo.ClientAce.BrowseControls.UserNameDlg)form;
					Assert.Equal("operator", dialog.Username);
					// The handler checks the preset user name and fills in whatever password the
					// test currently holds.
					dialog.Password = password;
					((Button)form.Controls["buttonOK"]).PerformClick();
					return true;
				}))
				{
					using (MainForm form = Show(config))
						Assert.True(Ui.WaitFor(() => Find<TextBox>(form, "textBoxTemperature").Text == "21.5"));

					// a write after the server went away connects again with the user name
					string write = config.Replace("Access=\"READ\"", "Access=\"WRITE\"").Replace("Channel1.Device1.Temperature", "Channel1.Device1.Message")
						.Replace("<triggers />", "<triggers><trigger><control>textBoxTemperature</control><event>Click</event></trigger></triggers>");
					using (MainForm form = Show(write))
					{
						// Every new form connects and prompts again, so there have been two
						// prompts by now.
						Assert.Equal(2, prompts);
						// Disconnecting every DaServerMgt in m_Servers forces the next write to
						// connect again.
						foreach (Fenvovo.ClientAce.OpcDaClient.DaServerMgt server in Ui.Field<Hashtable>(form.Connector, "m_Servers").Values)
							server.Disconnect();
						TextBox temperature = Find<TextBox>(form, "textBoxTemperature");
						temperature.Text = "by operator";
						// triggerValueChanged is called as the Click trigger would call it. The
						// write first prompts a third time and then reaches the server.
						Ui.Field<EventHandler>(form.Connector, "triggerValueChanged")(temperature, EventArgs.Empty);
						Assert.Equal(3, prompts);
						Assert.Equal("by operator", Ui.Read("Channel1.Device1.Message"));
					}
					// With a wrong password no session is made: the client count stays put and no
					// value arrives.
					password = "wrong";
					int before = (int)Ui.Read("_System._ClientCount");
					using (MainForm form = Show(config))
					{
						Assert.Equal(before, (int)Ui.Read("_System._ClientCount"));
						Assert.False(Ui.WaitFor(() => Find<TextBox>(form, "textBoxTemperature").Text.Length > 0, 1000));
					}
				}
			});
		}
	}
}
