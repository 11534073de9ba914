using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Fenvovo.ClientAce.BrowseControls;

namespace Fenvovo.ClientAce.DA_Junction
{
	// Class used for adding a ComboBox column to the datagrid control
	internal class DataGridComboBoxColumn : DataGridColoredTextBoxColumn
	{
		#region Members
		/// <summary>
		/// Value added to the list only because the cell held something the list lacked; it is
		/// removed when the list drops down and put back if nothing is chosen.
		/// </summary>
		private object m_ToRemove;
		readonly private DataGridComboBox m_ComboBox;

		public int Row
		{
			get { return m_Row; }
		}
		private int m_Row;
		private CurrencyManager m_CMSource;

		readonly private int m_MinWidth;
		#endregion

		#region Public members
		public DataGridComboBox ComboBox { get { return m_ComboBox; } }
		// Constructor that initializes a datagrid combobox column
		public DataGridComboBoxColumn(int minWidth, object valueToDetect, object valueToSet, Color color, bool sorted) : base(valueToDetect, valueToSet, color)
		{
			// Create the ComboBox 
			m_ComboBox = new DataGridComboBox();
			m_ComboBox.Sorted = sorted;
			m_ComboBox.Visible = false;
			// DropDownList stops free typing, so a cell value not in the list can only be shown by
			// adding it as an item.
			m_ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

			// Wire the events of this class to the parent class
			m_ComboBox.Leave += new EventHandler(ComboHide);
			m_ComboBox.SelectedIndexChanged += new EventHandler(ComboSelectedIndexChanged);
			m_ComboBox.DropDown += new EventHandler(combobox_DropDown);
			m_ComboBox.SelectedValueChanged += new EventHandler(combobox_SelectedValueChanged);
			m_ComboBox.DropDownClosed += new DataGridComboBox.DropDownCloseEventHandler(combobox_DropDownClose);

			m_MinWidth = minWidth;
		}
		#endregion

		#region Private members
		// Wrappers
		private void ComboHide(object sender, EventArgs e)
		{
			object selectedItem = ComboBox.SelectedItem;
			if (selectedItem != null)
			{
				// Written to the edited row: the CurrencyManager may already be on the next one.
				this.SetColumnValueAtRow(m_CMSource, m_Row, selectedItem);
			}
			m_ComboBox.Visible = false;
			m_ComboBox.Hide();
		}

		private void ComboSelectedIndexChanged(object sender, EventArgs e)
		{
			object selectedItem = ComboBox.SelectedItem;
			if (selectedItem != null)
			{
				if (m_CMSource != null)
				{
					this.SetColumnValueAtRow(m_CMSource, m_Row, selectedItem);
				}
			}
		}

		private void combobox_DropDown(object sender, EventArgs e)
		{
			// Remove the temp item if it was added.
			if (m_ToRemove != null)
			{
				// Taking the extra value out while the list is open keeps it from being offered as
				// a normal choice.
				ComboBox.Items.Remove(m_ToRemove);
			}
		}

		private void combobox_DropDownClose(object sender, EventArgs e)
		{
			// Reselect the pervious item if the dropdown closes without a selection.
			if (m_ToRemove != null)
			{
				if (!ComboBox.Items.Contains(m_ToRemove))
				{
					// The extra value is restored only when the list closed with nothing selected,
					// so the cell does not show blank.
					if (ComboBox.SelectedItem == null)
					{
						ComboBox.Items.Add(m_ToRemove);
						ComboBox.SelectedItem = m_ToRemove;
					}
				}
			}
		}

		private void combobox_SelectedValueChanged(object sender, EventArgs e)
		{
			// Remove the temp item if the selected item is empty
			if (m_ToRemove != null)
			{
				if (!ComboBox.Items.Contains(m_ToRemove))
				{
					string selectedValue = ComboBox.SelectedItem as string;
					// An empty string selection counts as no selection, so the extra value is
					// brought back the same way.
					if (selectedValue != null && selectedValue.Length == 0)
					{
						ComboBox.Items.Add(m_ToRemove);
						ComboBox.SelectedItem = m_ToRemove;
					}
				}
			}
		}
		// Protected members
		protected override void SetDataGridInColumn(DataGrid value)
		{
			// Creates a new combobox for the column; a column taken off its grid gets null.
			if (value != null)
				value.Controls.Add(m_ComboBox);
			// The combo box must be a child control of the grid before the base class sees the
			// grid, or it would not draw over the cells.
			base.SetDataGridInColumn(value);
		}

		// Calls the invalidate for the grid and passes rowNum
		protected override void Abort(int rowNum)
		{
			// Resets the rendering
			Invalidate();
		}

		// Puts the datagridcolumn back into edit mode and displays the text
		// value in the column's associated tablestyle combobox
		protected override void Edit(CurrencyManager source, int rowNum,
			Rectangle bounds, bool readOnly, string instantText,
			bool cellIsVisible)
		{
			// Store the currency manager as a local variable
			m_CMSource = source;
			m_Row = rowNum;

			// Specify the combobox parent as the datagrid that the column
			// belongs to
			m_ComboBox.Parent = DataGridTableStyle.DataGrid;

			// Narrow columns are widened for the editor only, so the drop-down stays usable; the
			// column itself keeps its width.
			if (bounds.Width < m_MinWidth)
			{
				bounds.Width = m_MinWidth;
			}

			// Force the combobox to same bounds as the column being edited
			m_ComboBox.Bounds = bounds;

			// Get the value at the specified row
			object val = GetColumnValueAtRow(source, rowNum);

			// PropertyData is matched by PropertyName, since the cell may hold a different
			// instance with the same name as a list item.
			if (val != null && val.GetType() == typeof(PropertyData))
			{
				bool found = false;
				foreach (PropertyData item in ComboBox.Items)
				{
					if (((PropertyData)val).PropertyName == item.PropertyName)
					{
						ComboBox.SelectedItem = item;
						found = true;
						break;
					}
				}

				// Check if the value was auto renamed and was not found.
				if (!found)
				{
					ComboBox.Items.Add(val);
					ComboBox.SelectedItem = val;
					m_ToRemove = val;
				}
			}
			else if (val != null && !ComboBox.Items.Contains(val))
			{
				ComboBox.Items.Add(val);
				ComboBox.SelectedItem = val;
				m_ToRemove = val;
			}
			else
			{
				if (ComboBox.SelectedItem != val)
				{
					ComboBox.SelectedItem = val;
				}

				// SelectedItem quietly refuses values not in the list; if the pick did not take,
				// the selection is cleared instead of showing a stale item.
				if (val != null && !val.Equals(ComboBox.SelectedItem))
				{
					ComboBox.SelectedItem = null;
				}
			}

			// Display the control and associated editor
			m_ComboBox.Visible = cellIsVisible && !readOnly;
			m_ComboBox.BringToFront();
			m_ComboBox.Focus();
		}

		// Used for resizing
		protected override int GetMinimumHeight()
		{
			return FontHeight + 2;
		}

		// Used for resizing
		protected override int GetPreferredHeight(Graphics g, object val)
		{
			return FontHeight + 2;
		}

		// Calcs the preferred size
		protected override Size GetPreferredSize(Graphics g, object val)
		{
			int width = 0;
			SizeF s;
			// Width is taken from the widest item text plus 25 pixels for the drop-down button;
			// items "AB" at 30.2 wide give 31 + 25 = 56.
			foreach (string text in m_ComboBox.GetDisplayText())
			{
				s = g.MeasureString(text, DataGridTableStyle.DataGrid.Font);
				if (s.Width > width)
					width = (int)Math.Ceiling(s.Width);
			}

			return new Size(width + 25, m_ComboBox.PreferredHeight + 2);
		}

		// Override the base paint to paint the text only. This uses the dropdown style.
		protected override void Paint(Graphics g,
			Rectangle bounds, CurrencyManager source, int rowNum)
		{
			// Pass false as default.
			Paint(g, bounds, source, rowNum, false);
		}

		// Override the base paint to paint the text only. This uses the dropdown style.
		protected override void Paint(Graphics g,
			Rectangle bounds, CurrencyManager source, int rowNum,
			bool alignToRight)
		{
			// Obtain the value from the combo text, because can we be sure that only the combo box set the value? we don't know what other people may do.
			string val = GetColumnValueAtRow(source, rowNum).ToString();

			Brush brush = new SolidBrush(DataGridTableStyle.BackColor);
			Brush brush2 = new SolidBrush(DataGridTableStyle.ForeColor);
			Rectangle rect = bounds;

			StringFormat format = new StringFormat();

			if (DataGridTableStyle.DataGrid.IsSelected(rowNum))
			{
				brush.Dispose();
				brush2.Dispose();
				brush = new SolidBrush(DataGridTableStyle.SelectionBackColor);
				brush2 = new SolidBrush(DataGridTableStyle.SelectionForeColor);
			}

			if (alignToRight)
			{
				format.FormatFlags = StringFormatFlags.DirectionRightToLeft;
			}

			switch (Alignment)
			{
				case HorizontalAlignment.Left:
					format.Alignment = StringAlignment.Near;
					break;

				case HorizontalAlignment.Right:
					format.Alignment = StringAlignment.Far;
					break;

				case HorizontalAlignment.Center:
					format.Alignment = StringAlignment.Center;
					break;
			}

			// Added to a right-to-left flag set above.
			format.FormatFlags |= StringFormatFlags.NoWrap;

			g.FillRectangle(brush, rect);
			// Text starts 2 pixels lower than the filled cell to line up with the editor text.
			rect.Offset(0, 2);
			rect.Height -= 2;

			// Draw the text
			g.DrawString(val, DataGridTableStyle.DataGrid.Font, brush2, rect, format);

			format.Dispose();
			brush.Dispose();
			brush2.Dispose();
		}

		#endregion
	}
}
