// Example: a form whose controls are bound to OPC items by a ClientAceDA_Junction, set up the way
// designer code does it, with the configuration made in the editor (JunctionExample.xml), against
// the OPC server stand-in.
// Usage: JunctionExample.exe [configuration file]      runs the form
//        JunctionExample.exe --design [configuration file]  the form in a design surface (see DesignHost.cs)
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Fenvovo.ClientAce.DA_Junction;

namespace JunctionExample
{
	public class MainForm : Form
	{
		private ClientAceDA_Junction clientAceDA_Junction1;

		/// <summary>
		/// Makes the form's controls through create (a constructor at run time, the design host at design time).
		/// </summary>
		public static void AddControls(Form form, Func<Type, string, object> create)
		{
			form.Text = "DA Junction example";
			form.ClientSize = new Size(460, 330);
			Add(form, create, typeof(Label), "labelTemperature", 10, 12, 120, "Temperature");
			Add(form, create, typeof(TextBox), "textBoxTemperature", 140, 10, 300, "");
			Add(form, create, typeof(Label), "labelMessage", 10, 42, 120, "Message (Enter)");
			Add(form, create, typeof(TextBox), "textBoxMessage", 140, 40, 300, "");
			Add(form, create, typeof(Label), "labelRecipe", 10, 72, 120, "Recipe");
			Add(form, create, typeof(TextBox), "textBoxRecipe", 140, 70, 300, "");
			Add(form, create, typeof(Label), "labelStartTime", 10, 102, 120, "Start time");
			Add(form, create, typeof(TextBox), "textBoxStartTime", 140, 100, 300, "");
			Add(form, create, typeof(Label), "labelSensor", 10, 132, 120, "Sensor");
			Add(form, create, typeof(TextBox), "textBoxSensor", 140, 130, 300, "");
			Add(form, create, typeof(TrackBar), "trackBarSetpoint", 140, 160, 300, "");
			((TrackBar)form.Controls["trackBarSetpoint"]).Maximum = 100;
			Add(form, create, typeof(CheckBox), "checkBoxRunning", 10, 160, 120, "Running");
			Panel panel = (Panel)Add(form, create, typeof(Panel), "panel1", 10, 210, 430, "");
			panel.Height = 70;
			panel.BorderStyle = BorderStyle.FixedSingle;
			Add(panel, create, typeof(Label), "labelLevel", 5, 8, 100, "Level");
			Add(panel, create, typeof(TextBox), "textBoxLevel", 110, 5, 100, "");
			Add(panel, create, typeof(Label), "labelCommand", 5, 38, 100, "Command");
			Add(panel, create, typeof(TextBox), "textBoxCommand", 110, 35, 200, "");
			Add(panel, create, typeof(Label), "labelCounter", 320, 8, 100, "");
			Button button = (Button)Add(form, create, typeof(Button), "buttonWrite", 340, 290, 100, "Write");
			button.FlatStyle = FlatStyle.Flat;
		}

		static Control Add(Control parent, Func<Type, string, object> create, Type type, string name, int x, int y, int width, string text)
		{
			Control control = (Control)create(type, name);
			control.Name = name;
			control.Location = new Point(x, y);
			control.Width = width;
			control.Text = text;
			parent.Controls.Add(control);
			return control;
		}

		public MainForm(string configuration)
		{
			clientAceDA_Junction1 = new ClientAceDA_Junction();
			((ISupportInitialize)clientAceDA_Junction1).BeginInit();
			SuspendLayout();
			AddControls(this, (type, name) => Activator.CreateInstance(type));
			clientAceDA_Junction1.Parent = this;
			clientAceDA_Junction1.Config = configuration;
			clientAceDA_Junction1.ShowTimestampInTooltip = true;
			Name = "MainForm";
			ResumeLayout(false);
			((ISupportInitialize)clientAceDA_Junction1).EndInit();
		}

		public ClientAceDA_Junction Connector { get { return clientAceDA_Junction1; } }

		[STAThread]
		static void Main(string[] args)
		{
			bool design = args.Length > 0 && args[0] == "--design";
			string file = args.Length > (design ? 1 : 0) ? args[design ? 1 : 0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JunctionExample.xml");
			if (design)
				Application.Run(new DesignHost(file));
			else
				Application.Run(new MainForm(File.ReadAllText(file)));
		}
	}
}
