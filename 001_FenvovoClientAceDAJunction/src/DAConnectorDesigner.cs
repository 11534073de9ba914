/*
 * Lets a developer edit a ClientAceDA_Junction component's configuration at design time through a
 * dialog. Both the "OpenConfig" verb and the default action take the same path. That path finds
 * the connector through the designer host, sets certificate settings, and shows ConfigurationForm.
 * On OK or Apply it copies the edited values back and raises a component-changed notification.
 * Initialize must run first, since every other member reads the stored component.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using System.Windows.Forms;
using Fenvovo.ClientAce.OpcCmn;



namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// Summary description for DAConnectorDesigner.
	/// </summary>
	internal class DAConnectorDesigner : System.ComponentModel.Design.IDesigner, IDisposable
	{

		#region Private members
		/// <summary>
		/// Set only by GetConnectorInstance, and only when the component has a site that supplies
		/// an IDesignerHost.
		/// </summary>
		private ClientAceDA_Junction DAConnector;
		private System.ComponentModel.IComponent m_Component;
		#endregion

		#region public members
		public  IComponent Component
		{
			get { return m_Component;}
		}

		public DesignerVerbCollection Verbs
		{
			get
			{
				// A new collection is built on every read, so nothing is cached between calls.
				DesignerVerbCollection verbs = new DesignerVerbCollection();
				DesignerVerb dv = new DesignerVerb("OpenConfig",new EventHandler(OpenConfig));
				verbs.Add(dv);
				return verbs;
			}
		}

		~DAConnectorDesigner()
		{
			// The finalizer passes false, so it releases nothing.
			Dispose(false);
		}

		public void Initialize(System.ComponentModel.IComponent component) 
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}

			m_Component = component;
		}


		public void DoDefaultAction()
		{
			try
			{
				GetConnectorInstance();
				CertificateConfiguration.setCertificateSource("Fenvovo.ClientAce.DA_Junction", WinStoreLocation.LocalMachineTrustStore, "urn:" + System.Environment.MachineName + ":Fenvovo.ClientAce.DA_Junction");
				CertificateConfiguration.CommonName = "Fenvovo.ClientAce.DA_Junction";
				// Starts as Cancel so that a dialog that throws is handled the same as a cancelled
				// one.
				DialogResult result = DialogResult.Cancel;
				ConfigurationForm configForm = new ConfigurationForm(DAConnector);
				try
				{
				
				result = configForm.ShowDialog();
				}
				catch(Exception ex)
				{
					Fenvovo.ClientAce.BrowseControls.CustomTrace.GetInstance().TraceCode(Fenvovo.ClientAce.BrowseControls.CustomTrace.OpcConnector, TraceEventType.Error,0,"DAConnectorDesigner::DoDefaultAction",
						 "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
						 ex.GetType().Name, ex.Message, ex.StackTrace, ex.InnerException==null ? "" : ex.InnerException.GetType().Name, 
						 ex.InnerException==null ? "" : ex.InnerException.Message, ex.InnerException==null ?"" : ex.InnerException.StackTrace);
				}
				// OK copies both the configuration and the server list. Apply followed by closing
				// another way copies only the configuration and leaves AutoAddedServers as it was.
				if (result == DialogResult.OK)
				{
					
					
					DAConnector.Config = configForm.Configuration;
					string[] servers = Fenvovo.ClientAce.BrowseControls.OpcUrl.OpcUrlArrayToStringArray(configForm.Servers);
					DAConnector.AutoAddedServers = servers;
					RaiseComponentChanged();
				}
				else if (configForm.ApplyWasClicked)
				{
					configForm.ApplyWasClicked = false;
					DAConnector.Config = configForm.Configuration;
					RaiseComponentChanged();
				}
				configForm.Dispose();

			}
			catch(Exception ex)
			{
				Fenvovo.ClientAce.BrowseControls.CustomTrace.GetInstance().TraceCode(Fenvovo.ClientAce.BrowseControls.CustomTrace.OpcConnector, TraceEventType.Error,0,"DAConnectorDesigner::DoDefaultAction",
					 "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
					 ex.GetType().Name, ex.Message, ex.StackTrace, ex.InnerException==null ? "" : ex.InnerException.GetType().Name, 
					 ex.InnerException==null ? "" : ex.InnerException.Message, ex.InnerException==null ?"" : ex.InnerException.StackTrace);

				// After the trace, the same error is shown to the user with its stack trace.
				System.Windows.Forms.MessageBox.Show(ex.Message+"\r\n"+ex.StackTrace);
			}

		}

		#endregion

		#region protected members
		protected void RaiseComponentChanged()
		{
			IComponentChangeService ccs = GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			if (ccs != null)
			{
				// Null member and values report a change to the component as a whole, so listeners
				// such as the host learn it was modified.
				ccs.OnComponentChanged(m_Component, null, null, null);
			}
		}

		protected object GetService(Type service)
		{
			// Services are reached only through the component's site. Without one this returns
			// null, and RaiseComponentChanged then does nothing.
			if (m_Component != null && m_Component.Site != null)
			{
				return m_Component.Site.GetService(service);
			}

			return null;
		}

		protected void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_Component  = null;
			}
		}
		#endregion

		#region Private methods
		private void GetConnectorInstance()
		{
			IDesignerHost designerHost = null;
			if (Component.Site != null)
			{
				designerHost = (IDesignerHost)Component.Site.GetService(typeof(IDesignerHost));
			}
			if (designerHost != null)
			{
				// Parent becomes null when the root component is not a Form.
				Form parentForm = designerHost.RootComponent as Form;

				System.ComponentModel.Component conn = (System.ComponentModel.Component) Component;

				if (conn != null)
				{
					// This cast throws if the component is not a ClientAceDA_Junction, and
					// DoDefaultAction's outer catch then traces and shows the error.
					DAConnector = (ClientAceDA_Junction) conn;
					DAConnector.Parent = parentForm;
				}
			}
		}
		#endregion

		#region public methods
		
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void OpenConfig(object sender, EventArgs e)
		{
			// Verb handler that runs exactly the default action's path.
			DoDefaultAction();
		
		}
		#endregion
	}
}
