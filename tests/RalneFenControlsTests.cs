/*
 * Checks two user controls against the live server. The first is a server state panel that shows
 * project, date, time, tag counts and client count. The second is a channel settings panel that
 * lays out a channel's settings as tab pages and writes edits to the channel's _System items. Host
 * places a control on a shown form between BeginInit and EndInit, as a designer does. The tests
 * then wait for the control's text boxes to fill and compare them with server items. Configuration
 * and write errors appear as message boxes, which DialogAnswerer collects.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Fenvovo.ClientAce.RalneFenControls;
using Xunit;

namespace Fenvovo.Tests
{
	public class RalneFenControlsTests
	{
		static Form Host(Control control)
		{
			Form form = new Form { Width = 600, Height = 500 };
			((ISupportInitialize)control).BeginInit();
			form.Controls.Add(control);
			((ISupportInitialize)control).EndInit();
			form.Show();
			return form;
		}

		static ClientAceRalneFenChannelSettings Channel(string channel)
		{
			// Name is set because the error messages quote it, as the channel name test expects.
			return new ClientAceRalneFenChannelSettings { Name = "channelSettings1", ChannelName = channel };
		}

		static string[] Pages(Control control)
		{
			// Page titles of the control's tabControl, in tab order.
			return Ui.Field<TabControl>(control, "tabControl").TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
		}

		[Fact]
		public void ServerStateShowsTheServerLive()
		{
			Ui.Run(() =>
			{
				ClientAceRalneFenServerState state = new ClientAceRalneFenServerState();
				using (Form form = Host(state))
				{
					TextBox clients = Ui.Field<TextBox>(state, "textBoxClientCount");
					TextBox time = Ui.Field<TextBox>(state, "textBoxTime");
					// The client count box filling marks the first update. The other boxes are
					// compared after it.
					Assert.True(Ui.WaitFor(() => clients.Text.Length > 0));
					int count = int.Parse(clients.Text);
					Assert.Equal(Ui.AddressSpace, Ui.Field<TextBox>(state, "textBoxProjectName").Text);
					// The date box uses month/day/year regardless of the machine's culture.
					Assert.Equal(DateTime.Now.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture), Ui.Field<TextBox>(state, "textBoxDate").Text);
					int total = int.Parse(Ui.Field<TextBox>(state, "textBoxTotalTagCount").Text);
					Assert.True(total > 50);
					Assert.True(int.Parse(Ui.Field<TextBox>(state, "textBoxActiveTagCount").Text) >= 6);
					string first = time.Text;
					// The time box changes within three seconds, so the panel keeps updating
					// rather than filling once.
					Assert.True(Ui.WaitFor(() => time.Text != first, 3000));

					// A second panel is one more client: the first panel's count rises by one,
					// then falls back when the second is disposed.
					ClientAceRalneFenServerState second = new ClientAceRalneFenServerState();
					((ISupportInitialize)second).BeginInit();
					form.Controls.Add(second);
					((ISupportInitialize)second).EndInit();
					Assert.True(Ui.WaitFor(() => clients.Text == (count + 1).ToString()));
					second.Dispose();
					Assert.True(Ui.WaitFor(() => clients.Text == count.ToString()));
				}
			});
		}

		[Fact]
		public void ServerStateShowsConnectErrorsInTheProjectName()
		{
			Ui.Run(() =>
			{
				// An unknown node name and a wrong ProgID both put a connect error that contains
				// the bad value into the project name box.
				ClientAceRalneFenServerState state = new ClientAceRalneFenServerState { NodeName = "plant-server-7" };
				using (Host(state))
					Assert.Contains("plant-server-7", Ui.Field<TextBox>(state, "textBoxProjectName").Text);
				ClientAceRalneFenServerState wrong = new ClientAceRalneFenServerState { ProgID = "Other.Server" };
				using (Host(wrong))
					Assert.Contains("Other.Server", Ui.Field<TextBox>(wrong, "textBoxProjectName").Text);
			});
		}

		[Fact]
		public void ChannelSettingsShowTheChannelAndWriteItsSettings()
		{
			Ui.Run(() =>
			{
				ClientAceRalneFenChannelSettings settings = Channel("Channel1");
				using (DialogAnswerer answerer = new DialogAnswerer())
				using (Host(settings))
				{
					ComboBox adapters = Ui.Field<ComboBox>(settings, "comboBoxNetworkAdapter");
					// The channel's current adapter is selected, and the list starts with Default.
					Assert.True(Ui.WaitFor(() => adapters.SelectedItem as string == "Ethernet 1"));
					Assert.Equal(new[] { "Default", "Ethernet 1", "Ethernet 2" }, adapters.Items.Cast<string>().ToArray());
					Assert.Equal("Channel1", Ui.Field<TextBox>(settings, "textBoxChannelName").Text);
					// Besides Channel Settings, the control adds pages for the channel's optional
					// parts and one page per device.
					Assert.Equal(new[] { "Channel Settings", "Unsolicited Encapsulation", "Serial", "RTS Manual", "Device1", "Device2" }, Pages(settings));
					Assert.True(Ui.WaitFor(() => Ui.Field<TextBox>(settings, "textBoxBaudRate").Text == "19200"));
					Assert.Equal("UDP", Ui.Field<TextBox>(settings, "textBoxUnsolicitedEncapsulationProtocol").Text);
					Control device = settings.Controls.Find("tabPageDevice1", true)[0].Controls[0];
					Assert.True(Ui.WaitFor(() => Ui.Field<TextBox>(device, "textBoxDeviceId").Text == "PLC-A"));
					Assert.Equal("3", Ui.Field<TextBox>(device, "textBoxRequestAttempts").Text);

					// Choosing an adapter writes it at once, with no button.
					adapters.SelectedItem = "Ethernet 2";
					Assert.Equal("Ethernet 2", Ui.Read("Channel1._System._NetworkAdapter"));

					// The duty cycle is written only when its button is clicked.
					Ui.Field<NumericUpDown>(settings, "numUpDownDutyCyle").Value = 4;
					Ui.Field<Button>(settings, "buttonDutyCycle").PerformClick();
					Assert.Equal(4, Ui.Read("Channel1._System._WriteOptimizationDutyCycle"));

					CheckBox diagnostics = Ui.Field<CheckBox>(settings, "checkBoxEnableDiagnostics");
					// Checking diagnostics writes the item and inserts a Diagnostics page as the
					// second tab.
					diagnostics.Checked = true;
					Assert.Equal(true, Ui.Read("Channel1._System._EnableDiagnostics"));
					Assert.Equal("Diagnostics", Pages(settings)[1]);
					TextBox writes = Ui.Field<TextBox>(settings, "textBoxWriteSuccess");
					Assert.True(Ui.WaitFor(() => writes.Text.Length > 0));
					string count = writes.Text;
					// One write to a device item raises the shown successful-write count by
					// exactly one.
					Ui.Write("Channel1.Device1.Setpoint", 41);
					Assert.True(Ui.WaitFor(() => writes.Text == (int.Parse(count) + 1).ToString()));
					int before = (int)Ui.Read("Channel1._Statistics._SuccessfulWrites");
					// Reset is on the Diagnostics page, so that page is selected first. Afterwards
					// both the statistics item and the box drop below the earlier count.
					Ui.Field<TabControl>(settings, "tabControl").SelectedIndex = 1;
					Ui.Field<Button>(settings, "buttonReset").PerformClick();
					Assert.True((int)Ui.Read("Channel1._Statistics._SuccessfulWrites") < before);
					Assert.True(Ui.WaitFor(() => int.Parse(writes.Text) < before));

					diagnostics.Checked = false;
					Assert.Equal(false, Ui.Read("Channel1._System._EnableDiagnostics"));
					Assert.DoesNotContain("Diagnostics", Pages(settings));
					// No message box appeared during the whole sequence.
					Assert.Empty(answerer.Messages);
				}
			});
		}

		[Fact]
		public void ChannelWithoutOptionalItemsHasOnlyItsPagesAndReportsFailedWrites()
		{
			Ui.Run(() =>
			{
				ClientAceRalneFenChannelSettings settings = Channel("Channel2");
				using (DialogAnswerer answerer = new DialogAnswerer())
				using (Host(settings))
				{
					// Channel2 lacks the optional items, so only Channel Settings and its one
					// device page show.
					Assert.Equal(new[] { "Channel Settings", "PLC1" }, Pages(settings));
					Ui.Field<Button>(settings, "buttonDutyCycle").PerformClick();
					// The refused write is reported in a message box that names the item and the
					// error code.
					Assert.True(Ui.WaitFor(() => answerer.Messages.Count == 1));
					Assert.Contains("Error on writing Item Channel2._System._WriteOptimizationDutyCycle", answerer.Messages[0]);
					Assert.Contains("OPC_E_BADRIGHTS", answerer.Messages[0]);
				}
			});
		}

		[Fact]
		public void MissingOrWrongChannelNameIsReported()
		{
			Ui.Run(() =>
			{
				using (DialogAnswerer answerer = new DialogAnswerer())
				{
					// An empty channel name and an unknown one each give one message box, in that
					// order, naming the control.
					using (Host(Channel("")))
					using (Host(Channel("NoSuchChannel")))
					{
						Assert.Equal(2, answerer.Messages.Count);
						Assert.Equal("Configuration Error channelSettings1: The property ChannelName of channelSettings1 is not configured.", answerer.Messages[0]);
						Assert.Equal("Configuration Error channelSettings1: The property ChannelName of channelSettings1 is not set to a valid channel name.", answerer.Messages[1]);
					}
				}
			});
		}
	}
}
