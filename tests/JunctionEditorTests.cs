/*
 * Checks the connection configuration editor: the XML serializer's round trip, the error texts and
 * states of the connection and trigger validators, and the configuration form built over a
 * connector on a form. The editor tests get their connector from Connector, which puts a form, the
 * example controls and the connector into one Container, so control names resolve as they do in a
 * designer. The tests then drive the form, its grid and the settings dialog, and reach non-public
 * handlers through reflection. Whatever the editor produces is read back with
 * ConnectionSerializer, so the serializer is the measure in every editor test. Item types and
 * browse results come from the server at Server, so these tests depend on that server's address
 * space.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Fenvovo.ClientAce.BrowseControls;
using Fenvovo.ClientAce.DA_Junction;
using Fenvovo.ClientAce.OpcDaClient;
using JunctionExample;
using Xunit;

namespace Fenvovo.Tests
{
	public class JunctionEditorTests
	{
		/// <summary>
		/// Address for connections that the tests add themselves. AddServer and Browse take it as
		/// written, and the standalone test expects Servers to list it back unchanged.
		/// </summary>
		const string Server = "opcda://localhost/FenvoVo.RalneFen.V4";

		/// <summary>
		/// Searches the whole control tree under parent and takes the first match. When no control
		/// has that name, indexing the empty array throws IndexOutOfRangeException, and the test
		/// fails at that call.
		/// </summary>
		static Control Find(Control parent, string name)
		{
			return parent.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Builds the PropertyData that the editor receives for a property picked in the control
		/// tree. GetProperty looks up path as a single public property name, so a slash path would
		/// leave PropertyInfo null.
		/// </summary>
		static PropertyData Property(Control control, string path)
		{
			return new PropertyData { PropertyName = path, PropertyInfo = control.GetType().GetProperty(path) };
		}

		[Fact]
		public void SerializerKeepsConnectionsTriggersAndUaServers()
		{
			// Sets every field that is compared after the round trip below.
			Connection connection = new Connection { ControlName = "panel1/textBoxLevel", PropertyName = "Text", Direction = Direction.READWRITE, UpdateRate = 250, ItemName = "Channel1.Device1.Level", DisableDataChangeOnFocus = true };
			// An opc.tcp URL comes back as OpcType.UA. The user name and password identity shows
			// which of its parts the serialized form keeps.
			connection.Server = new OpcUrl("opc.tcp://localhost:49320") { ProgID = "Sim", SecurityPolicyUri = "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256", MessageSecurityMode = 3, UserIdentity = new UserIdentityTokenUserPassword { UserName = "operator", Password = "secret" } };
			connection.ItemType = typeof(short);
			connection.ItemAccessRights = AccessRights.ReadWritable;
			connection.Triggers.Add(new Trigger { ControlName = "buttonWrite", Event = "Click" });
			// Three trigger shapes: no condition, a Keys value and the string condition. The Keys
			// value has to come back typed as Keys, as the check on Triggers[1] requires.
			connection.Triggers.Add(new Trigger { ControlName = "panel1/textBoxLevel", Event = "KeyDown", Condition = Keys.Return });
			connection.Triggers.Add(new Trigger { ControlName = "panel1/textBoxLevel", Event = "KeyUp", Condition = "<All Keys>" });
			Connections connections = new Connections();
			connections.Add(connection);
			// A Connection with nothing set. Assert.Single below shows that it does not survive
			// the round trip.
			connections.Add(new Connection());

			ConnectionSerializer serializer = new ConnectionSerializer();
			Connections loaded = serializer.Deserialize(serializer.Serialize(connections, false));

			Connection back = Assert.Single(loaded.Cast<Connection>());
			Assert.Equal(("panel1/textBoxLevel", "Text", Direction.READWRITE, 250, "Channel1.Device1.Level", typeof(short), AccessRights.ReadWritable, true),
				(back.ControlName, back.PropertyName, back.Direction, back.UpdateRate, back.ItemName, back.ItemType, back.ItemAccessRights, back.DisableDataChangeOnFocus));
			Assert.Equal(OpcType.UA, back.Server.Type);
			Assert.Equal(("opc.tcp://localhost:49320", "Sim", "http://opcfoundation.org/UA/SecurityPolicy#Basic256Sha256", (byte)3),
				(back.Server.Url, back.Server.ProgID, back.Server.SecurityPolicyUri, back.Server.MessageSecurityMode));
			UserIdentityTokenUserPassword user = Assert.IsType<UserIdentityTokenUserPassword>(back.Server.UserIdentity);
			Assert.Equal("operator", user.UserName);
			// The password is expected back empty, so the serialized configuration carries only
			// the user name of this identity.
			Assert.Equal("", user.Password);
			// Joining control, event and condition with slashes compares all three triggers in
			// order. A null condition concatenates as an empty string, which gives
			// "buttonWrite/Click/".
			Assert.Equal(new object[] { "buttonWrite/Click/", "panel1/textBoxLevel/KeyDown/" + Keys.Return, "panel1/textBoxLevel/KeyUp/<All Keys>" },
				back.Triggers.Cast<Trigger>().Select(t => t.ControlName + "/" + t.Event + "/" + t.Condition).ToArray());
			Assert.Equal(Keys.Return, back.Triggers[1].Condition);

			// An unknown Access value and text that is not XML each give an empty collection, not
			// an exception.
			Assert.Equal(0, serializer.Deserialize("<Configuration><Connection Access=\"SIDEWAYS\"/></Configuration>").Count);
			Assert.Equal(0, serializer.Deserialize("not xml").Count);
		}

		/// <summary>
		/// Turns ValidateConnection's two out parameters into a tuple, so that each case is a
		/// single Assert.Equal.
		/// </summary>
		static (string, ConnectionState) Validate(Connection connection)
		{
			string errors;
			ConnectionState state;
			new ConnectionValidator().ValidateConnection(connection, out errors, out state);
			return (errors, state);
		}

		[Fact]
		public void ValidatorNamesWhatIsMissingOrWrong()
		{
			string nl = Environment.NewLine;
			// An empty server URL and the validator's DefaultItemName both count as not set. The
			// five messages are joined by Environment.NewLine in the validator's fixed order, and
			// the state is MISSINGELEMENT.
			Connection empty = new Connection { Server = new OpcUrl(""), ItemName = ConnectionValidator.DefaultItemName };
			Assert.Equal(("Control not set." + nl + "Property not set." + nl + "Missing UpdateRate." + nl + "ItemName not set." + nl + "Server not set.", ConnectionState.MISSINGELEMENT), Validate(empty));

			TrackBar trackBar = new TrackBar();
			// TrackBar.Value is an int. A double item bound to it gives the range warning and
			// TYPEMISMATCH even for the default direction.
			Connection connection = new Connection { ControlName = "trackBar1", Control = trackBar, PropertyName = "Value", Server = new OpcUrl(Server), ItemName = "Channel1.Device1.Temperature", UpdateRate = 500 };
			connection.ItemType = typeof(double);
			connection.ItemAccessRights = AccessRights.ReadOnly;
			Assert.Equal(("Value of OPC item (System.Double) can be out of range of the property (System.Int32).", ConnectionState.TYPEMISMATCH), Validate(connection));

			// With WRITE, the text holds two missing-element findings: no trigger, and the item's
			// ReadOnly rights. The type message is not part of the expected text.
			connection.Direction = Direction.WRITE;
			Assert.Equal(("Trigger configuration is missing - add trigger in connection settings." + nl + "OPC item is readonly.", ConnectionState.MISSINGELEMENT), Validate(connection));

			// With an int item, write rights and one trigger, the validator reports an empty text
			// and NOTDEFINED.
			connection.ItemType = typeof(int);
			connection.ItemAccessRights = AccessRights.ReadWritable;
			connection.Triggers.Add(new Trigger());
			Assert.Equal(("", ConnectionState.NOTDEFINED), Validate(connection));

			// Int32 has no property named Nothing, so this slash path is INVALIDELEMENT.
			connection.PropertyName = "Value/Nothing";
			Assert.Equal(("Invalid Property.", ConnectionState.INVALIDELEMENT), Validate(connection));

			connection.PropertyName = "Value";
			// A null ControlName is reported as "Invalid Controlname." even though Control is
			// still set.
			connection.ControlName = null;
			Assert.Equal(("Invalid Controlname.", ConnectionState.MISSINGELEMENT), Validate(connection));

			// A connection with only control, property and server set does not pass the check used
			// after deserializing.
			Assert.False(new ConnectionValidator().ValidateDeserializedConnection(new Connection { ControlName = "a", PropertyName = "Text", Server = new OpcUrl(Server) }));
		}

		/// <summary>
		/// Same tuple wrapper as above, for ValidateTrigger.
		/// </summary>
		static (string, TriggerState) Validate(Trigger trigger)
		{
			string errors;
			TriggerState state;
			new TriggerValidator().ValidateTrigger(trigger, out errors, out state);
			return (errors, state);
		}

		[Fact]
		public void TriggerValidatorChecksControlEventAndKeyCondition()
		{
			TextBox textBox = new TextBox();
			// A control name alone is not enough. Without the Control object the trigger is
			// reported as "Invalid Control."
			Assert.Equal(("Invalid Control.", TriggerState.MISSINGELEMENT), Validate(new Trigger { ControlName = "textBox1", Event = "Click" }));
			// DefaultEventName counts as no event chosen.
			Assert.Equal(("Event not set.", TriggerState.MISSINGELEMENT), Validate(new Trigger { ControlName = "textBox1", Control = textBox, Event = TriggerValidator.DefaultEventName }));
			// An event that TextBox does not have is INVALIDELEMENT, not MISSINGELEMENT.
			Assert.Equal(("Invalid event.", TriggerState.INVALIDELEMENT), Validate(new Trigger { ControlName = "textBox1", Control = textBox, Event = "Clicked" }));
			// Key events need a condition, and the empty string counts as missing. The "<All
			// Keys>" text and a Keys value are both valid, and Click needs no condition at all.
			Assert.Equal(("Missing condition.", TriggerState.MISSINGELEMENT), Validate(new Trigger { ControlName = "textBox1", Control = textBox, Event = "KeyDown", Condition = "" }));
			Assert.Equal(("", TriggerState.VALID), Validate(new Trigger { ControlName = "textBox1", Control = textBox, Event = "KeyDown", Condition = "<All Keys>" }));
			Assert.Equal(("", TriggerState.VALID), Validate(new Trigger { ControlName = "textBox1", Control = textBox, Event = "KeyUp", Condition = Keys.F2 }));
			Assert.Equal(("", TriggerState.VALID), Validate(new Trigger { ControlName = "textBox1", Control = textBox, Event = "Click" }));
		}

		/// <summary>A connector on a form, its controls and itself in one container as a forms designer holds them.</summary>
		static ClientAceDA_Junction Connector(string config)
		{
			Container container = new Container();
			Form form = new Form { Name = "Form1" };
			container.Add(form, "Form1");
			// AddControls creates the example controls through the callback. The callback adds
			// each one to the container under its name, which gives it a site with that name.
			MainForm.AddControls(form, (type, name) => { Component component = (Component)Activator.CreateInstance(type); container.Add(component, name); return component; });
			// AutoAddedServers supplies one extra server. The editor test expects it in Servers
			// after the configuration's own server.
			ClientAceDA_Junction connector = new ClientAceDA_Junction { Parent = form, Config = config, AutoAddedServers = new[] { "opcda://localhost/Fenvovo.OPC.Sim" } };
			container.Add(connector, "clientAceDA_Junction1");
			return connector;
		}

		[Fact]
		public void EditorMakesTheConfigurationOfAConnectorOnAForm()
		{
			Ui.Run(() =>
			{
				ClientAceDA_Junction connector = Connector(JunctionRuntimeTests.ExampleConfig);
				Form parent = (Form)connector.Parent;
				using (ConfigurationForm editor = new ConfigurationForm(connector))
				{
					editor.Show();
					// Tree nodes are labelled with the path through their parents and a trailing
					// slash. Here that is the text box inside panel1.
					Assert.Contains("panel1/textBoxLevel/", editor.ControlTreeView.TreeView.Nodes.Cast<TreeNode>().Select(n => n.Text));
					// a filter dialog made with a depth out of range keeps its least depth
					using (FilterDialog filter = new FilterDialog(null, 0))
						Assert.Equal(1, filter.IterationDepth);
					// The example configuration gives 12 connections. Index 7 is the
					// "panel1/textBoxLevel" row, resolved to the actual control object.
					Assert.Equal(12, editor.Connections.Count);
					Assert.Same(Find(parent, "textBoxLevel"), editor.Connections[7].Control);
					// the validator's warnings: an array item, and text written to a short
					Assert.Equal(new[] { "Channel1.Device1.Recipe", "Channel1.Device1.Level" }, editor.Connections.Cast<Connection>().Take(11).Where(c => c.ToolTip != "").Select(c => c.ItemName).ToArray());
					// The configuration's server keeps the full URL from the file, and the
					// auto-added server follows it once.
					Assert.Equal(new[] { "opcda://localhost/FenvoVo.RalneFen.V4/{6e6170f0-ff2d-11d2-8087-00105aa8f840}", "opcda://localhost/Fenvovo.OPC.Sim" }, OpcUrl.OpcUrlArrayToStringArray(editor.Servers));

					// remove all rows but one through the row header menu, then drop an item on a property
					for (int row = 10; row > 0; row--)
						typeof(ConnectorGrid).GetMethod("OnRowRemoved", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(editor.Grid, new object[] { editor.Grid, row });
					Assert.Equal(2, editor.Connections.Count);
					TrackBar trackBar = (TrackBar)Find(parent, "trackBarSetpoint");
					// AddConnection takes the item's type and access rights from the server (short
					// and read-writable for Level), an UpdateRate of 1000, and no tooltip.
					Connection added = editor.AddConnection(trackBar, Property(trackBar, "Value"), new OpcUrl(Server), "Channel1.Device1.Level", "");
					Assert.Equal((typeof(short), AccessRights.ReadWritable, 1000, ""), (added.ItemType, added.ItemAccessRights, added.UpdateRate, added.ToolTip));
					Assert.Equal(3, editor.Connections.Count);

					// a write needs a trigger: the settings dialog's result is taken over and checked again
					added.Direction = Direction.WRITE;
					// Setting Direction validates again at once, so the tooltip already names the
					// missing trigger.
					Assert.StartsWith("Trigger configuration is missing - add trigger in connection settings.", added.ToolTip);
					// The dialog gets the connection and the editor's control table m_Controls.
					// Its edits go into its own m_Triggers list, which reaches the connection only
					// through the copies made below.
					using (ConnectionSettingsDialog settings = new ConnectionSettingsDialog(added, Ui.Field<System.Collections.Hashtable>(editor, "m_Controls")))
					{
						Triggers edited = Ui.Field<Triggers>(settings, "m_Triggers");
						// The first trigger becomes a key event with no condition, so
						// ValidateTriggers has something to report.
						edited[0].ControlName = "trackBarSetpoint";
						edited[0].Event = "KeyDown";
						Ui.Field<CheckBox>(settings, "checkBoxDisableOnFocus").Checked = true;
						settings.Show();
						// ValidateTriggers is non-public and is called after Show. Its finding
						// lands in the trigger's ToolTip.
						typeof(ConnectionSettingsDialog).GetMethod("ValidateTriggers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(settings, null);
						Assert.Equal("Missing condition.", edited[0].ToolTip);
						// Keys.Enter and Keys.Return are the same enum value, which is why the
						// saved trigger compares equal to Keys.Return.
						edited[0].Condition = Keys.Enter;
						Assert.Equal(1, settings.Triggers.Count);
						// Without these two copies the saved connection would keep neither the
						// edited trigger nor the focus setting.
						added.Triggers = settings.Triggers;
						added.DisableDataChangeOnFocus = settings.DisableDataChangeOnFocus;
					}

					((Button)Find(editor, "buttonOK")).PerformClick();
					Assert.Equal(DialogResult.OK, editor.DialogResult);
					Connections result = new ConnectionSerializer().Deserialize(editor.Configuration);
					// Three connections were held before OK, but only two come back. As in the
					// round-trip test, an entry with nothing set is left out of the saved XML.
					Assert.Equal(2, result.Count);
					Assert.Equal(("trackBarSetpoint", "Value", Direction.WRITE, "Channel1.Device1.Level", true, Keys.Return),
						(result[1].ControlName, result[1].PropertyName, result[1].Direction, result[1].ItemName, result[1].DisableDataChangeOnFocus, (Keys)result[1].Triggers[0].Condition));
				}
			});
		}

		[Fact]
		public void GridEditsStayInTheirRowAndARowBorderClickIsHarmless()
		{
			Ui.Run(() =>
			{
				using (ConfigurationForm editor = new ConfigurationForm(Connector(JunctionRuntimeTests.ExampleConfig)))
				{
					editor.Show();
					// Visiting row 0 and then row 1 leaves the control column's combo box on row
					// 1. The selection below must then change row 1 and leave row 0 as it was.
					editor.Grid.CurrentCell = new DataGridCell(0, 0);
					editor.Grid.CurrentCell = new DataGridCell(1, 0);
					Assert.Equal(("textBoxTemperature", "textBoxMessage"), (editor.Connections[0].ControlName, editor.Connections[1].ControlName));
					Ui.Field<DataGridComboBoxColumn>(editor, "m_ControlColumn").ComboBox.SelectedItem = "textBoxSensor";
					Assert.Equal(("textBoxTemperature", "textBoxSensor"), (editor.Connections[0].ControlName, editor.Connections[1].ControlName));

					// a mouse-down on a row border in the row header, where the grid ends the resize drag
					int y = Enumerable.Range(0, editor.Grid.Height).First(i => editor.Grid.HitTest(5, i).Type == DataGrid.HitTestType.RowResize);
					MouseEventArgs click = new MouseEventArgs(MouseButtons.Left, 1, 5, y, 0);
					// MouseMove over the border, then MouseDown at the same point. The test only
					// needs neither handler to throw.
					foreach (string handler in new[] { "OnMouseMove", "OnMouseDown" })
						typeof(ConnectorGrid).GetMethod(handler, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(editor.Grid, new object[] { click });

					// the table style taken off the grid
					editor.Grid.TableStyles[0].DataGrid = null;
				}
			});
		}

		[Fact]
		public void EditorRunsOnItsOwnAndBrowsesServers()
		{
			Ui.Run(() =>
			{
				// With a null connector the editor has no control tree, but it can still hold
				// servers and browse them.
				using (ConfigurationForm editor = new ConfigurationForm(null))
				{
					editor.Show();
					Assert.Null(editor.ControlTreeView);
					editor.AddServer(new OpcUrl(Server));
					// Sorting ordinally makes the check independent of the server's order. Ordinal
					// order puts capitals before '_', so Device1 and Device2 come first.
					Assert.Equal(new[] { "Device1", "Device2", "_Statistics", "_System" }, editor.Browse(new OpcUrl(Server), "Channel1").Cast<BrowseElement>().Select(e => e.Name).OrderBy(n => n, StringComparer.Ordinal).ToArray());
					BrowseElement temperature = editor.Browse(new OpcUrl(Server), "Channel1.Device1").Cast<BrowseElement>().First(e => e.Name == "Temperature");
					Assert.Equal(("Channel1.Device1.Temperature", true), (temperature.ItemName, temperature.IsItem));
					// Browsing does not add the server a second time.
					Assert.Equal(new[] { Server }, OpcUrl.OpcUrlArrayToStringArray(editor.Servers));
					((Button)Find(editor, "buttonApply")).PerformClick();
					Assert.True(editor.ApplyWasClicked);
					// With no connections, Apply yields just the XML declaration and an empty
					// Configuration element.
					Assert.Equal("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"no\"?><Configuration />", editor.Configuration);
				}
			});
		}
	}
}
