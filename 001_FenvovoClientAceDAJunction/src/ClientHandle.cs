using System;
using System.Windows.Forms;
namespace Fenvovo.ClientAce.DA_Junction
{
    /// <summary>
    /// Holds the per-control link data: the bound control, its property data, and the object used
    /// for writing.
    /// </summary>
    class ClientHandle
    {
        
        private PropertyData m_PropertyData;
        private Control m_Control;
        
        private object m_Writer;

        // FocusDisabled damit nicht eigendlich disabled Textboxen zu editieren sind und wenn Sie bei read/write connections disabled sind
        public bool DisabledOnFocus
        {
            get;
            set;
        }

        // tooltip info Index to use a single tooltip for the InfoButtons
        public int toolTipIndex
        {
            get;
            set;
        }

        public PropertyData PropertyData
        {
            get { return m_PropertyData; }
            set { m_PropertyData = value; }
        }

        public Control Control
        {
            get { return m_Control; }
            set { m_Control = value; }
        }

        public object Writer
        {
            get
            {
                // With no writer set, the control itself becomes the writer and is cached. After
                // that, changing Control no longer changes Writer unless Writer is reset to null.
                if (m_Writer == null)
                    m_Writer = m_Control;

                return m_Writer;
            }

            set { m_Writer = value; }
        }
    }
}
