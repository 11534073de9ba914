/*
 * Shows a grid text column in which cells holding either of two given values display the second
 * value, drawn in a chosen color. GetColumnValueAtRow maps the detect value onto the set value, so
 * Paint, which reads cells through it, only has to compare against the set value. Selected rows
 * are drawn white and other cells black, and all three brushes are created once in the constructor
 * and reused on every paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using Fenvovo.ClientAce.BrowseControls;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// Text box column that paints a chosen value in its own color.
	/// </summary>
	internal class DataGridColoredTextBoxColumn : System.Windows.Forms.DataGridTextBoxColumn
	{
		/// <summary>
		/// Cell value that is displayed as m_ValueToSet. It is matched with Equals, so the boxed
		/// type must match as well: a boxed int 0 does not equal a boxed long 0.
		/// </summary>
		private readonly object			m_ValueToDetect	= null;
		private readonly object			m_ValueToSet	= null;

		private readonly SolidBrush			m_ForeBrush			= null;
		private readonly SolidBrush			m_ForeBrushBlack		= null;
		private readonly SolidBrush			m_ForeBrushWhite		= null;
		private Color						m_Color				= Color.Black;
		
		public DataGridColoredTextBoxColumn(object valueToDetect, object valueToSet, Color color)
		{
			m_ValueToDetect	= valueToDetect;
			m_ValueToSet	= valueToSet;
			m_Color			= color;
			m_ForeBrush		= new SolidBrush(color);
			m_ForeBrushBlack	= new SolidBrush(Color.Black);
			m_ForeBrushWhite	= new SolidBrush(Color.White);
		}

		/// <summary>
		/// Set the text color of the column.  Selected rows are painted white,
		/// cells holding the value to set use the column's color, all others black.
		/// </summary>
		protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, 
			int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
		{
			try
			{
				// GetColumnValueAtRow has already replaced a detected value, so a cell holding
				// m_ValueToDetect also passes the Equals test below and gets the column color.
				object val = GetColumnValueAtRow(source, rowNum);
			
				if (DataGridTableStyle.DataGrid.IsSelected(rowNum))
				{
					foreBrush = m_ForeBrushWhite;
				}
				else if (val != null && val.Equals(m_ValueToSet))
				{
					foreBrush = m_ForeBrush;
				}
				else
				{
					foreBrush = m_ForeBrushBlack;
				}
			}
			catch (Exception ex)
			{
                CustomTrace.GetInstance().TraceCode(CustomTrace.OpcConnector, TraceEventType.Error, 0,
                    "DataGridColoredTextBoxColumn::Paint",
                    "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                    ex.GetType().Name, ex.Message, ex.StackTrace,
                        ((ex.InnerException == null) ? "" : ex.InnerException.GetType().Name),
                        ((ex.InnerException == null) ? "" : ex.InnerException.Message),
                        ((ex.InnerException == null) ? "" : ex.InnerException.StackTrace));		
			}
			finally
			{
				// This runs even when the value lookup or the selection test throws, so the cell
				// is still drawn, using whichever brush was set before the failure.
				base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
			}
		}

		protected override object GetColumnValueAtRow(CurrencyManager source, int rowNum)
		{
			object o = base.GetColumnValueAtRow (source, rowNum);

			if (o != null)
			{	
				// Example: with detect 0 and set "Off", a cell holding 0 or "Off" returns "Off",
				// while a cell holding 1 or null is returned unchanged.
				if (o.Equals(m_ValueToDetect) || o.Equals(m_ValueToSet))
				{
					o = m_ValueToSet;
				}
			}
			return o;
		}
		
	}
}
