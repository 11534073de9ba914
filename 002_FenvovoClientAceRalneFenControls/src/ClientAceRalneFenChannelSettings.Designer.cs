namespace Fenvovo.ClientAce.RalneFenControls
{
	partial class ClientAceRalneFenChannelSettings
	{
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageChannelSettings;
		private System.Windows.Forms.TabPage tabPageChannelDiagnostics;
		private System.Windows.Forms.Label labelChannelName;
		private System.Windows.Forms.ComboBox comboBoxNetworkAdapter;
		private System.Windows.Forms.Label labelDutyCycle;
		private System.Windows.Forms.Button buttonDutyCycle;
		private System.Windows.Forms.CheckBox checkBoxEnableDiagnostics;
		private System.Windows.Forms.TextBox textBoxReadSuccess;
		private System.Windows.Forms.TextBox textBoxReadFailed;
		private System.Windows.Forms.TextBox textBoxWriteFailed;
		private System.Windows.Forms.TextBox textBoxWriteSuccess;
		private System.Windows.Forms.TextBox textBoxBytesRX;
		private System.Windows.Forms.TextBox textBoxBytesTX;
		private System.Windows.Forms.Button buttonReset;
		private System.Windows.Forms.TextBox textBoxChannelName;
		private System.Windows.Forms.TextBox textBoxFlowControl;
		private System.Windows.Forms.TextBox textBoxStopBits;
		private System.Windows.Forms.TextBox textBoxParity;
		private System.Windows.Forms.Label labelFlowControl;
		private System.Windows.Forms.Label labelStopBits;
		private System.Windows.Forms.Label labelParity;
		private System.Windows.Forms.TextBox textBoxDataBits;
		private System.Windows.Forms.Label labelDataBits;
		private System.Windows.Forms.TextBox textBoxBaudRate;
		private System.Windows.Forms.Label labelBaudRate;
		private System.Windows.Forms.TextBox textBoxComID;
		private System.Windows.Forms.Label labelComID;
		private System.Windows.Forms.TextBox textBoxReportComErrors;
		private System.Windows.Forms.Label labelReportComErrors;
		private System.Windows.Forms.TabPage tabPageSerialBased;
		private System.Windows.Forms.Label labelNetworkAdapter;
		private System.Windows.Forms.Label labelRXBytes;
		private System.Windows.Forms.Label labelTXBytes;
		private System.Windows.Forms.Label labelFailedWrites;
		private System.Windows.Forms.Label labelSuccessfulWrites;
		private System.Windows.Forms.Label labelFailedReads;
		private System.Windows.Forms.Label labelSuccessfulReads;
		private System.Windows.Forms.TabPage tabPageRTSManual;
		private System.Windows.Forms.TextBox textBoxRTSLineDrop;
		private System.Windows.Forms.Label labelRTSLineDrop;
		private System.Windows.Forms.TextBox textBoxRTSLineRaise;
		private System.Windows.Forms.Label labelRTSLineRaise;
		private System.Windows.Forms.TextBox textBoxRTSLinePollDelay;
		private System.Windows.Forms.Label labelRTSLinePollDelay;
		private System.Windows.Forms.TextBox textBoxUnsolicitedEncapsulationPort;
		private System.Windows.Forms.Label labelUnsolicitedEncapsulationPort;
		private System.Windows.Forms.TextBox textBoxUnsolicitedEncapsulationProtocol;
		private System.Windows.Forms.Label labelUnsolicitedEncapsulationProtocol;
		private System.Windows.Forms.TabPage tabPageUnsolicitedEncapsulation;
		private System.Windows.Forms.NumericUpDown numUpDownDutyCyle;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageChannelSettings = new System.Windows.Forms.TabPage();
			this.numUpDownDutyCyle = new System.Windows.Forms.NumericUpDown();
			this.checkBoxEnableDiagnostics = new System.Windows.Forms.CheckBox();
			this.buttonDutyCycle = new System.Windows.Forms.Button();
			this.labelDutyCycle = new System.Windows.Forms.Label();
			this.comboBoxNetworkAdapter = new System.Windows.Forms.ComboBox();
			this.labelNetworkAdapter = new System.Windows.Forms.Label();
			this.textBoxChannelName = new System.Windows.Forms.TextBox();
			this.labelChannelName = new System.Windows.Forms.Label();
			this.tabPageUnsolicitedEncapsulation = new System.Windows.Forms.TabPage();
			this.textBoxUnsolicitedEncapsulationProtocol = new System.Windows.Forms.TextBox();
			this.labelUnsolicitedEncapsulationProtocol = new System.Windows.Forms.Label();
			this.textBoxUnsolicitedEncapsulationPort = new System.Windows.Forms.TextBox();
			this.labelUnsolicitedEncapsulationPort = new System.Windows.Forms.Label();
			this.tabPageSerialBased = new System.Windows.Forms.TabPage();
			this.textBoxReportComErrors = new System.Windows.Forms.TextBox();
			this.labelReportComErrors = new System.Windows.Forms.Label();
			this.textBoxFlowControl = new System.Windows.Forms.TextBox();
			this.labelFlowControl = new System.Windows.Forms.Label();
			this.textBoxStopBits = new System.Windows.Forms.TextBox();
			this.labelStopBits = new System.Windows.Forms.Label();
			this.textBoxParity = new System.Windows.Forms.TextBox();
			this.labelParity = new System.Windows.Forms.Label();
			this.textBoxDataBits = new System.Windows.Forms.TextBox();
			this.labelDataBits = new System.Windows.Forms.Label();
			this.textBoxBaudRate = new System.Windows.Forms.TextBox();
			this.labelBaudRate = new System.Windows.Forms.Label();
			this.textBoxComID = new System.Windows.Forms.TextBox();
			this.labelComID = new System.Windows.Forms.Label();
			this.tabPageChannelDiagnostics = new System.Windows.Forms.TabPage();
			this.buttonReset = new System.Windows.Forms.Button();
			this.textBoxBytesRX = new System.Windows.Forms.TextBox();
			this.labelRXBytes = new System.Windows.Forms.Label();
			this.textBoxBytesTX = new System.Windows.Forms.TextBox();
			this.labelTXBytes = new System.Windows.Forms.Label();
			this.textBoxWriteFailed = new System.Windows.Forms.TextBox();
			this.labelFailedWrites = new System.Windows.Forms.Label();
			this.textBoxWriteSuccess = new System.Windows.Forms.TextBox();
			this.labelSuccessfulWrites = new System.Windows.Forms.Label();
			this.textBoxReadFailed = new System.Windows.Forms.TextBox();
			this.labelFailedReads = new System.Windows.Forms.Label();
			this.textBoxReadSuccess = new System.Windows.Forms.TextBox();
			this.labelSuccessfulReads = new System.Windows.Forms.Label();
			this.tabPageRTSManual = new System.Windows.Forms.TabPage();
			this.textBoxRTSLinePollDelay = new System.Windows.Forms.TextBox();
			this.labelRTSLinePollDelay = new System.Windows.Forms.Label();
			this.textBoxRTSLineDrop = new System.Windows.Forms.TextBox();
			this.labelRTSLineDrop = new System.Windows.Forms.Label();
			this.textBoxRTSLineRaise = new System.Windows.Forms.TextBox();
			this.labelRTSLineRaise = new System.Windows.Forms.Label();
			this.tabControl.SuspendLayout();
			this.tabPageChannelSettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numUpDownDutyCyle)).BeginInit();
			this.tabPageUnsolicitedEncapsulation.SuspendLayout();
			this.tabPageSerialBased.SuspendLayout();
			this.tabPageChannelDiagnostics.SuspendLayout();
			this.tabPageRTSManual.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageChannelSettings);
			this.tabControl.Controls.Add(this.tabPageUnsolicitedEncapsulation);
			this.tabControl.Controls.Add(this.tabPageSerialBased);
			this.tabControl.Controls.Add(this.tabPageChannelDiagnostics);
			this.tabControl.Controls.Add(this.tabPageRTSManual);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(496, 256);
			this.tabControl.TabIndex = 0;
			// 
			// tabPageChannelSettings
			// 
			this.tabPageChannelSettings.Controls.Add(this.numUpDownDutyCyle);
			this.tabPageChannelSettings.Controls.Add(this.checkBoxEnableDiagnostics);
			this.tabPageChannelSettings.Controls.Add(this.buttonDutyCycle);
			this.tabPageChannelSettings.Controls.Add(this.labelDutyCycle);
			this.tabPageChannelSettings.Controls.Add(this.comboBoxNetworkAdapter);
			this.tabPageChannelSettings.Controls.Add(this.labelNetworkAdapter);
			this.tabPageChannelSettings.Controls.Add(this.textBoxChannelName);
			this.tabPageChannelSettings.Controls.Add(this.labelChannelName);
			this.tabPageChannelSettings.Location = new System.Drawing.Point(4, 22);
			this.tabPageChannelSettings.Name = "tabPageChannelSettings";
			this.tabPageChannelSettings.Size = new System.Drawing.Size(488, 230);
			this.tabPageChannelSettings.TabIndex = 0;
			this.tabPageChannelSettings.Text = "Channel Settings";
			// 
			// numUpDownDutyCyle
			// 
			this.numUpDownDutyCyle.Location = new System.Drawing.Point(108, 68);
			this.numUpDownDutyCyle.Maximum = new decimal(new int[] {
                                                                       10,
                                                                       0,
                                                                       0,
                                                                       0});
			this.numUpDownDutyCyle.Minimum = new decimal(new int[] {
                                                                       1,
                                                                       0,
                                                                       0,
                                                                       0});
			this.numUpDownDutyCyle.Name = "numUpDownDutyCyle";
			this.numUpDownDutyCyle.Size = new System.Drawing.Size(352, 20);
			this.numUpDownDutyCyle.TabIndex = 10;
			this.numUpDownDutyCyle.Value = new decimal(new int[] {
                                                                     10,
                                                                     0,
                                                                     0,
                                                                     0});
			// 
			// checkBoxEnableDiagnostics
			// 
			this.checkBoxEnableDiagnostics.Location = new System.Drawing.Point(0, 100);
			this.checkBoxEnableDiagnostics.Name = "checkBoxEnableDiagnostics";
			this.checkBoxEnableDiagnostics.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
			this.checkBoxEnableDiagnostics.Size = new System.Drawing.Size(120, 24);
			this.checkBoxEnableDiagnostics.TabIndex = 9;
			this.checkBoxEnableDiagnostics.Text = "Enable Diagnostics";
			this.checkBoxEnableDiagnostics.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.checkBoxEnableDiagnostics.CheckedChanged +=
				new System.EventHandler(this.checkBoxEnableDiagnostics_CheckedChanged);
			// 
			// buttonDutyCycle
			// 
			this.buttonDutyCycle.Location = new System.Drawing.Point(464, 68);
			this.buttonDutyCycle.Name = "buttonDutyCycle";
			this.buttonDutyCycle.Size = new System.Drawing.Size(20, 20);
			this.buttonDutyCycle.TabIndex = 8;
			this.buttonDutyCycle.Text = "X";
			this.buttonDutyCycle.Click += new System.EventHandler(this.buttonDutyCycle_Click);
			// 
			// labelDutyCycle
			// 
			this.labelDutyCycle.Location = new System.Drawing.Point(8, 72);
			this.labelDutyCycle.Name = "labelDutyCycle";
			this.labelDutyCycle.Size = new System.Drawing.Size(96, 16);
			this.labelDutyCycle.TabIndex = 6;
			this.labelDutyCycle.Text = "W/R Duty Cycle:";
			// 
			// comboBoxNetworkAdapter
			// 
			this.comboBoxNetworkAdapter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxNetworkAdapter.Location = new System.Drawing.Point(108, 36);
			this.comboBoxNetworkAdapter.Name = "comboBoxNetworkAdapter";
			this.comboBoxNetworkAdapter.Size = new System.Drawing.Size(376, 21);
			this.comboBoxNetworkAdapter.TabIndex = 5;
			this.comboBoxNetworkAdapter.SelectedIndexChanged +=
				new System.EventHandler(this.comboBoxNetworkAdapter_SelectedIndexChanged);
			// 
			// labelNetworkAdapter
			// 
			this.labelNetworkAdapter.Location = new System.Drawing.Point(8, 40);
			this.labelNetworkAdapter.Name = "labelNetworkAdapter";
			this.labelNetworkAdapter.Size = new System.Drawing.Size(96, 16);
			this.labelNetworkAdapter.TabIndex = 4;
			this.labelNetworkAdapter.Text = "Network Adapter:";
			// 
			// textBoxChannelName
			// 
			this.textBoxChannelName.Location = new System.Drawing.Point(108, 8);
			this.textBoxChannelName.Name = "textBoxChannelName";
			this.textBoxChannelName.ReadOnly = true;
			this.textBoxChannelName.Size = new System.Drawing.Size(376, 20);
			this.textBoxChannelName.TabIndex = 3;
			this.textBoxChannelName.Text = "";
			// 
			// labelChannelName
			// 
			this.labelChannelName.Location = new System.Drawing.Point(8, 12);
			this.labelChannelName.Name = "labelChannelName";
			this.labelChannelName.Size = new System.Drawing.Size(96, 16);
			this.labelChannelName.TabIndex = 2;
			this.labelChannelName.Text = "Channel Name:";
			// 
			// tabPageUnsolicitedEncapsulation
			// 
			this.tabPageUnsolicitedEncapsulation.Controls.Add(
				this.textBoxUnsolicitedEncapsulationProtocol);
			this.tabPageUnsolicitedEncapsulation.Controls.Add(
				this.labelUnsolicitedEncapsulationProtocol);
			this.tabPageUnsolicitedEncapsulation.Controls.Add(this.textBoxUnsolicitedEncapsulationPort);
			this.tabPageUnsolicitedEncapsulation.Controls.Add(this.labelUnsolicitedEncapsulationPort);
			this.tabPageUnsolicitedEncapsulation.Location = new System.Drawing.Point(4, 22);
			this.tabPageUnsolicitedEncapsulation.Name = "tabPageUnsolicitedEncapsulation";
			this.tabPageUnsolicitedEncapsulation.Size = new System.Drawing.Size(488, 230);
			this.tabPageUnsolicitedEncapsulation.TabIndex = 4;
			this.tabPageUnsolicitedEncapsulation.Text = "Unsolicited Encapsulation";
			// 
			// textBoxUnsolicitedEncapsulationProtocol
			// 
			this.textBoxUnsolicitedEncapsulationProtocol.Location = new System.Drawing.Point(196, 36);
			this.textBoxUnsolicitedEncapsulationProtocol.Name = "textBoxUnsolicitedEncapsulationProtocol";
			this.textBoxUnsolicitedEncapsulationProtocol.ReadOnly = true;
			this.textBoxUnsolicitedEncapsulationProtocol.Size = new System.Drawing.Size(288, 20);
			this.textBoxUnsolicitedEncapsulationProtocol.TabIndex = 27;
			this.textBoxUnsolicitedEncapsulationProtocol.Text = "";
			// 
			// labelUnsolicitedEncapsulationProtocol
			// 
			this.labelUnsolicitedEncapsulationProtocol.Location = new System.Drawing.Point(8, 40);
			this.labelUnsolicitedEncapsulationProtocol.Name = "labelUnsolicitedEncapsulationProtocol";
			this.labelUnsolicitedEncapsulationProtocol.Size = new System.Drawing.Size(184, 16);
			this.labelUnsolicitedEncapsulationProtocol.TabIndex = 26;
			this.labelUnsolicitedEncapsulationProtocol.Text = "Unsolicited Encapsulation Protocol:";
			// 
			// textBoxUnsolicitedEncapsulationPort
			// 
			this.textBoxUnsolicitedEncapsulationPort.Location = new System.Drawing.Point(196, 8);
			this.textBoxUnsolicitedEncapsulationPort.Name = "textBoxUnsolicitedEncapsulationPort";
			this.textBoxUnsolicitedEncapsulationPort.ReadOnly = true;
			this.textBoxUnsolicitedEncapsulationPort.Size = new System.Drawing.Size(288, 20);
			this.textBoxUnsolicitedEncapsulationPort.TabIndex = 25;
			this.textBoxUnsolicitedEncapsulationPort.Text = "";
			// 
			// labelUnsolicitedEncapsulationPort
			// 
			this.labelUnsolicitedEncapsulationPort.Location = new System.Drawing.Point(8, 12);
			this.labelUnsolicitedEncapsulationPort.Name = "labelUnsolicitedEncapsulationPort";
			this.labelUnsolicitedEncapsulationPort.Size = new System.Drawing.Size(184, 16);
			this.labelUnsolicitedEncapsulationPort.TabIndex = 24;
			this.labelUnsolicitedEncapsulationPort.Text = "Unsolicited Encapsulation Port:";
			// 
			// tabPageSerialBased
			// 
			this.tabPageSerialBased.Controls.Add(this.textBoxReportComErrors);
			this.tabPageSerialBased.Controls.Add(this.labelReportComErrors);
			this.tabPageSerialBased.Controls.Add(this.textBoxFlowControl);
			this.tabPageSerialBased.Controls.Add(this.labelFlowControl);
			this.tabPageSerialBased.Controls.Add(this.textBoxStopBits);
			this.tabPageSerialBased.Controls.Add(this.labelStopBits);
			this.tabPageSerialBased.Controls.Add(this.textBoxParity);
			this.tabPageSerialBased.Controls.Add(this.labelParity);
			this.tabPageSerialBased.Controls.Add(this.textBoxDataBits);
			this.tabPageSerialBased.Controls.Add(this.labelDataBits);
			this.tabPageSerialBased.Controls.Add(this.textBoxBaudRate);
			this.tabPageSerialBased.Controls.Add(this.labelBaudRate);
			this.tabPageSerialBased.Controls.Add(this.textBoxComID);
			this.tabPageSerialBased.Controls.Add(this.labelComID);
			this.tabPageSerialBased.Location = new System.Drawing.Point(4, 22);
			this.tabPageSerialBased.Name = "tabPageSerialBased";
			this.tabPageSerialBased.Size = new System.Drawing.Size(488, 230);
			this.tabPageSerialBased.TabIndex = 2;
			this.tabPageSerialBased.Text = "Serial";
			// 
			// textBoxReportComErrors
			// 
			this.textBoxReportComErrors.Location = new System.Drawing.Point(128, 176);
			this.textBoxReportComErrors.Name = "textBoxReportComErrors";
			this.textBoxReportComErrors.ReadOnly = true;
			this.textBoxReportComErrors.Size = new System.Drawing.Size(356, 20);
			this.textBoxReportComErrors.TabIndex = 25;
			this.textBoxReportComErrors.Text = "";
			// 
			// labelReportComErrors
			// 
			this.labelReportComErrors.Location = new System.Drawing.Point(8, 180);
			this.labelReportComErrors.Name = "labelReportComErrors";
			this.labelReportComErrors.Size = new System.Drawing.Size(100, 16);
			this.labelReportComErrors.TabIndex = 24;
			this.labelReportComErrors.Text = "ReportComErrors";
			// 
			// textBoxFlowControl
			// 
			this.textBoxFlowControl.Location = new System.Drawing.Point(128, 148);
			this.textBoxFlowControl.Name = "textBoxFlowControl";
			this.textBoxFlowControl.ReadOnly = true;
			this.textBoxFlowControl.Size = new System.Drawing.Size(356, 20);
			this.textBoxFlowControl.TabIndex = 23;
			this.textBoxFlowControl.Text = "";
			// 
			// labelFlowControl
			// 
			this.labelFlowControl.Location = new System.Drawing.Point(8, 152);
			this.labelFlowControl.Name = "labelFlowControl";
			this.labelFlowControl.Size = new System.Drawing.Size(100, 16);
			this.labelFlowControl.TabIndex = 22;
			this.labelFlowControl.Text = "FlowControl";
			// 
			// textBoxStopBits
			// 
			this.textBoxStopBits.Location = new System.Drawing.Point(128, 120);
			this.textBoxStopBits.Name = "textBoxStopBits";
			this.textBoxStopBits.ReadOnly = true;
			this.textBoxStopBits.Size = new System.Drawing.Size(356, 20);
			this.textBoxStopBits.TabIndex = 21;
			this.textBoxStopBits.Text = "";
			// 
			// labelStopBits
			// 
			this.labelStopBits.Location = new System.Drawing.Point(8, 124);
			this.labelStopBits.Name = "labelStopBits";
			this.labelStopBits.Size = new System.Drawing.Size(100, 16);
			this.labelStopBits.TabIndex = 20;
			this.labelStopBits.Text = "Stop Bits:";
			// 
			// textBoxParity
			// 
			this.textBoxParity.Location = new System.Drawing.Point(128, 92);
			this.textBoxParity.Name = "textBoxParity";
			this.textBoxParity.ReadOnly = true;
			this.textBoxParity.Size = new System.Drawing.Size(356, 20);
			this.textBoxParity.TabIndex = 19;
			this.textBoxParity.Text = "";
			// 
			// labelParity
			// 
			this.labelParity.Location = new System.Drawing.Point(8, 96);
			this.labelParity.Name = "labelParity";
			this.labelParity.Size = new System.Drawing.Size(100, 16);
			this.labelParity.TabIndex = 18;
			this.labelParity.Text = "Parity:";
			// 
			// textBoxDataBits
			// 
			this.textBoxDataBits.Location = new System.Drawing.Point(128, 64);
			this.textBoxDataBits.Name = "textBoxDataBits";
			this.textBoxDataBits.ReadOnly = true;
			this.textBoxDataBits.Size = new System.Drawing.Size(356, 20);
			this.textBoxDataBits.TabIndex = 17;
			this.textBoxDataBits.Text = "";
			// 
			// labelDataBits
			// 
			this.labelDataBits.Location = new System.Drawing.Point(8, 68);
			this.labelDataBits.Name = "labelDataBits";
			this.labelDataBits.Size = new System.Drawing.Size(100, 16);
			this.labelDataBits.TabIndex = 16;
			this.labelDataBits.Text = "Data Bits:";
			// 
			// textBoxBaudRate
			// 
			this.textBoxBaudRate.Location = new System.Drawing.Point(128, 36);
			this.textBoxBaudRate.Name = "textBoxBaudRate";
			this.textBoxBaudRate.ReadOnly = true;
			this.textBoxBaudRate.Size = new System.Drawing.Size(356, 20);
			this.textBoxBaudRate.TabIndex = 15;
			this.textBoxBaudRate.Text = "";
			// 
			// labelBaudRate
			// 
			this.labelBaudRate.Location = new System.Drawing.Point(8, 40);
			this.labelBaudRate.Name = "labelBaudRate";
			this.labelBaudRate.Size = new System.Drawing.Size(100, 16);
			this.labelBaudRate.TabIndex = 14;
			this.labelBaudRate.Text = "Baud Rate:";
			// 
			// textBoxComID
			// 
			this.textBoxComID.Location = new System.Drawing.Point(128, 8);
			this.textBoxComID.Name = "textBoxComID";
			this.textBoxComID.ReadOnly = true;
			this.textBoxComID.Size = new System.Drawing.Size(356, 20);
			this.textBoxComID.TabIndex = 13;
			this.textBoxComID.Text = "";
			// 
			// labelComID
			// 
			this.labelComID.Location = new System.Drawing.Point(8, 12);
			this.labelComID.Name = "labelComID";
			this.labelComID.Size = new System.Drawing.Size(100, 16);
			this.labelComID.TabIndex = 12;
			this.labelComID.Text = "Com ID:";
			// 
			// tabPageChannelDiagnostics
			// 
			this.tabPageChannelDiagnostics.Controls.Add(this.buttonReset);
			this.tabPageChannelDiagnostics.Controls.Add(this.textBoxBytesRX);
			this.tabPageChannelDiagnostics.Controls.Add(this.labelRXBytes);
			this.tabPageChannelDiagnostics.Controls.Add(this.textBoxBytesTX);
			this.tabPageChannelDiagnostics.Controls.Add(this.labelTXBytes);
			this.tabPageChannelDiagnostics.Controls.Add(this.textBoxWriteFailed);
			this.tabPageChannelDiagnostics.Controls.Add(this.labelFailedWrites);
			this.tabPageChannelDiagnostics.Controls.Add(this.textBoxWriteSuccess);
			this.tabPageChannelDiagnostics.Controls.Add(this.labelSuccessfulWrites);
			this.tabPageChannelDiagnostics.Controls.Add(this.textBoxReadFailed);
			this.tabPageChannelDiagnostics.Controls.Add(this.labelFailedReads);
			this.tabPageChannelDiagnostics.Controls.Add(this.textBoxReadSuccess);
			this.tabPageChannelDiagnostics.Controls.Add(this.labelSuccessfulReads);
			this.tabPageChannelDiagnostics.Location = new System.Drawing.Point(4, 22);
			this.tabPageChannelDiagnostics.Name = "tabPageChannelDiagnostics";
			this.tabPageChannelDiagnostics.Size = new System.Drawing.Size(488, 230);
			this.tabPageChannelDiagnostics.TabIndex = 1;
			this.tabPageChannelDiagnostics.Text = "Diagnostics";
			// 
			// buttonReset
			// 
			this.buttonReset.Location = new System.Drawing.Point(412, 180);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(68, 23);
			this.buttonReset.TabIndex = 12;
			this.buttonReset.Text = "Reset";
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// textBoxBytesRX
			// 
			this.textBoxBytesRX.Location = new System.Drawing.Point(128, 148);
			this.textBoxBytesRX.Name = "textBoxBytesRX";
			this.textBoxBytesRX.ReadOnly = true;
			this.textBoxBytesRX.Size = new System.Drawing.Size(356, 20);
			this.textBoxBytesRX.TabIndex = 11;
			this.textBoxBytesRX.Text = "";
			// 
			// labelRXBytes
			// 
			this.labelRXBytes.Location = new System.Drawing.Point(8, 152);
			this.labelRXBytes.Name = "labelRXBytes";
			this.labelRXBytes.Size = new System.Drawing.Size(100, 16);
			this.labelRXBytes.TabIndex = 10;
			this.labelRXBytes.Text = "RX Bytes";
			// 
			// textBoxBytesTX
			// 
			this.textBoxBytesTX.Location = new System.Drawing.Point(128, 120);
			this.textBoxBytesTX.Name = "textBoxBytesTX";
			this.textBoxBytesTX.ReadOnly = true;
			this.textBoxBytesTX.Size = new System.Drawing.Size(356, 20);
			this.textBoxBytesTX.TabIndex = 9;
			this.textBoxBytesTX.Text = "";
			// 
			// labelTXBytes
			// 
			this.labelTXBytes.Location = new System.Drawing.Point(8, 124);
			this.labelTXBytes.Name = "labelTXBytes";
			this.labelTXBytes.Size = new System.Drawing.Size(100, 16);
			this.labelTXBytes.TabIndex = 8;
			this.labelTXBytes.Text = "TX Bytes";
			// 
			// textBoxWriteFailed
			// 
			this.textBoxWriteFailed.Location = new System.Drawing.Point(128, 92);
			this.textBoxWriteFailed.Name = "textBoxWriteFailed";
			this.textBoxWriteFailed.ReadOnly = true;
			this.textBoxWriteFailed.Size = new System.Drawing.Size(356, 20);
			this.textBoxWriteFailed.TabIndex = 7;
			this.textBoxWriteFailed.Text = "";
			// 
			// labelFailedWrites
			// 
			this.labelFailedWrites.Location = new System.Drawing.Point(8, 96);
			this.labelFailedWrites.Name = "labelFailedWrites";
			this.labelFailedWrites.Size = new System.Drawing.Size(100, 16);
			this.labelFailedWrites.TabIndex = 6;
			this.labelFailedWrites.Text = "Failed Writes:";
			// 
			// textBoxWriteSuccess
			// 
			this.textBoxWriteSuccess.Location = new System.Drawing.Point(128, 64);
			this.textBoxWriteSuccess.Name = "textBoxWriteSuccess";
			this.textBoxWriteSuccess.ReadOnly = true;
			this.textBoxWriteSuccess.Size = new System.Drawing.Size(356, 20);
			this.textBoxWriteSuccess.TabIndex = 5;
			this.textBoxWriteSuccess.Text = "";
			// 
			// labelSuccessfulWrites
			// 
			this.labelSuccessfulWrites.Location = new System.Drawing.Point(8, 68);
			this.labelSuccessfulWrites.Name = "labelSuccessfulWrites";
			this.labelSuccessfulWrites.Size = new System.Drawing.Size(100, 16);
			this.labelSuccessfulWrites.TabIndex = 4;
			this.labelSuccessfulWrites.Text = "Successful Writes:";
			// 
			// textBoxReadFailed
			// 
			this.textBoxReadFailed.Location = new System.Drawing.Point(128, 36);
			this.textBoxReadFailed.Name = "textBoxReadFailed";
			this.textBoxReadFailed.ReadOnly = true;
			this.textBoxReadFailed.Size = new System.Drawing.Size(356, 20);
			this.textBoxReadFailed.TabIndex = 3;
			this.textBoxReadFailed.Text = "";
			// 
			// labelFailedReads
			// 
			this.labelFailedReads.Location = new System.Drawing.Point(8, 40);
			this.labelFailedReads.Name = "labelFailedReads";
			this.labelFailedReads.Size = new System.Drawing.Size(100, 16);
			this.labelFailedReads.TabIndex = 2;
			this.labelFailedReads.Text = "Failed Reads:";
			// 
			// textBoxReadSuccess
			// 
			this.textBoxReadSuccess.Location = new System.Drawing.Point(128, 8);
			this.textBoxReadSuccess.Name = "textBoxReadSuccess";
			this.textBoxReadSuccess.ReadOnly = true;
			this.textBoxReadSuccess.Size = new System.Drawing.Size(356, 20);
			this.textBoxReadSuccess.TabIndex = 1;
			this.textBoxReadSuccess.Text = "";
			// 
			// labelSuccessfulReads
			// 
			this.labelSuccessfulReads.Location = new System.Drawing.Point(8, 12);
			this.labelSuccessfulReads.Name = "labelSuccessfulReads";
			this.labelSuccessfulReads.Size = new System.Drawing.Size(100, 16);
			this.labelSuccessfulReads.TabIndex = 0;
			this.labelSuccessfulReads.Text = "Successful Reads:";
			// 
			// tabPageRTSManual
			// 
			this.tabPageRTSManual.Controls.Add(this.textBoxRTSLinePollDelay);
			this.tabPageRTSManual.Controls.Add(this.labelRTSLinePollDelay);
			this.tabPageRTSManual.Controls.Add(this.textBoxRTSLineDrop);
			this.tabPageRTSManual.Controls.Add(this.labelRTSLineDrop);
			this.tabPageRTSManual.Controls.Add(this.textBoxRTSLineRaise);
			this.tabPageRTSManual.Controls.Add(this.labelRTSLineRaise);
			this.tabPageRTSManual.Location = new System.Drawing.Point(4, 22);
			this.tabPageRTSManual.Name = "tabPageRTSManual";
			this.tabPageRTSManual.Size = new System.Drawing.Size(488, 230);
			this.tabPageRTSManual.TabIndex = 3;
			this.tabPageRTSManual.Text = "RTS Manual";
			// 
			// textBoxRTSLinePollDelay
			// 
			this.textBoxRTSLinePollDelay.Location = new System.Drawing.Point(128, 64);
			this.textBoxRTSLinePollDelay.Name = "textBoxRTSLinePollDelay";
			this.textBoxRTSLinePollDelay.ReadOnly = true;
			this.textBoxRTSLinePollDelay.Size = new System.Drawing.Size(356, 20);
			this.textBoxRTSLinePollDelay.TabIndex = 23;
			this.textBoxRTSLinePollDelay.Text = "";
			// 
			// labelRTSLinePollDelay
			// 
			this.labelRTSLinePollDelay.Location = new System.Drawing.Point(8, 68);
			this.labelRTSLinePollDelay.Name = "labelRTSLinePollDelay";
			this.labelRTSLinePollDelay.Size = new System.Drawing.Size(104, 16);
			this.labelRTSLinePollDelay.TabIndex = 22;
			this.labelRTSLinePollDelay.Text = "Rts Line Poll Delay:";
			// 
			// textBoxRTSLineDrop
			// 
			this.textBoxRTSLineDrop.Location = new System.Drawing.Point(128, 36);
			this.textBoxRTSLineDrop.Name = "textBoxRTSLineDrop";
			this.textBoxRTSLineDrop.ReadOnly = true;
			this.textBoxRTSLineDrop.Size = new System.Drawing.Size(356, 20);
			this.textBoxRTSLineDrop.TabIndex = 21;
			this.textBoxRTSLineDrop.Text = "";
			// 
			// labelRTSLineDrop
			// 
			this.labelRTSLineDrop.Location = new System.Drawing.Point(8, 40);
			this.labelRTSLineDrop.Name = "labelRTSLineDrop";
			this.labelRTSLineDrop.Size = new System.Drawing.Size(100, 16);
			this.labelRTSLineDrop.TabIndex = 20;
			this.labelRTSLineDrop.Text = "RTS Line Drop:";
			// 
			// textBoxRTSLineRaise
			// 
			this.textBoxRTSLineRaise.Location = new System.Drawing.Point(128, 8);
			this.textBoxRTSLineRaise.Name = "textBoxRTSLineRaise";
			this.textBoxRTSLineRaise.ReadOnly = true;
			this.textBoxRTSLineRaise.Size = new System.Drawing.Size(356, 20);
			this.textBoxRTSLineRaise.TabIndex = 19;
			this.textBoxRTSLineRaise.Text = "";
			// 
			// labelRTSLineRaise
			// 
			this.labelRTSLineRaise.Location = new System.Drawing.Point(8, 12);
			this.labelRTSLineRaise.Name = "labelRTSLineRaise";
			this.labelRTSLineRaise.Size = new System.Drawing.Size(100, 16);
			this.labelRTSLineRaise.TabIndex = 18;
			this.labelRTSLineRaise.Text = "RTS Line Raise:";
			// 
			// ClientAceRalneFenChannelSettings
			// 
			this.Controls.Add(this.tabControl);
			this.Name = "ClientAceRalneFenChannelSettings";
			this.Size = new System.Drawing.Size(496, 256);
			this.tabControl.ResumeLayout(false);
			this.tabPageChannelSettings.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numUpDownDutyCyle)).EndInit();
			this.tabPageUnsolicitedEncapsulation.ResumeLayout(false);
			this.tabPageSerialBased.ResumeLayout(false);
			this.tabPageChannelDiagnostics.ResumeLayout(false);
			this.tabPageRTSManual.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
