/*
 * A Windows Forms user control that connects to an OPC DA server through ClientAce and shows six
 * of the server's system values in read-only text boxes. EndInit creates the server manager,
 * connects and subscribes to the six items. It does this only when the control has a parent and is
 * not in design mode. Each item carries its own TextBox as client handle. DataChanged arrives on a
 * ClientAce thread and is forwarded with BeginInvoke to CallbackMethod on the UI thread, which
 * writes each value into the box named by its handle. HandleCreated passes true to
 * SubscriptionModify once connected, and Dispose cancels the subscription before disconnecting;
 * errors along the way are written into the project name box.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Fenvovo.ClientAce.OpcDaClient;

namespace Fenvovo.ClientAce.RalneFenControls {
    /// <summary>
    /// ClientAce RalneFen Server State Control
    /// </summary>
    [System.ComponentModel.Description("ClientAce RalneFen Server State Control")]
    [System.Drawing.ToolboxBitmap(typeof(ClientAceRalneFenServerState), "ClientAceToolBox.bmp")]

    public class ClientAceRalneFenServerState : System.Windows.Forms.UserControl, System.ComponentModel.ISupportInitialize {
        private const string Praefix = "opcda://";
        /// <summary>
        /// Default ProgID; when ProgID still equals this value, EndInit connects with ProgID_CLSID
        /// instead.
        /// </summary>
        private const string ProgID_const = "FenvoVo.RalneFen.V4";
        // ProgID+StartAdress 
        private const string ProgID_CLSID = "FenvoVo.RalneFen.V4/{6e6170f0-ff2d-11d2-8087-00105aa8f840}";
        /// <summary>
        /// Node used in the connection URL; it is read only inside EndInit, so later changes do not
        /// reconnect.
        /// </summary>
        private string m_NodeName = "localhost";
        private string m_ProgID = ProgID_const;
        /// <summary>
        /// Server item names subscribed in EndInit, each paired there with the text box that
        /// displays it.
        /// </summary>
        private const string Date = "_System._Date";
        private const string Time = "_System._Time";
        private const string ClientCount = "_System._ClientCount";
        private const string TotalTagCount = "_System._TotalTagCount";
        private const string ActiveTagCount = "_System._ActiveTagCount";
        private const string ProjectName = "_System._FullProjectName";
        /// <summary>
        /// Update rate passed to Subscribe; the server returns its revised rate in
        /// revisedUpdateRate, which is not stored.
        /// </summary>
        private const int UpdateRate = 250;

        /// <summary>
        /// Stays null until EndInit creates it, so Dispose and the HandleCreated handler test for
        /// null first.
        /// </summary>
        private DaServerMgt m_ServerMgt;              // DA Server Manager
        /// <summary>
        /// Server handle returned by Subscribe, later passed to SubscriptionModify and
        /// SubscriptionCancel.
        /// </summary>
        private int m_ServerSubscription;      // Subscription

        // Asynchronous Callback:
        // ======================
        // DataChanged is raised on a ClientAce thread; BeginInvoke marshals
        // the processing to the control's UI thread.
        private CallbackDelegate m_CallbackDelegate;
        /// <summary>
        /// Same parameters as the DataChanged event, so the event arguments pass through
        /// BeginInvoke unchanged.
        /// </summary>
        private delegate void CallbackDelegate(int clientSubscription, bool allQualitiesGood, bool noErrors, ItemValueCallback[] itemValues);
        // saves ASyncResults
        private ArrayList m_AsyncCallbacks = new ArrayList(5);
        private System.Windows.Forms.GroupBox groupBoxServerState;
        private System.Windows.Forms.Label labelClientCount; //Client Count:
        private System.Windows.Forms.TextBox textBoxClientCount; //ClientCount
        private System.Windows.Forms.TextBox textBoxTotalTagCount; //TotalTagCount
        private System.Windows.Forms.Label labelTotalTagCount; //Total Tag Count:
        private System.Windows.Forms.TextBox textBoxActiveTagCount;  //ActiveTagCount
        private System.Windows.Forms.Label labelActiveTagCount; //Active Tag Count:
        private System.Windows.Forms.Label labelProjectName; //Project Name:
        private System.Windows.Forms.TextBox textBoxProjectName;  //Project Name
        private System.Windows.Forms.Label labelDate; // Date:
        private System.Windows.Forms.Label labelTime; //Time:
        private System.Windows.Forms.TextBox textBoxDate; //Date
        private System.Windows.Forms.TextBox textBoxTime; //Time
        private System.ComponentModel.Container components = null;

        #region Properties

        /// <summary>
        /// The ProgID of the OPC Server.
        /// </summary>
        [System.ComponentModel.Category("OPC Server Settings")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("The ProgID of the OPC Server.")]
        public string ProgID {
            // Read only in EndInit; setting it afterwards has no effect on an existing connection.
            get { return m_ProgID; }
            set { m_ProgID = value; }
        }

        /// <summary>
        /// Name or IP address of the node where the OPC Server is running
        /// </summary>
        [System.ComponentModel.Category("OPC Server Settings")]
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Description("Name or IP address of the node where the OPC Server is running")]
        public string NodeName {
            get { return m_NodeName; }
            set { m_NodeName = value; }
        }
        #endregion

        /// <summary>
        /// Builds the child controls, creates the callback delegate once for reuse by every
        /// BeginInvoke, and hooks HandleCreated.
        /// </summary>
        public ClientAceRalneFenServerState() {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            m_CallbackDelegate = new CallbackDelegate(CallbackMethod);
            this.HandleCreated += new EventHandler(ClientAceRalneFenServerState_HandleCreated);
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            // Server cleanup runs only on an explicit Dispose, not from the finalizer path.
            if (disposing) {
                // Cancel subscription
                // -------------------
                if (m_ServerMgt != null) {
                    // Only a connected manager has a subscription to cancel.
                    if (m_ServerMgt.IsConnected) {
                        try {
                            // The subscription is cancelled before Disconnect, while the
                            // connection it belongs to still exists.
                            m_ServerMgt.SubscriptionCancel(m_ServerSubscription);

                            // Disconnect from Server
                            m_ServerMgt.Disconnect();
                        } catch (Exception ex) {
                            // Failures are shown in the project name box rather than thrown out of
                            // Dispose.
                            textBoxProjectName.Text = ex.Message;
                        }
                    }
                }
                if (components != null) {
                    components.Dispose();
                }
            }
            // Base disposal always runs, even when the server calls failed.
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.groupBoxServerState = new System.Windows.Forms.GroupBox();

            this.labelClientCount = new System.Windows.Forms.Label();
            this.textBoxClientCount = new System.Windows.Forms.TextBox();
            this.textBoxTotalTagCount = new System.Windows.Forms.TextBox();
            this.labelTotalTagCount = new System.Windows.Forms.Label();
            this.textBoxActiveTagCount = new System.Windows.Forms.TextBox();
            this.labelActiveTagCount = new System.Windows.Forms.Label();
            this.labelProjectName = new System.Windows.Forms.Label();
            this.textBoxProjectName = new System.Windows.Forms.TextBox();
            this.textBoxDate = new System.Windows.Forms.TextBox();
            this.labelDate = new System.Windows.Forms.Label();
            this.textBoxTime = new System.Windows.Forms.TextBox();
            this.labelTime = new System.Windows.Forms.Label();

            this.groupBoxServerState.SuspendLayout();
            this.SuspendLayout();

            // 
            // groupBoxServerState
            // 
            this.groupBoxServerState.Controls.Add(this.textBoxTime);
            this.groupBoxServerState.Controls.Add(this.labelTime);
            this.groupBoxServerState.Controls.Add(this.textBoxDate);
            this.groupBoxServerState.Controls.Add(this.labelDate);
            this.groupBoxServerState.Controls.Add(this.textBoxProjectName);
            this.groupBoxServerState.Controls.Add(this.labelProjectName);
            this.groupBoxServerState.Controls.Add(this.textBoxActiveTagCount);
            this.groupBoxServerState.Controls.Add(this.labelActiveTagCount);
            this.groupBoxServerState.Controls.Add(this.textBoxTotalTagCount);
            this.groupBoxServerState.Controls.Add(this.labelTotalTagCount);
            this.groupBoxServerState.Controls.Add(this.textBoxClientCount);
            this.groupBoxServerState.Controls.Add(this.labelClientCount);
            this.groupBoxServerState.Location = new System.Drawing.Point(0, 0);
            this.groupBoxServerState.Name = "groupBoxServerState";
            this.groupBoxServerState.Size = new System.Drawing.Size(392, 168);
            this.groupBoxServerState.TabIndex = 0;
            this.groupBoxServerState.TabStop = false;
            this.groupBoxServerState.Text = "Server State";

            // 
            // labelClientCount
            // 
            this.labelClientCount.Location = new System.Drawing.Point(8, 28);
            this.labelClientCount.Name = "labelClientCount";
            this.labelClientCount.Size = new System.Drawing.Size(100, 16);
            this.labelClientCount.TabIndex = 0;
            this.labelClientCount.Text = "Client Count:";
            // 
            // textBoxClientCount
            // 
            this.textBoxClientCount.Location = new System.Drawing.Point(116, 24);
            this.textBoxClientCount.Name = "textBoxClientCount";
            this.textBoxClientCount.ReadOnly = true;
            this.textBoxClientCount.TabIndex = 1;
            this.textBoxClientCount.Text = "";
            // 
            // textBoxTotalTagCount
            // 
            this.textBoxTotalTagCount.Location = new System.Drawing.Point(116, 52);
            this.textBoxTotalTagCount.Name = "textBoxTotalTagCount";
            this.textBoxTotalTagCount.ReadOnly = true;
            this.textBoxTotalTagCount.TabIndex = 3;
            this.textBoxTotalTagCount.Text = "";
            // 
            // labelTotalTagCount
            // 
            this.labelTotalTagCount.Location = new System.Drawing.Point(8, 56);
            this.labelTotalTagCount.Name = "labelTotalTagCount";
            this.labelTotalTagCount.Size = new System.Drawing.Size(100, 16);
            this.labelTotalTagCount.TabIndex = 2;
            this.labelTotalTagCount.Text = "Total Tag Count:";
            // 
            // textBoxActiveTagCount
            // 
            this.textBoxActiveTagCount.Location = new System.Drawing.Point(116, 76);
            this.textBoxActiveTagCount.Name = "textBoxActiveTagCount";
            this.textBoxActiveTagCount.ReadOnly = true;
            this.textBoxActiveTagCount.TabIndex = 5;
            this.textBoxActiveTagCount.Text = "";
            // 
            // labelActiveTagCount
            // 
            this.labelActiveTagCount.Location = new System.Drawing.Point(8, 80);
            this.labelActiveTagCount.Name = "labelActiveTagCount";
            this.labelActiveTagCount.Size = new System.Drawing.Size(100, 16);
            this.labelActiveTagCount.TabIndex = 4;
            this.labelActiveTagCount.Text = "Active Tag Count:";
            // 
            // labelProjectName
            // 
            this.labelProjectName.Location = new System.Drawing.Point(8, 116);
            this.labelProjectName.Name = "labelProjectName";
            this.labelProjectName.Size = new System.Drawing.Size(100, 16);
            this.labelProjectName.TabIndex = 6;
            this.labelProjectName.Text = "Project Name:";
            // 
            // textBoxProjectName
            // 
            this.textBoxProjectName.Location = new System.Drawing.Point(8, 136);
            this.textBoxProjectName.Name = "textBoxProjectName";
            this.textBoxProjectName.ReadOnly = true;
            this.textBoxProjectName.Size = new System.Drawing.Size(372, 20);
            this.textBoxProjectName.TabIndex = 7;
            this.textBoxProjectName.Text = "";
            // 
            // textBoxDate
            // 
            this.textBoxDate.Location = new System.Drawing.Point(280, 24);
            this.textBoxDate.Name = "textBoxDate";
            this.textBoxDate.ReadOnly = true;
            this.textBoxDate.TabIndex = 9;
            this.textBoxDate.Text = "";
            // 
            // labelDate
            // 
            this.labelDate.Location = new System.Drawing.Point(232, 28);
            this.labelDate.Name = "labelDate";
            this.labelDate.Size = new System.Drawing.Size(40, 16);
            this.labelDate.TabIndex = 8;
            this.labelDate.Text = "Date:";
            // 
            // textBoxTime
            // 
            this.textBoxTime.Location = new System.Drawing.Point(280, 52);
            this.textBoxTime.Name = "textBoxTime";
            this.textBoxTime.ReadOnly = true;
            this.textBoxTime.TabIndex = 11;
            this.textBoxTime.Text = "";
            // 
            // labelTime
            // 
            this.labelTime.Location = new System.Drawing.Point(232, 56);
            this.labelTime.Name = "labelTime";
            this.labelTime.Size = new System.Drawing.Size(40, 16);
            this.labelTime.TabIndex = 10;
            this.labelTime.Text = "Time:";

            // 
            // ServerStateControl
            // 
            this.Controls.Add(this.groupBoxServerState);
            this.Name = "ServerStateControl";
            this.Size = new System.Drawing.Size(396, 172);
            this.groupBoxServerState.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Runs on a ClientAce thread, so it must not touch the text boxes; it only queues
        /// CallbackMethod on the UI thread.
        /// </summary>
        private void m_ServerMgt_DataChanged(int clientSubscription, bool allQualitiesGood, bool noErrors, ItemValueCallback[] itemValues) {
            // Marshal the data change to the UI thread
            try {
                lock (m_AsyncCallbacks.SyncRoot) {
                    // BeginInvoke throws when the control has no window handle or is disposed; the
                    // catch then drops this update.
                    m_AsyncCallbacks.Add(BeginInvoke(m_CallbackDelegate, new object[] { clientSubscription, allQualitiesGood, noErrors, itemValues }));
                } // lock (m_AsyncCallbacks.SyncRoot) {
            } catch (Exception) {
                // maybe control has already been Disposed
            }
        }

        /// <summary>
        /// Runs on the UI thread, first settling the bookkeeping for a queued call, then copying
        /// values into the text boxes.
        /// </summary>
        private void CallbackMethod(int clientSubscription, bool allQualitiesGood, bool noErrors, ItemValueCallback[] itemValues) {
            // Callback processing (executed on the UI thread)
            lock (m_AsyncCallbacks.SyncRoot) {
                if (m_AsyncCallbacks.Count > 0) {
                    // Takes the oldest recorded result, not necessarily the one for this call.
                    IAsyncResult asyncResult = m_AsyncCallbacks[0] as IAsyncResult; // accessing only index = 0 because only 1 callback allowed at any time
                    // finish the asynchronous Invoke
                    // The running call itself is not finished yet, and Mono's EndInvoke would wait for it.
                    if (asyncResult.IsCompleted)
                        EndInvoke(asyncResult);
                    // The entry is removed whether or not EndInvoke ran, so the list does not grow
                    // with each update.
                    m_AsyncCallbacks.Remove(asyncResult);
                } // if (m_AsyncCallbacks.Count > 0) {
            } // lock (m_AsyncCallbacks.SyncRoot) {

            TextBox textBox;
            foreach (ItemValueCallback itemValueCallback in itemValues) {
                // The ClientHandle is the TextBox that EndInit stored on the item; any other
                // handle is skipped.
                textBox = itemValueCallback.ClientHandle as TextBox;
                if (textBox != null) {
                    object value = itemValueCallback.Value;
                    // A null value clears the box; otherwise the box shows the value's ToString
                    // text.
                    textBox.Text = value != null ? value.ToString() : string.Empty;
                } // if (textBox != null) {
            } // foreach (ItemValueCallback itemValueCallback in itemValues) {
        }

        #region ISupportInitialize Members

        /// <summary>
        /// The BeginInit() method signals the object that initialization is starting. 
        /// To prevent use of the control as it is being initialized.
        /// </summary>
        public void BeginInit() {
        }

        /// <summary>
        /// The EndInit() method signals the object that initialization has completed. 
        /// To allow normal use of the control now that it has been initialized.
        /// </summary>
        public void EndInit() {
            // Without a parent, or in the designer, m_ServerMgt stays null and the boxes stay
            // empty.
            if (this.Parent != null) {
                if (!this.DesignMode) {
                    m_ServerMgt = new DaServerMgt();

                    // Filled by Connect; Subscribe follows whatever it holds, and only thrown
                    // exceptions reach the catch.
                    bool connectFailed;
                    try {
                        // Connect to Server
                        // -----------------
                        string progID = ProgID;
                        if (progID == ProgID_const) {
                            // force CLSID to Class Product ID
                            progID = ProgID_CLSID;
                        }

                        string url = Praefix + m_NodeName + "/" + progID;

                        ConnectInfo connectInfo = new ConnectInfo("en-US", true, true, 0);
                        m_ServerMgt.Connect(url, 0, ref connectInfo, out connectFailed);

                        // Subscription 
                        // ------------
                        // Subscription to monitor server state 
                        ItemIdentifier[] itemIDs = new ItemIdentifier[6];

                        // Each item's DataType is string, and its ClientHandle lets CallbackMethod
                        // route the value to the matching text box.
                        itemIDs[0] = new ItemIdentifier();
                        itemIDs[0].ItemName = ClientCount;
                        itemIDs[0].ClientHandle = textBoxClientCount;
                        itemIDs[0].DataType = typeof(string);

                        itemIDs[1] = new ItemIdentifier();
                        itemIDs[1].ItemName = TotalTagCount;
                        itemIDs[1].ClientHandle = textBoxTotalTagCount;
                        itemIDs[1].DataType = typeof(string);

                        itemIDs[2] = new ItemIdentifier();
                        itemIDs[2].ItemName = ActiveTagCount;
                        itemIDs[2].ClientHandle = textBoxActiveTagCount;
                        itemIDs[2].DataType = typeof(string);

                        itemIDs[3] = new ItemIdentifier();
                        itemIDs[3].ItemName = ProjectName;
                        itemIDs[3].ClientHandle = textBoxProjectName;
                        itemIDs[3].DataType = typeof(string);

                        itemIDs[4] = new ItemIdentifier();
                        itemIDs[4].ItemName = Date;
                        itemIDs[4].ClientHandle = textBoxDate;
                        itemIDs[4].DataType = typeof(string);

                        itemIDs[5] = new ItemIdentifier();
                        itemIDs[5].ItemName = Time;
                        itemIDs[5].ClientHandle = textBoxTime;
                        itemIDs[5].DataType = typeof(string);

                        int revisedUpdateRate;
                        int serverSubscription = 0;
                        // The handler is attached before Subscribe, so it is already in place for
                        // any change the new subscription reports.
                        m_ServerMgt.DataChanged += new DaServerMgt.DataChangedEventHandler(m_ServerMgt_DataChanged);
                        // Subscribe receives the six items by ref, with the second argument false,
                        // which HandleCreated later changes by passing true to SubscriptionModify.
                        m_ServerMgt.Subscribe(0, false, UpdateRate, out revisedUpdateRate, 0.0f, ref itemIDs, out serverSubscription);
                        m_ServerSubscription = serverSubscription;
                    } catch (Exception ex) {
                        // Connect or subscribe errors appear in the project name box instead of
                        // stopping the form from loading.
                        textBoxProjectName.Text = ex.Message;
                    }
                } // if (!this.DesignMode) { 
            } // if (this.Parent != null) {
        }
        #endregion

        /// <summary>
        /// Acts only if EndInit has already connected; if the handle is created first, the manager
        /// is still null and nothing is changed.
        /// </summary>
        private void ClientAceRalneFenServerState_HandleCreated(object sender, EventArgs e) {
            try {
                if (m_ServerMgt != null) {
                    if (m_ServerMgt.IsConnected) {
                        // Reuses the handle stored by EndInit, with true for the second argument.
                        m_ServerMgt.SubscriptionModify(m_ServerSubscription, true);
                    } // if (m_ServerMgt.IsConnected) {
                } // if (m_ServerMgt != null) {
            } catch (Exception ex) {
                // Errors go to the project name box, like those from EndInit and Dispose.
                textBoxProjectName.Text = ex.Message;
            }
        }
    }
}
