/*
 * A fixed-size modal dialog for choosing which value types to include, how many property levels to
 * go into (1 to 10) and which access filters apply. The constructor builds every control through
 * ManualInitializeComponent, tags each of the sixteen type check boxes with its System.Type and
 * keeps them in m_CheckBoxes, then checks the boxes that match the given types and sets the depth.
 * The controls sit on three tabs: type filter, access filter and property level. After OK, the
 * caller reads Types, IterationDepth and the two access flags back from the controls.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Fenvovo.ClientAce.DA_Junction
{
  internal class FilterDialog : Form
  {
    #region Public Properties

    /// <summary>
    /// The getter rebuilds the array from the check boxes on every read and also caches the result
    /// in m_Types.
    /// </summary>
    public Type[] Types
    {
      get
      {
        ArrayList aTypes = new ArrayList();
        // The order follows m_CheckBoxes, not the screen. With Int32 and String checked, the
        // result is {String, Int32}, because String was added to the list first.
        for (int i = 0; i < m_CheckBoxes.Count; i++)
        {
          if (((CheckBox)m_CheckBoxes[i]).Checked)
          {
            aTypes.Add(((CheckBox)m_CheckBoxes[i]).Tag);
          }
        }
        // ToArray with typeof(Type) makes a typed array. With no box checked, the result is an
        // empty array, not null.
        m_Types = (Type[])aTypes.ToArray(typeof(Type));
        return m_Types;
      }
      set
      {
        // The setter only checks boxes and never clears them, so boxes that are already checked
        // stay checked. Unlike the constructor, it has no null test, so value must not be null.
        foreach (CheckBox chk in m_CheckBoxes)
        {
          foreach (Type type in value)
          {
            // Tag is typed as object, so == compares references. It still matches because the
            // runtime keeps one Type object per loaded type.
            if (chk.Tag == type)
            {
              chk.Checked = true;
            }
          }
        }
        m_Types = value;
      }
    }

    public int IterationDepth
    {
      get
      {
        return (int)numericUpDown.Value;
      }
      set
      {
        // A value outside Minimum to Maximum is dropped without error. For example, 12 leaves the
        // current depth as it was.
        if ((value >= numericUpDown.Minimum) && (value <= numericUpDown.Maximum))
        {
          numericUpDown.Value = value;
        }
      }
    }

    public bool ShowReadOnlyProperties
    {
      get
      {
        return checkBoxReadOnly.Checked;
      }
      set
      {
        checkBoxReadOnly.Checked = value;
      }
    }

    /// <summary>
    /// This box starts checked and the ReadOnly box starts unchecked, as set in
    /// ManualInitializeComponent.
    /// </summary>
    public bool ShowOnlyBrowsableProperties
    {
      get
      {
        return checkBoxShowOnlyBrowsable.Checked;
      }
      set
      {
        checkBoxShowOnlyBrowsable.Checked = value;
      }
    }

    #endregion

    #region Constructor

    public FilterDialog(Type[] types, int iterationDepth)
      : base()
    {
      // This call must come first, because it creates the check boxes that the lines below add to
      // the list and tag.
      ManualInitializeComponent();
      m_CheckBoxes.Add(checkBoxBool);
      checkBoxBool.Tag = typeof(System.Boolean);
      m_CheckBoxes.Add(checkBoxByte);
      checkBoxByte.Tag = typeof(System.Byte);
      m_CheckBoxes.Add(checkBoxChar);
      checkBoxChar.Tag = typeof(System.Char);
      m_CheckBoxes.Add(checkBoxDateTime);
      checkBoxDateTime.Tag = typeof(System.DateTime);
      m_CheckBoxes.Add(checkBoxDecimal);
      checkBoxDecimal.Tag = typeof(System.Decimal);
      m_CheckBoxes.Add(checkBoxDouble);
      checkBoxDouble.Tag = typeof(System.Double);
      m_CheckBoxes.Add(checkBoxInt16);
      checkBoxInt16.Tag = typeof(System.Int16);
      m_CheckBoxes.Add(checkBoxString);
      checkBoxString.Tag = typeof(System.String);
      m_CheckBoxes.Add(checkBoxSingle);
      checkBoxSingle.Tag = typeof(System.Single);
      m_CheckBoxes.Add(checkBoxInt32);
      checkBoxInt32.Tag = typeof(System.Int32);
      m_CheckBoxes.Add(checkBoxUInt64);
      checkBoxUInt64.Tag = typeof(System.UInt64);
      m_CheckBoxes.Add(checkBoxUInt32);
      checkBoxUInt32.Tag = typeof(System.UInt32);
      m_CheckBoxes.Add(checkBoxUInt16);
      checkBoxUInt16.Tag = typeof(System.UInt16);
      m_CheckBoxes.Add(checkBoxSByte);
      checkBoxSByte.Tag = typeof(System.SByte);
      m_CheckBoxes.Add(checkBoxObject);
      checkBoxObject.Tag = typeof(System.Object);
      m_CheckBoxes.Add(checkBoxInt64);
      checkBoxInt64.Tag = typeof(System.Int64);

      // When types is null, every type box stays unchecked.
      if (types != null)
      {
        foreach (CheckBox chk in m_CheckBoxes)
        {
          foreach (Type type in types)
          {
            if (chk.Tag == type)
            {
              chk.Checked = true;
            }
          }
        }
      }

      // Set through the property, which ignores a depth outside 1 to 10 and keeps 1.
      IterationDepth = iterationDepth;
    }
    #endregion

    #region Protected Methods

    /// <summary>
    ///  Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      // 
      // FilterDialog
      this.SuspendLayout();
      this.AccessibleName = "ACC_FilterDialog_Form_FilterDialog";
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(120, 73);
      this.Name = "FilterDialog";
      this.ResumeLayout(false);
    }

    private void ManualInitializeComponent()
    {
      this.numericUpDown = new System.Windows.Forms.NumericUpDown();
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
      this.checkBoxBool = new System.Windows.Forms.CheckBox();
      this.checkBoxByte = new System.Windows.Forms.CheckBox();
      this.checkBoxChar = new System.Windows.Forms.CheckBox();
      this.checkBoxDateTime = new System.Windows.Forms.CheckBox();
      this.checkBoxDecimal = new System.Windows.Forms.CheckBox();
      this.checkBoxDouble = new System.Windows.Forms.CheckBox();
      this.checkBoxInt16 = new System.Windows.Forms.CheckBox();
      this.checkBoxString = new System.Windows.Forms.CheckBox();
      this.checkBoxSingle = new System.Windows.Forms.CheckBox();
      this.checkBoxInt32 = new System.Windows.Forms.CheckBox();
      this.checkBoxUInt64 = new System.Windows.Forms.CheckBox();
      this.checkBoxUInt32 = new System.Windows.Forms.CheckBox();
      this.checkBoxUInt16 = new System.Windows.Forms.CheckBox();
      this.checkBoxSByte = new System.Windows.Forms.CheckBox();
      this.checkBoxObject = new System.Windows.Forms.CheckBox();
      this.checkBoxInt64 = new System.Windows.Forms.CheckBox();
      this.checkBoxReadOnly = new System.Windows.Forms.CheckBox();
      this.checkBoxShowOnlyBrowsable = new System.Windows.Forms.CheckBox();
      this.buttonOK = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.tabPageFilter = new System.Windows.Forms.TabPage();
      this.tabPageIteration = new System.Windows.Forms.TabPage();
      this.tabPageAccess = new System.Windows.Forms.TabPage();
      this.tabControl.SuspendLayout();
      this.tabPageFilter.SuspendLayout();
      this.SuspendLayout();

      // 
      // numericUpDown
      // 
      this.numericUpDown.Location = new System.Drawing.Point(22, 50);
      this.numericUpDown.Name = "numericUpDown";
      this.numericUpDown.TabIndex = 0;
      this.numericUpDown.Size = new System.Drawing.Size(150, 24);
      this.numericUpDown.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.numericUpDown.Minimum = 1;
      this.numericUpDown.Maximum = MaxIterationDepth;
      this.numericUpDown.Value = 1;

      // 
      // checkBoxBool
      // 
      this.checkBoxBool.Location = new System.Drawing.Point(24, 0);
      this.checkBoxBool.Name = "checkBoxBool";
      this.checkBoxBool.Size = new System.Drawing.Size(80, 24);
      this.checkBoxBool.TabIndex = 0;
      this.checkBoxBool.Text = "Boolean";

      // 
      // checkBoxByte
      // 
      this.checkBoxByte.Location = new System.Drawing.Point(24, 24);
      this.checkBoxByte.Name = "checkBoxByte";
      this.checkBoxByte.Size = new System.Drawing.Size(80, 24);
      this.checkBoxByte.TabIndex = 1;
      this.checkBoxByte.Text = "Byte";

      // 
      // checkBoxChar
      // 
      this.checkBoxChar.Location = new System.Drawing.Point(24, 48);
      this.checkBoxChar.Name = "checkBoxChar";
      this.checkBoxChar.Size = new System.Drawing.Size(80, 24);
      this.checkBoxChar.TabIndex = 2;
      this.checkBoxChar.Text = "Char";

      // 
      // checkBoxDateTime
      // 
      this.checkBoxDateTime.Location = new System.Drawing.Point(24, 72);
      this.checkBoxDateTime.Name = "checkBoxDateTime";
      this.checkBoxDateTime.Size = new System.Drawing.Size(80, 24);
      this.checkBoxDateTime.TabIndex = 3;
      this.checkBoxDateTime.Text = "DateTime";

      // 
      // checkBoxDecimal
      // 
      this.checkBoxDecimal.Location = new System.Drawing.Point(24, 96);
      this.checkBoxDecimal.Name = "checkBoxDecimal";
      this.checkBoxDecimal.Size = new System.Drawing.Size(80, 24);
      this.checkBoxDecimal.TabIndex = 4;
      this.checkBoxDecimal.Text = "Decimal";

      // 
      // checkBoxDouble
      // 
      this.checkBoxDouble.Location = new System.Drawing.Point(24, 120);
      this.checkBoxDouble.Name = "checkBoxDouble";
      this.checkBoxDouble.Size = new System.Drawing.Size(80, 24);
      this.checkBoxDouble.TabIndex = 5;
      this.checkBoxDouble.Text = "Double";

      // 
      // checkBoxInt16
      // 
      this.checkBoxInt16.Location = new System.Drawing.Point(24, 144);
      this.checkBoxInt16.Name = "checkBoxInt16";
      this.checkBoxInt16.Size = new System.Drawing.Size(80, 24);
      this.checkBoxInt16.TabIndex = 7;
      this.checkBoxInt16.Text = "Int16";

      // 
      // checkBoxString
      // 
      this.checkBoxString.Location = new System.Drawing.Point(124, 96);
      this.checkBoxString.Name = "checkBoxString";
      this.checkBoxString.Size = new System.Drawing.Size(72, 24);
      this.checkBoxString.TabIndex = 10;
      this.checkBoxString.Text = "String";

      // 
      // checkBoxSingle
      // 
      this.checkBoxSingle.Location = new System.Drawing.Point(124, 72);
      this.checkBoxSingle.Name = "checkBoxSingle";
      this.checkBoxSingle.Size = new System.Drawing.Size(72, 24);
      this.checkBoxSingle.TabIndex = 9;
      this.checkBoxSingle.Text = "Single";

      // 
      // checkBoxInt32
      // 
      this.checkBoxInt32.Location = new System.Drawing.Point(24, 168);
      this.checkBoxInt32.Name = "checkBoxInt32";
      this.checkBoxInt32.Size = new System.Drawing.Size(80, 24);
      this.checkBoxInt32.TabIndex = 8;
      this.checkBoxInt32.Text = "Int32";

      // 
      // checkBoxUInt64
      // 
      this.checkBoxUInt64.Location = new System.Drawing.Point(124, 168);
      this.checkBoxUInt64.Name = "checkBoxUInt64";
      this.checkBoxUInt64.Size = new System.Drawing.Size(72, 24);
      this.checkBoxUInt64.TabIndex = 13;
      this.checkBoxUInt64.Text = "UInt64";

      // 
      // checkBoxUInt32
      // 
      this.checkBoxUInt32.Location = new System.Drawing.Point(124, 144);
      this.checkBoxUInt32.Name = "checkBoxUInt32";
      this.checkBoxUInt32.Size = new System.Drawing.Size(72, 24);
      this.checkBoxUInt32.TabIndex = 12;
      this.checkBoxUInt32.Text = "UInt32";

      // 
      // checkBoxUInt16
      // 
      this.checkBoxUInt16.Location = new System.Drawing.Point(124, 120);
      this.checkBoxUInt16.Name = "checkBoxUInt16";
      this.checkBoxUInt16.Size = new System.Drawing.Size(72, 24);
      this.checkBoxUInt16.TabIndex = 11;
      this.checkBoxUInt16.Text = "UInt16";

      // 
      // checkBoxSByte
      // 
      this.checkBoxSByte.Location = new System.Drawing.Point(124, 48);
      this.checkBoxSByte.Name = "checkBoxSByte";
      this.checkBoxSByte.Size = new System.Drawing.Size(72, 24);
      this.checkBoxSByte.TabIndex = 14;
      this.checkBoxSByte.Text = "SByte";

      // 
      // checkBoxObject
      // 
      this.checkBoxObject.Location = new System.Drawing.Point(124, 24);
      this.checkBoxObject.Name = "checkBoxObject";
      this.checkBoxObject.Size = new System.Drawing.Size(72, 24);
      this.checkBoxObject.TabIndex = 15;
      this.checkBoxObject.Text = "Object";

      // 
      // checkBoxInt64
      // 
      this.checkBoxInt64.Location = new System.Drawing.Point(124, 0);
      this.checkBoxInt64.Name = "checkBoxInt64";
      this.checkBoxInt64.Size = new System.Drawing.Size(72, 24);
      this.checkBoxInt64.TabIndex = 16;
      this.checkBoxInt64.Text = "Int64";

      // 
      // checkBoxReadOnly
      // 
      this.checkBoxReadOnly.Location = new System.Drawing.Point(22, 50);
      this.checkBoxReadOnly.Name = "checkBoxReadOnly";
      this.checkBoxReadOnly.Size = new System.Drawing.Size(180, 24);
      this.checkBoxReadOnly.TabIndex = 0;
      this.checkBoxReadOnly.Text = "Show ReadOnly Properties";
      this.checkBoxReadOnly.Checked = false;

      // 
      // checkBoxShowOnlyBrowsable
      // 
      this.checkBoxShowOnlyBrowsable.Location = new System.Drawing.Point(22, 80);
      this.checkBoxShowOnlyBrowsable.Name = "checkBoxShowOnlyBrowsable";
      this.checkBoxShowOnlyBrowsable.Size = new System.Drawing.Size(180, 24);
      this.checkBoxShowOnlyBrowsable.TabIndex = 0;
      this.checkBoxShowOnlyBrowsable.Text = "Show Only Browsable Properties";
      this.checkBoxShowOnlyBrowsable.Checked = true;

      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(24, 220);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.TabIndex = 18;
      this.buttonOK.Text = "OK";
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(120, 220);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.TabIndex = 19;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // tabControl
      // 
      this.tabControl.Controls.Add(this.tabPageFilter);
      this.tabControl.Controls.Add(this.tabPageAccess);
      this.tabControl.Controls.Add(this.tabPageIteration);
      this.tabControl.Location = new System.Drawing.Point(0, 0);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(220, 216);
      this.tabControl.TabIndex = 20;
      // 
      // tabPageFilter
      // 
      this.tabPageFilter.Controls.Add(this.checkBoxBool);
      this.tabPageFilter.Controls.Add(this.checkBoxByte);
      this.tabPageFilter.Controls.Add(this.checkBoxChar);
      this.tabPageFilter.Controls.Add(this.checkBoxDateTime);
      this.tabPageFilter.Controls.Add(this.checkBoxDecimal);
      this.tabPageFilter.Controls.Add(this.checkBoxDouble);
      this.tabPageFilter.Controls.Add(this.checkBoxInt16);
      this.tabPageFilter.Controls.Add(this.checkBoxString);
      this.tabPageFilter.Controls.Add(this.checkBoxSingle);
      this.tabPageFilter.Controls.Add(this.checkBoxInt32);
      this.tabPageFilter.Controls.Add(this.checkBoxUInt64);
      this.tabPageFilter.Controls.Add(this.checkBoxUInt32);
      this.tabPageFilter.Controls.Add(this.checkBoxUInt16);
      this.tabPageFilter.Controls.Add(this.checkBoxSByte);
      this.tabPageFilter.Controls.Add(this.checkBoxObject);
      this.tabPageFilter.Controls.Add(this.checkBoxInt64);
      this.tabPageFilter.Location = new System.Drawing.Point(4, 22);
      this.tabPageFilter.Name = "tabPageFilter";
      this.tabPageFilter.Size = new System.Drawing.Size(160, 190);
      this.tabPageFilter.TabIndex = 0;
      this.tabPageFilter.Text = "Type Filter";
      // 
      // tabPageIteration
      // 
      this.tabPageIteration.Controls.Add(this.numericUpDown);
      this.tabPageIteration.Location = new System.Drawing.Point(4, 22);
      this.tabPageIteration.Name = "tabPageIteration";
      this.tabPageIteration.Size = new System.Drawing.Size(160, 190);
      this.tabPageIteration.TabIndex = 1;
      this.tabPageIteration.Text = "Property Level";
      // 
      // tabPageAccess
      // 
      this.tabPageAccess.Controls.Add(this.checkBoxReadOnly);
      this.tabPageAccess.Controls.Add(this.checkBoxShowOnlyBrowsable);
      this.tabPageAccess.Location = new System.Drawing.Point(4, 22);
      this.tabPageAccess.Name = "tabPageAccess";
      this.tabPageAccess.Size = new System.Drawing.Size(160, 190);
      this.tabPageAccess.TabIndex = 1;
      this.tabPageAccess.Text = "Access Filter";
      // 
      // FilterDialog
      // 
      this.AcceptButton = this.buttonOK;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.buttonCancel;
      this.ClientSize = new System.Drawing.Size(220, 246);
      this.ControlBox = false;
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.MaximizeBox = false;
      this.Name = "FilterDialog";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "FilterDialog";
      this.tabControl.ResumeLayout(false);
      this.tabPageFilter.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion

    #region Private Methods



    /// <summary>
    /// Setting DialogResult closes the modal dialog and returns OK from ShowDialog. The OK button
    /// has no DialogResult of its own, so this handler is what closes the dialog.
    /// </summary>
    private void buttonOK_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// The button's own DialogResult already returns Cancel, so this handler sets the same value
    /// again.
    /// </summary>
    private void buttonCancel_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.Cancel;
    }
    #endregion

    #region Private Member Variables

    /// <summary>
    /// This is the upper bound of the depth spinner, so it also caps what IterationDepth accepts.
    /// </summary>
    private const int MaxIterationDepth = 10;

    private Type[] m_Types;
    private System.Windows.Forms.CheckBox checkBoxBool;
    private System.Windows.Forms.CheckBox checkBoxByte;
    private System.Windows.Forms.CheckBox checkBoxChar;
    private System.Windows.Forms.CheckBox checkBoxDateTime;
    private System.Windows.Forms.CheckBox checkBoxDecimal;
    private System.Windows.Forms.CheckBox checkBoxDouble;
    private System.Windows.Forms.CheckBox checkBoxInt16;
    private System.Windows.Forms.CheckBox checkBoxString;
    private System.Windows.Forms.CheckBox checkBoxSingle;
    private System.Windows.Forms.CheckBox checkBoxInt32;
    private System.Windows.Forms.CheckBox checkBoxUInt64;
    private System.Windows.Forms.CheckBox checkBoxUInt32;
    private System.Windows.Forms.CheckBox checkBoxUInt16;
    private System.Windows.Forms.CheckBox checkBoxSByte;
    private System.Windows.Forms.CheckBox checkBoxObject;
    private System.Windows.Forms.CheckBox checkBoxInt64;


    private System.Collections.ArrayList m_CheckBoxes = new ArrayList(18);
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.Button buttonCancel;

    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.TabPage tabPageFilter;
    private System.Windows.Forms.TabPage tabPageIteration;
    private System.Windows.Forms.TabPage tabPageAccess;

    private System.Windows.Forms.NumericUpDown numericUpDown;
    private System.Windows.Forms.CheckBox checkBoxReadOnly;
    private System.Windows.Forms.CheckBox checkBoxShowOnlyBrowsable;

    /// <summary>
    ///  Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;
    #endregion
  }
}
