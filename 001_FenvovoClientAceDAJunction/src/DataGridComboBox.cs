using System;
using System.Windows.Forms;
using Fenvovo.ClientAce.BrowseControls;

namespace Fenvovo.ClientAce.DA_Junction
{
	internal class DataGridComboBox : ComboBox
	{
		#region Constants
		private const int WM_KEYUP = 0x0101;
		private const int CBN_CLOSEUP = 8;
		#endregion

		#region Members
		// Our event handler delegate type.
		public delegate void DropDownCloseEventHandler(object sender, EventArgs args);

		// Our event.
		public event DropDownCloseEventHandler DropDownClosed;
		#endregion

		#region Constructor
		public DataGridComboBox()
		{
		}
		#endregion

		#region Private Members
		// The method that fires the event.
		private void OnDropDownClosed(object sender, EventArgs args)
		{
			// Check if anyone's listening.
			if (null != DropDownClosed)
			{
				DropDownClosed(sender, args);
			}
		}
		#endregion

		#region Protected Members
		// Overload the process of window messages
		protected override void WndProc(ref Message message)
		{
			// Filter out the WM_KEYUP message before the ComboBox
			if (message.Msg == WM_KEYUP)
				return;

			// Check for combobox closing
			if (message.WParam.ToInt32() >> 16 == CBN_CLOSEUP)
			{
				// Close the Combobox
				OnDropDownClosed(this, EventArgs.Empty);
			}
			base.WndProc(ref message);
		}
		#endregion

		#region Public Members
		public string GetValueText(int index)
		{
			// Check of the specified index is valid
			if (index < 0 || index >= Items.Count)
				throw new IndexOutOfRangeException("Invalid index.");
			string result = string.Empty;
			try
			{
				// Stop updates for this combo
				this.BeginUpdate();
				// Preserve the current index
				int cur = SelectedIndex;
				// Changing SelectedIndex raises the selection events, so the column's handlers
				// also run during this lookup.
				SelectedIndex = index;

				// Record the text
				result = SelectedValue.ToString();

				// Restore the preserved index
				SelectedIndex = cur;
			}
			catch (Exception ex)
			{
				CustomTrace.GetInstance().TraceCode(
				CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "DataGridComboBoxColumn::GetValueText",
				"{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
				 ex.GetType().Name, ex.Message, ex.StackTrace,
				ex.InnerException == null ? "" : ex.InnerException.GetType().Name,
				ex.InnerException == null ? "" : ex.InnerException.Message,
				ex.InnerException == null ? "" : ex.InnerException.StackTrace);
			}
			finally
			{
				// Start updates for this combo
				this.EndUpdate();
			}
			
			// Return the text
			return result;
		}

		public string GetDisplayText(int index)
		{
			// Check of the specified index is valid
			if (index < 0 || index >= Items.Count)
				throw new IndexOutOfRangeException("Invalid index.");

			string result = string.Empty;

			try
			{
				// Stop updates for this combo
				this.BeginUpdate();
				// Preserve the current index
				int cur = SelectedIndex;
				SelectedIndex = index;

				// Record the text
				result = SelectedItem.ToString();

				// Restore the preserved index
				SelectedIndex = cur;
			}
			catch (Exception ex)
			{
				CustomTrace.GetInstance().TraceCode(
				CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "DataGridComboBoxColumn::GetDisplayText",
				"{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
				 ex.GetType().Name, ex.Message, ex.StackTrace,
				ex.InnerException == null ? "" : ex.InnerException.GetType().Name,
				ex.InnerException == null ? "" : ex.InnerException.Message,
				ex.InnerException == null ? "" : ex.InnerException.StackTrace);
			}
			finally
			{
				// Start updates for this combo
				this.EndUpdate();
			}

			// Return the text
			return result;
		}

		public string GetDisplayText(object value)
		{
			string result = string.Empty;

			try
			{
				// Stop updates for this combo
				this.BeginUpdate();
				// Preserve the current index
				int cur = SelectedIndex;
				// Selecting by value needs a value member; if nothing matches, SelectedItem is
				// null and the call ends in the catch below.
				SelectedValue = value.ToString();

				// Record the text
				result = SelectedItem.ToString();

				// Restore the preserved index
				SelectedIndex = cur;
			}
			catch (Exception ex)
			{
				CustomTrace.GetInstance().TraceCode(
				CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "DataGridComboBoxColumn::GetDisplayText",
				"{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
				 ex.GetType().Name, ex.Message, ex.StackTrace,
				ex.InnerException == null ? "" : ex.InnerException.GetType().Name,
				ex.InnerException == null ? "" : ex.InnerException.Message,
				ex.InnerException == null ? "" : ex.InnerException.StackTrace);
			}
			finally
			{
				// Start updates for this combo
				this.EndUpdate();
			}

			// Return the text
			return result;
		}

		public string[] GetDisplayText()
		{	
			string[] results = new string[Items.Count];

			try
			{

				// Stop updates for this combo
				this.BeginUpdate();

				// Preserve the current index
				int cur = SelectedIndex;

				// Every item is selected in turn, so selection events fire once per item; on
				// failure the rest of the array stays null.
				for (int i = 0; i < Items.Count; i++)
				{
					this.SelectedIndex = i;
					results[i] = SelectedItem.ToString();
				}

				// Restore the preserved index
				SelectedIndex = cur;
			}
			catch (Exception ex)
			{
				CustomTrace.GetInstance().TraceCode(
				CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "DataGridComboBoxColumn::GetDisplayText",
				"{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
				 ex.GetType().Name, ex.Message, ex.StackTrace,
				ex.InnerException == null ? "" : ex.InnerException.GetType().Name,
				ex.InnerException == null ? "" : ex.InnerException.Message,
				ex.InnerException == null ? "" : ex.InnerException.StackTrace);
			}
			finally
			{
				// Start updates for this combo
				this.EndUpdate();
			}


			// Return the text
			return results;
		}
		#endregion
	}
}
