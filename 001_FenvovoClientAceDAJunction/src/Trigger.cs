/*
 * Describes one trigger: a control named by ControlName, an event named by Event, an optional
 * Condition and a tooltip text, which is also returned as the row-header tooltip. Control and
 * EventInfo are hidden from property grids by Browsable(false).
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;

namespace Fenvovo.ClientAce.DA_Junction
{
  internal class Trigger : IRowHeaderTooltip, ICloneable
  {
    #region Public Properties

    public string ControlName
    {
      get { return m_ControlName; }
      set { m_ControlName = value; }
    }

    [Browsable(false)]
    public Control Control
    {
      get { return m_Control; }
      set { m_Control = value; }
    }

    [Browsable(false)]
    public EventInfo EventInfo
    {
      get { return m_EventInfo; }
      set { m_EventInfo = value; }
    }

    public string Event
    {
      get { return m_Event; }
      set { m_Event = value; }
    }

    /// <summary>
    /// TriggerSerialization sets this to the string "&lt;All Keys&gt;", to a Keys value, or to
    /// String.Empty when parsing fails.
    /// </summary>
    public object Condition
    {
      get { return m_Condition; }
      set { m_Condition = value; }
    }

    public string ToolTip
    {
      get { return m_Tooltip; }
      set { m_Tooltip = value; }
    }

    public string RowHeaderToolTip
    {
      get { return ToolTip; }
    }

    #endregion

    #region Public Methods

    public object Clone()
    {
		Trigger aTrigger = new Trigger();
      // Condition is deep-copied only when it implements ICloneable. Otherwise, as with a boxed
      // Keys value, the same object is shared. The clone always shares Control and EventInfo with
      // the original.
      ICloneable cond = m_Condition as ICloneable;
      if (cond != null)
      {
        aTrigger.m_Condition = cond.Clone();
      }
      else
      {
        aTrigger.m_Condition = m_Condition;
      }
      aTrigger.m_Control = m_Control;
      aTrigger.m_ControlName = m_ControlName;
      aTrigger.m_Event = m_Event;
      aTrigger.m_EventInfo = m_EventInfo;
      aTrigger.m_Tooltip = m_Tooltip;
      return aTrigger;
    }

    #endregion

    #region Private Fields

    private string m_ControlName = String.Empty;
    private Control m_Control;
    private EventInfo m_EventInfo;
    private string m_Event = String.Empty;
    private object m_Condition;
    private string m_Tooltip = String.Empty;

    #endregion
  }
}
