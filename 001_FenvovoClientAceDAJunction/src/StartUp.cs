/*
 * Runs the configuration form on its own, with no connector, and shows any uncaught exception's
 * message and stack trace.
 */
using System;
using System.Windows.Forms;
using Fenvovo.ClientAce.BrowseControls;

namespace Fenvovo.ClientAce.DA_Junction
{
	internal class StartUp
	{
		[STAThread]
		private static void Main()
		{
			try
			{
				Application.Run(new ConfigurationForm(null));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
			}
		}
	}
}
