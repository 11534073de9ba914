/*
 * A Windows Forms user control that shows the controls held by a connector's container as a tree,
 * with each control's public instance properties beneath it, found by reflection and optionally
 * limited to chosen property types. CreateControlTreeView clears the tree and the caller's
 * hashtable, walks the container's components, adds a node for each named control and its named
 * child controls, and hangs property nodes under each one through GetTypeProperties. The hashtable
 * maps slash-joined control paths to controls and also stops duplicates, so a control reached both
 * as a component and as a child gets only one node. Filter settings are kept both here and in a
 * FilterDialog; the toolbar button and the combo box change them and rebuild the tree.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// Summary description for ControlTreeView.
	/// </summary>
	internal class ControlTreeView : System.Windows.Forms.UserControl
	{
		#region Fields
		private System.Windows.Forms.TreeView treeViewControl;
		private System.Windows.Forms.GroupBox groupBoxControls;
		private System.Windows.Forms.ToolBar toolBar;
		private System.Windows.Forms.ToolBarButton toolBarButtonFilter;
		private System.Windows.Forms.ComboBox comboBoxApplyFilter;
		private System.Windows.Forms.ImageList imageListControls;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Property types to show under each control; null means every property is shown. Starts as
        /// an empty array and is replaced from the dialog, the Types setter or the combo box.
        /// </summary>
        private System.Type[] m_Types = new System.Type[0];
		/// <summary>
		/// Number of nested property levels GetTypeProperties descends; the constructor overwrites
		/// this default.
		/// </summary>
		private int m_IterationDepth = 2;
		private bool m_ShowOnlyBrowsableProperties = true;
		/// <summary>
		/// These two strings are both the combo box entries and the values compared against its
		/// Text to pick the filter mode, so editing one changes behaviour in CreateControlTreeView,
		/// the combo handler and the toolbar handler.
		/// </summary>
		private const string m_ApplyFilter = "Apply property filter";
		private const string m_ShowAllProperties = "Show all properties";

        /// <summary>
        /// Supplied by the caller and cleared on every rebuild; keys are control paths from
        /// GetUniqueControlName without the trailing slash, and values are the controls.
        /// </summary>
        private readonly Hashtable m_Controls;
		/// <summary>
		/// Lazily filled cache behind ParentControls.
		/// </summary>
		private Control.ControlCollection m_ParentControls;
		/// <summary>
		/// The host whose components are listed; it names the group box, is itself left out of the
		/// tree, and is where GetUniqueControlName stops climbing.
		/// </summary>
		private readonly object m_Parent;
		private ClientAceDA_Junction m_Connector;
        /// <summary>
        /// One dialog instance is kept for the life of this control, so its settings persist
        /// between openings; it is disposed in Dispose.
        /// </summary>
        private readonly FilterDialog m_FilterDialog;
		private bool m_ShowReadOnlyProperties = false;

        #endregion

		#region Eventhandling
		public delegate void IterationDepthChange(int newIterationDepth, EventArgs args);
		public delegate void ReadOnlyPropertiesChange(bool showReadOnlyProperties, EventArgs args);
		#endregion

        #region Properties
        public FilterDialog FilterDialog
        {
            get { return m_FilterDialog; }
        }
		
		/// <summary>
		/// Setting this selects the matching entry; if the selection changes, SelectedIndexChanged
		/// fires and the tree is rebuilt.
		/// </summary>
		public string CurrentComboEntry
		{
			get { return comboBoxApplyFilter.SelectedItem as string; }
			set { comboBoxApplyFilter.SelectedItem = value; }
		}

        public System.Windows.Forms.TreeView TreeView
        {
            get { return treeViewControl; }
        }

		/// <summary>
		/// Resolves the host's Controls collection when the host is a Form or UserControl, or
		/// derives from one by up to three levels; for other hosts it stays null and is looked up
		/// again on the next access.
		/// </summary>
		private Control.ControlCollection ParentControls
		{
			get
			{
				if (m_ParentControls == null)
				{
					if (m_Parent != null)
					{
						if (m_Parent.GetType() == typeof(Form) || m_Parent.GetType().BaseType == typeof(Form) || m_Parent.GetType().BaseType.BaseType == typeof(Form) || m_Parent.GetType().BaseType.BaseType.BaseType == typeof(Form))
						   m_ParentControls = ((Form)m_Parent).Controls;
						else if (m_Parent.GetType() == typeof(UserControl) || m_Parent.GetType().BaseType == typeof(UserControl) || m_Parent.GetType().BaseType.BaseType == typeof(UserControl) || m_Parent.GetType().BaseType.BaseType.BaseType == typeof(UserControl))
							m_ParentControls = ((UserControl)m_Parent).Controls;
				   }
				}

                return m_ParentControls;
			}
		}

        public System.Type[] Types
        {
            get
            {
                return m_Types;
            }

            // Updates the dialog and the field but does not rebuild the tree; the new types take
            // effect on the next CreateControlTreeView.
            set
            {
                m_FilterDialog.Types = value;
                m_Types = value;
            }
        }

        public int IterationDepth
        {
            get
            {
                return m_IterationDepth;
            }

            // The dialog is always updated, but the tree is rebuilt only when the depth actually
            // changes.
            set
            {
				m_FilterDialog.IterationDepth = value;

                if (m_IterationDepth != value)
                {
                    m_IterationDepth = value;
                    CreateControlTreeView();
                }
            }
        }

        public bool ShowReadOnlyProperties
        {
            get
            {
                return m_ShowReadOnlyProperties;
            }

            set
            {
				m_FilterDialog.ShowReadOnlyProperties = value;

                if (m_ShowReadOnlyProperties != value)
                {
                    m_ShowReadOnlyProperties = value;
                    CreateControlTreeView();
                }
            }
        }

		/// <summary>
		/// Same pattern as IterationDepth: the dialog is always synced and a rebuild happens only
		/// on a real change.
		/// </summary>
		public bool ShowOnlyBrowsableProperties
		{
			get
			{
				return m_ShowOnlyBrowsableProperties;
			}

			set
			{
				m_FilterDialog.ShowOnlyBrowsableProperties = value;

				if (m_ShowOnlyBrowsableProperties != value)
				{
					m_ShowOnlyBrowsableProperties = value;
					CreateControlTreeView();
				}
			}
		}
        #endregion

        /// <summary>
        /// Order matters: InitializeComponent creates the image list that ManualInitializeComponent
        /// assigns to the tree and toolbar, and the fields plus the dialog must be set before
        /// SelectedIndex is set at the end, because that raises SelectedIndexChanged, which reads
        /// FilterDialog.Types and builds the tree from m_Connector and m_Controls.
        /// </summary>
        public ControlTreeView(Hashtable controls, object parent, ClientAceDA_Junction connector, int iterationDepth)
		{
			InitializeComponent();
			
			ManualInitializeComponent();

			m_IterationDepth = iterationDepth;
			m_Controls = controls;
			m_Parent = parent;
			m_Connector = connector;

			// Only a Control host has a Name to show; any other host gets the plain caption.
			if (m_Parent as Control != null)
				groupBoxControls.Text = (m_Parent as Control).Name + " Controls";
			else
				groupBoxControls.Text = "Controls";

            // The dialog starts with the current m_Types, which is still the empty array here.
            m_FilterDialog = new FilterDialog(m_Types, m_IterationDepth);
			comboBoxApplyFilter.Items.Add(m_ShowAllProperties);
			comboBoxApplyFilter.Items.Add(m_ApplyFilter);
			// Index 1 is the "Apply property filter" entry, so the first build runs with the
			// dialog's types rather than all properties.
			comboBoxApplyFilter.SelectedIndex = 1;
		}

		#region Eventhandling
        /// <summary>
        /// Registers an event handler for iteration depth changed events.
        /// </summary>
        public event IterationDepthChange IterationDepthChanged;

        /// <summary>
        /// Notifies the event handlers when the iteration depth has changed.
        /// </summary>
        public void OnIterationDepthChanged(int newIterationDepth, EventArgs args)
		{
			// Handlers are invoked only if at least one is attached.
			if (IterationDepthChanged != null)
			   IterationDepthChanged(newIterationDepth, args);
		}

		/// <summary>
		/// Registers event handler for read only properties changed events.
		/// </summary>
		public event ReadOnlyPropertiesChange ReadOnlyPropertiesChanged;

		/// <summary>
		/// Notifies the event handlers when the read only properties state has changed.
		/// </summary>
		public void OnReadOnlyPropertiesChanged(bool showReadOnlyProperties, EventArgs args)
		{
			if (ReadOnlyPropertiesChanged != null)
			   ReadOnlyPropertiesChanged(showReadOnlyProperties, args);
		}
		#endregion

		#region Construction & destruction
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				// The image list's container was replaced by ManualInitializeComponent.
				imageListControls.Dispose();
				// The dialog is created in the constructor rather than added to components, so it
				// must be disposed explicitly here.
				m_FilterDialog.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Designer code
		/// <summary>
		/// Designer generated method to generate the user interface of
		/// this control.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlTreeView));
			this.imageListControls = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// imageListControls
			// 
			this.imageListControls.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListControls.ImageStream")));
			this.imageListControls.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListControls.Images.SetKeyName(0, "");
			this.imageListControls.Images.SetKeyName(1, "");
			this.imageListControls.Images.SetKeyName(2, "");
			this.imageListControls.Images.SetKeyName(3, "");
			this.imageListControls.Images.SetKeyName(4, "");
			this.imageListControls.Images.SetKeyName(5, "");
			this.imageListControls.Images.SetKeyName(6, "");
			this.imageListControls.Images.SetKeyName(7, "");
			this.imageListControls.Images.SetKeyName(8, "");
			this.imageListControls.Images.SetKeyName(9, "");
			this.imageListControls.Images.SetKeyName(10, "");
			this.imageListControls.Images.SetKeyName(11, "");
			this.imageListControls.Images.SetKeyName(12, "");
			this.imageListControls.Images.SetKeyName(13, "");
			this.imageListControls.Images.SetKeyName(14, "");
			this.imageListControls.Images.SetKeyName(15, "");
			this.imageListControls.Images.SetKeyName(16, "");
			this.imageListControls.Images.SetKeyName(17, "");
			this.imageListControls.Images.SetKeyName(18, "");
			this.imageListControls.Images.SetKeyName(19, "");
			this.imageListControls.Images.SetKeyName(20, "");
			this.imageListControls.Images.SetKeyName(21, "");
			this.imageListControls.Images.SetKeyName(22, "");
			this.imageListControls.Images.SetKeyName(23, "");
			this.imageListControls.Images.SetKeyName(24, "");
			this.imageListControls.Images.SetKeyName(25, "");
			this.imageListControls.Images.SetKeyName(26, "");
			this.imageListControls.Images.SetKeyName(27, "");
			this.AccessibleName = "ACC_ControlTreeView_UserControl_ControlTreeView";
			this.Name = "ControlTreeView";
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Manual initialization of the ControlTreeView.
		/// </summary>
		private void ManualInitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.treeViewControl = new System.Windows.Forms.TreeView();
			this.groupBoxControls = new System.Windows.Forms.GroupBox();
			this.comboBoxApplyFilter = new System.Windows.Forms.ComboBox();
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.toolBarButtonFilter = new System.Windows.Forms.ToolBarButton();
			this.groupBoxControls.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeViewControl
			// 
			this.treeViewControl.AllowDrop = true;
			this.treeViewControl.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.treeViewControl.HideSelection = false;
			this.treeViewControl.ImageList = this.imageListControls;
			this.treeViewControl.Location = new System.Drawing.Point(3, 42);
			this.treeViewControl.Name = "treeViewControl";
			this.treeViewControl.Size = new System.Drawing.Size(226, 196);
			this.treeViewControl.Sorted = true;
			this.treeViewControl.TabIndex = 1;
			this.treeViewControl.ItemHeight++;
			this.treeViewControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewControl_MouseDown);
			this.treeViewControl.ShowNodeToolTips = true;
			// 
			// comboBoxApplyFilter
			// 
			this.comboBoxApplyFilter.Location = new System.Drawing.Point(32, 18);
			this.comboBoxApplyFilter.Name = "comboBoxApplyFilter";
			this.comboBoxApplyFilter.TabIndex = 0;
			this.comboBoxApplyFilter.Size = new System.Drawing.Size(190, 21);
			this.comboBoxApplyFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxApplyFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxApplyFilter_SelectedIndexChanged);
			// 
			// groupBoxControls
			// 
			this.groupBoxControls.Controls.Add(this.comboBoxApplyFilter);
			this.groupBoxControls.Controls.Add(this.toolBar);
			this.groupBoxControls.Controls.Add(this.treeViewControl);
			this.groupBoxControls.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxControls.Location = new System.Drawing.Point(0, 0);
			this.groupBoxControls.Name = "groupBoxControls";
			this.groupBoxControls.Size = new System.Drawing.Size(232, 240);
			this.groupBoxControls.TabIndex = 2;
			this.groupBoxControls.TabStop = false;
			this.groupBoxControls.Text = "Windows Form Controls";
			// 
			// toolBar
			// 
			this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																					   this.toolBarButtonFilter});
			this.toolBar.Divider = false;
			this.toolBar.DropDownArrows = true;
			this.toolBar.ImageList = this.imageListControls;
			this.toolBar.Location = new System.Drawing.Point(3, 16);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(226, 26);
			this.toolBar.TabIndex = 2;
			this.toolBar.Wrappable = false;
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			// 
			// toolBarButtonFilter
			// 
			this.toolBarButtonFilter.ImageIndex = Resources.ICON_PROPERTIES;
			this.toolBarButtonFilter.ToolTipText = "Set filter";
			// 
			// ControlTreeView
			// 
			this.Controls.Add(this.groupBoxControls);
			this.Name = "ControlTreeView";
			this.Size = new System.Drawing.Size(232, 240);
			this.groupBoxControls.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Reflection methods
		/// <summary>
		/// Recursivly iterates the members and properties of a given type.
		/// </summary>
		/// <param name="type"> Type of which the Property info is to retrieve </param>
		/// <param name="parentProperty"> Structured property string + property name</param>
		/// <param name="currentDepth"> Counts the already iterated depth of the given type </param>
		/// <param name="iterationDepth"> Max iteration depth </param>
		/// <returns>Array of Property info of a given type </returns>
		public PropertyData[] GetTypeProperties(Type type, string parentProperty, int iterationDepth, int currentDepth)
		{
			// Properties are gathered depth-first: each one is added, then, while currentDepth is
			// below iterationDepth, its type's properties follow with names prefixed by its path.
			// For example, with iterationDepth 2 and currentDepth 1 on a control type, "Location"
			// is followed by "Location/X" and "Location/Y", and the call at depth 2 goes no
			// deeper.
			ArrayList properties = new ArrayList();

			// A null type yields an empty array rather than an exception.
			if (type != null)
			{
			   PropertyInfo[] pis = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
			   for (int i = 0; i < pis.Length; i++)
			   {
				   PropertyInfo pi = pis[i];

				   // exclude non browsable items
                   object[] customProperties = pi.GetCustomAttributes(true);
                   // Attributes are read once, with inheritance, and reused both for exclusion and
                   // for the tooltip description.
                   if (ExcludePropertyInfo(pi,customProperties))
				      continue;
                
				   // extract description of property ( for tool tip )
				   PropertyData propData = new PropertyData();
				   propData.PropertyInfo = pi;
                
				   // The first DescriptionAttribute found wins; without one the description keeps
				   // its default.
				   for (int j = 0; j < customProperties.Length; j++)
				   {
					   if (customProperties[j] is DescriptionAttribute)
					   {
						   propData.PropertyDescription = ((DescriptionAttribute)customProperties[j]).Description;
						   break;
					   }
				   }

				   // The top level uses the bare name; nested levels join with "/" to form a path
				   // such as "Location/X".
				   if (!string.IsNullOrEmpty(parentProperty))
				      propData.PropertyName = parentProperty + "/" + pi.Name;
				   else
				      propData.PropertyName = pi.Name;

				   properties.Add(propData);
                
				   // Only this depth bound stops recursion, so a type whose properties lead back
				   // to itself is expanded again until the limit is reached.
				   if (currentDepth < iterationDepth)
				   {
					   PropertyData[] pidata = GetTypeProperties(pi.PropertyType, propData.PropertyName, iterationDepth, currentDepth + 1);
					   foreach (PropertyData p in pidata)
						   properties.Add(p);
				   }
			   }
            }

			// ToArray with an element type returns a typed PropertyData array, so the cast yields
			// the array and not null.
			return properties.ToArray(typeof(PropertyData)) as PropertyData[];
		}

        /// <summary>
        /// Helper method to decide whether a property info is relevant for lookup or not.
        /// </summary>
        /// <param name="pi">Property to look at.</param>
        /// <param name="customProperties">Attributes list of that property.</param>
		/// <returns>true if the property is not relevant,false otherwise.</returns>
        private bool ExcludePropertyInfo(PropertyInfo pi,object[] customProperties)
        {
            // When only browsable properties are wanted, the first Browsable or EditorBrowsable
            // attribute in the list decides; a property with neither counts as browsable, and
            // EditorBrowsableState.Never hides it.
            if (m_ShowOnlyBrowsableProperties)
            {
                bool browsable = true;
                for (int j = 0; j < customProperties.Length; j++)
                {
                    if (customProperties[j] is BrowsableAttribute)
                    {
                        browsable = ((BrowsableAttribute)customProperties[j]).Browsable;
                        break;
                    }
                    else if (customProperties[j] is EditorBrowsableAttribute)
                    {
                        browsable = ((EditorBrowsableAttribute)customProperties[j]).State != EditorBrowsableState.Never;
                        break;
                    }
                }

                if (!browsable)
                    return true;
            }
            // only read/write properties
            if (!pi.CanWrite && !m_ShowReadOnlyProperties)
                return true;

            // exclude properties, which are redundant to their parent control
            if (pi.Name == "Parent")
                return true;
            // Matching is by name alone, so a property with any of these names is dropped on every
            // type, including types reached through nesting.
            if (pi.Name == "TopLevelControl")
                return true;
            if (pi.Name == "Controls")
                return true;
            if (pi.Name == "ImageList")
                return true;
            if (pi.Name == "AccessibilityObject")
                return true;
            if (pi.Name == "AccessibleRole")
                return true;
            return false;
        }

        #endregion
        
		#region Control methods
		/// <summary>
		/// Get unique name for a given control. Uniqueness generated by a preceeding sequence
		/// of classnames out of which the given control is hosted.
		/// </summary>
		/// <param name="name">resulting unique name</param>
		/// <param name="control"> Control to build unique name for</param>
		public void GetUniqueControlName(out string name, Control control)
		{
			// The name builds from the outermost ancestor below the host down to the control. For
			// example, if GetRealNameOfControl returns "panel1" and "button1" for a panel inside
			// the host and a button inside it, the result is "panel1/button1/". If the chain never
			// meets the host, it climbs to the topmost parent.
			name = string.Empty;
			if (control.Parent != null && control.Parent != m_Parent)
				GetUniqueControlName(out name, control.Parent);

            // Every level appends a trailing slash, which callers strip with Substring before
            // using the name as a key.
            name = name + GetRealNameOfControl(control) + "/";
		}

		/// <summary>
		/// Creates tree view satisfying given control and property type filter.
		/// </summary>
		public void CreateControlTreeView()
		{
			// A full rebuild: the tree and the shared hashtable are emptied first, so keys from an
			// earlier build cannot block controls from being added again.
			treeViewControl.Nodes.Clear();

			// clear local hash store
			m_Controls.Clear();

			// remove all types if "Show all properties" was selected
			if (comboBoxApplyFilter.Text == m_ShowAllProperties)
				m_Types = null;

			// Components are read from the connector's container on every rebuild, so controls
			// added or removed since the last build are picked up.
			IEnumerator compEnum = m_Connector.Container.Components.GetEnumerator();

			while (compEnum.MoveNext())
			{
				Component comp = null;
				try
				{
					// An item that cannot be cast to Component is skipped.
					comp = (Component)compEnum.Current;
				}
				catch
				{
					continue;
				}

				// Any exception while adding one component is swallowed and the loop continues;
				// nodes already added for that component stay in the tree.
				try
				{
					Control control = comp as Control;

					// Non-controls, unnamed controls and the host itself get no node.
					if (control == null || string.IsNullOrEmpty(control.Name) || control == m_Parent)
						continue;
				
					// we want the real name of the control (e.g. button) 
					// and not the control name with namespaces and assembly info
					string realName = GetRealNameOfControl(control);

                    // unique control name
                    string uniqueControlName;
                    GetUniqueControlName(out uniqueControlName, control);
                
                    // A control already registered, for example as a child of an earlier
                    // component, is skipped so it appears once.
                    if (m_Controls.ContainsKey(uniqueControlName.Substring(0, uniqueControlName.Length - 1)))
                        continue;

					int imageIndex = Resources.GetIconIndex(control);
					// Top-level nodes show the short name, while nodes added by GetSubControls
					// show the full path.
					TreeNode node = new TreeNode(realName, imageIndex, imageIndex);
					node.Tag = control;

					treeViewControl.Nodes.Add(node);
					m_Controls.Add(uniqueControlName.Substring(0, uniqueControlName.Length - 1), control);

					// get subcontrols of control
					GetSubControls(control);

					// show all properties of control if "Show all properties" was selected
                    GetTypeProperties(node, control.GetType(), m_Types);
				}
				catch
				{
				}
			}
		}
		
		/// <summary>
		/// Selecting the node under the pointer on either button makes later actions apply to that
		/// node; clicking empty space selects nothing, since GetNodeAt returns null.
		/// </summary>
		private void treeViewControl_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right || e.Button == MouseButtons.Left)
			{
				TreeNode node = treeViewControl.GetNodeAt(e.X, e.Y);
				treeViewControl.SelectedNode = node;
			}
		}

		/// <summary>
		/// Child controls are walked depth-first but added as root nodes, not nested under their
		/// parent's node, which is why their text is the full path. A child with an empty name is
		/// skipped together with all its descendants.
		/// </summary>
		private void GetSubControls(Control control)
		{
			foreach (Control subControl in control.Controls)
			{
				if (subControl.Name == string.Empty)
				   continue;
                
				// unique control name
                string uniqueControlName;
                GetUniqueControlName(out uniqueControlName, subControl);

                // Unlike the caller, an already registered child is silently skipped with no node,
                // so its own children are not walked again here.
                if (!m_Controls.ContainsKey(uniqueControlName.Substring(0, uniqueControlName.Length - 1)))
                {
                    m_Controls.Add(uniqueControlName.Substring(0, uniqueControlName.Length - 1), subControl);

                    int imageIndex = Resources.GetIconIndex(subControl);
                    TreeNode node = new TreeNode(uniqueControlName, imageIndex, imageIndex);
                    node.Tag = subControl;

                    treeViewControl.Nodes.Add(node);

                    // recursively iterate subcontrols
                    GetSubControls(subControl);

                    // show all properties of control if "Show all properties" was selected
                    GetTypeProperties(node, subControl.GetType(), m_Types);
                }
			}
		}

		/// <summary>
        /// Adds a child node to a control for each matching type.
		/// </summary>
        /// <param name="parent">Parent node for retrieved type.</param>
        /// <param name="givenType">Given type.</param>
        /// <param name="types"> types to look for</param> 
		private void GetTypeProperties(TreeNode parent, Type givenType, Type[] types)
		{
			// Property discovery starts at depth 1, so an IterationDepth of 1 lists only the
			// type's direct properties.
			PropertyData[] pi = GetTypeProperties(givenType, string.Empty, m_IterationDepth, 1);

            // show only the passed types
			if (m_Types != null)
			{
			   // Matching is by exact type equality, so a property whose type merely derives from
			   // a chosen type is not shown.
			   foreach (Type type in types)
			   {
				   // we need to check duplicates, because the recusive 
				   // algorithm might return identical properties
				   ArrayList pNames = new ArrayList();

				   for (int i = 0; i < pi.Length; i++)
				   {
					   if (pi[i].PropertyInfo.PropertyType == type)
					   {
						   // Icons are chosen from the chosen type: float shares the double icon
						   // and any type not listed keeps the object icon.
						   int imageIndex = Resources.ICON_OBJECT;
					   
                           if (type == typeof(string))
                           {
                               imageIndex = Resources.ICON_STRING;
                           }
                           else
                               if (type == typeof(bool))
                               {
                                   imageIndex = Resources.ICON_BOOL;
                               }
                               else
                                   if (type == typeof(short) || type == typeof(int) || type == typeof(long))
                                   {
                                       imageIndex = Resources.ICON_INT;
                                   }
                                   else
                                       if (type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong))
                                       {
                                           imageIndex = Resources.ICON_UINT;
                                       }
                                       else
                                           if (type == typeof(double))
                                           {
                                               imageIndex = Resources.ICON_DOUBLE;
                                           }
                                           else
                                               if (type == typeof(object))
                                               {
                                                   imageIndex = Resources.ICON_OBJECT;
                                               }
                                               else
                                                   if (type == typeof(System.DateTime))
                                                   {
                                                       imageIndex = Resources.ICON_DATETIME;
                                                   }
                                                   else
                                                       if (type == typeof(decimal))
                                                       {
                                                           imageIndex = Resources.ICON_DECIMAL;
                                                       }
                                                       else
                                                           if (type == typeof(char))
                                                           {
                                                               imageIndex = Resources.ICON_CHAR;
                                                           }
                                                           else
                                                               if (type == typeof(float))
                                                               {
                                                                   imageIndex = Resources.ICON_DOUBLE;
                                                               }
                       
                               // Duplicate paths are filtered so each property name appears once
                               // under a control.
                               if (!pNames.Contains(pi[i].PropertyName))
						   {
							   pNames.Add(pi[i].PropertyName);

							   TreeNode node = new TreeNode(pi[i].PropertyName, imageIndex, imageIndex);
							   node.Tag = pi[i];
							   node.ToolTipText = pi[i].PropertyDescription;

							   parent.Nodes.Add(node);
						   }
					   }
				   }
			   }
            }
            else // show all properties
			{
				// we need to check duplicates, because the recusive 
				// algorithm might return identical properties
				ArrayList pNames = new ArrayList();

				// With no type filter every discovered property gets a node; the icon mapping
				// follows the filtered branch but also gives byte and sbyte the char icon.
				for (int i = 0; i < pi.Length; i++)
				{
					TreeNode node = null;
					Type type = pi[i].PropertyInfo.PropertyType;

					int imageIndex = Resources.ICON_OBJECT;
					
					if (type == typeof(string))
					{
					   imageIndex = Resources.ICON_STRING;
					}
					else
					   if (type == typeof(bool))
					   {
						  imageIndex = Resources.ICON_BOOL;
					   }
					   else
						  if (type == typeof(short) || type == typeof(int) || type == typeof(long))
						  {
							 imageIndex = Resources.ICON_INT;
						  }
						  else
							 if (type == typeof(ushort) || type == typeof(uint) || type == typeof(ulong))
							 {
								imageIndex = Resources.ICON_UINT;
							 }
							 else
								if (type == typeof(double))
								{
								   imageIndex = Resources.ICON_DOUBLE;
								}
								else
								   if (type == typeof(System.DateTime))
								   {
									  imageIndex = Resources.ICON_DATETIME;
								   }
								   else
									  if (type == typeof(decimal))
									  {
										 imageIndex = Resources.ICON_DECIMAL;
									  }
									  else
										 if (type == typeof(char) || type == typeof(byte) || type == typeof(sbyte))
										 {
											imageIndex = Resources.ICON_CHAR;
										 }
										 else
											if (type == typeof(float))
											{
											   imageIndex = Resources.ICON_DOUBLE;
											}
											else
											   if (type == typeof(float))
											   {
												  imageIndex = Resources.ICON_FLOAT;
											   }
											   else
											   imageIndex = Resources.ICON_OBJECT;

					// Duplicate names are skipped here too, so only the first property found for a
					// path gets a node.
					if (!pNames.Contains(pi[i].PropertyName))
					{
						pNames.Add(pi[i].PropertyName);
						node = new TreeNode(pi[i].PropertyName, imageIndex, imageIndex);
						node.Tag = pi[i];
						node.ToolTipText = pi[i].PropertyDescription;

						parent.Nodes.Add(node);
					}
				}
			}
		}

		/// <summary>
		/// Returns the real control name (e.g. "MyDotnetControl")
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		private static string GetRealNameOfControl(Control control)
		{
            // Takes the text before the first "[" of ToString and strips spaces; for example
            // "MyControl [x]" becomes "MyControl". If "[" is missing or is the first character,
            // the control's Name is used instead.
            string name = control.ToString();
			int idx = name.IndexOf("[", 0, name.Length);

			if (idx > 0)
				name = name.Substring(0, idx);
			else
				name = control.Name;

            // remove whitespaces
            name = name.Replace(" ", "");

            return name;
		}

		/// <summary>
		/// Opens the dialog modally; on OK the types are always taken over, but the tree is rebuilt
		/// only when the filter entry is selected or depth, read-only or browsable settings differ.
		/// </summary>
		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (e.Button.Equals(toolBarButtonFilter))
		    {
                FilterDialog.ShowDialog();
                
				// apply filter 
                if (FilterDialog.DialogResult == DialogResult.OK)
				{
                    m_Types = FilterDialog.Types;
					
				    if (comboBoxApplyFilter.Text == m_ApplyFilter || m_IterationDepth != FilterDialog.IterationDepth || 
					   m_ShowReadOnlyProperties != FilterDialog.ShowReadOnlyProperties || m_ShowOnlyBrowsableProperties != FilterDialog.ShowOnlyBrowsableProperties)
				    {
						if (m_IterationDepth != FilterDialog.IterationDepth)
						{
							// The event fires before the field is updated, so a handler reading
							// IterationDepth still sees the old value.
							OnIterationDepthChanged(FilterDialog.IterationDepth, EventArgs.Empty);
							m_IterationDepth = FilterDialog.IterationDepth;
						}
					    
						if (m_ShowReadOnlyProperties != FilterDialog.ShowReadOnlyProperties)
						{
							OnReadOnlyPropertiesChanged(FilterDialog.ShowReadOnlyProperties, EventArgs.Empty);
							m_ShowReadOnlyProperties = FilterDialog.ShowReadOnlyProperties;
						}

						if (m_ShowOnlyBrowsableProperties != FilterDialog.ShowOnlyBrowsableProperties)
						{
							// A change to the browsable setting raises no event; it only updates
							// the field before the rebuild.
							m_ShowOnlyBrowsableProperties = FilterDialog.ShowOnlyBrowsableProperties;
						}

						// If "Show all properties" is selected, CreateControlTreeView sets m_Types
						// back to null, so the types just taken from the dialog are not used for
						// this build.
						CreateControlTreeView();
				    }
					
				}
			}
		}

		/// <summary>
		/// Also runs from the constructor when it sets SelectedIndex, which causes the first tree
		/// build.
		/// </summary>
		private void comboBoxApplyFilter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// show all properties
			if (comboBoxApplyFilter.Text == m_ShowAllProperties)
				m_Types = null;
			else
				m_Types = FilterDialog.Types;

			// Every selection change rebuilds the whole tree, even when the set of types is
			// unchanged.
			CreateControlTreeView();
		}
		#endregion
	}
}
