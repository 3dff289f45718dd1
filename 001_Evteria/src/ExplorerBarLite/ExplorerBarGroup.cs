/*
 * A group in an explorer bar: a header control on top and a panel filling the rest that hosts one
 * content panel. Key, IsSelected and IsNewSelected live on the header and are read or written
 * through here. Selections coming from the header or from Select are raised again as
 * OnNewGroupSelection with the group as sender, so the listener sees the group rather than its
 * header.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace ExplorerBarLite
{
    [ToolboxItem(false)]
    [TypeConverter(typeof(TypeConverter))]
    [DesignTimeVisible(false)]
    public partial class ExplorerBarGroup : UserControl
    {
        internal ExplorerBar Control;

        private Panel containerControl;

        internal event EventHandler OnNewGroupSelection;

        public ExplorerBarGroup()
        {
            InitializeComponent();
            Key = "New Group";
            explorerBarGroupHeader1.OnNewGroupSelection += new EventHandler(explorerBarGroupHeader1_OnNewGroupSelection);
        }

        [Browsable(false)]
        public ExplorerBar ExplorerBar
        {
            get;
            set;
        }

        public string Key
        {
            get
            {
                return explorerBarGroupHeader1.Key;
            }
            set
            {
                explorerBarGroupHeader1.Key = value;
            }
        }

        /// <summary>
        /// Hides the inherited Container; the getter returns pnlMain's first child as a Panel, or
        /// null when pnlMain is empty.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public new Panel Container
        {
            get
            {
                if (pnlMain.Controls.Count > 0)
                {
                    return (Panel)pnlMain.Controls[0];
                }
                return null;
            }
            set
            {
                pnlMain.SuspendLayout();
                // Clearing first keeps pnlMain at one panel at most; null leaves it empty, and a
                // new panel is docked to fill it.
                pnlMain.Controls.Clear();
                if (value != null)
                {
                    pnlMain.Controls.Add(value);
                    value.Dock = DockStyle.Fill;
                }
                pnlMain.ResumeLayout();
            }
        }

        internal bool IsSelected
        {
            get
            {
                return explorerBarGroupHeader1.IsSelected;
            }
            set
            {
                explorerBarGroupHeader1.IsSelected = value;
            }
        }

        internal bool IsNewSelected
        {
            get
            {
                return explorerBarGroupHeader1.IsNewSelected;
            }
            set
            {
                explorerBarGroupHeader1.IsNewSelected = value;
            }
        }

        /// <summary>
        /// Hides Control.Select; an already selected group does nothing, otherwise it is marked
        /// newly selected and the listener is notified.
        /// </summary>
        public new void Select()
        {
            if (!IsSelected)
            {
                IsNewSelected = true;
                if (OnNewGroupSelection != null)
                {
                    OnNewGroupSelection(this, null);
                }
            }
        }

        private void explorerBarGroupHeader1_OnNewGroupSelection(object sender, EventArgs e)
        {
            // Re-raised with this group as sender instead of the header.
            if (OnNewGroupSelection != null)
            {
                OnNewGroupSelection(this, null);
            }
        }
    }
}
