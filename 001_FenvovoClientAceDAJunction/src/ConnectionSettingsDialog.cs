/*
 * Edits a connection's triggers in a grid bound to m_Triggers, working on clones of the
 * connection's triggers with an empty trigger kept last, plus the focus flag in a check box. Each
 * move of the current cell revalidates every trigger, resolves its control through the shared
 * name-to-control table and appends a new empty row once the last one names a control. After OK
 * the caller reads Triggers, which leaves out rows with no real control name, and
 * DisableDataChangeOnFocus.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// The settings of one connection: the triggers that write its value, each checked by
	/// TriggerValidator, and whether data changes are held back while its control has the focus.
	/// </summary>
	internal class ConnectionSettingsDialog : Form
	{
		/// <summary>
		/// First entry of the key condition combo, ahead of the Keys values.
		/// </summary>
		public const string AllKeys = "<All Keys>";

		private readonly Hashtable m_Controls;
		private readonly TriggerValidator m_Validator = new TriggerValidator();
		private readonly Triggers m_Triggers = new Triggers();
		private readonly ConnectorGrid gridTriggers;
		private readonly CheckBox checkBoxDisableOnFocus;
		private DataGridComboBoxColumn m_EventColumn;

		public ConnectionSettingsDialog(Connection connection, Hashtable controls)
		{
			m_Controls = controls;
			Text = "Connection Settings - " + connection.ControlName + " <-> " + connection.ItemName;
			ClientSize = new Size(560, 300);
			StartPosition = FormStartPosition.CenterParent;

			// The dialog edits copies, so Cancel leaves the connection as it was.
			foreach (Trigger trigger in connection.Triggers)
			{
				Trigger copy = (Trigger)trigger.Clone();
				// Copied and new triggers both hold empty text, not null, as their condition.
				if (copy.Condition == null)
					copy.Condition = string.Empty;
				m_Triggers.Add(copy);
			}
			m_Triggers.Add(NewTrigger());
			// Runs before the grid exists; gridTriggers is still null, so ValidateTriggers skips
			// the refresh.
			ValidateTriggers();

			gridTriggers = new ConnectorGrid { Name = "gridTriggers", Dock = DockStyle.Fill, CaptionText = "Triggers" };
			// The table style is added before DataSource, so the grid binds with its columns
			// styled.
			CreateTableStyle();
			gridTriggers.DataSource = m_Triggers;
			gridTriggers.CurrentCellChanged += new EventHandler(gridTriggers_CurrentCellChanged);
			gridTriggers.RowRemoved += new ConnectorGrid.RemoveRowEventHandler(gridTriggers_RowRemoved);

			checkBoxDisableOnFocus = new CheckBox { Name = "checkBoxDisableOnFocus", Text = "Disable data change on focus", Dock = DockStyle.Bottom, Checked = connection.DisableDataChangeOnFocus };

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button buttonOK = new Button { Name = "buttonOK", Text = "OK", DialogResult = DialogResult.OK };
			buttons.Controls.AddRange(new Control[] { buttonCancel, buttonOK });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;

			Controls.Add(gridTriggers);
			Controls.Add(checkBoxDisableOnFocus);
			Controls.Add(buttons);
		}

		/// <summary>
		/// The edited triggers without the empty last row.
		/// </summary>
		public Triggers Triggers
		{
			get
			{
				Triggers result = new Triggers();
				foreach (Trigger trigger in m_Triggers)
				{
					// Rows with a blank or default control name are dropped: three rows where the
					// last is the empty one give two triggers, the edited copies themselves.
					if (trigger.ControlName.Length > 0 && trigger.ControlName != TriggerValidator.DefaultControlName)
						result.Add(trigger);
				}
				return result;
			}
		}

		public bool DisableDataChangeOnFocus
		{
			get { return checkBoxDisableOnFocus.Checked; }
		}

		private static Trigger NewTrigger()
		{
			Trigger trigger = new Trigger();
			trigger.Condition = string.Empty;
			return trigger;
		}

		private void CreateTableStyle()
		{
			DataGridTableStyle style = new DataGridTableStyle { MappingName = "Triggers", RowHeaderWidth = 24 };
			gridTriggers.TableStyles.Add(style);

			ArrayList controlNames = new ArrayList(m_Controls.Keys);
			controlNames.Sort();
			DataGridComboBoxColumn controlColumn = new DataGridComboBoxColumn(150, string.Empty, TriggerValidator.DefaultControlName, Color.Gray, true) { MappingName = "ControlName", HeaderText = "Control", Width = 170 };
			controlColumn.ComboBox.Items.AddRange(controlNames.ToArray());

			m_EventColumn = new DataGridComboBoxColumn(150, string.Empty, TriggerValidator.DefaultEventName, Color.Gray, true) { MappingName = "Event", HeaderText = "Event", Width = 150 };

			DataGridComboBoxColumn conditionColumn = new DataGridComboBoxColumn(120, string.Empty, string.Empty, Color.Black, false) { MappingName = "Condition", HeaderText = "Key Condition", Width = 150 };
			conditionColumn.ComboBox.Items.Add(AllKeys);
			// Several Keys names share one value; Contains on the boxed values skips these
			// repeats, so each value is listed once.
			foreach (Keys key in Enum.GetValues(typeof(Keys)))
			{
				if (key != Keys.None && !conditionColumn.ComboBox.Items.Contains(key))
					conditionColumn.ComboBox.Items.Add(key);
			}

			style.GridColumnStyles.AddRange(new DataGridColumnStyle[] { controlColumn, m_EventColumn, conditionColumn });
		}

		/// <summary>
		/// Checks every trigger, the row header showing its messages; editing the last row adds a new empty one.
		/// </summary>
		private void ValidateTriggers()
		{
			foreach (Trigger trigger in m_Triggers)
			{
				// Controls are resolved by name on every pass, so a changed ControlName takes
				// effect here; an unknown name gives null.
				trigger.Control = (Control)m_Controls[trigger.ControlName];
				string errors;
				TriggerState state;
				m_Validator.ValidateTrigger(trigger, out errors, out state);
				trigger.ToolTip = errors;
			}
			Trigger last = m_Triggers[m_Triggers.Count - 1];
			// When the last row has a real control name, a new empty row is added and, once the
			// grid exists, the binding refreshed.
			if (last.ControlName.Length > 0 && last.ControlName != TriggerValidator.DefaultControlName)
			{
				m_Triggers.Add(NewTrigger());
				if (gridTriggers != null)
					((CurrencyManager)BindingContext[m_Triggers]).Refresh();
			}
		}

		/// <summary>
		/// The event combo offers the events of the control of the current row.
		/// </summary>
		private void gridTriggers_CurrentCellChanged(object sender, EventArgs e)
		{
			// After construction, edits are checked and the empty row grows here, when the current
			// cell moves.
			ValidateTriggers();
			int row = gridTriggers.CurrentCell.RowNumber;
			m_EventColumn.ComboBox.Items.Clear();
			if (row < 0 || row >= m_Triggers.Count || m_Triggers[row].Control == null)
				return;
			// Lists the public events of the row's control type by name.
			foreach (EventInfo info in m_Triggers[row].Control.GetType().GetEvents())
				m_EventColumn.ComboBox.Items.Add(info.Name);
		}

		private void gridTriggers_RowRemoved(object sender, int row)
		{
			// The empty last row is never removed.
			if (row < 0 || row >= m_Triggers.Count - 1)
				return;
			m_Triggers.RemoveAt(row);
			((CurrencyManager)BindingContext[m_Triggers]).Refresh();
		}
	}
}
