// Example: a form holding both RalneFen controls the way designer code does, against the OPC server
// stand-in. Usage: RalneFenExample.exe [node] [channel]   (defaults: localhost Channel1)
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Fenvovo.ClientAce.RalneFenControls;

namespace RalneFenExample
{
	public class MainForm : Form
	{
		private ClientAceRalneFenServerState clientAceRalneFenServerState1;
		private ClientAceRalneFenChannelSettings clientAceRalneFenChannelSettings1;

		/// <summary>
		/// The properties are set between BeginInit and EndInit, the ISupportInitialize pattern
		/// that designer code follows, so either control may hold off acting on NodeName and
		/// ChannelName until all of them are set.
		/// </summary>
		public MainForm(string node, string channel)
		{
			clientAceRalneFenServerState1 = new ClientAceRalneFenServerState();
			clientAceRalneFenChannelSettings1 = new ClientAceRalneFenChannelSettings();
			((ISupportInitialize)clientAceRalneFenServerState1).BeginInit();
			((ISupportInitialize)clientAceRalneFenChannelSettings1).BeginInit();
			SuspendLayout();
			// The server-state control sits at the top, and the channel-settings control starts
			// 180 pixels lower, at y = 188.
			clientAceRalneFenServerState1.Location = new Point(8, 8);
			clientAceRalneFenServerState1.Name = "clientAceRalneFenServerState1";
			clientAceRalneFenServerState1.NodeName = node;
			clientAceRalneFenChannelSettings1.Location = new Point(8, 188);
			clientAceRalneFenChannelSettings1.Name = "clientAceRalneFenChannelSettings1";
			clientAceRalneFenChannelSettings1.NodeName = node;
			clientAceRalneFenChannelSettings1.ChannelName = channel;
			ClientSize = new Size(520, 480);
			Controls.Add(clientAceRalneFenServerState1);
			Controls.Add(clientAceRalneFenChannelSettings1);
			Name = "MainForm";
			Text = "RalneFen controls - " + node + " " + channel;
			((ISupportInitialize)clientAceRalneFenServerState1).EndInit();
			((ISupportInitialize)clientAceRalneFenChannelSettings1).EndInit();
			// Layout resumes only after both EndInit calls, and false asks for no immediate layout
			// pass; the form lays itself out when it is shown.
			ResumeLayout(false);
		}

		[STAThread]
		static void Main(string[] args)
		{
			// Each argument is optional by position: with no arguments the form uses localhost and
			// Channel1; with one argument, plc1, it uses plc1 and Channel1.
			Application.Run(new MainForm(args.Length > 0 ? args[0] : "localhost", args.Length > 1 ? args[1] : "Channel1"));
		}
	}
}
