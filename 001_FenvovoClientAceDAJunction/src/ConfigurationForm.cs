/*
 * Edits the connector's configuration as a list of connections, each joining a property of a
 * control under the connector's parent to an item on an OPC DA server. The constructor
 * deserializes the connector's Config into m_Connections, lists the servers those connections
 * name, appends one empty connection and binds the grid to the list. Each connection's
 * PropertyChanged event runs connection_PropertyChanged, which resolves the control, reads item
 * properties, revalidates and keeps an empty row last. Server sessions are opened on first use by
 * GetServer, cached per server in m_ServerMgts and disconnected when the form closes. OK and Apply
 * serialize the list back into Configuration.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Fenvovo.ClientAce.BrowseControls;
using Fenvovo.ClientAce.OpcDaClient;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// The configuration editor: the form's controls and their properties, the OPC servers and their
	/// items, and the grid of connections between them. Without a connector it runs on its own.
	/// </summary>
	internal class ConfigurationForm : Form
	{
		#region Private members
		/// <summary>
		/// Initial text of the server box; Add connects to whatever URL the box holds when it is
		/// clicked.
		/// </summary>
		private const string m_DefaultServerUrl = "opcda://localhost/FenvoVo.RalneFen.V4/{6e6170f0-ff2d-11d2-8087-00105aa8f840}";
		/// <summary>
		/// Text of the dummy child that gives a node not yet browsed an expand sign;
		/// treeViewOpc_BeforeExpand replaces it with the browse result.
		/// </summary>
		private const string m_Placeholder = "...";

		private readonly ClientAceDA_Junction m_Connector;
		/// <summary>
		/// Unique control name to control; each connection's ControlName is looked up here. With no
		/// parent it stays empty, so every row's Control resolves to null.
		/// </summary>
		private readonly Hashtable m_Controls = new Hashtable();
		/// <summary>
		/// One open session per OpcUrl, keyed by the OpcUrl object and filled by GetServer.
		/// </summary>
		private readonly Hashtable m_ServerMgts = new Hashtable();
		/// <summary>
		/// Servers in the OPC tree in the order added; AddServerToList keeps duplicates out, as
		/// judged by OpcUrl equality in Contains.
		/// </summary>
		private readonly ArrayList m_Servers = new ArrayList();
		private readonly ConnectionSerializer m_Serializer = new ConnectionSerializer();
		private readonly ConnectionValidator m_Validator = new ConnectionValidator();
		private Connections m_Connections;
		private string m_Configuration;
		/// <summary>
		/// Set while the form itself assigns connection fields, so connection_PropertyChanged
		/// ignores the events this raises instead of re-entering.
		/// </summary>
		private bool m_Updating;

		private ControlTreeView m_ControlTreeView;
		private TreeView treeViewOpc;
		private TextBox textBoxServerUrl;
		private ConnectorGrid connectorGrid;
		private DataGridComboBoxColumn m_ControlColumn;
		private DataGridComboBoxColumn m_PropertyColumn;
		private DataGridComboBoxColumn m_ServerColumn;
		#endregion

		#region Public properties
		/// <summary>
		/// The configuration as it was at the last OK or Apply, else as the connector held it.
		/// </summary>
		public string Configuration
		{
			get { return m_Configuration; }
		}

		/// <summary>
		/// The servers in the OPC tree: those of the connections and those added by hand.
		/// </summary>
		public OpcUrl[] Servers
		{
			// Copies the list into a new array, so callers can't change m_Servers through it.
			get { return (OpcUrl[])m_Servers.ToArray(typeof(OpcUrl)); }
		}

		/// <summary>
		/// Set true by Apply; this form doesn't clear it.
		/// </summary>
		public bool ApplyWasClicked { get; set; }

		public Connections Connections
		{
			get { return m_Connections; }
		}

		public ControlTreeView ControlTreeView
		{
			get { return m_ControlTreeView; }
		}

		public ConnectorGrid Grid
		{
			get { return connectorGrid; }
		}
		#endregion

		public ConfigurationForm(ClientAceDA_Junction connector)
		{
			m_Connector = connector;
			// Taken before any editing, so Configuration returns the connector's text when the
			// form is closed without OK or Apply.
			m_Configuration = connector == null ? null : connector.Config;
			InitializeComponent();

			// The control tree lists the controls of the connector's parent and fills m_Controls
			// with their unique names, which the connections are joined by.
			if (connector != null && connector.Parent != null)
			{
				m_ControlTreeView = new ControlTreeView(m_Controls, connector.Parent, connector, 2);
				m_ControlTreeView.Dock = DockStyle.Fill;
				m_ControlTreeView.Types = new Type[] { typeof(string), typeof(bool), typeof(int), typeof(short), typeof(long), typeof(double), typeof(float), typeof(decimal), typeof(DateTime) };
				m_ControlTreeView.CreateControlTreeView();
				// OPC items dragged from treeViewOpc are dropped on this tree.
				m_ControlTreeView.TreeView.DragOver += new DragEventHandler(treeViewControl_DragOver);
				m_ControlTreeView.TreeView.DragDrop += new DragEventHandler(treeViewControl_DragDrop);
				m_SplitTop.Panel1.Controls.Add(m_ControlTreeView);
			}
			else
			{
				// m_ControlTreeView stays null here; connectorGrid_CurrentCellChanged checks for
				// that.
				m_SplitTop.Panel1Collapsed = true;
			}

			// Runs after the control tree is built, because it resolves each connection's
			// ControlName through m_Controls.
			LoadConfiguration(connector == null ? null : connector.Config);
		}

		#region Layout
		private SplitContainer m_SplitMain;
		private SplitContainer m_SplitTop;

		/// <summary>
		/// Builds the layout in code: control tree and OPC server tree side by side above the
		/// connection grid, buttons at the bottom. OK and Apply both store the serialized list in
		/// m_Configuration and only OK closes; Cancel leaves m_Configuration as it was. Closing by
		/// any route disconnects the cached sessions.
		/// </summary>
		private void InitializeComponent()
		{
			Text = "ClientAce DA Junction Configuration";
			ClientSize = new Size(900, 620);
			StartPosition = FormStartPosition.CenterScreen;

			m_SplitMain = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
			m_SplitTop = new SplitContainer { Dock = DockStyle.Fill };
			m_SplitMain.Panel1.Controls.Add(m_SplitTop);

			GroupBox groupBoxOpc = new GroupBox { Text = "OPC Servers", Dock = DockStyle.Fill };
			textBoxServerUrl = new TextBox { Name = "textBoxServerUrl", Text = m_DefaultServerUrl, Location = new Point(6, 18), Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
			Button buttonAddServer = new Button { Name = "buttonAddServer", Text = "Add", Size = new Size(60, 22), Anchor = AnchorStyles.Top | AnchorStyles.Right };
			buttonAddServer.Click += delegate { AddServer(new OpcUrl(textBoxServerUrl.Text.Trim())); };
			treeViewOpc = new TreeView { Name = "treeViewOpc", Location = new Point(6, 44), Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, HideSelection = false };
			treeViewOpc.BeforeExpand += new TreeViewCancelEventHandler(treeViewOpc_BeforeExpand);
			treeViewOpc.ItemDrag += new ItemDragEventHandler(treeViewOpc_ItemDrag);
			groupBoxOpc.Controls.Add(textBoxServerUrl);
			groupBoxOpc.Controls.Add(buttonAddServer);
			groupBoxOpc.Controls.Add(treeViewOpc);
			groupBoxOpc.Layout += delegate
			{
				textBoxServerUrl.Width = groupBoxOpc.ClientSize.Width - 78;
				buttonAddServer.Location = new Point(groupBoxOpc.ClientSize.Width - 66, 17);
				treeViewOpc.Size = new Size(groupBoxOpc.ClientSize.Width - 12, groupBoxOpc.ClientSize.Height - 50);
			};
			m_SplitTop.Panel2.Controls.Add(groupBoxOpc);

			connectorGrid = new ConnectorGrid { Name = "connectorGrid", Dock = DockStyle.Fill, CaptionText = "Connections" };
			connectorGrid.RowRemoved += new ConnectorGrid.RemoveRowEventHandler(connectorGrid_RowRemoved);
			connectorGrid.CurrentCellChanged += new EventHandler(connectorGrid_CurrentCellChanged);
			m_SplitMain.Panel2.Controls.Add(connectorGrid);

			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
			Button buttonApply = new Button { Name = "buttonApply", Text = "Apply" };
			Button buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button buttonOK = new Button { Name = "buttonOK", Text = "OK" };
			buttonOK.Click += delegate { m_Configuration = SerializeConnections(); DialogResult = DialogResult.OK; Close(); };
			buttonApply.Click += delegate { m_Configuration = SerializeConnections(); ApplyWasClicked = true; };
			buttons.Controls.AddRange(new Control[] { buttonApply, buttonCancel, buttonOK });
			CancelButton = buttonCancel;

			Controls.Add(m_SplitMain);
			Controls.Add(buttons);
			FormClosed += delegate { DisconnectServers(); };
			Load += delegate
			{
				m_SplitMain.SplitterDistance = 300;
				m_SplitTop.SplitterDistance = m_SplitTop.Width / 2;
			};
		}

		/// <summary>
		/// Must run after m_Controls and m_Servers are filled, since the control and server combos
		/// copy their items here; servers added later reach the server combo through
		/// AddServerToList.
		/// </summary>
		private void CreateTableStyle()
		{
			// The style joins the grid first: the combo and dialog columns put their editors on the grid when added.
			DataGridTableStyle style = new DataGridTableStyle { MappingName = "Connections", RowHeaderWidth = 24 };
			connectorGrid.TableStyles.Add(style);

			ArrayList controlNames = new ArrayList(m_Controls.Keys);
			controlNames.Sort();
			// Rows whose control is still the gray default name count as blank in IsEmpty.
			m_ControlColumn = new DataGridComboBoxColumn(150, string.Empty, ConnectionValidator.DefaultControlName, Color.Gray, true) { MappingName = "ControlName", HeaderText = "Control", Width = 130 };
			m_ControlColumn.ComboBox.Items.AddRange(controlNames.ToArray());

			PropertyData defaultProperty = new PropertyData { PropertyName = ConnectionValidator.DefaultPropertyName };
			// Property items stay empty here; connectorGrid_CurrentCellChanged fills them with the
			// properties of the current row's control.
			m_PropertyColumn = new DataGridComboBoxColumn(150, new PropertyData(), defaultProperty, Color.Gray, true) { MappingName = "Property", HeaderText = "Property", Width = 110 };

			DataGridComboBoxColumn directionColumn = new DataGridComboBoxColumn(110, string.Empty, ConnectionValidator.DefaultDirection, Color.Gray, false) { MappingName = "DirectionString", HeaderText = "Direction", Width = 100 };
			directionColumn.ComboBox.Items.AddRange(new object[] { Connection.DirectionStringRead, Connection.DirectionStringWrite, Connection.DirectionStringReadWrite });

			DataGridColoredTextBoxColumn itemColumn = new DataGridColoredTextBoxColumn(string.Empty, ConnectionValidator.DefaultItemName, Color.Gray) { MappingName = "ItemName", HeaderText = "Item", Width = 200 };

			m_ServerColumn = new DataGridComboBoxColumn(250, new OpcUrl(string.Empty), new OpcUrl(ConnectionValidator.DefaultServer), Color.Gray, false) { MappingName = "Server", HeaderText = "Server", Width = 160 };
			m_ServerColumn.ComboBox.Items.AddRange(m_Servers.ToArray());

			// The update rate is edited as text through UpdateRateString.
			DataGridTextBoxColumn rateColumn = new DataGridTextBoxColumn { MappingName = "UpdateRateString", HeaderText = "Update Rate", Width = 70 };

			DataGridDialogColumn settingsColumn = new DataGridDialogColumn { MappingName = "SettingState", HeaderText = "Settings", Width = 70, ReadOnly = true };
			settingsColumn.ButtonClicked += new DataGridDialogColumn.ButtonClick(settingsColumn_ButtonClicked);

			style.GridColumnStyles.AddRange(new DataGridColumnStyle[] { m_ControlColumn, m_PropertyColumn, directionColumn, itemColumn, m_ServerColumn, rateColumn, settingsColumn });
		}
		#endregion

		#region Connections
		private void LoadConfiguration(string configuration)
		{
			// Every loaded connection is resolved and validated with m_Updating set, so the
			// handler attached in the loop doesn't react to these assignments.
			m_Connections = m_Serializer.Deserialize(configuration);
			m_Updating = true;
			foreach (Connection connection in m_Connections)
			{
				AddServerToList(connection.Server);
				connection.Control = (Control)m_Controls[connection.ControlName];
				connection.PropertyChanged += new Connection.PropertyChange(connection_PropertyChanged);
				Validate(connection);
			}
			m_Updating = false;
			// Servers the connector added on its own follow those of the connections;
			// AddServerToList skips any already listed.
			if (m_Connector != null)
			{
				foreach (string url in m_Connector.AutoAddedServers)
					AddServerToList(new OpcUrl(url));
			}
			// The empty row and the table style exist before binding, so the grid shows the styled
			// columns and the trailing row from the start.
			AddEmptyConnection();
			CreateTableStyle();
			connectorGrid.DataSource = m_Connections;
		}

		private string SerializeConnections()
		{
			return m_Serializer.Serialize(m_Connections, false);
		}

		/// <summary>
		/// The last row of the grid is an empty connection; editing it makes it a real one.
		/// </summary>
		private void AddEmptyConnection()
		{
			Connection connection = new Connection();
			connection.Server = new OpcUrl(string.Empty);
			// 1000 when there is no connector.
			connection.UpdateRate = m_Connector != null ? m_Connector.DefaultUpdateRate : 1000;
			Validate(connection);
			connection.PropertyChanged += new Connection.PropertyChange(connection_PropertyChanged);
			m_Connections.Add(connection);
		}

		/// <summary>
		/// Makes a connection of an OPC item and a control's property, as a drop on the control tree does.
		/// </summary>
		public Connection AddConnection(Control control, PropertyData property, OpcUrl server, string itemName, string itemPath)
		{
			// A drop always fills the empty last row; connection_PropertyChanged then finds it no
			// longer empty and appends a fresh one.
			Connection connection = m_Connections[m_Connections.Count - 1];
			AddServerToList(server);
			m_Updating = true;
			string name;
			m_ControlTreeView.GetUniqueControlName(out name, control);
			// ControlName is the returned name less its last character; connection_PropertyChanged
			// later looks it up in m_Controls.
			connection.ControlName = name.Substring(0, name.Length - 1);
			connection.Control = control;
			// A new PropertyData, so the row doesn't share the tree node's object.
			connection.Property = new PropertyData { PropertyName = property.PropertyName, PropertyInfo = property.PropertyInfo, PropertyDescription = property.PropertyDescription };
			connection.Server = server;
			connection.ItemName = itemName;
			connection.ItemPath = itemPath;
			m_Updating = false;
			// Fields are set with events muted, then the handler runs once by hand to resolve,
			// read item properties, validate and grow the list.
			connection_PropertyChanged(connection, EventArgs.Empty);
			return connection;
		}

		/// <summary>
		/// The guard stops re-entry from the assignments below, and finally clears it even when
		/// reading or validating throws.
		/// </summary>
		private void connection_PropertyChanged(Connection connection, EventArgs args)
		{
			if (m_Updating)
				return;
			m_Updating = true;
			try
			{
				connection.Control = (Control)m_Controls[connection.ControlName];
				// The gray default property text becomes an empty PropertyData, so the placeholder
				// never stands as a property name.
				if (connection.Property.PropertyName == ConnectionValidator.DefaultPropertyName)
					connection.Property = new PropertyData();
				// Tried only while ItemType is still null, so a failed read is retried on the next
				// change.
				if (connection.ItemType == null)
					ReadItemProperties(connection);
				Validate(connection);
				// Only real content in the last row appends a new empty row, which keeps an empty
				// row at the end of the list.
				if (connection == m_Connections[m_Connections.Count - 1] && !IsEmpty(connection))
				{
					AddEmptyConnection();
					RefreshGrid();
				}
			}
			finally
			{
				m_Updating = false;
			}
		}

		/// <summary>
		/// A connection that holds nothing but empty or default texts, as the grid's editors leave them.
		/// </summary>
		private static bool IsEmpty(Connection connection)
		{
			// Each of the four fields may be blank or its validator default, and all four must be
			// so.
			return (connection.ControlName.Length == 0 || connection.ControlName == ConnectionValidator.DefaultControlName)
				&& (connection.PropertyName.Length == 0 || connection.PropertyName == ConnectionValidator.DefaultPropertyName)
				&& (connection.ItemName.Length == 0 || connection.ItemName == ConnectionValidator.DefaultItemName)
				&& (connection.Server == null || connection.Server.Url.Length == 0 || connection.Server.Url == ConnectionValidator.DefaultServer);
		}

		private void Validate(Connection connection)
		{
			string errors;
			ConnectionState state;
			// The validator's messages become the row's tool tip, shown in the row header.
			m_Validator.ValidateConnection(connection, out errors, out state);
			connection.ToolTip = errors;
		}

		private void RefreshGrid()
		{
			// CollectionBase raises no list-change notices to bindings, so the currency manager
			// for m_Connections is refreshed after Add or RemoveAt.
			CurrencyManager manager = (CurrencyManager)BindingContext[m_Connections];
			manager.Refresh();
		}

		private void connectorGrid_RowRemoved(object sender, int row)
		{
			// The empty last row stays.
			if (row < 0 || row >= m_Connections.Count - 1)
				return;
			m_Connections.RemoveAt(row);
			RefreshGrid();
		}

		/// <summary>
		/// The property combo offers the properties of the control of the current row.
		/// </summary>
		private void connectorGrid_CurrentCellChanged(object sender, EventArgs e)
		{
			int row = connectorGrid.CurrentCell.RowNumber;
			if (row < 0 || row >= m_Connections.Count)
				return;
			Control control = m_Connections[row].Control;
			m_PropertyColumn.ComboBox.Items.Clear();
			if (control != null && m_ControlTreeView != null)
			{
				// The control's properties are gathered to the tree's own iteration depth and
				// sorted through PropertyData's comparison.
				PropertyData[] properties = m_ControlTreeView.GetTypeProperties(control.GetType(), string.Empty, m_ControlTreeView.IterationDepth, 1);
				Array.Sort(properties);
				m_PropertyColumn.ComboBox.Items.AddRange(properties);
			}
		}

		private void settingsColumn_ButtonClicked(object sender, EventArgs args)
		{
			int row = connectorGrid.CurrentCell.RowNumber;
			// The empty last row has no settings to edit.
			if (row < 0 || row >= m_Connections.Count - 1)
				return;
			Connection connection = m_Connections[row];
			// The dialog edits copies; only OK writes the triggers and focus flag back and
			// revalidates the row.
			using (ConnectionSettingsDialog dialog = new ConnectionSettingsDialog(connection, m_Controls))
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					connection.Triggers = dialog.Triggers;
					connection.DisableDataChangeOnFocus = dialog.DisableDataChangeOnFocus;
					Validate(connection);
					connectorGrid.Invalidate();
				}
			}
		}
		#endregion

		#region OPC servers
		private void AddServerToList(OpcUrl server)
		{
			// Null, blank or already listed servers are skipped.
			if (server == null || server.Url.Length == 0 || m_Servers.Contains(server))
				return;
			m_Servers.Add(server);
			TreeNode node = new TreeNode(server.Url) { Tag = server };
			// The placeholder child defers browsing until the node is first expanded.
			node.Nodes.Add(m_Placeholder);
			treeViewOpc.Nodes.Add(node);
			// m_ServerColumn is null until CreateTableStyle runs; servers added before then reach
			// the combo through m_Servers.
			if (m_ServerColumn != null)
				m_ServerColumn.ComboBox.Items.Add(server);
		}

		/// <summary>
		/// Adds a server to the OPC tree after connecting to it.
		/// </summary>
		public void AddServer(OpcUrl server)
		{
			try
			{
				// Only when GetServer returns without throwing is the server listed; an exception
				// is shown in a message box.
				GetServer(server);
				AddServerToList(server);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private DaServerMgt GetServer(OpcUrl server)
		{
			DaServerMgt serverMgt = (DaServerMgt)m_ServerMgts[server];
			if (serverMgt == null)
			{
				serverMgt = new DaServerMgt();
				ConnectInfo connectInfo = new ConnectInfo("en-US", false, false, 0);
				// Security settings come from the OpcUrl itself.
				connectInfo.SecurityPolicyUri = server.SecurityPolicyUri;
				connectInfo.MessageSecurityMode = server.MessageSecurityMode;
				connectInfo.UserIdentity = server.UserIdentity;
				bool connectFailed;
				serverMgt.Connect(server.Url, 0, ref connectInfo, out connectFailed);
				// Cached under the OpcUrl, so later browses and property reads reuse this session.
				m_ServerMgts[server] = serverMgt;
			}
			return serverMgt;
		}

		private void DisconnectServers()
		{
			foreach (DaServerMgt serverMgt in m_ServerMgts.Values)
				serverMgt.Disconnect();
			m_ServerMgts.Clear();
		}

		private void treeViewOpc_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			TreeNode node = e.Node;
			// Only a node whose one child is the untagged placeholder is browsed; afterwards it
			// holds real children or an error node and isn't browsed again.
			if (node.Nodes.Count != 1 || node.Nodes[0].Text != m_Placeholder || node.Nodes[0].Tag != null)
				return;
			node.Nodes.Clear();
			// The root node's Tag is the OpcUrl; deeper nodes carry BrowseElements.
			TreeNode serverNode = node;
			while (serverNode.Parent != null)
				serverNode = serverNode.Parent;
			try
			{
				BrowseElement branch = node.Tag as BrowseElement;
				// The root has no BrowseElement, so it is browsed from the empty branch name.
				foreach (BrowseElement element in Browse((OpcUrl)serverNode.Tag, branch == null ? string.Empty : branch.ItemName))
				{
					TreeNode child = new TreeNode(element.Name) { Tag = element };
					if (element.HasChildren)
						child.Nodes.Add(m_Placeholder);
					node.Nodes.Add(child);
				}
			}
			catch (Exception ex)
			{
				// A failure becomes a plain child node showing the message.
				node.Nodes.Add(new TreeNode(ex.Message));
			}
		}

		/// <summary>
		/// The branches and items below a branch of a server, all pages of them.
		/// </summary>
		public ArrayList Browse(OpcUrl server, string branch)
		{
			ArrayList result = new ArrayList();
			string continuationPoint = string.Empty;
			// Pages are requested until the continuation point comes back empty; three pages of
			// 100 elements give one list of 300.
			do
			{
				BrowseElement[] elements;
				bool moreElements;
				GetServer(server).Browse(branch, string.Empty, ref continuationPoint, 0, BrowseFilter.ALL, null, false, false, out elements, out moreElements);
				result.AddRange(elements);
			} while (continuationPoint != string.Empty);
			return result;
		}

		/// <summary>
		/// Sets the connection's item type and access rights from the server (properties 1 and 5).
		/// </summary>
		private void ReadItemProperties(Connection connection)
		{
			if (connection.Server == null || connection.Server.Url.Length == 0 || connection.ItemName.Length == 0 || connection.ItemName == ConnectionValidator.DefaultItemName)
				return;
			try
			{
				ItemIdentifier[] items = new ItemIdentifier[] { new ItemIdentifier(connection.ItemName, connection.ItemPath) };
				int[] propertyIDs = new int[] { 1, 5 };
				ItemProperties[] properties;
				// A failed call leaves ItemType null, so a later change of the connection tries
				// again.
				if (GetServer(connection.Server).GetProperties(ref items, ref propertyIDs, false, true, out properties) != ReturnCode.SUCCEEDED)
					return;
				foreach (ItemProperty property in properties[0].RequestedItemProperties)
				{
					if (property.PropertyID == 1)
						connection.ItemType = property.Value as Type;
					else if (property.PropertyID == 5)
						connection.ItemAccessRights = (AccessRights)property.Value;
				}
			}
			catch (Exception ex)
			{
				// Errors only go to the trace as warnings.
				CustomTrace.GetInstance().TraceCode(CustomTrace.OpcConnector, System.Diagnostics.TraceEventType.Warning, 0, "ConfigurationForm::ReadItemProperties", "{0}", ex.Message);
			}
		}

		private void treeViewOpc_ItemDrag(object sender, ItemDragEventArgs e)
		{
			TreeNode node = e.Item as TreeNode;
			// Only items can be dragged, not branches or the server node.
			if (node != null && node.Tag is BrowseElement && ((BrowseElement)node.Tag).IsItem)
				treeViewOpc.DoDragDrop(node, DragDropEffects.Copy);
		}

		private TreeNode GetDropTarget(DragEventArgs e)
		{
			TreeView tree = m_ControlTreeView.TreeView;
			TreeNode node = tree.GetNodeAt(tree.PointToClient(new Point(e.X, e.Y)));
			// A valid target is a property node directly under a control node.
			return node != null && node.Tag is PropertyData && node.Parent != null && node.Parent.Tag is Control ? node : null;
		}

		private void treeViewControl_DragOver(object sender, DragEventArgs e)
		{
			// Copy is offered only for a dragged TreeNode over such a property node.
			e.Effect = e.Data.GetDataPresent(typeof(TreeNode)) && GetDropTarget(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void treeViewControl_DragDrop(object sender, DragEventArgs e)
		{
			TreeNode target = GetDropTarget(e);
			TreeNode item = e.Data.GetData(typeof(TreeNode)) as TreeNode;
			if (target == null || item == null)
				return;
			// The dragged item's root node holds its server.
			TreeNode serverNode = item;
			while (serverNode.Parent != null)
				serverNode = serverNode.Parent;
			BrowseElement element = (BrowseElement)item.Tag;
			AddConnection((Control)target.Parent.Tag, (PropertyData)target.Tag, (OpcUrl)serverNode.Tag, element.ItemName, element.ItemPath);
		}
		#endregion
	}
}
