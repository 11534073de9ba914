namespace Fenvovo.ClientAce.DA_Junction
{
	using System;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Reflection;
	using System.Drawing;
	using System.Collections;
	using System.Collections.Generic;
	using System.Threading;
	using Microsoft.Win32;

	using Fenvovo.ClientAce.BrowseControls;
	using Fenvovo.ClientAce.DA_Junction;
	using Fenvovo.ClientAce.OpcCmn;
	using Fenvovo.ClientAce.OpcDaClient;

	/// <summary>
	/// <ClientAceDA_Junction></ClientAceDA_Junction> is a ClientAce Connector
	/// that connects OPC Data Access data with the user interface.
	/// It handles the connection to the OPC server, provides the programming library access
	/// to OPC groups and items and handles the threading with the UI controls.
	/// It provides confguration support to connect your OPC items to .NET and Win Forms controls
	/// supporting evaluation of up to three triggers per connection to initiate writing a value back 
	/// to the OPC item. 
	/// </summary>
	[Description("Connects OPC data to user interface controls")]
	[Designer(typeof(DAConnectorDesigner))]
	[ToolboxBitmap(typeof(ClientAceDA_Junction), "Resources.ConnectorToolBox.bmp")]
	[Category("ClientAceDA_Junction")]
	public class ClientAceDA_Junction : Component, ISupportInitialize
	{
		#region Element ErrorMessages
		private const string m_NoValidConfiguration = "No valid configuration found";
		private const string m_TriggerMissing = "Control configured for trigger missing";
		private const string m_ControlMissing = "Control configured as connection missing";
		private const string m_ConfigurationHint = "Click here to open configuration";
		private const string m_FurtherErrorsInConfiguration = "There are further errors in configuration";
		#endregion

		#region Element m_Parent
		object m_Parent;
		[Browsable(false)]
		public object Parent
		{
			get { return m_Parent; }
			set { m_Parent = value; }
		}
		#endregion

		#region Element m_ParentControls
		[Browsable(false)]
		Control.ControlCollection ParentControls
		{
			get
			{
				if (m_ParentControls == null)
				{
					if (m_Parent != null)
					{
						// The parent is recognised as a Form up to three inheritance levels, or as
						// a UserControl up to four; any deeper subclass leaves m_ParentControls
						// null.
						if (m_Parent.GetType() == typeof(Form) ||
							m_Parent.GetType().BaseType == typeof(Form) ||
							m_Parent.GetType().BaseType.BaseType == typeof(Form) ||
							m_Parent.GetType().BaseType.BaseType.BaseType == typeof(Form))
							m_ParentControls = ((Form)m_Parent).Controls;
						else if (m_Parent.GetType().BaseType == typeof(UserControl) ||
							m_Parent.GetType().BaseType.BaseType == typeof(UserControl) ||
							m_Parent.GetType().BaseType.BaseType.BaseType == typeof(UserControl) ||
							m_Parent.GetType().BaseType.BaseType.BaseType.BaseType == typeof(UserControl))
							m_ParentControls = ((UserControl)m_Parent).Controls;
					}
				}
				// The result is cached after the first successful lookup, so setting Parent later
				// does not change the collection returned.
				return m_ParentControls;
			}
		}
		Control.ControlCollection m_ParentControls;
		#endregion
		
		#region Element m_Config
		/// <summary>
		/// The connection configuration is stored as xml string
		/// </summary>
		string m_Config;
		/// <summary>
		/// The connection configuration is stored as xml string
		/// </summary>
		[Browsable(false)]
		public string Config
		{
			get { return m_Config; }
			set { m_Config = value; }
		}
		#endregion

		#region Element m_AutoAddedServers
		/// <summary>
		/// These Urls are automatically connected if connector is initialized.
		/// </summary>
		string[] m_AutoAddedServers = new string[0];
		/// <summary>
		/// These Urls are automatically connected if connector is initialized.
		/// </summary>
		[Browsable(false)]
		public string[] AutoAddedServers
		{
			get { return m_AutoAddedServers; }
			set { m_AutoAddedServers = value; }
		}
		#endregion

		#region Element m_ClientAceConfiguration
		/// <summary>
		/// If property value changed GUI configuration powered by a editor is shown.
		/// </summary>
		[Category("Configurations")]
		[Editor(typeof(ConfigurationEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("Opens the configuration dialog.")]
		public object ClientAceConfiguration
		{
			get { return m_ConfigurationHint; }
			// The setter is empty on purpose: the designer needs a writable property to open the
			// editor, and the getter always returns the hint text.
			set { } // stub only for designer
		}
		#endregion
	
		#region Element m_Triggers
		/// <summary>
		/// Stores each Trigger that has been configured in the Configuration dialog.
		/// </summary>
		private ArrayList m_Triggers = new ArrayList();
		#endregion

		#region Event Handler for triggers
		/// <summary>
		/// Event handler for all triggers okay if it does not match the trigger type.
		/// </summary>
		private EventHandler triggerValueChanged;
		/// <summary>
		/// Event handler for all triggers okay if it does not match the trigger type.
		/// </summary>
		KeyEventHandler triggerKeyHandler;
		/// <summary>
		/// Event handler for all triggers okay if it does not match the trigger type.
		/// </summary>
		MouseEventHandler triggerMouseHandler;
		#endregion

		#region Element m_DefaultUpdateRate
		/// <summary>
		/// In milliseconds; used as the group update rate when no rate is configured.
		/// </summary>
		int m_DefaultUpdateRate = 1000;
		/// <summary>
		/// The default update rate is used as group request frequency if no configuration is made in the configuration dialog.
		/// </summary>
		[Category("Configurations")]
		[Browsable(true)]
		[Description("The default update rate [ms].")]
		public int DefaultUpdateRate
		{
			get { return m_DefaultUpdateRate; }
			set { m_DefaultUpdateRate = value; }
		}
		#endregion

		#region Element m_ShowTimestampInTooltip
		bool m_ShowTimestampInTooltip = false;
		/// <summary>
		/// Shows the timestamp of the data value change in the tool tip.
		/// </summary>
		[Category("Configurations")]
		[Browsable(true)]
		[Description("Show the timestamp of the OPC value in the tooltip.")]
		public bool ShowTimestampInTooltip
		{
			get { return m_ShowTimestampInTooltip; }
			set { m_ShowTimestampInTooltip = value; }
		}
		#endregion

		#region Element m_BackColorQualityBad
		Color m_BackColorQualityBad = Color.Red;
		/// <summary>
		/// This color is used to color the ui control if the quality of the OPC item data is bad. 
		/// </summary>
		[Category("Configurations")]
		[Browsable(true)]
		[Description("Back color of the connected control if quality of the OPC value is bad.")]
		public Color BackColorQualityBad
		{
			get { return m_BackColorQualityBad; }
			set { m_BackColorQualityBad = value; }
		}
		#endregion

		#region Element m_BackColorError
		Color m_BackColorError = Color.Red;
		/// <summary>
		/// This color is used to color the ui control if an error occurs. 
		/// </summary>
		[Category("Configurations")]
		[Browsable(true)]
		[Description("Back color of the connected control in error cases.")]
		public Color BackColorError
		{
			get { return m_BackColorError; }
			set { m_BackColorError = value; }
		}
		#endregion

		#region Element m_Servers
		/// <summary>
		/// All servers, that are connected with bindings to ui controls.
		/// </summary>
		Hashtable m_Servers = new Hashtable();
		#endregion

		#region Element m_SubscriptionsServer
		/// <summary>
		/// All subscriptions of the form <ClientSubscription,DaServerMgt>.
		/// </summary>
		Hashtable m_SubscriptionsServer = new Hashtable();
		#endregion

		#region Element m_SubscriptionsClient
		/// <summary>
		/// All subscriptions of the form <ClientSubscription,ServerSubscription>.
		/// </summary>
		Hashtable m_SubscriptionsClient = new Hashtable();
		#endregion

		#region Element m_ControlNames
		/// <summary>
		/// All controls of the form <ControlName,UiControl>.
		/// </summary>
		Hashtable m_ControlNames = new Hashtable();
		#endregion

		#region Element m_ControlColors
		/// <summary>
		/// All backcolors of the form <UiControl,Color>.
		/// </summary>
		Hashtable m_ControlColors = new Hashtable();
		#endregion

		#region Element m_ToolTips
		/// <summary>
		/// All tooltips of the form <UiControl,TooltipWrapper>.
		/// </summary>
		Hashtable m_ToolTips = new Hashtable();
		#endregion

		#region Element m_Connections
		/// <summary>
		/// All connections tuples.
		/// </summary>
		Connections m_Connections = new Connections();
		#endregion

		#region Element m_InitialWrite
		/// <summary>
		/// Controls which must not be written initially on first write after connected - a kind of startup protection to just avoid invalid data transfer.
		/// </summary>
		ArrayList m_InitialWrite = new ArrayList();
		#endregion

		#region Element m_Serializer
		/// <summary>
		/// The serializer.
		/// </summary>
		ConnectionSerializer m_Serializer = new ConnectionSerializer();
		#endregion

		#region Element m_Validator
		/// <summary>
		/// The validator validates that each deserialized connection is valid.
		/// Beside the validation the validator delivers required properties not yet delivered by configuration or deserialization.
		/// </summary>
		ConnectionValidator m_Validator = new ConnectionValidator();
		#endregion

		#region Element m_DisabledOnFocus
		/// <summary>
		/// If control has focus and is disabled on focus, no datachange is written to this control.
		/// </summary>
		readonly ArrayList m_DisabledOnFocus = new ArrayList();
		#endregion

		#region Element m_AsyncCallbacks
		/// <summary>
		/// Async Callback for updates
		/// </summary>
		readonly ArrayList m_AsyncCallbacks = new ArrayList(16);
		#endregion
		#region Element m_connected
		bool m_Connected = false;
		#endregion

		#region delegate CallbackDelegate
		private delegate void CallbackDelegate(
			int clientSubscription,
			bool allQualitiesGood,
			bool noErrors,
			ItemValueCallback[] items);

		readonly CallbackDelegate m_CallbackDelegate;

		#endregion

		#region Element m_SubscriptionCount
		/// <summary>
		/// Key for m_SubscriptionsServer and m_SubscriptionsClient and the client handle passed to
		/// Subscribe; it rises by one for each subscribed group.
		/// </summary>
		int m_SubscriptionCount = 0;
		#endregion

		#region Constructor
		public ClientAceDA_Junction()
		{
			// Controls of these types are treated as user-editable, so values arriving while they
			// are focused can be held back.
			m_DisabledOnFocus.Add(typeof(TextBox));
			m_DisabledOnFocus.Add(typeof(DateTimePicker));
			m_DisabledOnFocus.Add(typeof(ComboBox));
			m_DisabledOnFocus.Add(typeof(TrackBar));
			m_DisabledOnFocus.Add(typeof(ProgressBar));
			m_DisabledOnFocus.Add(typeof(RichTextBox));

			triggerValueChanged = new EventHandler(OnTriggerEvent);
			triggerKeyHandler = new KeyEventHandler(OnKeyEvent);
			triggerMouseHandler = new MouseEventHandler(OnMouseEvent);

			// The delegate is created once and reused for every BeginInvoke from
			// server_DataChanged.
			m_CallbackDelegate = new CallbackDelegate(CallbackMethod);
		}
		#endregion

		#region IDisposable Members
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            try
            {
                // Servers are disconnected before base disposal; an exception from either is
                // traced and not rethrown.
                DisconnectAllServers();
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                CustomTrace.GetInstance().TraceCode(
                    CustomTrace.OpcConnector,
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "Connector::Dispose",
                    "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                    new object[] 
                    {
                        ex.GetType().Name,
                        ex.Message,
                        ex.StackTrace,
                        ex.InnerException == null ? "" : ex.InnerException.GetType().Name ,
                        ex.InnerException == null ? "" : ex.InnerException.Message,
                        ex.InnerException == null ? "" : ex.InnerException.StackTrace
                    }
                    );
            }
		}

		#endregion

		#region ISupportInitialize Members

		/// <summary>
		/// Signals the object that initialization is starting.
		/// </summary>
		public void BeginInit()
		{
		}

		/// <summary>
		/// Signals the object that initialization is complete.
		/// </summary>
		public void EndInit()
		{
            try
            {
                if (!DesignMode)
                {
                    // m_Connected makes a second EndInit, also through ReconnectAllServers, do
                    // nothing until DisconnectAllServers clears the flag.
                    if (m_Connected || m_Parent == null)
                        return;

                    // A Form parent disconnects on Closing, a UserControl parent on Disposed;
                    // other parent types register no disconnect handler.
                    if (m_Parent.GetType() == typeof(Form) ||
                        m_Parent.GetType().BaseType == typeof(Form) ||
                        m_Parent.GetType().BaseType.BaseType == typeof(Form) ||
                        m_Parent.GetType().BaseType.BaseType.BaseType == typeof(Form))
                        ((Form)Parent).Closing += new CancelEventHandler(Connector_Closing);
                    else if (m_Parent.GetType().BaseType == typeof(UserControl) ||
                        m_Parent.GetType().BaseType.BaseType == typeof(UserControl) ||
                        m_Parent.GetType().BaseType.BaseType.BaseType == typeof(UserControl) ||
                        m_Parent.GetType().BaseType.BaseType.BaseType.BaseType == typeof(UserControl))

                        ((UserControl)Parent).Disposed += new EventHandler(DAConnector_Disposed);

                    string controlName;
                    // Nesting is mapped before Deserialize, because connections and triggers find
                    // their controls by path in m_ControlNames.
                    foreach (Control childControl in ParentControls)
                    {
                        GetUniqueControlName(out controlName, childControl);
                        // The trailing slash from GetUniqueControlName is removed, so keys look
                        // like "panel1/textBox1". A duplicate key throws, and that aborts the
                        // whole EndInit.
                        m_ControlNames.Add(controlName.Substring(0, controlName.Length - 1), childControl);
                        m_ControlColors.Add(childControl, childControl.BackColor);
                        GetSubControls(childControl);
                    }

                    // Servers are started only when the configuration loads and every referenced
                    // control and trigger exists; otherwise the connector stays unconnected.
                    if (!Deserialize())
                        return;

                    // init servers
                    InitServers();
                    InitWriteConnections();
                    // Data changes come on a server thread and are marshalled to the parent, so its
                    // handle is made here, on the UI thread, before the first subscription.
                    IntPtr parentHandle = ((Control)m_Parent).Handle;
                    InitReadConnections();

                    m_Connected = true;
                }
            }
            catch (Exception ex)
            {
                CustomTrace.GetInstance().TraceCode(
                    CustomTrace.OpcConnector,
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "Connector::EndInit",
                    "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                    new object[] 
                    {
                        ex.GetType().Name,
                        ex.Message,
                        ex.StackTrace,
                        ex.InnerException == null ? "" : ex.InnerException.GetType().Name ,
                        ex.InnerException == null ? "" : ex.InnerException.Message,
                        ex.InnerException == null ? "" : ex.InnerException.StackTrace
                    }
                    );
            }
		}
		#endregion

		#region Deserialization, validation and initial evaluation
		/// <summary>
		/// It is a lot of evaluation before the connections with underlying servers, controls and triggers can be established.
		/// 1) Deserialize connections (validation is done for each connection)
		///		1.1) Cleanup connections - remove not valid ones without any controls or trigger, remove not active
		///		1.2) Process not active connections 
		///		1.3) active connections must have controls
		///		1.4) triggers must have control 
		/// 2) Initialize Servers (this also does proceed the aggregation of calls to the same server - method/url)
		/// 3) Initialize Write Calls
		/// 4) Initialize Read Calls
		/// </summary>
		bool Deserialize()
		{
			try
			{
				m_Connections = m_Serializer.Deserialize(Config);

				// 1.1) Remove not valid connections
				if (m_Connections.Count == 0)
					return false;

				ArrayList listToRemove = new ArrayList();
				bool controlOrTriggerMissing = false;
				List<String> errors = new List<string>();
				foreach (Connection deserializedConnection in m_Connections)
				{
					// Inactive or invalid connections are collected and removed after the loop,
					// because the collection cannot change while it is enumerated.
					if (!deserializedConnection.IsActive || !m_Validator.ValidateDeserializedConnection(deserializedConnection))
					{
						listToRemove.Add(deserializedConnection);
						continue;
					}

					// 1.4) control and trigger check - report connections without required controls or triggers
					// ignore setting property validation because this situation here is a deserialize issue
					if (m_ControlNames[deserializedConnection.ControlName] == null)
					{
						controlOrTriggerMissing = true;
						errors.Add(m_ControlMissing + ": " + deserializedConnection.ItemName + " <-> " + deserializedConnection.ControlName);
					}

					deserializedConnection.Control = (Control)m_ControlNames[deserializedConnection.ControlName];

					// as deserializing is done manually the PropertyInfo type must be resolved synthetic and separated parts must be split
					string[] splittedProperties = deserializedConnection.PropertyName.Split('/');
					if (deserializedConnection.Control != null)
					{
						Type type = deserializedConnection.Control.GetType();
						PropertyInfo info = null;
						for (int i = 0; i < splittedProperties.Length; i++)
						{
							info = type.GetProperty(splittedProperties[i]);
							type = info.PropertyType;
						}

						deserializedConnection.PropertyInfo = info;
					}


					// validate trigger
					foreach (Trigger trigger in deserializedConnection.Triggers)
					{
						trigger.Control = (Control)m_ControlNames[trigger.ControlName];
						if (trigger.Control == null)
						{
							controlOrTriggerMissing = true;
							errors.Add(m_TriggerMissing + ": " + deserializedConnection.ItemName + " <-> " + deserializedConnection.ControlName + " -> " + trigger.ControlName);
						}
						// EventInfo stays null when the control has no event with that name.
						if (trigger.Control != null)
							trigger.EventInfo = trigger.Control.GetType().GetEvent(trigger.Event);
					}
				}

				foreach (Connection deserializedConnection in listToRemove)
					m_Connections.Remove(deserializedConnection);

				if (controlOrTriggerMissing == true)
				{
					string name = "";
					Control parentControl = (Control)Parent;
					if (parentControl != null)
						name = parentControl.GetType().ToString();
					string controlname = "";
					try { controlname = GetControlName(); }
					catch (Exception ex) 
					{
                        CustomTrace.GetInstance().TraceCode(
                            CustomTrace.OpcConnector,
                            System.Diagnostics.TraceEventType.Error,
                            0,
                            "Connector::Deserialize",
                            "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                            new object[] 
                        {
                            ex.GetType().Name,
                            ex.Message,
                            ex.StackTrace,
                            ex.InnerException == null ? "" : ex.InnerException.GetType().Name ,
                            ex.InnerException == null ? "" : ex.InnerException.Message,
                            ex.InnerException == null ? "" : ex.InnerException.StackTrace
                        }
                            );
					}
					string errs = "";
					// At most five errors are listed in the message box; any more are summed up in
					// one extra line.
					for (int i = 0; i < Math.Min(errors.Count,5); i++)
						errs += errors[i] + "\n";
					if(errors.Count>5)
						errs += "\n" + m_FurtherErrorsInConfiguration +"\n";

					MessageBox.Show(m_NoValidConfiguration + 
						"\n\nIn form: "+name+(controlname == "" ? "" : "\nIn control: "+controlname)+"\n\n" + 
						errs
						, typeof(ClientAceDA_Junction).ToString());
					return false;
				}
			}
			catch (Exception ex)
			{
                CustomTrace.GetInstance().TraceCode(
                    CustomTrace.OpcConnector,
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "Connector::Deserialize",
                    "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                    new object[] 
                        {
                            ex.GetType().Name,
                            ex.Message,
                            ex.StackTrace,
                            ex.InnerException == null ? "" : ex.InnerException.GetType().Name ,
                            ex.InnerException == null ? "" : ex.InnerException.Message,
                            ex.InnerException == null ? "" : ex.InnerException.StackTrace
                        }
                    );
				MessageBox.Show(m_NoValidConfiguration, typeof(ClientAceDA_Junction).ToString());
				return false;
			}

			return true;
		}

		/// <summary>
		/// This is just a hack because the Connector has no access to its parent control if placed on the form - but you need the field name
		/// (and sometimes this even may not work).
		/// </summary>
		string GetControlName()
		{
			// Finds the connector's own field name by scanning the parent's non-public instance
			// fields for this instance; returns an empty string when none is found.
			FieldInfo[] f = Parent.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
			foreach (FieldInfo fi in f)
			{
				Object o = fi.GetValue(Parent);
				if (o != null)
				{
					if (o.Equals(this))
					{
						return fi.Name;
					}
				}
			}
			return "";
		}

		void InitServers()
		{
			// initialize needed server from connections
			ArrayList serverUrls = new ArrayList();
			foreach (Connection connection in m_Connections)
			{
				bool connectFailed = false;

				// Connections to the same server share one DaServerMgt; a server whose connect
				// failed is still recorded here, so it is not tried again.
				if (serverUrls.Contains(connection.Server))
					continue;

				DaServerMgt server = new DaServerMgt();
				ConnectInfo connectInfo = new ConnectInfo();
				connectInfo.RetryAfterConnectionError = true;
				connectInfo.RetryInitialConnection = true;
				// An empty LocalId is used at startup, whereas the reconnect paths pass "en".
				connectInfo.LocalId = "";
				connectInfo.SecurityPolicyUri = connection.Server.SecurityPolicyUri;
				connectInfo.MessageSecurityMode = connection.Server.MessageSecurityMode;
				connectInfo.ServerCertificate = connection.Server.ServerCertificate;
				connectInfo.ClientCertificate = connection.Server.ClientCertificate;
				connectInfo.ClientPrivateKey = connection.Server.ClientPrivateKey;
				connectInfo.CertificateStoreLocation = connection.Server.CertificateStoreLocation;
				connectInfo.CertificateStoreName = connection.Server.CertificateStoreName;
				connectInfo.UserIdentity = connection.Server.UserIdentity;
				try
				{
					// The Connect call always gets client handle 1 on every path.
					connect(server, connection.Server.Url, 1, ref connectInfo, out connectFailed);
				}
				catch (OPCException)
				{
					connectFailed = true;
					MessageBox.Show(connection.Server + " was not accepted as valid OPC server url.", "ClientAceDA_Junction", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				if(!connectFailed)
					m_Servers.Add(connection.Server, server);
				serverUrls.Add(connection.Server);
			}
		}

		void InitWriteConnections()
		{
			for (int i = 0; i < m_Connections.Count; i++)
			{
				Connection connection = m_Connections[i];

				if (connection.Direction != Direction.WRITE && connection.Direction != Direction.READWRITE)
					continue;

				foreach (Trigger trigger in connection.Triggers)
				{
					string[] splittedProperties = connection.PropertyName.Split('/');
					Type type = connection.Control.GetType();
					object o = connection.Control;
					// Follows the property path up to the next-to-last segment; the last segment
					// is read later through PropertyInfo against this object.
					for (int j = 0; j < splittedProperties.Length; j++)
					{
						PropertyInfo info = type.GetProperty(splittedProperties[j]);
						if (j >= splittedProperties.Length - 1)
							break;
						o = info.GetValue(o, null);
						type = o.GetType();
					}
					connection.ReflectionReadObject = o;

					bool addTrigger = true;
					// One handler per control and event pair, even when several connections share
					// the trigger; otherwise each write would run once for every duplicate.
					foreach (Trigger alreadyAddedTrigger in m_Triggers)
						if (alreadyAddedTrigger.Control == trigger.Control && alreadyAddedTrigger.EventInfo == trigger.EventInfo)
						{ addTrigger = false; break; }
					if (addTrigger == true && trigger.Control != null)
					{
						// Only KeyEventHandler, EventHandler and MouseEventHandler events are
						// hooked; any other delegate type is still added to m_Triggers but is
						// never wired.
						if (trigger.EventInfo.EventHandlerType == typeof(KeyEventHandler))
							trigger.EventInfo.AddEventHandler(trigger.Control, triggerKeyHandler);
						else if (trigger.EventInfo.EventHandlerType == typeof(EventHandler))
							trigger.EventInfo.AddEventHandler(trigger.Control, triggerValueChanged);
						else if (trigger.EventInfo.EventHandlerType == typeof(MouseEventHandler))
							trigger.EventInfo.AddEventHandler(trigger.Control, triggerMouseHandler);
						m_Triggers.Add(trigger);
					}
				}
			}
		}

		/// <summary>
		/// Unfortunately, you can only transfer full datasets from OPC server to UI. The <see cref="server_DataChanged"></see> method is more a
		/// callback method that the server uses to inform the connector about data changes. This datasets are aggregated to groups grouped by the
		/// configured updaterate. The you can get your big dataset from whole update range.
		/// </summary>
		void InitReadConnections()
		{
			// at first im going to to check the update rate from all groups with read and readwrite connections
			ICollection urlKeys = m_Servers.Keys;

			foreach (OpcUrl opcUrl in urlKeys) // --> for each server
			{
                bool groupComplete = false;
				DaServerMgt server = m_Servers[opcUrl] as DaServerMgt;
				if (server == null)
					continue;

				Connections connections = new Connections();

				foreach (Connection connection in m_Connections)
				{
					// The READWRITE test is not limited to this server; the CompareTo check inside
					// the loop filters those entries out again.
					if ((connection.Server.CompareTo(opcUrl) == 0 && connection.Direction == Direction.READ) ||
						connection.Direction == Direction.READWRITE)
						connections.Add(connection);
				}
				// Sorting by update rate puts equal rates next to each other, so each run of the
				// same rate becomes one subscription.
				connections.Sort(new UpdateRateComparer());

				ArrayList items = new ArrayList();
				for (int i = 0; i < connections.Count; i++) // --> for each unique update rate and within one update rate for each connection
				{
                    groupComplete = false;
					Connection connection = connections[i];
					if (connection.Server.CompareTo(opcUrl) != 0)
					{
						continue;
					}

					ClientHandle clientHandle = new ClientHandle();
					clientHandle.Control = connection.Control;
					clientHandle.PropertyData = connection.Property;
					clientHandle.DisabledOnFocus = connection.DisableDataChangeOnFocus;


					// as deserializing is done manually the PropertyInfo type must be resolved synthetic and separated parts must be split
					string[] splittedProperties = connection.PropertyName.Split('/');
					Type type = clientHandle.Control.GetType();
					object o = clientHandle.Control;
					for (int k = 0; k < splittedProperties.Length; k++)
					{
						PropertyInfo info = type.GetProperty(splittedProperties[k]);
						if (k >= splittedProperties.Length - 1)
							break;
						o = info.GetValue(o, null);
						type = o.GetType();
					}
					clientHandle.Writer = o;

					// A Writer that is null after walking the path means no target object exists;
					// the thrown exception aborts EndInit, which traces it.
					if ((clientHandle.Control == null) ||
						(clientHandle.Writer == null))
					{
						throw (new ApplicationException());
					}

					ToolTipWrapper toolTipWrapper = (ToolTipWrapper)m_ToolTips[clientHandle.Control];
					if (toolTipWrapper == null)
					{
						ToolTip toolTip = new ToolTip();
						toolTip.AutoPopDelay = 8000;
						toolTip.InitialDelay = 10;
						toolTip.ReshowDelay = 10;
						toolTip.ShowAlways = true;
						toolTip.SetToolTip(clientHandle.Control, "no datachange received");

						toolTipWrapper = new ToolTipWrapper();
						toolTipWrapper.toolTip = toolTip;
						toolTipWrapper.AddToolTipSource(clientHandle.PropertyData.PropertyName, "no datachange received");
						// toolTipIndex is this property's position inside the control's shared
						// tooltip wrapper.
						clientHandle.toolTipIndex = toolTipWrapper.toolTipCount - 1;
						m_ToolTips.Add(clientHandle.Control, toolTipWrapper);
					}
					else
					{
						toolTipWrapper.AddToolTipSource(clientHandle.PropertyData.PropertyName, "no datachange received");
						clientHandle.toolTipIndex = toolTipWrapper.toolTipCount - 1;
					}

					// create item
					ItemIdentifier itemID = new ItemIdentifier(connection.ItemName, connection.ItemPath);
					// String targets leave DataType unset so the server delivers its native type
					// and CallbackMethod formats it; other targets request the property's own
					// type.
					if (connection.PropertyInfo.PropertyType != typeof(string))
						itemID.DataType = connection.PropertyInfo.PropertyType;
					itemID.ClientHandle = clientHandle;
				
					items.Add(itemID);

					// A group is closed at the last item, or when the next connection has a
					// different rate or server. Example: rates 500, 500, 1000 give two
					// subscriptions of two items and one item.
					if (i == connections.Count - 1 || connections[i].UpdateRate != connections[i + 1].UpdateRate || !connections[i].Server.Equals(connections[i + 1].Server))
						groupComplete = true; // last property which must be synchronized as well
					
					if (groupComplete == true)
					{
						// transform array to ItemID[]
						ItemIdentifier[] itemIDs = (ItemIdentifier[])items.ToArray(typeof(ItemIdentifier));

						if (itemIDs.Length > 0)
						{
							// The handler is added once for each subscription, so a server with
							// several groups raises server_DataChanged more than once per change.
							server.DataChanged += new DaServerMgt.DataChangedEventHandler(server_DataChanged);
							server.Subscribe(m_SubscriptionCount, true, connection.UpdateRate, out _, 0.0f, ref itemIDs, out int serverSubscription);

                            // Report back any read access errors on the ui controls
                            foreach (ItemIdentifier itemIdentifier in itemIDs)
                            {
                                // Items the server rejects are shown at once with the error colour
                                // and tooltip text, because no data change will arrive for them.
                                if (!itemIdentifier.ResultID.Succeeded)
                                {
                                    ClientHandle callBackClientHandle = (ClientHandle)itemIdentifier.ClientHandle;
                                    string errorMessage = "Item Error - " + itemIdentifier.ResultID.Description;
                                    // error
                                    callBackClientHandle.Control.BackColor = m_BackColorError;
                                    ToolTipWrapper toolTipWrapper2 = (ToolTipWrapper)m_ToolTips[callBackClientHandle.Control];
                                    ToolTip toolTip = toolTipWrapper2.toolTip;
                                    toolTipWrapper2.SetNewValue(callBackClientHandle.toolTipIndex, errorMessage);
                                    toolTip.SetToolTip(callBackClientHandle.Control, toolTipWrapper2.ToolTipToString());
                                }
                            }

							m_SubscriptionsServer.Add(m_SubscriptionCount, server);
							m_SubscriptionsClient.Add(m_SubscriptionCount, serverSubscription);
							m_SubscriptionCount++;
						}

						// The buffer is emptied after each group so the next rate starts with no
						// items.
						items.Clear();
					}
				}
			}
		}
		
		/// <summary>
		/// Disconnects all OPC servers at disposing the connector.
		/// </summary>
		public void DisconnectAllServers()
		{
			try
			{
				foreach (DaServerMgt server in m_Servers.Values)
				{
					if (server.IsConnected)
					// disconnect server
						server.Disconnect();
				}
			}
			catch (Exception ex)
			{
                CustomTrace.GetInstance().TraceCode(
                    CustomTrace.OpcConnector,
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "Connector::DisconnectAllServers",
                    "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                    new object[] 
                        {
                            ex.GetType().Name,
                            ex.Message,
                            ex.StackTrace,
                            ex.InnerException == null ? "" : ex.InnerException.GetType().Name ,
                            ex.InnerException == null ? "" : ex.InnerException.Message,
                            ex.InnerException == null ? "" : ex.InnerException.StackTrace
                        }
                    );
			}
			finally
			{
				// Lookup tables are emptied even when a disconnect throws, so a later EndInit can
				// rebuild them without duplicate-key failures; triggers and connections are not
				// cleared. Controls get their own colours back, so that EndInit records those and
				// not an error colour, and the tooltips are released, as EndInit makes them anew.
				if (m_Servers != null)
					m_Servers.Clear();
				if (m_ControlNames != null)
					m_ControlNames.Clear();
				if (m_SubscriptionsServer != null)
					m_SubscriptionsServer.Clear();
				if (m_SubscriptionsClient != null)
					m_SubscriptionsClient.Clear();
				if (m_ControlColors != null)
				{
					foreach (DictionaryEntry controlColor in m_ControlColors)
						((Control)controlColor.Key).BackColor = (Color)controlColor.Value;
					m_ControlColors.Clear();
				}
				if (m_ToolTips != null)
				{
					foreach (ToolTipWrapper toolTipWrapper in m_ToolTips.Values)
						toolTipWrapper.toolTip.Dispose();
					m_ToolTips.Clear();
				}

				m_Connected = false;
			}
		}

		/// <summary>
		/// Form closing requests disconnection from all servers.
		/// </summary>
		private void Connector_Closing(object sender, CancelEventArgs e)
		{
			DisconnectAllServers();
		}

		/// <summary>
		/// Control of form closing requests disconnection from all servers.
		/// </summary>
		private void DAConnector_Disposed(object sender, EventArgs e)
		{
			DisconnectAllServers();
		}

		/// <summary>
		/// Initializes server connections again after disconnect.
		/// </summary>
		public void ReconnectAllServers()
		{
			// Runs the full initialisation again; this works only after DisconnectAllServers has
			// reset m_Connected and cleared the tables.
			EndInit();
		}
		#endregion

		#region Write Events UI-to-OPC
		/// <summary>
		/// Each trigger events (besides key events and mouse events) of type EventHandler must allow a write to the OPC server.
		/// </summary>
		void OnTriggerEvent(object sender, EventArgs e)
		{
			// find all connections with trigger of the corresponding control and event
			Connections connections = GetConnectionsForTrigger((Control)sender);
			// sort the connections by url to minimize the calls to servers
			connections.Sort(new UrlComparer());

			DaServerMgt serverAssociated = null;
			DaServerMgt serverAssociatedLast = null;

			ArrayList writeJobs = new ArrayList();

			for (int i = 0; i < connections.Count; i++)
			{
				bool connectFailed;
				Connection connection = connections[i];
				serverAssociated = m_Servers[connection.Server] as DaServerMgt;
				if (serverAssociated == null)
					continue;

				// reconnect if found as disconnected
				if (!serverAssociated.IsConnected)
				{
					ConnectInfo connectInfo = new ConnectInfo();
					connectInfo.RetryAfterConnectionError = true;
					connectInfo.RetryInitialConnection = true;
					connectInfo.LocalId = "en";
					connectInfo.SecurityPolicyUri = connection.Server.SecurityPolicyUri;
					connectInfo.MessageSecurityMode = connection.Server.MessageSecurityMode;
					connectInfo.ServerCertificate = connection.Server.ServerCertificate;
					connectInfo.ClientCertificate = connection.Server.ClientCertificate;
					connectInfo.ClientPrivateKey = connection.Server.ClientPrivateKey;
					connectInfo.CertificateStoreLocation = connection.Server.CertificateStoreLocation;
					connectInfo.CertificateStoreName = connection.Server.CertificateStoreName;
					connectInfo.UserIdentity = connection.Server.UserIdentity;
					connect(serverAssociated, connection.Server.Url, 1, ref connectInfo, out connectFailed);
					
					// skip the connection if the server could not be reached
					if (connectFailed)
						continue;
				}

				bool triggerEventOkay = false;
				foreach (Trigger trigger in connection.Triggers)
				{
					if (trigger.Control == sender)
					{
						triggerEventOkay = true;
						break;
					}
				}
				if (triggerEventOkay)
				{
					// The current control value is read from the object reached by the path
					// resolved in InitWriteConnections.
					object value = connection.PropertyInfo.GetValue(connection.ReflectionReadObject, null);

					ItemValue itemValue = new ItemValue();
					itemValue.Value = value;
					ItemIdentifier itemIdentifier = new ItemIdentifier(connection.ItemName, connection.ItemPath);

					// Consecutive connections to the same server go into the last job. This relies
					// on the earlier sort; an unsorted list would split writes into more jobs.
					if (serverAssociated == serverAssociatedLast) // more then one data click in row, aggregate to one call
					{
						ServerWriteJob loadedJob = writeJobs[writeJobs.Count - 1] as ServerWriteJob;
						loadedJob.Values.Add(itemValue);
						loadedJob.ItemIds.Add(itemIdentifier);
					}
					else // create own call
					{
						ServerWriteJob newJob = new ServerWriteJob();

						newJob.Values.Add(itemValue);
						newJob.ItemIds.Add(itemIdentifier);
						newJob.Server = serverAssociated;

						writeJobs.Add(newJob);
					}
					serverAssociatedLast = serverAssociated;
				}
			}

			foreach (object writeJob in writeJobs)
			{
				ServerWriteJob serverWriteJob = writeJob as ServerWriteJob;
				ItemIdentifier[] iids = (ItemIdentifier[])serverWriteJob.ItemIds.ToArray(typeof(ItemIdentifier));
				ItemValue[] ivs = (ItemValue[])serverWriteJob.Values.ToArray(typeof(ItemValue));
				try
				{
					// Write fills iids with per-item results, which CheckBackColor uses to colour
					// each control.
					serverWriteJob.Server.Write(ref iids, ivs);
					CheckBackColor(iids, connections);
				}
				catch(Exception ex)
				{
                    CustomTrace.GetInstance().TraceCode(
                        CustomTrace.OpcConnector,
                        System.Diagnostics.TraceEventType.Error,
                        0,
                        "Connector::OnTriggerEvent",
                        "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                        new object[] 
                        {
                            ex.GetType().Name,
                            ex.Message,
                            ex.StackTrace,
                            ex.InnerException == null ? "" : ex.InnerException.GetType().Name ,
                            ex.InnerException == null ? "" : ex.InnerException.Message,
                            ex.InnerException == null ? "" : ex.InnerException.StackTrace
                        }
                        );
					((Control)sender).BackColor = m_BackColorError;
				}
			}
		}

		/// <summary>
		/// Each key events must allow a write to the OPC server.
		/// </summary>
		void OnKeyEvent(object sender, KeyEventArgs args)
		{
			// find all connections with a trigger on the control (because key event is not related to a control :-()
			Connections connections = GetConnectionsForTrigger((Control)sender);
			foreach (Connection connection in connections)
			{
				foreach (Trigger trigger in connection.Triggers)
				{
					if (trigger.Condition != null)
					{
						// A condition of "<All Keys>" fires on every key; otherwise it must be a
						// Keys value equal to KeyData, modifiers included.
						if (trigger.Condition.ToString() == "<All Keys>" ||
							(trigger.Condition.GetType() == typeof(Keys) && (Keys)trigger.Condition == args.KeyData))
						{
							HandleWriteEvent(sender);
							// The method returns after the first matching trigger, so one key
							// press causes at most one write pass.
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each mouse events must allow a write to the OPC server.
		/// </summary>
		void OnMouseEvent(object sender, MouseEventArgs args)
		{
			// Mouse triggers have no condition; every event raised on the wired control writes.
			HandleWriteEvent(sender);
		}

		/// <summary>
		/// Event handling for Key, Mouse and Value event of trigger.
		/// </summary>
		/// <param name="sender"></param>
		void HandleWriteEvent(object sender)
		{
			// Unlike OnTriggerEvent, this writes every write connection with a trigger on the
			// sender, one Write call per connection with no grouping by server.
			Connections connections = GetConnectionsForTrigger((Control)sender);
			foreach (Connection connection in connections)
			{
				DaServerMgt server = (DaServerMgt)m_Servers[connection.Server];
				if (server == null)
					continue;
				if (!server.IsConnected)
				{
					ConnectInfo connectInfo = new ConnectInfo();
					connectInfo.RetryAfterConnectionError = true;
					connectInfo.RetryInitialConnection = true;
					connectInfo.LocalId = "en";
					connectInfo.SecurityPolicyUri = connection.Server.SecurityPolicyUri;
					connectInfo.MessageSecurityMode = connection.Server.MessageSecurityMode;
					connectInfo.ServerCertificate = connection.Server.ServerCertificate;
					connectInfo.ClientCertificate = connection.Server.ClientCertificate;
					connectInfo.ClientPrivateKey = connection.Server.ClientPrivateKey;
					connectInfo.CertificateStoreLocation = connection.Server.CertificateStoreLocation;
					connectInfo.CertificateStoreName = connection.Server.CertificateStoreName;
					connectInfo.UserIdentity = connection.Server.UserIdentity;
					// The result of the reconnect is ignored here, so the write is tried even when
					// the reconnect failed and then falls into the catch.
					connect(server, connection.Server.Url, 1, ref connectInfo, out bool connectFailed);
				}
				ArrayList values = new ArrayList();
				ArrayList itemIDs = new ArrayList();

				object o = connection.PropertyInfo.GetValue(connection.ReflectionReadObject, null);

				ItemValue value = new ItemValue();
				value.Value = o;
				values.Add(value);
				ItemIdentifier itemID = new ItemIdentifier(connection.ItemName, connection.ItemPath);
				itemIDs.Add(itemID);

				ItemIdentifier[] iids = (ItemIdentifier[])itemIDs.ToArray(typeof(ItemIdentifier));
				ItemValue[] ivs = (ItemValue[])values.ToArray(typeof(ItemValue));
				try
				{
					server.Write(ref iids, ivs);
					CheckBackColor(iids, connections);
				}
				catch (Exception)
				{
					((Control)sender).BackColor = m_BackColorError;
				} 
			}
		}
		#endregion

		#region Read Event OPC-to-UI
		private void server_DataChanged(
			int clientSubscription,
			bool allQualitiesGood,
			bool noErrors,
			ItemValueCallback[] items)
		{
			try
			{
				// EndInit made the parent's window handle on the UI thread; should it be missing here,
				// reading Handle forces its creation, and BeginInvoke below needs a handle to marshal
				// onto the UI thread.
				while (!((Control)m_Parent).IsHandleCreated) 
				{
					IntPtr handle = ((Control)m_Parent).Handle;
					handle.ToInt32();
					System.Threading.Thread.Sleep(0);
				}

				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_AsyncCallbacks.SyncRoot, ref lockTaken);

					// Each data change is queued to the UI thread and its IAsyncResult is kept, so
					// that CallbackMethod can end one pending invoke per call; the list is shared
					// between the server thread and the UI thread, hence the lock.
					m_AsyncCallbacks.Add(((Control)m_Parent).BeginInvoke(
						m_CallbackDelegate,
						new object[] { clientSubscription, allQualitiesGood, noErrors, items }));
				}
				finally
				{
					if (lockTaken)
						Monitor.Exit(m_AsyncCallbacks.SyncRoot);
				}
			}
			catch (Exception ex)
			{
                CustomTrace.GetInstance().TraceCode(
                    CustomTrace.OpcConnector,
                    System.Diagnostics.TraceEventType.Error,
                    0,
                    "Connector::server_DataChanged",
                    "{0} ex.Message : {1} , ex.StackTrace : {2} , InnerException {3} InnerException.Message : {4} , InnerException.StackTrace : {5}",
                    new object[] 
                        {
                            ex.GetType().Name,
                            ex.Message,
                            ex.StackTrace,
                            ex.InnerException == null ? "" : ex.InnerException.GetType().Name ,
                            ex.InnerException == null ? "" : ex.InnerException.Message,
                            ex.InnerException == null ? "" : ex.InnerException.StackTrace
                        }
                    );
			}
		}
			 
		private void CallbackMethod(
			int clientSubscription,
			bool allQualitiesGood,
			bool noErrors,
			ItemValueCallback[] items)
		{
			IAsyncResult ar = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_AsyncCallbacks.SyncRoot, ref lockTaken);

				// Only the oldest pending result is ended here, so exactly one entry is removed
				// for each queued callback and the list does not grow while callbacks keep
				// arriving.
				if (m_AsyncCallbacks.Count > 0)
				{
					ar = m_AsyncCallbacks[0] as IAsyncResult;

					if (ar != null)
					{
						// The running call itself is not finished yet, and Mono's EndInvoke would wait for it.
						if (ar.IsCompleted)
							((Control)m_Parent).EndInvoke(ar);
						m_AsyncCallbacks.Remove(ar);
						ar = null;
					}
				}
			}
			finally
			{
				if (lockTaken)
					Monitor.Exit(m_AsyncCallbacks.SyncRoot);
			}

			// Data changes still queued when DisconnectAllServers emptied the tables are dropped.
			if (!m_Connected)
				return;

			foreach (ItemValueCallback itemValue in items)
			{
				string errorMessage = string.Empty;
				bool colorIsRed = false;

				ClientHandle callBackClientHandle = (ClientHandle)itemValue.ClientHandle;
				// A focused control that is marked disabled-on-focus takes only the first value
				// after it gains focus; later changes are skipped so that the user's typing is not
				// overwritten.
				if (callBackClientHandle.DisabledOnFocus == true && callBackClientHandle.Control.Focused == true)
				{
					if(m_InitialWrite.Contains(callBackClientHandle.Control))
						continue;

					m_InitialWrite.Add(callBackClientHandle.Control);
				}

				if (itemValue.ResultID.Succeeded)
				{
					try
					{
						if (itemValue.Value != null)
						{
							PropertyInfo info = callBackClientHandle.PropertyData.PropertyInfo;
							// String properties get arrays and DateTime values through
							// ValueToString; every other target type gets the raw value, and a
							// type mismatch falls into the catch below and colours the control.
							if (info.PropertyType == typeof(string))
							{
								// if an array is returned take the first entry for{ and last one for } - hard limit of max length 200
								if (itemValue.Value.GetType().IsArray)
								{
									string returnValue = ValueToString(itemValue.Value);
									info.SetValue(callBackClientHandle.Writer, returnValue, null);
									errorMessage = returnValue;
								}
								// special case for date and time: without a fixed format the value gets a wrong timezone shift
								else if (itemValue.Value.GetType() == typeof(DateTime))
								{
									string returnValue = ValueToString(itemValue.Value);
									info.SetValue(callBackClientHandle.Writer, returnValue, null);
									errorMessage = returnValue;
								}
								else
								{
									string returnValue = itemValue.Value.ToString();
									info.SetValue(callBackClientHandle.Writer, returnValue, null);
									errorMessage = returnValue;
								}
							}
							else
							{
								info.SetValue(callBackClientHandle.Writer, itemValue.Value, null);
								errorMessage = itemValue.Value.ToString();
							}
						}
					}
					catch (Exception)
					{
						colorIsRed = true;
						if (itemValue.Value != null &&
							callBackClientHandle.PropertyData != null &&
							callBackClientHandle.PropertyData.PropertyInfo.Name != null)
							errorMessage = "Error setting item value " + itemValue.Value + " to property " +
								callBackClientHandle.PropertyData.PropertyInfo.Name;
						else if (callBackClientHandle.PropertyData != null &&
							callBackClientHandle.PropertyData.PropertyInfo.Name != null)
							errorMessage = "Error setting item value to Property " + callBackClientHandle.PropertyData.PropertyInfo.Name;
						else
							errorMessage = "Error setting item value to Property";
					}

					// The timestamp is appended to the tooltip text whether or not a value was
					// written, so a null value still shows a timestamp when the option is on.
					if (m_ShowTimestampInTooltip)
					{
						if (errorMessage.Length == 0)
							errorMessage = itemValue.TimeStamp.ToString();
						else
							errorMessage = errorMessage + Environment.NewLine + itemValue.TimeStamp;
					}

					// Bad quality overrides a successful set: the control is coloured even though
					// the value was already written to the property.
					if (itemValue.Quality.IsGood == false)
					{
						colorIsRed = true;
						if (errorMessage.Length == 0)
							errorMessage = "Item Quality - " + itemValue.Quality;
						else
							errorMessage = errorMessage + Environment.NewLine + "Item Quality - " + itemValue.Quality;
					}

					// item quality test result
					if (colorIsRed == true)
					{
						callBackClientHandle.Control.BackColor = m_BackColorQualityBad;
					}
					else
					{
						// restore control color
						callBackClientHandle.Control.BackColor = (Color)m_ControlColors[callBackClientHandle.Control];
					}
				}
				else
				{
					// error
					errorMessage = "Item Error - " + itemValue.ResultID.Description;
					callBackClientHandle.Control.BackColor = m_BackColorError;
				}

				// Several properties of one control share a single tooltip; toolTipIndex chooses
				// this property's line, so the wrapper entry must exist from InitReadConnections.
				ToolTipWrapper toolTipWrapper = (ToolTipWrapper)m_ToolTips[callBackClientHandle.Control];
				ToolTip toolTip = toolTipWrapper.toolTip;
				toolTipWrapper.SetNewValue(callBackClientHandle.toolTipIndex, errorMessage);
				toolTip.SetToolTip(callBackClientHandle.Control, toolTipWrapper.ToolTipToString());
			}
		}

		/// <summary>
		/// Arrays become "{a|b|c}", recursing for DateTime elements. Example: a 300-character
		/// joined body is cut to its first 200 characters, then " ....}" is appended.
		/// </summary>
		static string ValueToString(object oValue)
		{
			string value;
			if (oValue.GetType().IsArray)
			{
				value = "{";
				System.Array array = (System.Array)oValue;
				for (int arrI = 0; arrI < array.Length; arrI++)
				{
					object o = array.GetValue(arrI);
					if (o.GetType() == typeof(DateTime))
						value = value + ValueToString(o);
					else
						value += array.GetValue(arrI);
					value += "|";
				}

				// remove trailing pipe
				if (value.Length > 1)
					value = value.Remove(value.Length - 1, 1);

				if (value.Length > 200)
				{
					value = value.Remove(200, value.Length - 200);
					value += " ....";
				}
				value += "}";
			}
			// the timestamp is converted to a fixed format string that is compatible with the serializer used on the client side
			else if (oValue.GetType() == typeof(DateTime))
				value = ((DateTime)oValue).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
			else
				value = oValue.ToString();
			return value;
		}

		/// <summary>
		/// Matches results to connections by item name only, so when several connections share one
		/// item, only the first match is recoloured.
		/// </summary>
		void CheckBackColor(System.Collections.Generic.IEnumerable<ItemIdentifier> itemIDs, Connections connections)
		{
			foreach (ItemIdentifier item in itemIDs)
			{
				// error
				if (!item.ResultID.Succeeded)
				{
					foreach (Connection connection in connections)
					{
						if (connection.ItemName == item.ItemName)
						{
							connection.Control.BackColor = m_BackColorError;
							break;
						}
					}
				}
				else
				{
					foreach (Connection connection in connections)
					{
						if (connection.ItemName == item.ItemName)
						{
							connection.Control.BackColor = (Color)m_ControlColors[connection.Control];
							break;
						}
					}
				}
			}
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Scans the configured form for sub controls and prepares the controller internals.
		/// </summary>
		/// <param name="control">Control that is to scan for sub controls.</param>
		void GetSubControls(Control control)
		{
			string controlName;
			foreach (Control childControl in control.Controls)
			{
				// Unnamed nested controls are skipped together with their whole subtree, because a
				// name path cannot be built for them.
				if (childControl.Name == string.Empty) continue;

				GetUniqueControlName(out controlName, childControl);
				// Names are full paths with a trailing slash, for example "panel1/textBox1/"; the
				// slash is cut off before storing. Two controls with the same path make
				// Hashtable.Add throw.
				m_ControlNames.Add(controlName.Substring(0, controlName.Length - 1), childControl);
				m_ControlColors.Add(childControl, childControl.BackColor);
				GetSubControls(childControl);
			}
		}

		/// <summary>
		/// This method determines the control path relative to control that must be handled as the parent.
		/// </summary>
		/// <param name="name">Out string path.</param>
		/// <param name="control">Control controlling all controls within.</param>
		void GetUniqueControlName(out string name, Control control)
		{
			name = string.Empty;
			// Recursion stops at the form or at a control with no parent, so controls outside the
			// parent chain still get a path.
			if (control.Parent != null && control.Parent != m_Parent)
				GetUniqueControlName(out name, control.Parent);
			name = name + control.Name + "/";
		}

		/// <summary>
		/// Returns all write connection that are controlled by the specified control.
		/// </summary>
		/// <param name="control">The control.</param>
		Connections GetWriteConnections(Control control)
		{
			Connections foundConnections = new Connections();
			foreach (Connection connection in m_Connections)
			{
				if (control == connection.Control)
					if (connection.Direction == Direction.WRITE || connection.Direction == Direction.READWRITE)
						foundConnections.Add(connection);
			}
			return foundConnections;
		}

		/// <summary>
		/// Returns all write connections that are controlled by the trigger of the given control.
		/// </summary>
		/// <param name="control">The control.</param>
		Connections GetConnectionsForTrigger(Control control)
		{
			Connections foundConnections = new Connections();

			foreach (Connection connection in m_Connections)
				foreach(Trigger trigger in connection.Triggers)
					if (control == trigger.Control)
						if (!foundConnections.Contains(connection) && (connection.Direction == Direction.WRITE || connection.Direction == Direction.READWRITE))
							foundConnections.Add(connection);
			return foundConnections;
		}

		/// <summary>
		/// Pefroms a connection to an OPC server with fully initilized DaServerMgt instance,but disconnected, an url and a connect info structure where certificate (if needed) may be added.
		/// </summary>
		/// <param name="server">The server instance.</param>
		/// <param name="url">The url for connection.</param>
		/// <param name="clientHandle">The client handle for connection use.</param>
		/// <param name="connectInfo">The connection info.</param>
		/// <param name="connectFailed">Out variable indicating if connection failed.</param>
		private void connect(DaServerMgt server, string url, int clientHandle, ref ConnectInfo connectInfo, out bool connectFailed)
		{
			connectFailed = false;
			bool endConnect = false;
			// Certificate handling runs only for a non-empty security policy other than None;
			// unsecured connections go straight to the login and Connect steps.
			if (
				connectInfo.SecurityPolicyUri != null &&
				connectInfo.SecurityPolicyUri.Length > 0 &&
				connectInfo.SecurityPolicyUri != "http://opcfoundation.org/UA/SecurityPolicy#None"
				)
			{
				connectInfo.CertificateStoreLocation = CertificateConfiguration.CertificateStoreLocation;
				connectInfo.CertificateStoreName = CertificateConfiguration.CertificateStoreName;

				OpcServerEnum enumerate = new OpcServerEnum();

				// USE CLIENT CERTIFICATE
				PkiCertificate certificate = null;
				// Looks up the client certificate by stored thumbprint first, then by application
				// URI; a hit by URI records its thumbprint so later lookups take the first path.
				if (CertificateConfiguration.ClientCertificateThumbprint != null)
				{
					certificate = PkiCertificate.fromWindowsStoreWithPrivateKey(
						CertificateConfiguration.CertificateStoreLocation,
						CertificateConfiguration.CertificateStoreName,
						CertificateConfiguration.ClientCertificateThumbprint);
				}
				if (certificate == null)
				{
					certificate = PkiCertificate.fromWindowsStoreWithPrivateKey(
						CertificateConfiguration.CertificateStoreLocation,
						CertificateConfiguration.CertificateStoreName,
						CertificateConfiguration.ApplicationURI);

					if (certificate != null) // found certificate
					{
						CertificateConfiguration.setCertificateSource(
							CertificateConfiguration.CertificateStoreName,
							CertificateConfiguration.CertificateStoreLocation,
							certificate.Thumbprint,
							certificate.ApplicationURI);
					}
				}

				if (certificate != null)
				{
					connectInfo.ClientCertificate = certificate.toDER();
					connectInfo.ClientPrivateKey = certificate.PrivateKey;
				}

				// CREATE CLIENT CERTIFICATE
				if (certificate == null)
				{
					CreateCertificateDialog createCertificateDialog = new CreateCertificateDialog();
					createCertificateDialog.ApplicationURI = CertificateConfiguration.ApplicationURI;
					createCertificateDialog.IPAddress = "";
					createCertificateDialog.DomainName = Environment.MachineName;

					createCertificateDialog.CommonName = CertificateConfiguration.CommonName;
					createCertificateDialog.Organization = "Enter Organization here";
					createCertificateDialog.OrganizationUnit = "Enter OrganizationUnit here";
					createCertificateDialog.Locality = "Enter Locality here";
					createCertificateDialog.State = "Enter State here";
					createCertificateDialog.Country = "Enter Country here e.g. US,DE..";
					DialogResult createCertificateResult = createCertificateDialog.ShowDialog();
					if (createCertificateResult == DialogResult.OK)
					{
						certificate = createCertificateDialog.Certificate;

						CertificateConfiguration.setCertificateSource(
							CertificateConfiguration.CertificateStoreName,
							CertificateConfiguration.CertificateStoreLocation,
							certificate.Thumbprint,
							certificate.ApplicationURI);
						CertificateConfiguration.CommonName = createCertificateDialog.CommonName;

						certificate.toWindowsStoreWithPrivateKey(
							CertificateConfiguration.CertificateStoreLocation,
							CertificateConfiguration.CertificateStoreName);

						connectInfo.ClientCertificate = certificate.toDER();
						connectInfo.ClientPrivateKey = certificate.PrivateKey;
					}
					else
					{
						endConnect = true;
					}
				}
				// USE SERVER CERTIFICATE
				if (connectInfo.ServerCertificate == null || connectInfo.ServerCertificate.Length < 1)
				{
					try
					{
						byte[] serverCertificate = null;
						enumerate.getCertificateForEndpoint(
							url,
							connectInfo.SecurityPolicyUri,
							connectInfo.MessageSecurityMode,
							out serverCertificate
						);

						connectInfo.ServerCertificate = serverCertificate;
					}
					catch (Exception)
					{
						endConnect = true;
					}
				}

				if (!endConnect)
				{
					PkiCertificate serverCert = PkiCertificate.fromDER(connectInfo.ServerCertificate);
					byte[] thumbprint = serverCert.Thumbprint;
					PkiCertificate checkedEntry = PkiCertificate.fromWindowsStore(
						CertificateConfiguration.CertificateStoreLocation,
						CertificateConfiguration.CertificateStoreName,
						thumbprint);
					// An unknown server certificate is shown to the user and stored only when
					// accepted; a rejected one ends the connect.
					if (checkedEntry == null)
					{
						ShowCertificateDialog showCertificateDialog = new ShowCertificateDialog(serverCert);
						DialogResult showCertificateResult = showCertificateDialog.ShowDialog();
						if (showCertificateResult == DialogResult.OK)
						{
							serverCert.toWindowsStore(
								CertificateConfiguration.CertificateStoreLocation,
								CertificateConfiguration.CertificateStoreName);
						}
						else
						{
							endConnect = true;
						}
					}
				}
			}
			// Without an accepted client and server certificate the connect fails here.
			if (endConnect)
			{
				connectFailed = true;
				return;
			}
			// Username logins always prompt, prefilled with the stored credentials; on cancel the
			// stored values are kept and still used.
			if (connectInfo.UserIdentity != null && connectInfo.UserIdentity.TokenType == UserTokenType.UserName)
			{
				UserIdentityTokenUserPassword userTokenNamePassword = connectInfo.UserIdentity as UserIdentityTokenUserPassword;
				UserNameDlg userNameDlg = new UserNameDlg();
				userNameDlg.Username = userTokenNamePassword.UserName;
				userNameDlg.Password = userTokenNamePassword.Password;
				DialogResult userNameResult = userNameDlg.ShowDialog();
				if (userNameResult == DialogResult.OK)
				{
					userTokenNamePassword.UserName = userNameDlg.Username;
					userTokenNamePassword.Password = userNameDlg.Password;
				}
				connectInfo.UserIdentity = userTokenNamePassword;
			}

			// Past this point connectFailed is set only by the server call.
			server.Connect(url, clientHandle, ref connectInfo, out connectFailed);
		}
		#endregion
	}
}
