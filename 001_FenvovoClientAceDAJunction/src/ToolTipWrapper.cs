using System;
using System.Text;
using System.Windows.Forms;

namespace Fenvovo.ClientAce.DA_Junction
{
	// Tooltip wrapper used to allow dynamic change of the text inside the tooltip
	internal class ToolTipWrapper
	{
		#region Members
		private ToolTip m_toolTip = null;
		public ToolTip toolTip { get { return m_toolTip; } set { m_toolTip = value; } }
		// count
		private int m_toolTipCount = 0;
		public int toolTipCount { get { return m_toolTipCount; } }

		// Arrays of name and text values
		private string[] m_nameList;
		private string[] m_valueList;
		#endregion

		#region Public members
		// Adds new source to display if it doesn't exist
		public void AddToolTipSource(string name, string intialValue)
		{
			// The count is raised before the arrays grow, so every later index uses m_toolTipCount
			// - 1 as the slot for the new entry.
			++m_toolTipCount;

			if (m_toolTipCount > 1)
			{
				// Copy the old arrays
				string[] nameArray = m_nameList;
				string[] valArray = m_valueList;

				// Create new arrays with new extra space
				m_nameList = new string[m_toolTipCount];
				m_valueList = new string[m_toolTipCount];

				// Copy the values back into the array
				for (int i = 0; i < m_toolTipCount - 1; i++)
				{
					m_nameList[i] = nameArray[i];
					m_valueList[i] = valArray[i];
				}

				// Add the new values
				m_nameList[m_toolTipCount - 1] = name + ": ";
				m_valueList[m_toolTipCount - 1] = intialValue;
			}
			else
			{
				m_nameList = new string[m_toolTipCount];
				m_valueList = new string[m_toolTipCount];

				m_nameList[0] = name + ": ";
				m_valueList[0] = intialValue;
			}
		}

		// Sets a new value based on row index
		public void SetNewValue(int index, string newValue)
		{
			// Only indexes past the end are ignored; a negative index still reaches the array and
			// throws.
			if (index >= m_toolTipCount)
				return;

			m_valueList[index] = newValue;
		}

		// Concatenates the members into a single string to be assigned to the tooltip.
		// NOTE: APPARENTLY, TOOLTIP CONTROL DOES NOT HANDLE VERY WIDE TEXT STRINGS AS
		// IT JUST ENDS UP NOT SHOWING THE TOOLTIP, USUALLY WITH TEXT STRINGS WIDER THAN
		// A COUPLE OF INCHES (ON A 1600 PIXELS WIDE MONITOR)...
		public string ToolTipToString()
		{
			// With one entry only its value is returned, without the name prefix; with none,
			// m_valueList is still null and this throws.
			if (m_toolTipCount > 1)
			{
				StringBuilder retVal = new StringBuilder();
				retVal.Append(m_nameList[0]);
				retVal.Append(m_valueList[0]);
				for (int i = 1; i < m_toolTipCount; i++)
				{
					// Each pair goes on its own line, which keeps the tooltip narrow, for example
					// "A: 1" newline "B: 2".
					retVal.Append(Environment.NewLine);
					retVal.Append(m_nameList[i]);
					retVal.Append(m_valueList[i]);
				}

				return retVal.ToString();
			}
			return m_valueList[0];
		}
		#endregion
	}
}
