/*
 * Adds to a grid a text column whose editing is replaced by a "..." button laid over the current
 * cell, which raises ButtonClicked when pressed. The button is created hidden, added to the grid's
 * controls when the column is attached, moved onto the cell by Edit, and hidden again on Commit,
 * on Abort or when it loses focus. Paint draws rows whose Connection has SettingState "..." in
 * blue.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// Text box column that shows a "..." button in the cell being edited.
	/// </summary>
	internal class DataGridDialogColumn : System.Windows.Forms.DataGridTextBoxColumn
	{
		public delegate void ButtonClick(object sender, System.EventArgs args);
		private System.Windows.Forms.Button m_Button =null;
		public event ButtonClick ButtonClicked;
		
		public void OnButtonClicked(object sender, System.EventArgs args)
		{
			// A null event means no handlers are subscribed.
			if(ButtonClicked !=null)
				ButtonClicked(sender, args);
		}

		public Button Button { get { return m_Button; } }
        
		public DataGridDialogColumn() 
		{
			m_Button = new System.Windows.Forms.Button();
			m_Button.BackColor = System.Drawing.Color.Silver;
			m_Button.ForeColor = System.Drawing.Color.Black;
			m_Button.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			m_Button.Text = "...";
			m_Button.Visible = false;
			m_Button.Click += new System.EventHandler(m_Button_Click);
			m_Button.Leave += new System.EventHandler(m_Button_Leave);
		}

		private void m_Button_Click(object sender, System.EventArgs e)
		{
			// Raises ButtonClicked with the column, not the button, as sender.
			OnButtonClicked(this, System.EventArgs.Empty);
		}

		private void m_Button_Leave(object sender, System.EventArgs e)
		{
			m_Button.Hide();
		}

		protected override void SetDataGridInColumn(DataGrid value)
		{
			// Always add the button to the DataGrid; a column taken off its grid gets null.
			if (value != null)
				value.Controls.Add(m_Button);
			base.SetDataGridInColumn(value);
		}

		protected override bool Commit(CurrencyManager dataSource, int rowNum)
		{
			m_Button.Hide();
			return base.Commit(dataSource, rowNum);
		}

		protected override void Abort(int rowNum)
		{
			// Redraws the column so that the cell under the button is painted again once the
			// button hides.
			Invalidate();
			m_Button.Hide();
		}

		protected override void Edit(CurrencyManager source, int rowNum, 
			Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
		{
            // The last row of the list gets no button. base.Edit is never called, so no text box
            // opens on any row.
            if (rowNum == source.Count - 1)
            {
                return;
            }

			// Parent is set on every edit so the button sits on the grid that owns this column's
			// table style. It is sized to the edited cell and shown only if that cell is on
			// screen.
			m_Button.Parent	= DataGridTableStyle.DataGrid;
			m_Button.Bounds	= bounds;
			m_Button.Visible	= cellIsVisible;
			m_Button.BringToFront();
		}

		
		protected override int GetMinimumHeight()
		{
			// Row height is one font line plus two pixels.
			return FontHeight + 2;
		}
 
		protected override int GetPreferredHeight(Graphics g, object val)
		{
			return FontHeight + 2;
		}
		
		protected override Size GetPreferredSize(Graphics g, object val)
		{
			int nMaxWidth = 0;
			string[] strCols = {"GetPreferredSize"};
			foreach (string strCol in strCols) 
			{
				SizeF partsize = g.MeasureString(strCol, DataGridTableStyle.DataGrid.Font);
				if (partsize.Width > nMaxWidth)
					nMaxWidth = (int) Math.Ceiling(partsize.Width);
			}

			// Width is the ceiling of the measured width of the fixed text plus 25 pixels. For
			// example, a measure of 97.3 gives 98 + 25 = 123. Height follows the button.
			return new Size(nMaxWidth + 25, m_Button.Height + 2);
		}
 
        protected override void Paint(Graphics g, Rectangle bounds,
            CurrencyManager source, int rowNum, Brush backBrush,
            Brush foreBrush, bool alignToRight)
        {
            // Rows are looked up by index only when the bound list is a Connections collection.
            // For any other list, or a null entry, the brush passed in is kept.
            Connections connections = source.List as Connections;
            Connection connection = null;
            if (connections != null)
            {
                connection = connections[rowNum];
            }
            if (connection != null && connection.SettingState == "...")
            {
                foreBrush = Brushes.Blue;
            }
            base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
        }

        protected override void Paint(Graphics g, Rectangle bounds,
            CurrencyManager source, int rowNum)
        {
            // This overload forwards with left-to-right layout.
            Paint(g, bounds, source, rowNum, false);
        }

        protected override void Paint(Graphics g, Rectangle bounds,
			CurrencyManager source, int rowNum, bool alignToRight)
		{
			// Every row except the last returns without base painting, so only the row where Count
			// equals rowNum + 1 is drawn by the base class.
			if(source.Count != rowNum + 1)
			{
			StringFormat sf = new StringFormat();
			if (alignToRight)
				sf.FormatFlags = StringFormatFlags.DirectionRightToLeft;
			switch (Alignment)
			{
				case HorizontalAlignment.Left:
					sf.Alignment = StringAlignment.Near;
					break;
				case HorizontalAlignment.Right:
					sf.Alignment = StringAlignment.Far;
					break;
				case HorizontalAlignment.Center:
					sf.Alignment = StringAlignment.Center;
					break;
			}
			return;
			}
			base.Paint(g, bounds, source, rowNum);
		}
	}
}
