using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Fenvovo.ClientAce.OpcDaClient;

namespace Fenvovo.ClientAce.RalneFenControls
{
	/// <summary>
	/// ClientAce wizard for common settings of a RalneFen channel component.
	/// </summary>
	[ToolboxBitmap(typeof(ClientAceRalneFenServerState), "ClientAceToolBox.bmp"), Description(
		 "ClientAce RalneFen Channel Settings Control")]
	public partial class ClientAceRalneFenChannelSettings : UserControl, ISupportInitialize
	{
		#region Private members

		#region Private consts
		
		private const string Praefix = "opcda://";

		private const string ProgID_const = "FenvoVo.RalneFen.V4";

		private const string ProgID_CLSID = "FenvoVo.RalneFen.V4/{6e6170f0-ff2d-11d2-8087-00105aa8f840}";
		
		private const int UpdateRate = 250;

		/// <summary>
		/// These suffixes are appended to ChannelName. For example, ChannelName "Channel1" gives
		/// "Channel1._System._EnableDiagnostics".
		/// </summary>
		private const string EnableDiagnostics = "._System._EnableDiagnostics";
		private const string DutyCycle = "._System._WriteOptimizationDutyCycle";
		
		private const string ReadsSuccessful = "._Statistics._SuccessfulReads";
		private const string ReadsFailed = "._Statistics._FailedReads";

		private const string WritesSuccessful = "._Statistics._SuccessfulWrites";
		private const string WritesFailed = "._Statistics._FailedWrites";

		private const string BytesRX = "._Statistics._RxBytes";
		private const string BytesTX = "._Statistics._TxBytes";

		private const string Reset = "._Statistics._Reset";

		private const string NetworkAdapter = "._System._NetworkAdapter";
		private const string AvailableNetworkAdapters = "._System._AvailableNetworkAdapters";

		private const string ComId = "._System._ComId";
		private const string BaudRate = "._System._BaudRate";
		private const string DataBits = "._System._DataBits";
		private const string Parity = "._System._Parity";
		private const string StopBits = "._System._StopBits";
		private const string FlowControl = "._System._FlowControl";
		private const string ReportComErrors = "._System._ReportComErrors";

		private const string RtsLineRaise = "._System._RtsLineRaise";
		private const string RtsLineDrop = "._System._RtsLineDrop";
		private const string RtsLinePollDelay = "._System._RtsLinePollDelay";

		private const string UnsolicitedEncapsulationPort = "._System._UnsolicitedEncapsulationPort";
		private const string UnsolicitedEncapsulationProtocol = "._System._UnsolicitedEncapsulationProtocol";
		

		#endregion

		#region ErrorMessages

		/// <summary>
		/// Base for a message box headline when there is a configuration error in EndInit().
		/// Put in control's name behind this base.
		/// </summary>
		private const string m_NoChannelNameHeadline = "Configuration Error ";

		/// <summary>
		/// Issued in EndInit() when ChannelName is not assigned.
		/// {0}: The control's name.
		/// </summary>
		private const string m_NoChannelNameText ="The property ChannelName of {0} is not configured.";

		/// <summary>
		/// Issued in EndInit() when ChannelName does not name a valid channel.
		/// {0}: The control's name. 
		/// </summary>
		private const string m_WrongChannelNameText = "The property ChannelName of {0} is not set to a valid channel name.";

		/// <summary>
		/// Base for a message box headline when there was a runtime error in the control.
		/// Put in control's name behind this base.
		/// </summary>
		private const string m_RuntimeErrorHeadline = "Runtime Error "; 

		#endregion

		/// <summary>
		/// Our local instance of the ServerMgt.
		/// </summary>
		private DaServerMgt m_ServerMgt;

		/// <summary>
		/// The server group on which we subscribed.
		/// </summary>
		private int m_ServerSubscription;

		private ItemIdentifier[] m_DiagnosticsItems;
		private ItemIdentifier[] m_SerialItems;
		private ItemIdentifier[] m_RTSManualItems;
		private ItemIdentifier[] m_UnsolicitedEncapsulationItems;

		/// <summary>
		/// Property IDs requested when checking whether items exist.
		/// </summary>
		private int[] m_PropertyIDs = new int[] { 5 };

		/// <summary>
		/// Delegate for method CallbackMethod().
		/// </summary>
		private CallbackDelegate m_CallbackDelegate;

		/// <summary>
		/// Signature of CallbackMethod().
		/// </summary>
		private delegate void CallbackDelegate(
			int clientSubscription,
			bool allQualitiesGood,
			bool noErrors,
			ItemValueCallback[] items);
		
		#endregion

		#region Public properties

		/// <summary>
		/// The ProgID of the OPC Server.
		/// </summary>
		[Category("OPC Server Settings"), Browsable(true), Description("The ProgID of the OPC Server.")]
		public string ProgID
		{
			get
			{
				return m_ProgID;
			}
			set
			{
				m_ProgID = value;
			}
		}

		/// <summary>
		/// Name or IP address of the node where the OPC Server is running. Default is "localhost".
		/// </summary>
		[Browsable(true), Category("OPC Server Settings"), Description(
			 "Name or IP address of the node where the OPC Server is running.")]
		public string NodeName
		{
			get
			{
				return m_NodeName;
			}
			set
			{
				m_NodeName = value;
			}
		}

		/// <summary>
		/// Name of the node channel.
		/// </summary>
		[Category("OPC Server Settings"), Browsable(true), Description("Name of the node channel.")]
		public string ChannelName
		{
			get
			{
				return m_ChannelName;
			}
			set
			{
				m_ChannelName = value;
			}
		}

		#endregion

		#region Private vars for public properties
		private string m_NodeName = "localhost";
		private string m_ProgID = ProgID_const;
		/// <summary>
		/// An empty ChannelName makes EndInit show a configuration warning and stop.
		/// </summary>
		private string m_ChannelName = "";
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public ClientAceRalneFenChannelSettings()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The diagnostics page starts hidden. Only checkBoxEnableDiagnostics_CheckedChanged
			// puts it back, directly after the Channel Settings page.
			tabControl.TabPages.Remove(tabPageChannelDiagnostics);

			m_CallbackDelegate = new CallbackDelegate(CallbackMethod);

			// The subscription is created inactive in InitChannelSettingsSubscription. It is
			// switched on here, once a window handle exists, because server_DataChanged needs a
			// handle for BeginInvoke. It is only switched on if the server is already connected
			// when the handle is created.
			this.HandleCreated += new EventHandler(ClientAceRalneFenChannelSettings_HandleCreated);
			
			tabControl.SelectedTab = tabPageChannelSettings;
		}
		#endregion

		#region Private class members

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// free ServerMgt and everything else
				if (m_ServerMgt != null && m_ServerMgt.IsConnected)
				{
					// The subscription is cancelled before the disconnect, so Disconnect runs with
					// no subscription left on this client.
					try
					{
						// Cancel active server group
						m_ServerMgt.SubscriptionCancel(m_ServerSubscription);
						m_ServerMgt.Disconnect();
					}
					catch(Exception ex)
					{
						// During disposal the error can only be shown in the channel name box.
						this.textBoxChannelName.Text = ex.Message;
					}
				}

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region IsupportIntialize implementation
		#region Synchronization vars
		/// <summary>
		/// List for our async calls to the callback delegate from BeginInvoke().
		/// </summary>
		private ArrayList m_AsyncCallbacks = new ArrayList(5);
		#endregion

		#region IsupportIntialize implementation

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
			// In the Designer no connection is made and no configuration check runs.
			if(this.DesignMode == true) return;

		
			// check configuration of mandatory properties
			// in depence of this the component will build his internal structure
			//------------------------------------------------
			if(ChannelName == null || ChannelName.Length == 0)
			{
				string name = this.Name;
				// When the control has no Name, the class name stands in for it in the caption.
				if(name == null || name.Length == 0)
				{
					name = "ClientAceRalneFenChannelSettings";
				}

				// configuration error
				string cap = m_NoChannelNameHeadline + name;
				string str = String.Format(m_NoChannelNameText, name);
				// behavior: show messagebox 
				MessageBox.Show(str, cap, MessageBoxButtons.OK,	MessageBoxIcon.Warning);
				
				// we can't continue, so return
				return;
			}
			//------------------------------------------------------------------


			//------------------------------------------------------------------
			try
			{
				// Without a parent nothing connects, and no message is shown.
				if(this.Parent != null && this.DesignMode == false)
				{					
					// Create DaSever Management
					this.m_ServerMgt = new DaServerMgt();
					
					this.textBoxChannelName.Text = this.ChannelName;

					// Connect this client to server
					//-------------------------------------------
					bool connectFailed = false;
					string progID = this.ProgID;
					// Only the default ProgID gets the CLSID appended. A custom ProgID is used
					// exactly as given.
					if(progID == ProgID_const)
					{
						progID = ProgID_CLSID;
					}
					string url = Praefix + this.m_NodeName + "/" + progID;
					ConnectInfo connectInfo = new ConnectInfo("en-US", true, true, 0);
				
					this.m_ServerMgt.Connect(url,0,ref connectInfo,out connectFailed);
					//-------------------------------------------

					this.m_ServerMgt.DataChanged += new DaServerMgt.DataChangedEventHandler(server_DataChanged);

					// subscribe items
					if(!this.InitChannelSettingsSubscription())
					{
						// The connection is closed here, but m_ServerMgt stays set. Dispose and
						// HandleCreated skip it because they check IsConnected.
						this.m_ServerMgt.Disconnect();

						// Configuration Error
						string name = this.Name;
						if(name == null || name.Length == 0)
						{
							name = "ClientAceRalneFenChannelSettings";
						}

						//	configuration error
						string cap = m_NoChannelNameHeadline + name;
						string str = String.Format(m_WrongChannelNameText,name);
						// behavior: show messagebox 
						MessageBox.Show(str, cap, MessageBoxButtons.OK,	MessageBoxIcon.Warning);
						// we can't continue, so return
						return;
					}

					// The diagnostic items are only built here. They are subscribed later, when
					// the checkbox is checked.
					this.CreateDiagnosticItems();
					this.CreateSerialItems();
					// Each Add step hides its tab when the channel lacks those items. For example,
					// the Serial page disappears for a channel without serial settings.
					this.AddSerialItems();
					this.CreateRTSManualItems();
					this.AddRTSManualItems();
					this.CreateUnsolicitedEncapsulationItems();
					this.AddUnsolicitedEncapsulationItems();

					StringCollection devs = GetAllDevices();

					DeviceControl devControl;
					TabPage tabPageCon;

					// Each device gets its own tab, added after all fixed pages. Each tab shares
					// this connection and subscription.
					foreach(string dev in devs)
					{
						devControl = new DeviceControl(this.m_ServerMgt, this.ChannelName, dev, m_ServerSubscription);
						devControl.Dock = DockStyle.Fill;
						devControl.Location = new System.Drawing.Point(0, 0);

						tabPageCon = new TabPage(dev);
						tabPageCon.Location = new System.Drawing.Point(4, 22);
						tabPageCon.Name = "tabPage" + dev;
						tabPageCon.Size = new System.Drawing.Size(344, 198);
						// This is the page count before the add, so the new page gets the next
						// index.
						tabPageCon.TabIndex = tabControl.TabPages.Count;

						tabControl.Controls.Add(tabPageCon);

						tabPageCon.Controls.Add(devControl);
					}
				}
			}
			catch (Exception e)
			{
				// Connection and subscription errors go into the channel name box, not a message
				// box.
				this.textBoxChannelName.Text = e.Message;
			}
			finally
			{
				// This runs even after an error, so the Channel Settings page is always the one
				// shown.
				tabControl.SelectedTab = tabPageChannelSettings;
			}
		}

		#region helpers

		/// <summary>
		/// Subscribe the channel settings.
		/// </summary>
		/// <returns>true means at least one item can be subscribed,
		/// false means no subscribable item foung.
		/// </returns>
		private bool InitChannelSettingsSubscription()
		{
			bool result = false;	// be pesimistic
			
			int revisedUpdateRate;
			int clientSubscription = 0;

			ItemIdentifier[] initItems = new ItemIdentifier[4];

			// create item array
			// The adapter list comes first, so that a first delivery fills the list before the chosen
			// adapter is selected in it.
			initItems[1] = new ItemIdentifier();
			initItems[1].ItemName = this.ChannelName + NetworkAdapter;
			// ClientHandle carries the control that shows the value, and CallbackMethod dispatches
			// on its type.
			initItems[1].ClientHandle = comboBoxNetworkAdapter;
			initItems[1].DataType = typeof(string);

			initItems[0] = new ItemIdentifier();
			initItems[0].ItemName = this.ChannelName + AvailableNetworkAdapters;
			// Here the handle is the constant string itself, not a control. CallbackMethod finds
			// this item by comparing against the same string.
			initItems[0].ClientHandle = AvailableNetworkAdapters;
			// The list arrives as one semicolon separated string, which GetAdapters splits.
			initItems[0].DataType = typeof(string);

			initItems[2] = new ItemIdentifier();
			initItems[2].ItemName = this.ChannelName + DutyCycle;
			initItems[2].ClientHandle = numUpDownDutyCyle;
			initItems[2].DataType = typeof(int);

			initItems[3] = new ItemIdentifier();
			initItems[3].ItemName = this.ChannelName + EnableDiagnostics;
			initItems[3].ClientHandle = checkBoxEnableDiagnostics;
			initItems[3].DataType = typeof(bool);


            // The second argument false creates the subscription inactive. UpdateRate asks for 250
            // ms, but the server may revise it.
            m_ServerMgt.Subscribe(0, false, UpdateRate, out revisedUpdateRate, 0F, ref initItems, out clientSubscription);

            // This handle is shared by every later SubscriptionAddItems and
            // SubscriptionRemoveItems call, and by each DeviceControl tab.
            m_ServerSubscription = clientSubscription;

			// check at least one was subscribable
			foreach(ItemIdentifier iid in initItems)
			{
				// One subscribable item is enough. EndInit takes false as proof that ChannelName
				// names no channel.
				if(iid.ResultID.Succeeded)
				{
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Create all the possible diagnostic items.
		/// </summary>
		private void CreateDiagnosticItems()
		{
			// The array is kept in a field so that unchecking can remove exactly the identifiers
			// that were added.
			m_DiagnosticsItems = new ItemIdentifier[6];

			// New initialization items
            m_DiagnosticsItems[0] = new ItemIdentifier();
            m_DiagnosticsItems[0].ItemName = this.ChannelName + ReadsSuccessful;
            m_DiagnosticsItems[0].ClientHandle = textBoxReadSuccess;
            m_DiagnosticsItems[0].DataType = typeof(string);

            m_DiagnosticsItems[1] = new ItemIdentifier();
            m_DiagnosticsItems[1].ItemName = this.ChannelName + ReadsFailed;
            m_DiagnosticsItems[1].ClientHandle = textBoxReadFailed;
            m_DiagnosticsItems[1].DataType = typeof(string);

            m_DiagnosticsItems[2] = new ItemIdentifier();
            m_DiagnosticsItems[2].ItemName = this.ChannelName + WritesSuccessful;
            m_DiagnosticsItems[2].ClientHandle = textBoxWriteSuccess;
            m_DiagnosticsItems[2].DataType = typeof(string);

            m_DiagnosticsItems[3] = new ItemIdentifier();
            m_DiagnosticsItems[3].ItemName = this.ChannelName + WritesFailed;
            m_DiagnosticsItems[3].ClientHandle = textBoxWriteFailed;
            m_DiagnosticsItems[3].DataType = typeof(string);

            m_DiagnosticsItems[4] = new ItemIdentifier();
            m_DiagnosticsItems[4].ItemName = this.ChannelName + BytesRX;
            m_DiagnosticsItems[4].ClientHandle = textBoxBytesRX;
			m_DiagnosticsItems[4].DataType = typeof(string);

			m_DiagnosticsItems[5] = new ItemIdentifier();
            m_DiagnosticsItems[5].ItemName = this.ChannelName + BytesTX;
            m_DiagnosticsItems[5].ClientHandle = textBoxBytesTX;
            m_DiagnosticsItems[5].DataType = typeof(string);
		}

		private void AddDiagnosticItems(bool addItems)
		{
			try
			{
				if(addItems)
				{
					// true subscribes the counters and false removes them. Both use the same array
					// and subscription.
					this.m_ServerMgt.SubscriptionAddItems(m_ServerSubscription, ref m_DiagnosticsItems);
				}
				else
				{
					this.m_ServerMgt.SubscriptionRemoveItems(m_ServerSubscription, ref m_DiagnosticsItems);
				}
			}
			catch(Exception e)
			{
                this.OpenErrorMessageBox("Error at changing diagnostic settings:" + e.Message);
			}
		}

		/// <summary>
		/// Create all the possible serial items. 
		/// </summary>
		private void CreateSerialItems()
		{
			m_SerialItems = new ItemIdentifier[7];

			// New initialization items
			m_SerialItems[0] = new ItemIdentifier();
			m_SerialItems[0].ItemName = this.ChannelName + ComId;
			m_SerialItems[0].ClientHandle = textBoxComID;
			m_SerialItems[0].DataType = typeof(string);

			m_SerialItems[1] = new ItemIdentifier();
			m_SerialItems[1].ItemName = this.ChannelName + BaudRate;
			m_SerialItems[1].ClientHandle = textBoxBaudRate;
			m_SerialItems[1].DataType = typeof(string);
			
			m_SerialItems[2] = new ItemIdentifier();
			m_SerialItems[2].ItemName = this.ChannelName + DataBits;
			m_SerialItems[2].ClientHandle = textBoxDataBits;
			m_SerialItems[2].DataType = typeof(string);

			m_SerialItems[3] = new ItemIdentifier();
			m_SerialItems[3].ItemName = this.ChannelName + Parity;
			m_SerialItems[3].ClientHandle = textBoxParity;
			m_SerialItems[3].DataType = typeof(string);

			m_SerialItems[4] = new ItemIdentifier();
			m_SerialItems[4].ItemName = this.ChannelName + StopBits;
			m_SerialItems[4].ClientHandle = textBoxStopBits;
			m_SerialItems[4].DataType = typeof(string);

			m_SerialItems[5] = new ItemIdentifier();
			m_SerialItems[5].ItemName = this.ChannelName + FlowControl;
			m_SerialItems[5].ClientHandle = textBoxFlowControl;
			m_SerialItems[5].DataType = typeof(string);

			m_SerialItems[6] = new ItemIdentifier();
			m_SerialItems[6].ItemName = this.ChannelName + ReportComErrors;
			m_SerialItems[6].ClientHandle = textBoxReportComErrors;
			// This is requested as bool but shown in a text box through ToString.
			m_SerialItems[6].DataType = typeof(bool);

		}

		private void AddSerialItems()
		{
			ReturnCode result = ReturnCode.SUCCEEDED;

			try
			{
				ItemProperties[] itemProperties = null;
				// Property ID 5 is requested only to test that every item exists. Items are
				// subscribed only when this returns zero.
				result =  this.m_ServerMgt.GetProperties(ref m_SerialItems, ref m_PropertyIDs, false, false, out itemProperties);
	
				if(result == ReturnCode.SUCCEEDED)
				{
					result = this.m_ServerMgt.SubscriptionAddItems(this.m_ServerSubscription, ref m_SerialItems);
				}
			}
			catch(System.Exception)
			{
				// An exception counts as failure, so the finally block hides the tab.
				result = ReturnCode.ITEMERROR;
			}
			finally
			{
				if(result == ReturnCode.SUCCEEDED)
				{
					// Contains avoids adding the page a second time, because the Designer already
					// placed it.
					if(!tabControl.TabPages.Contains(tabPageSerialBased))
					{
						tabControl.TabPages.Add(tabPageSerialBased);
					}
				}
				else
				{
					tabControl.TabPages.Remove(tabPageSerialBased);
				}
			}
		}

		/// <summary>
		/// Create all the possible RTS manual items. 
		/// </summary>
		private void CreateRTSManualItems()
		{
			m_RTSManualItems = new ItemIdentifier[3];

			// New initialization items
			m_RTSManualItems[0] = new ItemIdentifier();
			m_RTSManualItems[0].ItemName = this.ChannelName + RtsLineRaise;
			m_RTSManualItems[0].ClientHandle = textBoxRTSLineRaise;
			m_RTSManualItems[0].DataType = typeof(string);

			m_RTSManualItems[1] = new ItemIdentifier();
			m_RTSManualItems[1].ItemName = this.ChannelName + RtsLineDrop;
			m_RTSManualItems[1].ClientHandle = textBoxRTSLineDrop;
			m_RTSManualItems[1].DataType = typeof(string);
			
			m_RTSManualItems[2] = new ItemIdentifier();
			m_RTSManualItems[2].ItemName = this.ChannelName + RtsLinePollDelay;
			m_RTSManualItems[2].ClientHandle = textBoxRTSLinePollDelay;
			m_RTSManualItems[2].DataType = typeof(string);
		}

		private void AddRTSManualItems()
		{
			ReturnCode result = ReturnCode.SUCCEEDED;

			try
			{
				ItemProperties[] itemProperties = null;
				// Same existence check as AddSerialItems, applied to the RTS manual items.
				result =  this.m_ServerMgt.GetProperties(ref m_RTSManualItems, ref m_PropertyIDs, false, false, out itemProperties);
	
				if(result == ReturnCode.SUCCEEDED)
				{
					result = this.m_ServerMgt.SubscriptionAddItems(this.m_ServerSubscription, ref m_RTSManualItems);
				}
			}
			catch(System.Exception)
			{
				result = ReturnCode.ITEMERROR;
			}
			finally
			{
				if(result == ReturnCode.SUCCEEDED)
				{
					if(!tabControl.TabPages.Contains(tabPageRTSManual))
					{
						tabControl.TabPages.Add(tabPageRTSManual);
					}
				}
				else
				{
					tabControl.TabPages.Remove(tabPageRTSManual);
				}
			}
		}

		/// <summary>
		/// Create all the possible unsolicited encapsulation items. 
		/// </summary>
		private void CreateUnsolicitedEncapsulationItems()
		{
			m_UnsolicitedEncapsulationItems = new ItemIdentifier[2];

			// New initialization items
			m_UnsolicitedEncapsulationItems[0] = new ItemIdentifier();
			m_UnsolicitedEncapsulationItems[0].ItemName = this.ChannelName + UnsolicitedEncapsulationPort;
			m_UnsolicitedEncapsulationItems[0].ClientHandle = textBoxUnsolicitedEncapsulationPort;
			m_UnsolicitedEncapsulationItems[0].DataType = typeof(string);

			m_UnsolicitedEncapsulationItems[1] = new ItemIdentifier();
			m_UnsolicitedEncapsulationItems[1].ItemName = this.ChannelName + UnsolicitedEncapsulationProtocol;
			m_UnsolicitedEncapsulationItems[1].ClientHandle = textBoxUnsolicitedEncapsulationProtocol;
			m_UnsolicitedEncapsulationItems[1].DataType = typeof(string);
		}

		private void AddUnsolicitedEncapsulationItems()
		{
			ReturnCode result = ReturnCode.SUCCEEDED;

			try
			{
				ItemProperties[] itemProperties = null;
				// Same existence check as AddSerialItems, applied to the unsolicited encapsulation
				// items.
				result =  this.m_ServerMgt.GetProperties(ref m_UnsolicitedEncapsulationItems, ref m_PropertyIDs, false, false, out itemProperties);
	
				if(result == ReturnCode.SUCCEEDED)
				{
					result = this.m_ServerMgt.SubscriptionAddItems(this.m_ServerSubscription, ref m_UnsolicitedEncapsulationItems);
				}
			}
			catch(System.Exception)
			{
				result = ReturnCode.ITEMERROR;
			}
			finally
			{
				if(result == ReturnCode.SUCCEEDED)
				{
					if(!tabControl.TabPages.Contains(tabPageUnsolicitedEncapsulation))
					{
						tabControl.TabPages.Add(tabPageUnsolicitedEncapsulation);
					}
				}
				else
				{
					tabControl.TabPages.Remove(tabPageUnsolicitedEncapsulation);
				}
			}
		}

		/// <summary>
		/// Gets the name of all devices to the given channel. 
		/// </summary>
		/// <returns>string collection containing all device names</returns>
		private StringCollection GetAllDevices()
		{
			StringCollection result = new StringCollection();

			BrowseElement [] elements = null;
			bool moreElements = false;

			// browse only for FLAT or Branchs->BRANCH can be skipped because o missing subitems
			string continuationPoint = string.Empty;

			try
			{
				do
				{
					// The call repeats until the server returns an empty continuation point. All
					// pages are collected.
					m_ServerMgt.Browse(this.ChannelName, string.Empty,
						ref continuationPoint, 0, BrowseFilter.BRANCH, null,
						false, false, out elements, out moreElements);

					foreach (BrowseElement elem in elements)
					{
						// _System and _Statistics are the channel's own folders that the item
						// constants point into, so they are not devices.
						if(elem.Name != "_System" && elem.Name != "_Statistics")
						{
							result.Add(elem.Name);
						}
					}

				}while(continuationPoint != string.Empty);

			}
			catch(Exception e)
			{
				// On error the devices found so far are still returned, and a tab is made for
				// each.
				OpenErrorMessageBox("Error getting devices:" + e.Message);
			}
			
			return result;
		}

		/// <summary>
		/// Event handler for data change event of our assigned server group. This retrieves result and
		/// forks it as async function for UI thread.
		/// </summary>
		/// <param name="clientSubscription">Revised client handle of subscription.</param>
		/// <param name="allQualitiesGood">If true all qualities are good.</param>
		/// <param name="noErrors">If true all quality checks are negative.</param>
		/// <param name="items">The result of Read().</param>
		private void server_DataChanged(
			int clientSubscription,
			bool allQualitiesGood,
			bool noErrors,
			ItemValueCallback[] items)
		{
			try
			{	
				// DataChanged arrives off the UI thread, so the queue of pending BeginInvoke
				// results is locked.
				lock(m_AsyncCallbacks.SyncRoot)
				{
					m_AsyncCallbacks.Add(
						BeginInvoke(m_CallbackDelegate, 
						new object[] 
							{ 
								clientSubscription,
								allQualitiesGood,
								noErrors,
								items})); 
				}	
			} catch (Exception) {}
		}
		/// <summary>
		/// Called in UI thread by Control.BeginInvoke() from server_DataChanged(). This executes
		/// the EndInvoke() and the update of labels.
		/// </summary>
		/// <param name="clientSubscription">Revised client handle of subscription.</param>
		/// <param name="allQualitiesGood">If true all qualities are good.</param>
		/// <param name="noErrors">If true all quality checks are negative.</param>
		/// <param name="items">The result of Read().</param>
		private void CallbackMethod(
			int clientSubscription,
			bool allQualitiesGood,
			bool noErrors,
			ItemValueCallback[] items)
		{
			// first release asny result
			IAsyncResult iar = null;
			lock(m_AsyncCallbacks.SyncRoot)
			{
				// Calls posted by BeginInvoke run in order, so the oldest queued result belongs to
				// this call. EndInvoke releases it.
				if(m_AsyncCallbacks.Count > 0)
				{
					iar =  m_AsyncCallbacks[0] as IAsyncResult;
					// The running call itself is not finished yet, and Mono's EndInvoke would wait for it.
					if(iar.IsCompleted)
						EndInvoke(iar);
					m_AsyncCallbacks.Remove(iar);
				}
			}

			// then update described elements possibly already still 
			// waiting for changes
			foreach(ItemValueCallback newValue in items)
			{
				try
				{
					TextBox box = newValue.ClientHandle as TextBox;
					if(box != null)
					{
						box.Text = newValue.Value.ToString();
					}
					else
					{
						NumericUpDown num = newValue.ClientHandle as NumericUpDown;
						if (num  != null )
						{
							// The spinner accepts only 1 to 10. A server value outside that range
							// throws, and the empty catch skips only this item.
							num.Value = Convert.ToDecimal(newValue.Value);
						}
						else
						{
							ComboBox cmb = newValue.ClientHandle as ComboBox;
							if(cmb  != null )
							{
								// Setting SelectedItem raises SelectedIndexChanged, so a server
								// update is written back through
								// comboBoxNetworkAdapter_SelectedIndexChanged.
								cmb.SelectedItem = newValue.Value;
							}
							else
							{
								string str = newValue.ClientHandle as string;
								if(str == AvailableNetworkAdapters)
								{
									ArrayList list = new ArrayList();
									this.GetAdapters(0, newValue.Value.ToString(), list);
									// Only adapters not yet in the list are added, so a repeated delivery adds no duplicates.
									foreach(string adapter in list)
										if(!comboBoxNetworkAdapter.Items.Contains(adapter))
											comboBoxNetworkAdapter.Items.Add(adapter);
								}
								else
								{
									CheckBox checkBox = newValue.ClientHandle as CheckBox;
									if(checkBox != null)
									{
										// Only a bool value changes the box. Any other type leaves
										// it as it is.
										if(newValue.Value.GetType() == typeof(bool))
										{
											// A change of Checked raises
											// checkBoxEnableDiagnostics_CheckedChanged, which
											// writes the value back and adds or removes the
											// counters.
											checkBox.Checked = (bool)newValue.Value;
										}
									}
								}
							}
						}
					}
				}
				catch (Exception)
				{}
			}
		}

		/// <summary>
		/// Splits the semicolon separated list of network adapters into the given list.
		/// </summary>
		private void GetAdapters(int startIndex, string value, ArrayList adapters)
		{
			// "A;B" gives "A" and "B". An empty value gives a single empty entry.
			string[] values = value.Split(';');
			foreach(string str in values)
			{
				adapters.Add(str);
			}
		}
		#endregion helpers
		#endregion
		#endregion
		#endregion

		#region Control events

		private void checkBoxEnableDiagnostics_CheckedChanged(object sender, System.EventArgs e)
		{
			// check that diagnostic tab is in index of clientAceControl
			if(this.checkBoxEnableDiagnostics.Checked)
			{
				if(!tabControl.TabPages.Contains(tabPageChannelDiagnostics))
				{
					ArrayList containers = new ArrayList();

					// The other pages are taken out so the diagnostics page can be inserted
					// second. They are then re-added in their previous order.
					// A copy is walked, since pages are removed on the way.
					foreach(TabPage page in new ArrayList(tabControl.TabPages))
					{
						if(page != tabPageChannelSettings)
						{
							containers.Add(page);
							tabControl.TabPages.Remove(page);
						}
					}

					tabControl.TabPages.Add(tabPageChannelDiagnostics);

					tabControl.TabPages.AddRange((TabPage [])containers.ToArray(typeof(TabPage)));
				}
			}
			else
			{
				tabControl.TabPages.Remove(tabPageChannelDiagnostics);
				// Selection returns to Channel Settings in case the removed page was the one
				// shown.
				tabControl.SelectedTab = tabPageChannelSettings;
			}

			// The write happens before subscribing, so the counters are enabled on the server when
			// they are added.
			this.WriteItem(this.ChannelName + EnableDiagnostics, checkBoxEnableDiagnostics.Checked);

			this.AddDiagnosticItems(this.checkBoxEnableDiagnostics.Checked);
		}

		private void buttonReset_Click(object sender, System.EventArgs e)
		{
			// Writing true to the Reset item triggers the counter reset. No value is read back
			// here.
			this.WriteItem((this.ChannelName + Reset), true);
		}

		private void buttonDutyCycle_Click(object sender, System.EventArgs e)
		{
			// The spinner holds whole numbers from 1 to 10, so the conversion loses nothing.
			this.WriteItem((this.ChannelName + DutyCycle), Convert.ToInt32(this.numUpDownDutyCyle.Value));
		}

		private void comboBoxNetworkAdapter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// With DropDownList style, Text is the selected adapter name.
			string txt = comboBoxNetworkAdapter.Text;

			this.WriteItem(this.ChannelName + NetworkAdapter, txt);
		}

		private void WriteItem(string name, object value)
		{
			ItemIdentifier[] initItems = new ItemIdentifier[1];

			// create item array
			initItems[0] = new ItemIdentifier();
			initItems[0].ItemName = name;

			// create item value
			ItemValue[] itemValues = new ItemValue[1];
			itemValues[0] = new ItemValue();
			itemValues[0].Value = value;

			string result = string.Empty;

			try
			{
				this.m_ServerMgt.Write(ref initItems, itemValues);

				// The server can refuse a single item without throwing, so the per-item result is
				// checked as well.
				if(!initItems[0].ResultID.Succeeded)
				{
					result = initItems[0].ResultID.Name;
				}
			}
			catch(Exception e)
			{
				result = e.Message;
			}

			// An empty result means the write succeeded. Failures get a message box naming the
			// item.
			if(result.Length > 0)
			{
				MessageBox.Show("Error on writing Item " + name + "\r\n" + result,"Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void ClientAceRalneFenChannelSettings_HandleCreated(object sender, System.EventArgs e)
		{
			try
			{
				if(this.m_ServerMgt != null && m_ServerMgt.IsConnected)
				{
					this.m_ServerMgt.SubscriptionModify(m_ServerSubscription, true);
				}
			}
			catch(Exception ex)
			{
				this.textBoxChannelName.Text = ex.Message;
			}
		}
		#endregion

		#region Error message
		/// <summary>
		/// Opens a Message Box with the given message.
		/// </summary>
		/// <param name="ErrorMessage">The message to display in the message box.</param>
		private void OpenErrorMessageBox(string ErrorMessage)
		{
			string cap = this.Name;
			if(cap == null || cap.Length == 0)
			{
				cap = "ClientAceRalneFenChannelSettings";
			}
			cap = m_RuntimeErrorHeadline + cap;

			MessageBox.Show(ErrorMessage, cap, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		#endregion
	}
}
