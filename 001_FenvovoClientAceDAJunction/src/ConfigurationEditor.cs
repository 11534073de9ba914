using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;

using Fenvovo.ClientAce.BrowseControls;
using Fenvovo.ClientAce.OpcCmn;

namespace Fenvovo.ClientAce.DA_Junction
{
	#region ConfigurationEditor
	/// <summary>
	/// The class for editing the configuration of the connector.
	/// </summary>
	internal class ConfigurationEditor : System.Drawing.Design.UITypeEditor
	{
		/// <summary>
		/// This method lets you edit the value of the given object.
		/// </summary>
		/// <param name="context">The context of the editing control that can be used to gain additional context
		/// information.
		/// </param>
		/// <param name="provider">An IServiceProvider that this editor can use to obtain services.
		/// </param>
		/// <param name="value">The object to edit.
		/// </param>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Retrieve the connector
			ClientAceDA_Junction aConnector = (ClientAceDA_Junction)context.Instance;
			// Parent is set on the connector before the form is built from it.
			object aParent = GetParent(aConnector);
			aConnector.Parent = aParent;

			// The certificate identity includes the machine name. On a machine named PC1 the URI
			// is "urn:PC1:Fenvovo.ClientAce.DA_Junction".
			CertificateConfiguration.setCertificateSource("Fenvovo.ClientAce.DA_Junction", WinStoreLocation.CurrentUser, "urn:" + Environment.MachineName + ":Fenvovo.ClientAce.DA_Junction");
			CertificateConfiguration.CommonName = "Fenvovo.ClientAce.DA_Junction";

			ConfigurationForm aForm = new ConfigurationForm(aConnector);
			// Starts as Cancel, so an exception from ShowDialog is handled like a cancelled
			// dialog.
			DialogResult result = DialogResult.Cancel;

			try
			{
				result = aForm.ShowDialog();
			}
			catch (Exception ex)
			{
				CustomTrace.GetInstance().TraceCode(CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "ConfigurationEditor::EditValue", "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}", ex.GetType().Name, ex.Message, ex.StackTrace, ex.InnerException == null ? "" : ex.InnerException.GetType().Name, ex.InnerException == null ? "" : ex.InnerException.Message, ex.InnerException == null ? "" : ex.InnerException.StackTrace);
			}

			// Only OK replaces both the configuration and the auto-added server list.
			if (result == DialogResult.OK)
			{
				aConnector.Config = aForm.Configuration;

				String[] aServers = OpcUrl.OpcUrlArrayToStringArray(aForm.Servers);
				aConnector.AutoAddedServers = aServers;
				return aForm.Configuration;
			}

			// After a cancel, changes already applied are still returned, but AutoAddedServers is
			// left as it was. The flag is reset so the form does not report an earlier Apply
			// again.
			if (aForm.ApplyWasClicked)
			{
				aForm.ApplyWasClicked = false;
				aConnector.Config = aForm.Configuration;
				return aForm.Configuration;
			}

			return null;
		}

		/// <summary>
		/// Return the UITypeEditorEditStyle to use.
		/// </summary>
		/// <param name="context">The context of the editing control that can be used to gain additional context
		/// information.
		/// </param>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Modal only when there is an instance, because EditValue casts context.Instance to
			// the connector.
			if ((context != null) && (context.Instance != null))
			{
				return UITypeEditorEditStyle.Modal;
			}

			return base.GetEditStyle(context);
		}

		/// <summary>
		/// Returns the parent container of the connector.
		/// </summary>
		/// <param name="connector">The connector whose parent container is to be returned.
		/// </param>
		private object GetParent(ClientAceDA_Junction connector)
		{
			object parent = null;

			// A Form, or a type up to two inheritance levels below Form, wins and stops the
			// search.
			foreach (System.ComponentModel.Component component in connector.Container.Components)
			{
				if ((component.GetType() == typeof(Form)) || (component.GetType().BaseType == typeof(Form)) || (component.GetType().BaseType.BaseType == typeof(Form)))
				{
					parent = component;
					break;
				}
			}

			if (parent == null)
			{
				// This loop has no break, so the last matching UserControl (up to three levels
				// below it) becomes the parent.
				foreach (System.ComponentModel.Component component in connector.Container.Components)
				{
					if ((component.GetType() == typeof(UserControl)) || (component.GetType().BaseType == typeof(UserControl)) || (component.GetType().BaseType.BaseType == typeof(UserControl)) || (component.GetType().BaseType.BaseType.BaseType == typeof(UserControl)))
					{
						parent = component;
					}
				}
			}
			return parent;
		}
	}
	#endregion

}
