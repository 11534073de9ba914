// The host's part at design time, and no more: the example form in the framework's DesignSurface,
// a PropertyGrid on the connector (its ClientAceConfiguration "..." opens the editor) and a button
// for the designer's verb. A reported change of the connector saves its Config to the file.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Fenvovo.ClientAce.DA_Junction;

namespace JunctionExample
{
	public class DesignHost : Form
	{
		readonly DesignSurface m_Surface = new DesignSurface(typeof(Form));
		readonly IDesignerHost m_Host;
		readonly ClientAceDA_Junction m_Connector;

		public DesignHost(string file)
		{
			Text = "Design surface - " + file;
			ClientSize = new Size(900, 500);
			m_Host = (IDesignerHost)m_Surface.GetService(typeof(IDesignerHost));
			Form root = (Form)m_Host.RootComponent;
			root.Name = "MainForm";
			MainForm.AddControls(root, (type, name) => m_Host.CreateComponent(type, name));
			m_Connector = (ClientAceDA_Junction)m_Host.CreateComponent(typeof(ClientAceDA_Junction), "clientAceDA_Junction1");
			if (File.Exists(file))
				m_Connector.Config = File.ReadAllText(file);

			IComponentChangeService changes = (IComponentChangeService)m_Host.GetService(typeof(IComponentChangeService));
			changes.ComponentChanged += delegate(object sender, ComponentChangedEventArgs e)
			{
				if (e.Component == m_Connector)
				{
					File.WriteAllText(file, m_Connector.Config ?? string.Empty);
					Text = "Design surface - saved " + file;
				}
			};

			Control view = (Control)m_Surface.View;
			view.Dock = DockStyle.Fill;
			PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Right, Width = 300, SelectedObject = m_Connector };
			Button verb = new Button { Text = "OpenConfig", Dock = DockStyle.Bottom };
			verb.Click += delegate
			{
				foreach (DesignerVerb designerVerb in m_Host.GetDesigner(m_Connector).Verbs)
					designerVerb.Invoke();
			};
			Controls.Add(view);
			Controls.Add(grid);
			Controls.Add(verb);
		}
	}
}
