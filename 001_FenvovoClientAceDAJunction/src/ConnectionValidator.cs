using System;
using System.Collections;
using System.Reflection;
using System.Text;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// Field Validator
	/// </summary>
	internal sealed class ConnectionValidator
	{
		#region Constans

		public  const string DefaultControlName  = "Select a control.";
		public  const string DefaultItemName     = "Drop or type an item ID.";
		public  const string DefaultPropertyName = "Select a property.";
		public  const string DefaultServer       = "Drop an item or type an url.";
        public const string DefaultDirection = "Select direction";

		private const string m_ControlNotSet             = "Control not set.";
		private const string m_InvalidControlname        = "Invalid Controlname.";
		private const string m_PropertyNotSet            = "Property not set.";
		private const string m_InvalidProperty           = "Invalid Property.";
		private const string m_PropertyTypeNotSet        = "Error on getting type of property. Pleae reselect the control property.";
		private const string m_PropertyNotSimple         = "Type of property is not a simple datatype.";
		private const string m_MissingUpdateRate         = "Missing UpdateRate.";
		private const string m_MissingTrigger			 = "Trigger configuration is missing - add trigger in connection settings.";
		private const string m_OpcItemNameNotSet         = "ItemName not set.";
		private const string m_ServerNotSet              = "Server not set.";
		private const string m_DirectionNotSet           = "Direction not set.";
		private const string m_OpcItemIsReadonly         = "OPC item is readonly.";
		private const string m_OpcItemIsWriteonly        = "OPC item is writeonly.";
		private const string m_OpcItemTypeNotSet         = "Error on getting type of Opc Item. Please redrop the item to the grid.";

		/// <summary>
		/// {0} and {1} receive type names. The item comes first here, while the property comes
		/// first in the next message.
		/// </summary>
		private const string m_OpcItemOutOfRange  = "Value of OPC item ({0}) can be out of range of the property ({1}).";
      private const string m_PropertyOutOfRange = "Value of property({0}) can be out of range of the OPC item({1}).";

      #endregion

		#region Private Members

		// Connection to validate
		private Connection m_Connection;

		// StringBuilder for collecting Error Messages
		private StringBuilder m_Builder = new StringBuilder();

		// Hashtable storing supportet Types
		private Hashtable m_Types       = new Hashtable(16);

		// State of current validation Process
		private ConnectionState m_State;

		// Helping flag - if false validation of types were not necessary
		private bool m_PropertyReady;
		
		// Helping flag - if false validation of types were not necessary
		private bool m_ItemReady;

		#endregion

		#region Construction

		/// <summary>
		/// Ranks the supported simple types by how wide a value range they hold. Types with the
		/// same rank, such as int, uint and float, count as fitting each other in CompareSize.
		/// Types not listed count as not simple.
		/// </summary>
		public ConnectionValidator()
		{
			m_Types.Add(typeof( bool    ),	0 );
			m_Types.Add(typeof( char    ),	1 );
			m_Types.Add(typeof( byte    ),	1 );
			m_Types.Add(typeof( sbyte   ),	1 );
			m_Types.Add(typeof( short   ),	2 );
			m_Types.Add(typeof( ushort  ),	3 );
			m_Types.Add(typeof( int     ),	3 );
			m_Types.Add(typeof( uint    ),	3 );
			m_Types.Add(typeof( float   ),	3 );
			m_Types.Add(typeof( long    ),	4 );
			m_Types.Add(typeof( ulong   ),	4 );
			m_Types.Add(typeof( double  ),	4 );
			m_Types.Add(typeof( DateTime),  5 );
			m_Types.Add(typeof( decimal ),	6 );
			m_Types.Add(typeof( object  ),	7 );
			m_Types.Add(typeof( string  ),	8 );
		}
		#endregion
      				
		/// <summary>
		/// Validates is the loaded connecion.
		/// </summary>
      public bool ValidateDeserializedConnection(Connection connection)
		{			
			// Needs every string to be non-null and Server to be set; a null here throws instead
			// of returning false.
			if ((connection.ControlName.Length == 0) ||
				(connection.PropertyName.Length == 0) ||
				(connection.ItemName.Length == 0) ||
				(connection.Server.Url.Length == 0) ||
				(connection.Direction == Direction.NOTSET))
			{
				return false;
			}			
			return true;
		}

		/// <summary>
		/// Check whether a connection contains required data.
		/// </summary>
		/// <param name="connection">Connection to validate.</param>
		/// <param name="errors">Error Messages concerning missing or invalid data as String. See "Constants" for further Information.</param>
		/// <param name="state">Validation State. See "ConnectionState" for furher Information.</param>
		public void ValidateConnection(Connection connection, out string errors, out ConnectionState state)
		{
			// The instance keeps state between calls, so one validator must not run two
			// validations at once.
			m_Connection    = connection;
			m_ItemReady     = true;
			m_PropertyReady = true;

			CheckControl();
			CheckProperty();
			CheckUpdateRate();
         // The order only affects the order of messages; each check reports on its own, and type
         // checks run last because they rely on the flags and PropertyInfo set earlier.
         CheckTrigger();
			CheckOpcItem();
			CheckDirection();

			// Type and range checks need both a resolved property and an item name. Without them
			// they would only add extra messages about the same missing part.
			if (m_ItemReady && m_PropertyReady)
			{
				CheckTypeMismatch();
			}

			state           = m_State;
			// Resets state and builder for the next call. Because of this, the last message's line
			// break is cut from the returned text and never from stored state.
			m_State         = ConnectionState.NOTDEFINED;

			// Collect Errors
			errors          = m_Builder.ToString();
			m_Builder       = new System.Text.StringBuilder();

			// Cut the last newline
			if (errors != string.Empty)
			{
				errors = errors.Substring(0, errors.Length - Environment.NewLine.Length);
			}
		}

		#region Check Control, Property, OpcItem, UpdateRate, Direction & Types

		/// <summary>
		/// Checks whether in the given Connection the control,
		/// controlname and control property are valid and set.
		/// </summary>
		private void CheckControl()
		{
			// First check the control:
			if (m_Connection.Control == null || m_Connection.ControlName == DefaultControlName || (m_Connection.ControlName != null && m_Connection.ControlName.Length == 0))
			{
				m_Builder.Append(m_ControlNotSet);
				m_Builder.Append(Environment.NewLine);
				SetState(ConnectionState.MISSINGELEMENT);
			}
			else // if control, then check controlname
			{
				// Check whether the controlname is valid
				if (m_Connection.ControlName == null || m_Connection.ControlName == string.Empty)
				{
					m_Builder.Append(m_InvalidControlname);
					m_Builder.Append(Environment.NewLine);
					SetState(ConnectionState.MISSINGELEMENT);
				}
			}
		}

		/// <summary>
		/// Checks whether in the given connecting the Property and PropertyName are valid and set.
		/// </summary>
		private void CheckProperty()
		{	
			// Null is tested first so that Length is never read on a null name.
			if (m_Connection.PropertyName == null || m_Connection.PropertyName == DefaultPropertyName || m_Connection.PropertyName.Length == 0)
			{
				m_Builder.Append(m_PropertyNotSet);
				m_Builder.Append(Environment.NewLine);
				SetState(ConnectionState.MISSINGELEMENT);
				m_PropertyReady = false;
			}
			else // control is valid and set, so check the property
			{
				// A missing control was already reported by CheckControl. Here the property stays
				// unresolved, PropertyInfo is left unchanged, and the type checks are skipped.
				if (m_Connection.Control == null)
				{
					m_PropertyReady = false;
					return;
				}

				// database binding property names have to be splitted by "/"
				string[] propertyname = m_Connection.PropertyName.Split('/');
				Type type = m_Connection.Control.GetType();
				PropertyInfo propInfo = null;

				for (int i = 0; i < propertyname.Length; i++)
				{
					propInfo = type.GetProperty(propertyname[i]);
					if (propInfo == null)
						break;
					type = propInfo.PropertyType;
				}

				// assign the last propInfo to the connection
				m_Connection.PropertyInfo = propInfo;
				if (m_Connection.PropertyInfo == null)
				{
					m_Builder.Append(m_InvalidProperty);
					m_Builder.Append(Environment.NewLine);
					SetState(ConnectionState.INVALIDELEMENT);
					m_PropertyReady = false;
				}
			}
		}

		/// <summary>
		/// Checks whether in the given connection the UpdateRate is defined.
		/// </summary>
		private void CheckUpdateRate()
		{
			// An update rate is only needed when the connection reads values. UpdateRateString
			// must not be null here.
			if (m_Connection.Direction == Direction.READ || m_Connection.Direction == Direction.READWRITE)
			{
				if (m_Connection.UpdateRateString.Length == 0)
				{
					m_Builder.Append(m_MissingUpdateRate);
					m_Builder.Append(Environment.NewLine);
					SetState(ConnectionState.MISSINGELEMENT);
				}
			}
		}

        /// <summary>
		/// Checks whether in the given connection the Triggers are defined.
		/// </summary>
		private void CheckTrigger()
		{
            // check whether triggers are needed
            if (m_Connection.Direction == Direction.WRITE || m_Connection.Direction == Direction.READWRITE)
			{
                // check whtether triggers are set
                if (m_Connection.Triggers.Count == 0)
				{
                    m_Builder.Append(m_MissingTrigger);
					m_Builder.Append(Environment.NewLine);
					SetState(ConnectionState.MISSINGELEMENT);
				}
			}
		}

		/// <summary>
		/// checks whether opc item is asscoiated with the connection and whether the server tab is also set with an url
		/// </summary>
		private void CheckOpcItem()
		{
			if (m_Connection.ItemName == null || m_Connection.ItemName == DefaultItemName || m_Connection.ItemName.Length == 0)
			{
				m_Builder.Append(m_OpcItemNameNotSet);
				m_Builder.Append(Environment.NewLine);
				SetState(ConnectionState.MISSINGELEMENT);
				m_ItemReady = false;
			}

			// Conditions are tested in order, so a null Server or Url is never dereferenced.
			if (m_Connection.Server == null || m_Connection.Server.Url == null || m_Connection.Server.Url.Length == 0 || m_Connection.Server.Url == DefaultServer)
			{
				m_Builder.Append(m_ServerNotSet);
				m_Builder.Append(Environment.NewLine);
				SetState(ConnectionState.MISSINGELEMENT);
			}
		}

		/// <summary>
		/// checks the direction of the connection - whether it fits the opcitem access rights
		/// </summary>
		private void CheckDirection()
		{
			// Returns early so the access-right checks never run on an unset direction.
			if (m_Connection.Direction == Direction.NOTSET)
			{
				m_Builder.Append(m_DirectionNotSet);
				m_Builder.Append(Environment.NewLine);
				SetState(ConnectionState.MISSINGELEMENT);
				return;
			}

			// if the item is readonly, check whether the direction is either READ or READWRITE
			if (m_Connection.Direction == Direction.WRITE || m_Connection.Direction == Direction.READWRITE)
			{
				if (m_Connection.ItemAccessRights == Fenvovo.ClientAce.BrowseControls.AccessRights.ReadOnly)
				{
					m_Builder.Append(m_OpcItemIsReadonly);
					m_Builder.Append(Environment.NewLine);
					SetState(ConnectionState.MISSINGELEMENT);
					// Returns early, so a READWRITE link to a read-only item reports only one
					// access conflict.
					return;
				}
			}

			// if the item is writeonly, check whether the direction is either WRITE or READWRITE
			if (m_Connection.Direction == Direction.READ || m_Connection.Direction == Direction.READWRITE)
			{
				if (m_Connection.ItemAccessRights == Fenvovo.ClientAce.BrowseControls.AccessRights.WriteOnly)
				{
					m_Builder.Append(m_OpcItemIsWriteonly);
					m_Builder.Append(Environment.NewLine);
					SetState(ConnectionState.MISSINGELEMENT);
				}
			}
		}

		/// <summary>
		/// checks whether the opc item fits the selected property
		/// </summary>
		private void CheckTypeMismatch()
		{
			// The range comparison runs only when both types are known and both appear in the rank
			// table.
			bool checkRange = true;

			if (m_Connection.ItemType == null)
			{
				// if default message is not set, i guess this is wrong
				if (m_Connection.ItemName != null || m_Connection.ItemName != DefaultItemName)
				{
					m_Builder.Append(m_OpcItemTypeNotSet);
					m_Builder.Append(Environment.NewLine);
				}
				SetState(ConnectionState.TYPEMISMATCH);
				checkRange = false;
			}
			
			if (m_Connection.PropertyInfo == null)
			{
				if (m_Connection.PropertyName != null || m_Connection.PropertyName != DefaultPropertyName)
				{
					m_Builder.Append(m_PropertyTypeNotSet);
					m_Builder.Append(Environment.NewLine);
				}
				SetState(ConnectionState.TYPEMISMATCH);
				checkRange = false;
			}
		
			if (checkRange)
			{
				// Reuses the "not simple" message for the item type as well, so an unsupported
				// item type shows the property text.
				if ( ! m_Types.ContainsKey(m_Connection.PropertyInfo.PropertyType))
				{
					m_Builder.Append(m_PropertyNotSimple);
					m_Builder.Append(Environment.NewLine);
					SetState(ConnectionState.TYPEMISMATCH);
					checkRange = false;
				}

				if ( ! m_Types.ContainsKey(m_Connection.ItemType))
				{
					m_Builder.Append(m_PropertyNotSimple);
					m_Builder.Append(Environment.NewLine);			
					SetState(ConnectionState.TYPEMISMATCH);
					checkRange = false;
				}
				
				// CompareSize casts rank values and would throw for unlisted types, so it only
				// runs once both types are known to be listed.
				if (checkRange)
				{
					// only check read range if Direction is read or readwrite
					if (m_Connection.Direction == Direction.READ || m_Connection.Direction == Direction.READWRITE)
					{
						// A negative result means the item's rank is higher than the property's.
						// For example, item double (4) into property int (3) may not fit when
						// reading.
						int result = CompareSize(m_Connection.PropertyInfo.PropertyType, m_Connection.ItemType);
						if (result < 0)
						{
							m_Builder.Append(String.Format(m_OpcItemOutOfRange, m_Connection.ItemType, m_Connection.PropertyInfo.PropertyType));
							m_Builder.Append(Environment.NewLine);		
							SetState(ConnectionState.TYPEMISMATCH);
						}
					}

					// only check write range if Direction is write or readwrite
					if (m_Connection.Direction == Direction.WRITE || m_Connection.Direction == Direction.READWRITE)
					{
						// A positive result means the property's rank is higher than the item's.
						// For example, property long (4) written to item short (2) may not fit.
						int result = CompareSize(m_Connection.PropertyInfo.PropertyType, m_Connection.ItemType);
						if (result > 0)
						{
							m_Builder.Append(String.Format(m_PropertyOutOfRange, m_Connection.PropertyInfo.PropertyType, m_Connection.ItemType));
							m_Builder.Append(Environment.NewLine);		
							SetState(ConnectionState.TYPEMISMATCH);
						}
					}
				}
			}
		}

		#endregion

		#region Helping Functions

		/// <summary>
		/// Compares type1 with type2.
		/// </summary>
		/// <param name="type1">First type to compare.</param>
		/// <param name="type2">Second type to compare.</param>
		/// <returns>
		/// -1, if type1 is smaller than type2.
		/// 0, if type1 is equals type2.
		/// 1, if type1 is greater than type2.
		/// </returns>
		private int CompareSize(Type type1, Type type2)
		{
			if (type1 == null || type2 == null)
				throw new NullReferenceException("Cannot compare a null reference.");

			// Compares ranks from m_Types. For example, int (3) against double (4) returns -1.
			if ((int)m_Types[type1] < (int)m_Types[type2])
				return -1;

			if ((int)m_Types[type1] == (int)m_Types[type2])
				return 0;

			return 1;
		}

		/// <summary>
		/// Assigns the new state in case it is a more severe problem.
		/// </summary>
		/// <param name="newState">The new state which should be validated as the new current state.</param>
		private void SetState(ConnectionState newState)
		{
			// If there's already an Invalid Element, MissingElement is no update
			if (newState > m_State)
			{
				m_State = newState;
			}
			// otherwise everything stays the same...
		}
		#endregion
	}
}
