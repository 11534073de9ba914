/*
 * Shows the settings and status of one device of a data-access server in a panel of read-only text
 * boxes, each bound to a server item named "channel.device" plus a fixed system suffix. The
 * constructor builds the panel, stores the server manager and subscription handle, and then
 * subscribes items into that caller-supplied subscription. Init adds the three status items
 * without a prior check. AddItemsIfExist adds the optional groups only after a property read for
 * the group succeeds. Items that are never subscribed leave their boxes empty.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Fenvovo.ClientAce.OpcDaClient;

namespace Fenvovo.ClientAce.RalneFenControls
{
	internal class DeviceControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Device and channel names as given to the constructor; together they form Praefix.
        /// </summary>
        private string m_DeviceName = String.Empty;
        private string m_ChannelName = String.Empty;
        private string m_Praefix = String.Empty;
        /// <summary>
        /// Server connection supplied by the caller; this control uses it but neither creates nor
        /// disposes it.
        /// </summary>
        private DaServerMgt m_DaServerMgt = null;
        /// <summary>
        /// Handle of an existing server subscription; every item this control adds goes into it.
        /// </summary>
        private int m_ServerSubscription = 0;
        private System.Windows.Forms.TextBox textBoxError;
        private System.Windows.Forms.Label labelError;
		private System.Windows.Forms.TextBox textBoxSimulated;
		private System.Windows.Forms.Label labelSimulated;
		private System.Windows.Forms.TextBox textBoxEnabled;
		private System.Windows.Forms.Label labelEnabled;
		private System.Windows.Forms.TextBox textBoxAutoCreateTagDatabase;
		private System.Windows.Forms.Label labelAutoCreateTagDatabase;
        private System.Windows.Forms.TextBox textBoxRequestTimeout;
        private System.Windows.Forms.Label labelRequestTimeout;
		private System.Windows.Forms.TextBox textBoxRequestAttempts;
		private System.Windows.Forms.Label labelRequestAttempts;
		private System.Windows.Forms.TextBox textBoxAutoDemotionDiscardWrites;
		private System.Windows.Forms.Label labelAutoDemotionDiscardWrites;
		private System.Windows.Forms.TextBox textBoxAutoDemotionIntervalMS;
		private System.Windows.Forms.Label labelAutoDemotionIntervalMS;
		private System.Windows.Forms.TextBox textBoxAutoDemotionCount;
		private System.Windows.Forms.Label labelAutoDemotionCount;
		private System.Windows.Forms.TextBox textBoxAutoDemotionEnabled;
		private System.Windows.Forms.Label labelAutoDemotionEnabled;
		private System.Windows.Forms.TextBox textBoxAutoDemoted;
		private System.Windows.Forms.Label labelAutoDemoted;
		private System.Windows.Forms.TextBox textBoxConnectTimeout;
		private System.Windows.Forms.Label labelConnectTimeout;
		private System.Windows.Forms.TextBox textBoxInterRequestDelayMS;
		private System.Windows.Forms.Label labelInterRequestDelayMS;
		private System.Windows.Forms.TextBox textBoxDeviceId;
		private System.Windows.Forms.Label labelDeviceId;
		private System.Windows.Forms.TextBox textBoxEncapsulationIp;
		private System.Windows.Forms.Label labelEncapsulationIp;
		private System.Windows.Forms.TextBox textBoxEncapsulationPort;
		private System.Windows.Forms.Label labelEncapsulationPort;
		private System.Windows.Forms.TextBox textBoxEncapsulationProtocol;
		private System.Windows.Forms.Label labelEncapsulationProtocol;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Suffixes appended to Praefix to form full item names. Two constant names differ from
        /// their text: InterRequestDelayMS and AutoDemotionCount.
        /// </summary>
        const string Error                      = "._System._Error";
        const string Enabled_                   = "._System._Enabled";
        const string Simulated                  = "._System._Simulated";
        const string AutoCreateTagDatabase      = "._System._AutoCreateTagDatabase";
        const string RequestTimeout             = "._System._RequestTimeout";
        const string RequestAttempts            = "._System._RequestAttempts";
        const string ConnectTimeout             = "._System._ConnectTimeout";
        const string InterRequestDelayMS        = "._System._InterRequestDelay";
        const string DeviceId                   = "._System._DeviceId";
        const string EncapsulationIp            = "._System._EncapsulationIp";
        const string EncapsulationPort          = "._System._EncapsulationPort";
        const string EncapsulationProtocol      = "._System._EncapsulationProtocol";
        const string AutoDemotionEnabled        = "._System._AutoDemotionEnabled";
        const string AutoDemotionCount          = "._System._AutoDemotionFailureCount";
        const string AutoDemotionIntervalMS     = "._System._AutoDemotionIntervalMS";
        const string AutoDemotionDiscardWrites  = "._System._AutoDemotionDiscardWrites";
        const string AutoDemoted                = "._System._AutoDemoted";

        /// <summary>
        /// Single property ID requested per item when probing a group; the array is passed by ref
        /// to GetProperties.
        /// </summary>
        int[] m_PropertyIDs = { 5 };

        /// <summary>
        /// Read-only views of the names fixed at construction.
        /// </summary>
        public string DeviceName    { get { return m_DeviceName; } }
        public string ChannelName   { get { return m_ChannelName; } }
        public string Praefix       { get { return m_Praefix; } }

        /// <summary>
        /// The order below matters: the text boxes must exist before they are used as client
        /// handles, and Praefix must be set before Init reads it.
        /// </summary>
        public DeviceControl(
            DaServerMgt daServerMgt, 
            string channelName, 
            string deviceName, 
            int serverSubscription)
		{
			// Creates the text boxes; until this runs the client handles assigned below would be
			// null.
			InitializeComponent();
            m_DaServerMgt = daServerMgt;
            m_DeviceName = deviceName;
            m_ChannelName = channelName;
            m_ServerSubscription = serverSubscription;
            // For channel "Channel1" and device "Device1" the prefix is "Channel1.Device1", so the
            // Error item becomes "Channel1.Device1._System._Error".
            m_Praefix = channelName + "." + deviceName;
            // Subscribes Error, Enabled and Simulated before any optional group is probed.
            Init();
            ItemIdentifier[] items;

            // Each block forms one group for AddItemsIfExist, which accepts or skips the whole
            // array together. Keeping single items in their own arrays stops a missing item from
            // dropping its neighbours.
            items = new ItemIdentifier[1];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + AutoCreateTagDatabase);
            // The text box is the item's client handle, which ties the item to the box that shows
            // its value.
            items[0].ClientHandle = textBoxAutoCreateTagDatabase;
            // AutoCreateTagDatabase is the only optional item requested as bool; all other
            // optional items are requested as string.
            items[0].DataType = typeof(bool);
            AddItemsIfExist(items);

            items = new ItemIdentifier[2];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + RequestTimeout);
            items[0].ClientHandle = textBoxRequestTimeout;
            items[0].DataType = System.Type.GetType("System.String");
            items[1] = new ItemIdentifier();
            items[1].ItemName = (Praefix + RequestAttempts);
            items[1].ClientHandle = textBoxRequestAttempts;
            items[1].DataType = System.Type.GetType("System.String");
            AddItemsIfExist(items);

            items = new ItemIdentifier[1];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + ConnectTimeout);
            items[0].ClientHandle = textBoxConnectTimeout;
            items[0].DataType = System.Type.GetType("System.String");
            AddItemsIfExist(items);

            items = new ItemIdentifier[1];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + InterRequestDelayMS);
            items[0].ClientHandle = textBoxInterRequestDelayMS;
            items[0].DataType = System.Type.GetType("System.String");
            AddItemsIfExist(items);

            items = new ItemIdentifier[1];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + DeviceId);
            items[0].ClientHandle = textBoxDeviceId;
            items[0].DataType = System.Type.GetType("System.String");
            AddItemsIfExist(items);

            // The three encapsulation items share one probe. If GetProperties fails for the group,
            // all three boxes stay empty, even if only one item is unavailable.
            items = new ItemIdentifier[3];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + EncapsulationIp);
            items[0].ClientHandle = textBoxEncapsulationIp;
            items[0].DataType = System.Type.GetType("System.String");
            items[1] = new ItemIdentifier();
            items[1].ItemName = (Praefix + EncapsulationPort);
            items[1].ClientHandle = textBoxEncapsulationPort;
            items[1].DataType = System.Type.GetType("System.String");
            items[2] = new ItemIdentifier();
            items[2].ItemName = (Praefix + EncapsulationProtocol);
            items[2].ClientHandle = textBoxEncapsulationProtocol;
            items[2].DataType = System.Type.GetType("System.String");
            AddItemsIfExist(items);

            // The five auto-demotion items also form a single group that is added or skipped as a
            // unit.
            items = new ItemIdentifier[5];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + AutoDemotionEnabled);
            items[0].ClientHandle = textBoxAutoDemotionEnabled;
            items[0].DataType = System.Type.GetType("System.String");
            items[1] = new ItemIdentifier();
            items[1].ItemName = (Praefix + AutoDemotionCount);
            items[1].ClientHandle = textBoxAutoDemotionCount;
            items[1].DataType = System.Type.GetType("System.String");
            items[2] = new ItemIdentifier();
            items[2].ItemName = (Praefix + AutoDemotionIntervalMS);
            items[2].ClientHandle = textBoxAutoDemotionIntervalMS;
            items[2].DataType = System.Type.GetType("System.String");
            items[3] = new ItemIdentifier();
            items[3].ItemName = (Praefix + AutoDemotionDiscardWrites);
            items[3].ClientHandle = textBoxAutoDemotionDiscardWrites;
            items[3].DataType = System.Type.GetType("System.String");
            items[4] = new ItemIdentifier();
            items[4].ItemName = (Praefix + AutoDemoted);
            items[4].ClientHandle = textBoxAutoDemoted;
            items[4].DataType = System.Type.GetType("System.String");
            AddItemsIfExist(items);
        }

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when called from Dispose(); the server manager
			// and subscription are left to their owner.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base class disposes the child controls added in InitializeComponent.
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.textBoxSimulated = new System.Windows.Forms.TextBox();
            this.labelSimulated = new System.Windows.Forms.Label();
            this.textBoxEnabled = new System.Windows.Forms.TextBox();
            this.labelEnabled = new System.Windows.Forms.Label();
            this.textBoxError = new System.Windows.Forms.TextBox();
            this.labelError = new System.Windows.Forms.Label();
            this.textBoxRequestAttempts = new System.Windows.Forms.TextBox();
            this.labelRequestAttempts = new System.Windows.Forms.Label();
            this.textBoxRequestTimeout = new System.Windows.Forms.TextBox();
            this.labelRequestTimeout = new System.Windows.Forms.Label();
            this.textBoxAutoCreateTagDatabase = new System.Windows.Forms.TextBox();
            this.labelAutoCreateTagDatabase = new System.Windows.Forms.Label();
            this.textBoxAutoDemotionDiscardWrites = new System.Windows.Forms.TextBox();
            this.labelAutoDemotionDiscardWrites = new System.Windows.Forms.Label();
            this.textBoxAutoDemoted = new System.Windows.Forms.TextBox();
            this.labelAutoDemoted = new System.Windows.Forms.Label();
            this.textBoxAutoDemotionIntervalMS = new System.Windows.Forms.TextBox();
            this.labelAutoDemotionIntervalMS = new System.Windows.Forms.Label();
            this.textBoxAutoDemotionCount = new System.Windows.Forms.TextBox();
            this.labelAutoDemotionCount = new System.Windows.Forms.Label();
            this.textBoxAutoDemotionEnabled = new System.Windows.Forms.TextBox();
            this.labelAutoDemotionEnabled = new System.Windows.Forms.Label();
            this.textBoxConnectTimeout = new System.Windows.Forms.TextBox();
            this.labelConnectTimeout = new System.Windows.Forms.Label();
            this.textBoxDeviceId = new System.Windows.Forms.TextBox();
            this.labelDeviceId = new System.Windows.Forms.Label();
            this.textBoxInterRequestDelayMS = new System.Windows.Forms.TextBox();
            this.labelInterRequestDelayMS = new System.Windows.Forms.Label();
            this.textBoxEncapsulationProtocol = new System.Windows.Forms.TextBox();
            this.labelEncapsulationProtocol = new System.Windows.Forms.Label();
            this.textBoxEncapsulationPort = new System.Windows.Forms.TextBox();
            this.labelEncapsulationPort = new System.Windows.Forms.Label();
            this.textBoxEncapsulationIp = new System.Windows.Forms.TextBox();
            this.labelEncapsulationIp = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxSimulated
            // 
            this.textBoxSimulated.Location = new System.Drawing.Point(128, 52);
            this.textBoxSimulated.Name = "textBoxSimulated";
            this.textBoxSimulated.ReadOnly = true;
            this.textBoxSimulated.Size = new System.Drawing.Size(104, 20);
            this.textBoxSimulated.TabIndex = 29;
            this.textBoxSimulated.Text = "";
            // 
            // labelSimulated
            // 
            this.labelSimulated.Location = new System.Drawing.Point(4, 56);
            this.labelSimulated.Name = "labelSimulated";
            this.labelSimulated.Size = new System.Drawing.Size(128, 16);
            this.labelSimulated.TabIndex = 28;
            this.labelSimulated.Text = "Simulated:";
            // 
            // textBoxEnabled
            // 
            this.textBoxEnabled.Location = new System.Drawing.Point(128, 28);
            this.textBoxEnabled.Name = "textBoxEnabled";
            this.textBoxEnabled.ReadOnly = true;
            this.textBoxEnabled.Size = new System.Drawing.Size(104, 20);
            this.textBoxEnabled.TabIndex = 27;
            this.textBoxEnabled.Text = "";
            // 
            // labelEnabled
            // 
            this.labelEnabled.Location = new System.Drawing.Point(4, 32);
            this.labelEnabled.Name = "labelEnabled";
            this.labelEnabled.Size = new System.Drawing.Size(128, 16);
            this.labelEnabled.TabIndex = 26;
            this.labelEnabled.Text = "Enabled:";
            // 
            // textBoxError
            // 
            this.textBoxError.Location = new System.Drawing.Point(128, 4);
            this.textBoxError.Name = "textBoxError";
            this.textBoxError.ReadOnly = true;
            this.textBoxError.Size = new System.Drawing.Size(104, 20);
            this.textBoxError.TabIndex = 25;
            this.textBoxError.Text = "";
            // 
            // labelError
            // 
            this.labelError.Location = new System.Drawing.Point(4, 8);
            this.labelError.Name = "labelError";
            this.labelError.Size = new System.Drawing.Size(128, 16);
            this.labelError.TabIndex = 24;
            this.labelError.Text = "Error:";
            // 
            // textBoxRequestAttempts
            // 
            this.textBoxRequestAttempts.Location = new System.Drawing.Point(128, 124);
            this.textBoxRequestAttempts.Name = "textBoxRequestAttempts";
            this.textBoxRequestAttempts.ReadOnly = true;
            this.textBoxRequestAttempts.Size = new System.Drawing.Size(104, 20);
            this.textBoxRequestAttempts.TabIndex = 35;
            this.textBoxRequestAttempts.Text = "";
            // 
            // labelRequestAttempts
            // 
            this.labelRequestAttempts.Location = new System.Drawing.Point(4, 128);
            this.labelRequestAttempts.Name = "labelRequestAttempts";
            this.labelRequestAttempts.Size = new System.Drawing.Size(128, 16);
            this.labelRequestAttempts.TabIndex = 34;
            this.labelRequestAttempts.Text = "Request Attempts:";
            // 
            // textBoxRequestTimeout
            // 
            this.textBoxRequestTimeout.Location = new System.Drawing.Point(128, 100);
            this.textBoxRequestTimeout.Name = "textBoxRequestTimeout";
            this.textBoxRequestTimeout.ReadOnly = true;
            this.textBoxRequestTimeout.Size = new System.Drawing.Size(104, 20);
            this.textBoxRequestTimeout.TabIndex = 33;
            this.textBoxRequestTimeout.Text = "";
            // 
            // labelRequestTimeout
            // 
            this.labelRequestTimeout.Location = new System.Drawing.Point(4, 104);
            this.labelRequestTimeout.Name = "labelRequestTimeout";
            this.labelRequestTimeout.Size = new System.Drawing.Size(128, 16);
            this.labelRequestTimeout.TabIndex = 32;
            this.labelRequestTimeout.Text = "Request Timeout:";
            // 
            // textBoxAutoCreateTagDatabase
            // 
            this.textBoxAutoCreateTagDatabase.Location = new System.Drawing.Point(128, 196);
            this.textBoxAutoCreateTagDatabase.Name = "textBoxAutoCreateTagDatabase";
            this.textBoxAutoCreateTagDatabase.ReadOnly = true;
            this.textBoxAutoCreateTagDatabase.Size = new System.Drawing.Size(104, 20);
            this.textBoxAutoCreateTagDatabase.TabIndex = 31;
            this.textBoxAutoCreateTagDatabase.Text = "";
            // 
            // labelAutoCreateTagDatabase
            // 
            this.labelAutoCreateTagDatabase.Location = new System.Drawing.Point(4, 200);
            this.labelAutoCreateTagDatabase.Name = "labelAutoCreateTagDatabase";
            this.labelAutoCreateTagDatabase.Size = new System.Drawing.Size(136, 16);
            this.labelAutoCreateTagDatabase.TabIndex = 30;
            this.labelAutoCreateTagDatabase.Text = "AutoCreateTagDatabase:";
            // 
            // textBoxAutoDemotionDiscardWrites
            // 
            this.textBoxAutoDemotionDiscardWrites.Location = new System.Drawing.Point(384, 76);
            this.textBoxAutoDemotionDiscardWrites.Name = "textBoxAutoDemotionDiscardWrites";
            this.textBoxAutoDemotionDiscardWrites.ReadOnly = true;
            this.textBoxAutoDemotionDiscardWrites.Size = new System.Drawing.Size(104, 20);
            this.textBoxAutoDemotionDiscardWrites.TabIndex = 55;
            this.textBoxAutoDemotionDiscardWrites.Text = "";
            // 
            // labelAutoDemotionDiscardWrites
            // 
            this.labelAutoDemotionDiscardWrites.Location = new System.Drawing.Point(236, 80);
            this.labelAutoDemotionDiscardWrites.Name = "labelAutoDemotionDiscardWrites";
            this.labelAutoDemotionDiscardWrites.Size = new System.Drawing.Size(160, 16);
            this.labelAutoDemotionDiscardWrites.TabIndex = 54;
            this.labelAutoDemotionDiscardWrites.Text = "Auto Demotion Discard Writes:";
            // 
            // textBoxAutoDemoted
            // 
            this.textBoxAutoDemoted.Location = new System.Drawing.Point(384, 100);
            this.textBoxAutoDemoted.Name = "textBoxAutoDemoted";
            this.textBoxAutoDemoted.ReadOnly = true;
            this.textBoxAutoDemoted.Size = new System.Drawing.Size(104, 20);
            this.textBoxAutoDemoted.TabIndex = 53;
            this.textBoxAutoDemoted.Text = "";
            // 
            // labelAutoDemoted
            // 
            this.labelAutoDemoted.Location = new System.Drawing.Point(236, 104);
            this.labelAutoDemoted.Name = "labelAutoDemoted";
            this.labelAutoDemoted.Size = new System.Drawing.Size(160, 16);
            this.labelAutoDemoted.TabIndex = 52;
            this.labelAutoDemoted.Text = "AutoDemoted:";
            // 
            // textBoxAutoDemotionIntervalMS
            // 
            this.textBoxAutoDemotionIntervalMS.Location = new System.Drawing.Point(384, 52);
            this.textBoxAutoDemotionIntervalMS.Name = "textBoxAutoDemotionIntervalMS";
            this.textBoxAutoDemotionIntervalMS.ReadOnly = true;
            this.textBoxAutoDemotionIntervalMS.Size = new System.Drawing.Size(104, 20);
            this.textBoxAutoDemotionIntervalMS.TabIndex = 51;
            this.textBoxAutoDemotionIntervalMS.Text = "";
            // 
            // labelAutoDemotionIntervalMS
            // 
            this.labelAutoDemotionIntervalMS.Location = new System.Drawing.Point(236, 56);
            this.labelAutoDemotionIntervalMS.Name = "labelAutoDemotionIntervalMS";
            this.labelAutoDemotionIntervalMS.Size = new System.Drawing.Size(160, 16);
            this.labelAutoDemotionIntervalMS.TabIndex = 50;
            this.labelAutoDemotionIntervalMS.Text = "Auto Demotion Interval MS:";
            // 
            // textBoxAutoDemotionCount
            // 
            this.textBoxAutoDemotionCount.Location = new System.Drawing.Point(384, 28);
            this.textBoxAutoDemotionCount.Name = "textBoxAutoDemotionCount";
            this.textBoxAutoDemotionCount.ReadOnly = true;
            this.textBoxAutoDemotionCount.Size = new System.Drawing.Size(104, 20);
            this.textBoxAutoDemotionCount.TabIndex = 49;
            this.textBoxAutoDemotionCount.Text = "";
            // 
            // labelAutoDemotionCount
            // 
            this.labelAutoDemotionCount.Location = new System.Drawing.Point(236, 32);
            this.labelAutoDemotionCount.Name = "labelAutoDemotionCount";
            this.labelAutoDemotionCount.Size = new System.Drawing.Size(160, 16);
            this.labelAutoDemotionCount.TabIndex = 48;
            this.labelAutoDemotionCount.Text = "Auto Demotion Count:";
            // 
            // textBoxAutoDemotionEnabled
            // 
            this.textBoxAutoDemotionEnabled.Location = new System.Drawing.Point(384, 4);
            this.textBoxAutoDemotionEnabled.Name = "textBoxAutoDemotionEnabled";
            this.textBoxAutoDemotionEnabled.ReadOnly = true;
            this.textBoxAutoDemotionEnabled.Size = new System.Drawing.Size(104, 20);
            this.textBoxAutoDemotionEnabled.TabIndex = 47;
            this.textBoxAutoDemotionEnabled.Text = "";
            // 
            // labelAutoDemotionEnabled
            // 
            this.labelAutoDemotionEnabled.Location = new System.Drawing.Point(236, 8);
            this.labelAutoDemotionEnabled.Name = "labelAutoDemotionEnabled";
            this.labelAutoDemotionEnabled.Size = new System.Drawing.Size(160, 16);
            this.labelAutoDemotionEnabled.TabIndex = 46;
            this.labelAutoDemotionEnabled.Text = "Auto Demotion Enabled:";
            // 
            // textBoxConnectTimeout
            // 
            this.textBoxConnectTimeout.Location = new System.Drawing.Point(128, 148);
            this.textBoxConnectTimeout.Name = "textBoxConnectTimeout";
            this.textBoxConnectTimeout.ReadOnly = true;
            this.textBoxConnectTimeout.Size = new System.Drawing.Size(104, 20);
            this.textBoxConnectTimeout.TabIndex = 50;
            this.textBoxConnectTimeout.Text = "";
            // 
            // labelConnectTimeout
            // 
            this.labelConnectTimeout.Location = new System.Drawing.Point(4, 152);
            this.labelConnectTimeout.Name = "labelConnectTimeout";
            this.labelConnectTimeout.Size = new System.Drawing.Size(128, 16);
            this.labelConnectTimeout.TabIndex = 49;
            this.labelConnectTimeout.Text = "Connect Timeout:";
            // 
            // textBoxDeviceId
            // 
            this.textBoxDeviceId.Location = new System.Drawing.Point(128, 76);
            this.textBoxDeviceId.Name = "textBoxDeviceId";
            this.textBoxDeviceId.ReadOnly = true;
            this.textBoxDeviceId.Size = new System.Drawing.Size(104, 20);
            this.textBoxDeviceId.TabIndex = 54;
            this.textBoxDeviceId.Text = "";
            // 
            // labelDeviceId
            // 
            this.labelDeviceId.Location = new System.Drawing.Point(4, 80);
            this.labelDeviceId.Name = "labelDeviceId";
            this.labelDeviceId.Size = new System.Drawing.Size(128, 16);
            this.labelDeviceId.TabIndex = 53;
            this.labelDeviceId.Text = "DeviceId:";
            // 
            // textBoxInterRequestDelayMS
            // 
            this.textBoxInterRequestDelayMS.Location = new System.Drawing.Point(128, 172);
            this.textBoxInterRequestDelayMS.Name = "textBoxInterRequestDelayMS";
            this.textBoxInterRequestDelayMS.ReadOnly = true;
            this.textBoxInterRequestDelayMS.Size = new System.Drawing.Size(104, 20);
            this.textBoxInterRequestDelayMS.TabIndex = 52;
            this.textBoxInterRequestDelayMS.Text = "";
            // 
            // labelInterRequestDelayMS
            // 
            this.labelInterRequestDelayMS.Location = new System.Drawing.Point(4, 176);
            this.labelInterRequestDelayMS.Name = "labelInterRequestDelayMS";
            this.labelInterRequestDelayMS.Size = new System.Drawing.Size(128, 16);
            this.labelInterRequestDelayMS.TabIndex = 51;
            this.labelInterRequestDelayMS.Text = "Inter Request Delay MS:";
            // 
            // textBoxEncapsulationProtocol
            // 
            this.textBoxEncapsulationProtocol.Location = new System.Drawing.Point(384, 172);
            this.textBoxEncapsulationProtocol.Name = "textBoxEncapsulationProtocol";
            this.textBoxEncapsulationProtocol.ReadOnly = true;
            this.textBoxEncapsulationProtocol.Size = new System.Drawing.Size(104, 20);
            this.textBoxEncapsulationProtocol.TabIndex = 60;
            this.textBoxEncapsulationProtocol.Text = "";
            // 
            // labelEncapsulationProtocol
            // 
            this.labelEncapsulationProtocol.Location = new System.Drawing.Point(236, 176);
            this.labelEncapsulationProtocol.Name = "labelEncapsulationProtocol";
            this.labelEncapsulationProtocol.Size = new System.Drawing.Size(124, 16);
            this.labelEncapsulationProtocol.TabIndex = 59;
            this.labelEncapsulationProtocol.Text = "Encapsulation Protocol:";
            // 
            // textBoxEncapsulationPort
            // 
            this.textBoxEncapsulationPort.Location = new System.Drawing.Point(384, 148);
            this.textBoxEncapsulationPort.Name = "textBoxEncapsulationPort";
            this.textBoxEncapsulationPort.ReadOnly = true;
            this.textBoxEncapsulationPort.Size = new System.Drawing.Size(104, 20);
            this.textBoxEncapsulationPort.TabIndex = 58;
            this.textBoxEncapsulationPort.Text = "";
            // 
            // labelEncapsulationPort
            // 
            this.labelEncapsulationPort.Location = new System.Drawing.Point(236, 152);
            this.labelEncapsulationPort.Name = "labelEncapsulationPort";
            this.labelEncapsulationPort.Size = new System.Drawing.Size(124, 16);
            this.labelEncapsulationPort.TabIndex = 57;
            this.labelEncapsulationPort.Text = "Encapsulation Port:";
            // 
            // textBoxEncapsulationIp
            // 
            this.textBoxEncapsulationIp.Location = new System.Drawing.Point(384, 124);
            this.textBoxEncapsulationIp.Name = "textBoxEncapsulationIp";
            this.textBoxEncapsulationIp.ReadOnly = true;
            this.textBoxEncapsulationIp.Size = new System.Drawing.Size(104, 20);
            this.textBoxEncapsulationIp.TabIndex = 56;
            this.textBoxEncapsulationIp.Text = "";
            // 
            // labelEncapsulationIp
            // 
            this.labelEncapsulationIp.Location = new System.Drawing.Point(236, 128);
            this.labelEncapsulationIp.Name = "labelEncapsulationIp";
            this.labelEncapsulationIp.Size = new System.Drawing.Size(124, 16);
            this.labelEncapsulationIp.TabIndex = 55;
            this.labelEncapsulationIp.Text = "Encapsulation Ip:";
            // 
            // DeviceControl
            // 
            this.Controls.Add(this.textBoxDeviceId);
            this.Controls.Add(this.labelDeviceId);
            this.Controls.Add(this.textBoxInterRequestDelayMS);
            this.Controls.Add(this.labelInterRequestDelayMS);
            this.Controls.Add(this.textBoxConnectTimeout);
            this.Controls.Add(this.labelConnectTimeout);
            this.Controls.Add(this.textBoxRequestAttempts);
            this.Controls.Add(this.labelRequestAttempts);
            this.Controls.Add(this.textBoxRequestTimeout);
            this.Controls.Add(this.labelRequestTimeout);
            this.Controls.Add(this.textBoxAutoCreateTagDatabase);
            this.Controls.Add(this.labelAutoCreateTagDatabase);
            this.Controls.Add(this.textBoxSimulated);
            this.Controls.Add(this.labelSimulated);
            this.Controls.Add(this.textBoxEnabled);
            this.Controls.Add(this.labelEnabled);
            this.Controls.Add(this.textBoxError);
            this.Controls.Add(this.labelError);
            this.Controls.Add(this.textBoxEncapsulationProtocol);
            this.Controls.Add(this.labelEncapsulationProtocol);
            this.Controls.Add(this.textBoxEncapsulationPort);
            this.Controls.Add(this.labelEncapsulationPort);
            this.Controls.Add(this.textBoxEncapsulationIp);
            this.Controls.Add(this.labelEncapsulationIp);
            this.Controls.Add(this.textBoxAutoDemotionEnabled);
            this.Controls.Add(this.labelAutoDemotionEnabled);
            this.Controls.Add(this.textBoxAutoDemotionDiscardWrites);
            this.Controls.Add(this.labelAutoDemotionDiscardWrites);
            this.Controls.Add(this.textBoxAutoDemoted);
            this.Controls.Add(this.labelAutoDemoted);
            this.Controls.Add(this.textBoxAutoDemotionIntervalMS);
            this.Controls.Add(this.labelAutoDemotionIntervalMS);
            this.Controls.Add(this.textBoxAutoDemotionCount);
            this.Controls.Add(this.labelAutoDemotionCount);
            this.Name = "DeviceControl";
            this.Size = new System.Drawing.Size(492, 220);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// Adds the three status items straight to the subscription as bool values, with no
        /// property check and the return code not inspected.
        /// </summary>
        private void Init()
        {
            // the array of items which should be read the first time (main items).
            ItemIdentifier[] items;

            items = new ItemIdentifier[3];
            items[0] = new ItemIdentifier();
            items[0].ItemName = (Praefix + Error);
            items[0].ClientHandle = textBoxError;
            items[0].DataType = typeof(bool);
            items[1] = new ItemIdentifier();
            items[1].ItemName = (Praefix + Enabled_);
            items[1].ClientHandle = textBoxEnabled;
            items[1].DataType = typeof(bool);
            items[2] = new ItemIdentifier();
            items[2].ItemName = (Praefix + Simulated);
            items[2].ClientHandle = textBoxSimulated;
            items[2].DataType = typeof(bool);

            // The array is passed by ref, so the server may update the item entries in place.
            m_DaServerMgt.SubscriptionAddItems(
                m_ServerSubscription,
                ref items);
        }

        /// <summary>
        /// Probes a group of items with GetProperties and subscribes them only when that call
        /// returns SUCCEEDED; otherwise the group is dropped without notice.
        /// </summary>
        private void AddItemsIfExist(ItemIdentifier[] items)
        {
            // Starts as SUCCEEDED so that only a failed probe, a failed add or an exception
            // changes it; the value is not returned to the caller.
            ReturnCode retVal = ReturnCode.SUCCEEDED;
            try
            {
                ItemProperties[] props = null;
                // The two false flags and the property list are passed through unchanged. Only the
                // overall return code is checked, not the individual entries in props.
                retVal = m_DaServerMgt.GetProperties(
                    ref items,
                    ref m_PropertyIDs,
                    false,
                    false,
                    out props
                    );
                // if the properties cannot be read, ignore the current items
                if (retVal == ReturnCode.SUCCEEDED)
                {
                    // Runs on the same items array, which GetProperties may have updated through
                    // its ref parameter.
                    retVal = m_DaServerMgt.SubscriptionAddItems(
                        m_ServerSubscription,
                        ref items);
                }
            }
            catch (Exception)
            {
                // Any exception from probing or adding is caught here, so a failing group cannot
                // abort the constructor; the remaining groups are still tried.
                retVal = ReturnCode.ITEMERROR;
            }
        }
   }
}
