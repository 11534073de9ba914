using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Fenvovo.ClientAce.BrowseControls;

namespace Fenvovo.ClientAce.DA_Junction
{
	internal class ConnectorGrid : DataGrid
	{
		#region Constants
		/// <summary>
		/// WM_LBUTTONUP; posted to end a row-resize drag at once, so rows cannot be resized by
		/// mouse.
		/// </summary>
		private const int WM_LBUTTONUP = 514;
		#endregion

		#region Delegates
		public delegate void RemoveRowEventHandler(object sender, int row);
		#endregion

		#region Members
		// Tooltip used for describing entries in the DataGrid 
		private readonly ToolTip m_ToolTip = new ToolTip();
		public ToolTip ToolTip { get { return m_ToolTip; } }
		// Tool tips / right-click don't work too well together, so I'm manually
		// tracking where the mouse is, and whether we're still hitting the same
		// thing.
		private int m_HitRow = -1;
		private int m_HitCol = -1;
		private readonly int m_FirstVisibleRowX;
		private readonly int m_FirstVisibleRowY;
		private HitTestInfo m_CurrentHitPoint = HitTestInfo.Nowhere;
		private readonly MenuItem m_MenuItemRemove;
		private Container components;
		#endregion

		#region Events
		public event RemoveRowEventHandler RowRemoved;
		#endregion

		#region Constructor

		// Constructor for the connetor grid
		public ConnectorGrid()
		{
			InitializeComponent();

			// Calc the offset from the top to the first visible row.
			m_FirstVisibleRowX = Location.X + RowHeaderWidth + 1;
			// Assumes the first data row sits three row heights below the top; the point is fixed
			// at construction and does not follow later layout changes.
			m_FirstVisibleRowY = Location.Y + (PreferredRowHeight * 3) + 1;

			// Init the tool tip object
			m_ToolTip.InitialDelay = 300;
			ContextMenu = new ContextMenu();
			// The Remove item is built once and only added to the menu while a row header is
			// right-clicked.
			m_MenuItemRemove = new MenuItem("Remove", RemoveRow);
		}

		// Dispose the base objects and the container
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				m_ToolTip.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
		}

		#endregion

		#region Native
		[System.Runtime.InteropServices.DllImport("user32.dll")]
		static extern bool PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

		#endregion

		#region Methods
		// Get the top row from the datagrid's visible rows
		public int GetTopRow()
		{
			return HitTest(m_FirstVisibleRowX, m_FirstVisibleRowY).Row;
		}

		// Scroll the datagrid to a specified row
		public void ScrollToRow(int row)
		{
			// A large-increment scroll with the row as new value moves the grid so that row is at
			// the top.
			GridVScrolled(this, new ScrollEventArgs(ScrollEventType.LargeIncrement, row));
		}

		#endregion

		#region Events

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// m_CurrentHitPoint comes from the last mouse move, not this click.
			if (m_CurrentHitPoint.Type == HitTestType.RowResize)
			{
				// lParam packs X in the low word and Y in the high word; X 10, Y 20 gives 10 + 20
				// * 65536 = 1310730.
				int lParam = e.X + (e.Y * 65536);
				try
				{
					PostMessage(Handle, WM_LBUTTONUP, 0, lParam);
				}
				catch (Exception ex)
				{
					// Without user32's PostMessage (as under Mono) the click goes on as a resize drag.
					CustomTrace.GetInstance().TraceCode(CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "ConnectorGrid::OnMouseDown",
						"{0} ex.Message : {1}", ex.GetType().Name, ex.Message);
				}
			}
			if (m_CurrentHitPoint.Type == HitTestType.RowHeader && e.Button == MouseButtons.Right && m_CurrentHitPoint.Row >= 0)
			{
				if (!ContextMenu.MenuItems.Contains(m_MenuItemRemove))
				{
					ContextMenu.MenuItems.Add(m_MenuItemRemove);
				}
			}
			else
			{
				if (ContextMenu.MenuItems.Contains(m_MenuItemRemove))
				{
					ContextMenu.MenuItems.Remove(m_MenuItemRemove);
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			try
			{
				// Get the HitTest info for the current point.
				m_CurrentHitPoint = HitTest(new Point(e.X, e.Y));


				// If the hittest has changed values, then the mouse
				// has moved into a different column/row. We should
				// now display a new tooltip.
				if (m_CurrentHitPoint.Row != m_HitRow ||
					m_CurrentHitPoint.Column != m_HitCol)
				{
					m_HitRow = m_CurrentHitPoint.Row;
					m_HitCol = m_CurrentHitPoint.Column;

					if (m_ToolTip != null)
					{
						// De-activate and re-activate the tool tip
						// to get around possible focus issues with
						// the owner form.
						if (m_ToolTip.Active) { m_ToolTip.Active = false; }
					}

					string tipText = string.Empty;

					// Lets check to see it it's a cell
					if (m_CurrentHitPoint.Type == HitTestType.Cell)
					{
						// If we are on the right column, then let's
						// get the text out of the grid.
						if (this[m_HitRow, m_HitCol] != null)
						{
							tipText = this[m_HitRow, m_HitCol].ToString();
						}
					}

					// Check to see if it's a header
					if (m_CurrentHitPoint.Type == HitTestType.RowHeader || m_CurrentHitPoint.Type == HitTestType.RowResize)
					{
						// The data source must be an IList whose items implement
						// IRowHeaderTooltip; otherwise the cast fails and the error is traced.
						tipText = ((IRowHeaderTooltip)((System.Collections.IList)DataSource)[m_HitRow]).RowHeaderToolTip;
					}

					// Assign the text to this control's tool tip object
					if (m_ToolTip != null)
					{
						m_ToolTip.SetToolTip(this, tipText);
						m_ToolTip.Active = true;
					}
				}
			}
			catch (Exception ex)
			{
				CustomTrace.GetInstance().TraceCode(
				CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Error, 0, "ConnectorGrid::OnMouseMove",
				"{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
				 ex.GetType().Name, ex.Message, ex.StackTrace,
				ex.InnerException == null ? "" : ex.InnerException.GetType().Name,
				ex.InnerException == null ? "" : ex.InnerException.Message,
				ex.InnerException == null ? "" : ex.InnerException.StackTrace);
			}
			finally
			{
				// Call the parent's OnMouseclass
				base.OnMouseMove(e);
			}
		}
		#endregion

		#region Event Functions

		private void OnRowRemoved(object sender, int row)
		{
			if (RowRemoved != null)
			{
				RowRemoved(sender, row);
			}
		}

		private void RemoveRow(Object sender, EventArgs args)
		{
			// The row is the one under the pointer at the last mouse move before the menu opened.
			OnRowRemoved(this, m_CurrentHitPoint.Row);
		}

		#endregion
	}
}
