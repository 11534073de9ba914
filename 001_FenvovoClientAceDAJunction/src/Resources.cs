using System;
using System.Windows.Forms;

namespace Fenvovo.ClientAce.DA_Junction
{
	/// <summary>
	/// Indexes of the icons in the image list of ControlTreeView.
	/// </summary>
	internal class Resources
	{
		public const int ICON_CONTROL    = 0;
		public const int ICON_PROPERTIES = 17;
		public const int ICON_OBJECT     = 18;
		public const int ICON_STRING     = 19;
		public const int ICON_BOOL       = 20;
		public const int ICON_INT        = 21;
		public const int ICON_UINT       = 22;
		public const int ICON_DOUBLE     = 23;
		public const int ICON_DATETIME   = 24;
		public const int ICON_DECIMAL    = 25;
		public const int ICON_CHAR       = 26;
		public const int ICON_FLOAT      = 27;

		/// <summary>
		/// Control types with an icon of their own; the icon index is the position here plus one.
		/// </summary>
		private static readonly Type[] m_ControlTypes = new Type[]
		{
			typeof(Button), typeof(TextBox), typeof(Label), typeof(CheckBox), typeof(RadioButton),
			typeof(ComboBox), typeof(ListBox), typeof(TrackBar), typeof(ProgressBar), typeof(NumericUpDown),
			typeof(DateTimePicker), typeof(Panel), typeof(GroupBox), typeof(TabControl), typeof(PictureBox),
			typeof(RichTextBox)
		};

		/// <summary>
		/// Returns the icon of the nearest control type the control derives from, else the general control icon.
		/// </summary>
		public static int GetIconIndex(Control control)
		{
			for (Type type = control.GetType(); type != null; type = type.BaseType)
			{
				int index = Array.IndexOf(m_ControlTypes, type);
				if (index >= 0)
					return index + 1;
			}
			return ICON_CONTROL;
		}
	}
}
