/*
 * Holds one binding between an OPC item (server URL, item name and path, type, access rights,
 * update rate) and a property of a Windows Forms control, plus its direction, triggers, tooltip
 * and active flag. Most setters compare old and new values and raise PropertyChanged only on a
 * real change, while Control, ReflectionReadObject, DisableDataChangeOnFocus and ToolTip store
 * silently. Changing Server, ItemName or ItemPath clears ItemType and ItemAccessRights, so those
 * two must be set after the item identity. String properties translate values for display and
 * editing, and the IComparer classes at the end sort connections by a single field each.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

using Fenvovo.ClientAce.BrowseControls;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// container class defining a connection between OPC group Item and control property
	/// </summary>
	internal class Connection:Fenvovo.ClientAce.DA_Junction.IRowHeaderTooltip, ICloneable
	{
		#region public methods
		public delegate void PropertyChange(Connection connection, EventArgs args);
		public event PropertyChange PropertyChanged;
		/// <summary>
		/// Forwards the given connection, which need not be this instance, to every subscriber;
		/// with no subscribers the null check makes it do nothing.
		/// </summary>
		public void OnPropertyChanged(Connection connection, EventArgs args)
		{
			if(PropertyChanged != null)
				PropertyChanged(connection, args);
		}



		#region //Control attributes
		string m_Name = string.Empty;
		string m_ControlName = string.Empty;
		Control m_Control = null;

		object m_ReflectionReadObject = null;
		PropertyData m_PropertyData = new PropertyData();
		#endregion

		#region //Item attributes
		OpcUrl m_Server = null;
		string m_ItemName = string.Empty;
		string m_ItemPath = string.Empty;
		Type m_ItemType = null;
		AccessRights m_ItemAccessRights = 0;
		/// <summary>
		/// -1 marks a rate that was never set. The UpdateRate setter turns any negative value into
		/// 0, so -1 only survives from this initial value or through Clone.
		/// </summary>
		int m_UpdateRate = -1;
		#endregion
	
		#region //Connection settings
		Direction m_Direction = Direction.READ;
		Triggers m_Triggers = new Triggers();
		bool m_DisableDataChangeOnFocus = false;
		#endregion

		#region //Tooltip
		string m_Tooltip = string.Empty;
		#endregion

		bool m_IsActive = true;

		#region //Control methods
		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				if(m_Name != value)
				{
					m_Name = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public string ControlName
		{
			get{return m_ControlName;}
			set
			{
				if(m_ControlName != value)
				{
					m_ControlName = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public Control Control
		{
			get{return m_Control;}
			set{m_Control = value;}
		}

		[Browsable(false)]
		public object ReflectionReadObject
		{
			get
			{
				return m_ReflectionReadObject;
			}
			set
			{
				m_ReflectionReadObject = value;
			}
		}

		[Browsable(false)]
		public PropertyInfo PropertyInfo
		{
			get{return m_PropertyData.PropertyInfo;}
			// Only a different PropertyInfo raises PropertyChanged; assigning the same one stores
			// it again without an event.
			set
			{
				if(m_PropertyData.PropertyInfo != value)
				{
					m_PropertyData.PropertyInfo = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
				else
					m_PropertyData.PropertyInfo = value;
			}
		}

		public string PropertyName
		{
			get
			{
				return m_PropertyData.PropertyName;
			}
			set
			{
				if(m_PropertyData.PropertyName != value)
				{	
					m_PropertyData.PropertyName = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public PropertyData Property
		{
			get{return m_PropertyData;}
			set
			{
				if(m_PropertyData != value)
				{	
					m_PropertyData = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}
		#endregion //Control methods

		#region //OPC Item methods
		public OpcUrl Server
		{
			get {return m_Server;}
			set
			{
				// The cached type and access rights describe the previous item, so they are reset
				// to null and 0 until someone sets them for the new one.
				if(m_Server != value)
				{
					m_ItemType = null;
					m_ItemAccessRights = 0;
					
					m_Server = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public string ItemName
		{
			get{return m_ItemName;}
			set
			{
				if(m_ItemName != value)
				{
					m_ItemType = null;
					m_ItemAccessRights = 0;
					
					m_ItemName = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public string ItemPath
		{
			get{return m_ItemPath;}
			set
			{
				if(m_ItemPath != value)
				{
					m_ItemType = null;
					m_ItemAccessRights = 0;
					
					m_ItemPath = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public Type ItemType
		{
			get {return m_ItemType;}
			set
			{
				if(m_ItemType != value)
				{
					m_ItemType = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public AccessRights ItemAccessRights
		{
			get{return m_ItemAccessRights;}
			set
			{
				if(m_ItemAccessRights != value)
				{
					m_ItemAccessRights = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public int UpdateRate
		{
			get{return m_UpdateRate;}
			set
			{
				if(m_UpdateRate != value)
				{
					// Negative input is stored as 0; for example, setting -5 on a rate of 100
					// stores 0 and raises PropertyChanged.
					if(value < 0)
						m_UpdateRate = 0;
					else
						m_UpdateRate = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public string UpdateRateString
		{
			get
			{
				// An unset rate (-1) and a write-only connection both display as an empty string.
				if(m_UpdateRate == -1 || Direction == Fenvovo.ClientAce.DA_Junction.Direction.WRITE)
					return string.Empty;
				else
					return m_UpdateRate.ToString();
			}
			set
			{
				// Input is ignored while the direction is WRITE, matching the getter, which shows
				// no rate then.
				if(Direction != Fenvovo.ClientAce.DA_Junction.Direction.WRITE)
				{
                    try
                    {
                        // uint.Parse rejects signs and non-digits: "500" gives 500, "-1" or "abc"
                        // throws. In an unchecked context a value above int.MaxValue wraps
                        // negative through the cast and is then stored as 0.
                        UpdateRate = (int)uint.Parse(value);
                    }
                    catch (Exception e)
                    {
                        // A failed parse is only traced; the previous rate stays unchanged and no
                        // exception leaves the setter.
                        CustomTrace.GetInstance().TraceCode(CustomTrace.OpcConnector, TraceEventType.Error, 0, "Connection::UpdateRateString", "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}", e.GetType().Name, e.Message, e.StackTrace, e.InnerException == null ? "" : e.InnerException.GetType().Name, e.InnerException == null ? "" : e.InnerException.Message, e.InnerException == null ? "" : e.InnerException.StackTrace);
                    }
				}
			}
		}
		#endregion //OPC Item methods

		#region //Connection setting methods

		#region Direction Converter
		/// <summary>
		/// Maps between Direction values and the three display strings below. Any other string
		/// becomes NOTDEFINED, and NOTDEFINED or any other value becomes an empty string.
		/// </summary>
		private class DirectionConverter
		{
			#region public
			public static Direction GetValue(string input)
			{
				if(input.Equals(DirectionStringRead))
					return Fenvovo.ClientAce.DA_Junction.Direction.READ;
				else if(input.Equals(DirectionStringWrite))
					return Fenvovo.ClientAce.DA_Junction.Direction.WRITE;
				else if(input.Equals(DirectionStringReadWrite))
					return Fenvovo.ClientAce.DA_Junction.Direction.READWRITE;
				return Fenvovo.ClientAce.DA_Junction.Direction.NOTDEFINED;
			}
			
			public static string GetString(Direction input)
			{
				switch (input)
				{
					case Fenvovo.ClientAce.DA_Junction.Direction.READ:
						return DirectionStringRead;
					case Fenvovo.ClientAce.DA_Junction.Direction.WRITE:
						return DirectionStringWrite;
					case Fenvovo.ClientAce.DA_Junction.Direction.READWRITE:
						return DirectionStringReadWrite;
					default:
						return "";
				}
			}
			#endregion
		}
		#endregion
		/// <summary>
		/// GetValue matches these texts with Equals, so spacing and case must match exactly for a
		/// direction to be recognised.
		/// </summary>
		public const string DirectionStringRead 	= "Item  => Control";
		public const string DirectionStringWrite = "Item <=  Control";
		public const string DirectionStringReadWrite = "Item <=> Control";

		public string DirectionString
		{
			get{return DirectionConverter.GetString(m_Direction);}
			// Going through the Direction property means an edit to this text raises
			// PropertyChanged only when the resulting value differs.
			set{Direction = DirectionConverter.GetValue(value);}
		}

		public Direction Direction
		{
			get{return m_Direction;}
			set
			{
				if(m_Direction != value)
				{
					m_Direction = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public string SettingState
		{
			get
			{
				ITriggerEnumerator enumerator	= m_Triggers.GetEnumerator();
				// MoveNext returning true means at least one trigger exists; either that or the
				// focus flag marks the settings as "Configured".
				if(enumerator.MoveNext() || m_DisableDataChangeOnFocus)
					return "Configured";
				
				return "...";
			}
			set
			{
				//stub nothing to deserialize
				//this element is only for displaying settings
			}
		}
		
		/// <summary>
		/// Always returns an empty string and has no setter.
		/// </summary>
		public string Dummy
		{
			get{return string.Empty;}
		}

		
		[Browsable(false)]
		public Triggers Triggers
		{
			get{return m_Triggers;}
			set
			{
				if(m_Triggers != value)
				{
					m_Triggers = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		public bool DisableDataChangeOnFocus
		{
			get{return m_DisableDataChangeOnFocus;}
			// Stores without raising PropertyChanged, although SettingState depends on this flag.
			set{m_DisableDataChangeOnFocus = value;}
		}
		#endregion //Connection setting methods
		
		#region Tooltip
		public string ToolTip
		{
			get{return m_Tooltip;}
			set{m_Tooltip = value;}
		}
		#endregion
		
		public bool IsActive
		{
			get{return m_IsActive;}
			set
			{
				if(m_IsActive != value)
				{
					m_IsActive = value;
					OnPropertyChanged(this, EventArgs.Empty);
				}
			}
		}

		#region IRowHeaderTooltip
			/// <summary>
			/// Exposes ToolTip through the IRowHeaderTooltip interface.
			/// </summary>
			public string RowHeaderToolTip
			{
				get
				{
					return ToolTip;
				}
			}
		#endregion


		#endregion

		#region ICloneable members
		/// <summary>
		/// Copies fields directly, so the clone raises no events and has no subscribers. Control,
		/// PropertyData and Server are assigned, not duplicated, while each Trigger is cloned
		/// individually. ItemType and ReflectionReadObject keep their null defaults in the copy.
		/// </summary>
		public Object Clone()
		{
			Connection retval = new Connection();
			
			retval.m_Control = m_Control;
			retval.m_ControlName = m_ControlName;
			retval.m_Direction = m_Direction;
			retval.m_DisableDataChangeOnFocus = m_DisableDataChangeOnFocus;
			retval.m_IsActive = m_IsActive;
			retval.m_ItemAccessRights = m_ItemAccessRights;
			retval.m_ItemName = m_ItemName;
			retval.m_ItemPath = m_ItemPath;
			retval.m_Name = m_Name;
			retval.m_PropertyData = m_PropertyData;
			retval.m_Server = m_Server;
			retval.m_Tooltip = m_Tooltip;
			// When the source has no trigger collection, the clone keeps the empty Triggers it was
			// constructed with.
			if(m_Triggers != null)
			{
				retval.Triggers = new Triggers(m_Triggers.Count );
				foreach(Trigger trigger in m_Triggers)
				{
					retval.Triggers.Add((Trigger)trigger.Clone());
				}
			}
			retval.m_UpdateRate = m_UpdateRate;

			return retval;
		}
		#endregion
	}
	#region IComparer classes for comparing connection objects
	/// <summary>
	/// Each comparer casts both arguments to Connection and delegates to the CompareTo of one
	/// field; this one orders by Server.
	/// </summary>
	internal class UrlComparer : System.Collections.IComparer
	{
		#region IComparer Member
		public int Compare(Object x, Object y)
		{
			return ((Connection)x).Server.CompareTo(((Connection)y).Server);
		}
		#endregion
	}

	internal class UpdateRateComparer : System.Collections.IComparer
	{
		#region IComparer Member
		public int Compare(Object x, Object y)
		{
			// Orders by the numeric rate, so an unset rate of -1 sorts before 0.
			return	((Connection)x).UpdateRate.
				CompareTo(((Connection)y).UpdateRate);
		}
		#endregion
	}

	internal class DirectionComparer : System.Collections.IComparer
	{
		#region IComparer Member
		public int Compare(Object x, Object y)
		{
			// Enum comparison follows the underlying numeric values of Direction.
			return	((Connection)x).Direction.
				CompareTo(((Connection)y).Direction);
		}
		#endregion
	}

	internal class ControlComparer : IComparer
	{
		#region IComparer Member
		public int Compare(Object x, Object y)
		{
			// string.CompareTo uses culture-sensitive ordering for the control names.
			return	((Connection)x).ControlName.
				CompareTo(((Connection)y).ControlName);
		}
		#endregion
	}

	internal class PropertyComparer : IComparer
	{
		#region IComparer Member
		public int Compare(Object x, Object y)
		{
			// Ordering depends entirely on PropertyData's own CompareTo.
			return	((Connection)x).Property.CompareTo(((Connection)y).Property);
		}
		#endregion
	}

	internal class ItemComparer : System.Collections.IComparer
	{
		#region IComparer Member
		public int Compare(Object x, Object y)
		{
			// Sorts by item name only; ItemPath and Server are ignored.
			return	((Connection)x).ItemName.
				CompareTo(((Connection)y).ItemName);
		}
		#endregion
	}
	#endregion
}
