/*
 * Exercises the junction connector's design-time configuration in a DesignSurface. Design builds
 * the example form through MainForm.AddControls, creates the connector and counts the
 * ComponentChanged events raised for it. Answer registers a DialogAnswerer that, on each
 * ConfigurationForm it has not yet seen, adds a connection through AddConnection and clicks the
 * named buttons. Each test opens the editor, either through the OpenConfig designer verb or
 * through ConfigurationEditor, and then checks the stored Config, AutoAddedServers and the change
 * count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Fenvovo.ClientAce.BrowseControls;
using Fenvovo.ClientAce.DA_Junction;
using JunctionExample;
using Xunit;

namespace Fenvovo.Tests
{
	public class JunctionDesignTests
	{
		const string Server = "opcda://localhost/FenvoVo.RalneFen.V4";

		/// <summary>The example form and a connector in the framework's design surface, as a forms designer hosts them.</summary>
		sealed class Design : IDisposable
		{
			public readonly DesignSurface Surface = new DesignSurface(typeof(Form));
			public readonly IDesignerHost Host;
			public readonly ClientAceDA_Junction Connector;
			/// <summary>
			/// Counts only changes whose component is the connector, so edits to the form's other
			/// components leave it unchanged.
			/// </summary>
			public int Changes;

			public Design()
			{
				Host = (IDesignerHost)Surface.GetService(typeof(IDesignerHost));
				// Host.CreateComponent is the factory, so the example's controls are created as
				// components of the design host rather than as plain controls.
				MainForm.AddControls((Form)Host.RootComponent, (type, name) => Host.CreateComponent(type, name));
				Connector = (ClientAceDA_Junction)Host.CreateComponent(typeof(ClientAceDA_Junction), "clientAceDA_Junction1");
				((IComponentChangeService)Host.GetService(typeof(IComponentChangeService))).ComponentChanged += (s, e) => { if (e.Component == Connector) Changes++; };
			}

			public void OpenConfig()
			{
				// Single throws unless the connector's designer offers exactly one verb with the
				// text "OpenConfig".
				Host.GetDesigner(Connector).Verbs.Cast<DesignerVerb>().Single(v => v.Text == "OpenConfig").Invoke();
			}

			public void Dispose() { Surface.Dispose(); }
		}

		/// <summary>Answers the editor once: drops an item on a control's property, then clicks the buttons named.</summary>
		static DialogAnswerer Answer(params string[] buttons)
		{
			// A form already in this set gets false, so an editor is never given a second round of
			// connections.
			HashSet<Form> done = new HashSet<Form>();
			return new DialogAnswerer(form =>
			{
				ConfigurationForm editor = form as ConfigurationForm;
				if (editor == null || !done.Add(editor))
					return false;
				Assert.Contains("textBoxTemperature", editor.ControlTreeView.TreeView.Nodes.Cast<TreeNode>().Select(n => n.Text));
				foreach (string button in buttons)
				{
					// buttonApply pairs textBoxMessage with Message, and any other button pairs
					// textBoxTemperature with Temperature. Answer("buttonApply", "buttonCancel")
					// therefore adds Message and applies it, then adds Temperature and cancels.
					TreeNode node = editor.ControlTreeView.TreeView.Nodes.Cast<TreeNode>().First(n => n.Text == (button == "buttonApply" ? "textBoxMessage" : "textBoxTemperature"));
					editor.AddConnection((Control)node.Tag, new PropertyData { PropertyName = "Text", PropertyInfo = typeof(TextBox).GetProperty("Text") }, new OpcUrl(Server), button == "buttonApply" ? "Channel1.Device1.Message" : "Channel1.Device1.Temperature", "");
					((Button)editor.Controls.Find(button, true)[0]).PerformClick();
				}
				return true;
			});
		}

		[Fact]
		public void DesignerVerbStoresTheConfigurationAndReportsTheChange()
		{
			Ui.Run(() =>
			{
				using (Design design = new Design())
				using (Answer("buttonOK"))
				{
					design.OpenConfig();
					Connections connections = new ConnectionSerializer().Deserialize(design.Connector.Config);
					Assert.Equal(("textBoxTemperature", "Channel1.Device1.Temperature"), (connections[0].ControlName, connections[0].ItemName));
					Assert.Equal(new[] { Server }, design.Connector.AutoAddedServers);
					Assert.Equal(1, design.Changes);

					// the stored configuration runs unchanged in the run-time example
					using (MainForm form = new MainForm(design.Connector.Config))
					{
						form.Show();
						TextBox temperature = (TextBox)form.Controls["textBoxTemperature"];
						Assert.True(Ui.WaitFor(() => temperature.Text == "21.5"));
						form.Close();
					}
				}
			});
		}

		[Fact]
		public void CancelKeepsWhatWasApplied()
		{
			Ui.Run(() =>
			{
				using (Design design = new Design())
				{
					using (Answer("buttonApply", "buttonCancel"))
						design.OpenConfig();
					Connections connections = new ConnectionSerializer().Deserialize(design.Connector.Config);
					// Only the applied Message connection survives the cancel. The server is not
					// recorded as auto-added, and one change is reported.
					Assert.Equal("Channel1.Device1.Message", Assert.Single(connections.Cast<Connection>()).ItemName);
					Assert.Empty(design.Connector.AutoAddedServers);
					Assert.Equal(1, design.Changes);

					string applied = design.Connector.Config;
					// A run that only cancels must leave Config exactly as applied and raise no
					// further change.
					using (Answer("buttonCancel"))
						design.OpenConfig();
					Assert.Equal(applied, design.Connector.Config);
					Assert.Equal(1, design.Changes);
				}
			});
		}

		/// <summary>
		/// Only Instance is set, and GetService returns null, so EditValue gets no services from
		/// this context.
		/// </summary>
		sealed class Context : ITypeDescriptorContext
		{
			public Context(object instance) { Instance = instance; }
			public IContainer Container { get { return null; } }
			public object Instance { get; private set; }
			public PropertyDescriptor PropertyDescriptor { get { return null; } }
			public object GetService(Type serviceType) { return null; }
			public bool OnComponentChanging() { return true; }
			public void OnComponentChanged() { }
		}

		[Fact]
		public void PropertyEditorOpensTheEditorForTheConnector()
		{
			Ui.Run(() =>
			{
				using (Design design = new Design())
				using (Answer("buttonOK"))
				{
					ConfigurationEditor editor = new ConfigurationEditor();
					Assert.Equal(System.Drawing.Design.UITypeEditorEditStyle.Modal, editor.GetEditStyle(new Context(design.Connector)));
					// A null service provider is passed. The value returned must equal the
					// connector's Config, and the connector must end up parented to the root form.
					object value = editor.EditValue(new Context(design.Connector), null, design.Connector.ClientAceConfiguration);
					Assert.Equal(design.Connector.Config, value);
					Assert.Same(design.Host.RootComponent, design.Connector.Parent);
					Assert.Equal("Channel1.Device1.Temperature", new ConnectionSerializer().Deserialize((string)value)[0].ItemName);
				}
			});
		}
	}
}
