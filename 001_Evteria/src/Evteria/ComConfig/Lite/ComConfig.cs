/*
 * A WinForms user control for editing one PLC communication configuration. The combo holds one
 * PlcComConfig per supported channel, each built from that channel's default. Choosing an entry
 * hands it to the PLC information and favorites views and swaps a matching channel view into
 * panel1. Load puts a given configuration in place of the combo entry with the same channel type;
 * Save writes out the selected entry. Edits, selections and favorite loads set DirtyBit. A
 * connection check started from a channel view locks the combo while PlcInformation runs and opens
 * the PLC Information group if it succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Evteria.ComDriver;
using Evteria.ComConfig.Lite.Presenters;

namespace Evteria.ComConfig.Lite
{
    [ToolboxBitmap(typeof(resfinder), "Evteria.ComConfig.Lite.Resources.ToolboxBitmap.png")]
    [Designer(typeof(ComConfigDesigner))]
    public class ComConfig : UserControl
    {
        public enum Channels
        {
            /// <summary>
            /// Each value is a distinct bit (1, 2, 4).
            /// </summary>
            Serial = 1,
            Ethernet = 2,
            EthernetListener = 4,
        }

        public delegate void DirtyBitValueChanged(bool value);

        public enum eViewStyle
        {
            Office2000 = 0,
            Office2003 = 1,
            Office2007 = 2,
            VisualStudio2005 = 3,
            XP = 4,
            XPExplorerBar = 5,
        }

        /// <summary>
        /// Raised on every DirtyBit assignment, including ones that leave the value unchanged.
        /// </summary>
        public event DirtyBitValueChanged OnDirtyBitValueChanged;

        private float dpi;
        private ComConfigPresenter m_Presenter;
        /// <summary>
        /// Scaled design size computed in the constructor; SetBoundsCore forces every resize back
        /// to it.
        /// </summary>
        private Size m_DefaultSize;
        private bool m_DirtyBit;
        private bool m_ForcePlcName;
        private bool inCheckConnectionMode;

        private IContainer components;
        private Panel pnlConnectionType;
        private Label lblConnectionType;
        private ComboBox cmbConnectionType;
        private ExplorerBarLite.ExplorerBar explorerBarMain;
        private ExplorerBarLite.ExplorerBarGroup explorerBarGroup3;
        private Panel panel3;
        private FavoritesView favoritesView1;
        private ExplorerBarLite.ExplorerBarGroup explorerBarGroup2;
        private Panel panel2;
        private PlcInformation plcInformation1;
        private ExplorerBarLite.ExplorerBarGroup explorerBarGroup1;
        private Panel panel1;

        public ComConfig()
        {
            InitializeComponent();

            using (Graphics graphics = this.CreateGraphics())
            {
                dpi = graphics.DpiX;
            }
            // Scales the 96 DPI design size to the screen, e.g. at 144 DPI 438 x 419 becomes 657 x
            // 629. The views inside grow with the font (AutoScaleMode.Font), so the size follows
            // the same factor: a wider default font (as under Mono) would otherwise cut them off.
            m_DefaultSize = new Size(Convert.ToInt32(438f * CurrentAutoScaleDimensions.Width / 6f), Convert.ToInt32(419f * CurrentAutoScaleDimensions.Height / 13f));
            this.Size = m_DefaultSize;

            // Loading the combo selects index 0, which runs cmbConnectionType_SelectedIndexChanged
            // and sets DirtyBit to true, so a new control starts dirty. OnDirtyBitValueChanged has
            // no subscribers yet at this point, so nothing is raised.
            m_Presenter = new ComConfigPresenter();
            List<Channels> channels = m_Presenter.SupportedChannelsList;
            favoritesView1.SupportedChannelsList = channels;
            loadChannelsComboFromList(channels);
            cmbConnectionType.Focus();

            favoritesView1.OnFavoriteRowLoad += new EventHandler(favoritesView1_OnFavoriteRowLoad);
            plcInformation1.OnGetPlcInformationFinished += new PlcInformation.GetPlcInformationFinishedDelegate(plcInformation1_OnGetPlcInformationFinished);
            plcInformation1.OnGetPlcInformationStart += new EventHandler(plcInformation1_OnGetPlcInformationStart);
        }

        public int SupportedChannels
        {
            get
            {
                return m_Presenter.SupportedChannels;
            }
            set
            {
                // Rebuilding the combo replaces every entry with a fresh default and selects the
                // first one, so any loaded configuration is dropped and the control becomes dirty.
                m_Presenter.SupportedChannels = value;
                List<Channels> channels = m_Presenter.SupportedChannelsList;
                favoritesView1.SupportedChannelsList = channels;
                loadChannelsComboFromList(channels);
            }
        }

        public bool DirtyBit
        {
            get
            {
                return m_DirtyBit;
            }
            internal set
            {
                m_DirtyBit = value;
                // Subscribers get the new value even when it equals the old one.
                if (OnDirtyBitValueChanged != null)
                {
                    OnDirtyBitValueChanged(m_DirtyBit);
                }
            }
        }

        [Browsable(false)]
        public new Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            internal set
            {
                base.BackColor = value;
            }
        }

        [Browsable(false)]
        public new Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            internal set
            {
                base.ForeColor = value;
            }
        }

        public bool ForcePlcName
        {
            get
            {
                return m_ForcePlcName;
            }
            set
            {
                m_ForcePlcName = value;
                // Only a view already in panel1 is updated here; views created later get the flag
                // in setChannelPresenterByPlcComConfig.
                if (panel1.Controls.Count > 0)
                {
                    IChannelView channelView = panel1.Controls[0] as IChannelView;
                    channelView.ForcePlcName(m_ForcePlcName);
                }
            }
        }

        /// <summary>
        /// Location is still applied, but width and height are ignored; for example, a request for
        /// 500 x 500 at 96 DPI still yields 438 x 419.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The control keeps its fixed (DPI scaled) size
            base.SetBoundsCore(x, y, m_DefaultSize.Width, m_DefaultSize.Height, specified);
        }

        public new void Load(string xmlFilePath)
        {
            PlcComConfig plcComConfig = m_Presenter.Load(xmlFilePath);
            // Selecting the entry marks the control dirty, so DirtyBit is cleared only afterwards;
            // a freshly loaded file reads as unchanged.
            if (!selectConfigInCombo(plcComConfig, plcComConfig.Channel))
            {
                throw new ApplicationException("The communication Channel in the XML file is not one of the options of the Connection Types");
            }
            DirtyBit = false;
        }

        public new void Load(PlcComConfig plcComConfig)
        {
            // The combo receives the object returned by GetPlcComConfigReplica, not the argument,
            // although the channel type is matched on the argument.
            PlcComConfig replica = Globals.Utils.GetPlcComConfigReplica(plcComConfig);
            if (!selectConfigInCombo(replica, plcComConfig.Channel))
            {
                throw new ApplicationException("The communication Channel in the XML file is not one of the options of the Connection Types");
            }
            DirtyBit = false;
        }

        public void Save(string xmlFilePath)
        {
            PlcComConfig plcComConfig = (PlcComConfig)cmbConnectionType.SelectedItem;
            m_Presenter.Save(xmlFilePath, plcComConfig);
            DirtyBit = false;
        }

        public PlcComConfig GetPlcComConfig()
        {
            return (PlcComConfig)cmbConnectionType.SelectedItem;
        }

        public Channel GetChannel()
        {
            PlcComConfig plcComConfig = (PlcComConfig)cmbConnectionType.SelectedItem;
            return plcComConfig.Channel;
        }

        // Replaces the combo entry whose channel type matches and selects it
        private bool selectConfigInCombo(PlcComConfig plcComConfig, Channel channelToMatch)
        {
            // Entries match on the runtime type of their Channel, and the first match wins.
            // Setting SelectedIndex to -1 and then back makes SelectedIndexChanged fire even when
            // the index was already selected, so the views are rebuilt around the new object.
            for (int index = 0; index < cmbConnectionType.Items.Count; index++)
            {
                Channel channel = ((PlcComConfig)cmbConnectionType.Items[index]).Channel;
                if (channel.GetType() == channelToMatch.GetType())
                {
                    cmbConnectionType.Items[index] = plcComConfig;
                    cmbConnectionType.SelectedIndex = -1;
                    cmbConnectionType.SelectedIndex = index;
                    return true;
                }
            }
            return false;
        }

        private void setChannelPresenterByPlcComConfig(PlcComConfig plcComConfig)
        {
            // Each branch builds a view for the configuration, applies ForcePlcName, replaces
            // panel1's content and hooks the view's dirty and check-connection events. A channel
            // of any other type leaves the current view in place.
            if (plcComConfig.Channel is Serial)
            {
                SerialView serialView = new SerialView(plcComConfig);
                serialView.ForcePlcName(m_ForcePlcName);
                panel1.Controls.Clear();
                panel1.Controls.Add(serialView);
                serialView.OnSetAsDirty += new EventHandler(OnSetAsDirty);
                serialView.OnCheckConnection += new EventHandler(OnCheckConnection);
                serialView.Dock = DockStyle.Fill;
            }
            else if (plcComConfig.Channel is Ethernet)
            {
                EthernetView ethernetView = new EthernetView(plcComConfig);
                ethernetView.ForcePlcName(m_ForcePlcName);
                panel1.Controls.Clear();
                panel1.Controls.Add(ethernetView);
                ethernetView.OnSetAsDirty += new EventHandler(OnSetAsDirty);
                ethernetView.OnCheckConnection += new EventHandler(OnCheckConnection);
                ethernetView.Dock = DockStyle.Fill;
            }
            else if (plcComConfig.Channel is EthernetListener)
            {
                ListenerView listenerView = new ListenerView(plcComConfig);
                listenerView.ForcePlcName(m_ForcePlcName);
                panel1.Controls.Clear();
                panel1.Controls.Add(listenerView);
                listenerView.OnSetAsDirty += new EventHandler(OnSetAsDirty);
                listenerView.OnCheckConnection += new EventHandler(OnCheckConnection);
                listenerView.Dock = DockStyle.Fill;
            }
        }

        private void loadChannelsComboFromList(List<Channels> channels)
        {
            // An empty list is rejected before the combo is touched, so the existing entries
            // survive the exception.
            if (channels.Count == 0)
            {
                throw new InvalidEnumArgumentException("You must supply at least 1 channel");
            }

            cmbConnectionType.BeginUpdate();
            cmbConnectionType.Items.Clear();
            foreach (Channels channel in channels)
            {
                PlcComConfig plcComConfig = null;
                switch (channel)
                {
                    case Channels.Serial:
                        plcComConfig = new PlcComConfig(SerialPresenter.GetDefaultChannel());
                        break;
                    case Channels.Ethernet:
                        plcComConfig = new PlcComConfig(EthernetPresenter.GetDefaultChannel());
                        break;
                    case Channels.EthernetListener:
                        plcComConfig = new PlcComConfig(ListenerPresenter.GetDefaultChannel());
                        break;
                }
                cmbConnectionType.Items.Add(plcComConfig);
            }
            cmbConnectionType.EndUpdate();
            // Resetting to -1 first makes selecting 0 raise SelectedIndexChanged even if 0 was
            // already selected.
            cmbConnectionType.SelectedIndex = -1;
            cmbConnectionType.SelectedIndex = 0;
        }

        private void cmbConnectionType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the -1 step used by the forced reselection in selectConfigInCombo and
            // loadChannelsComboFromList.
            if (cmbConnectionType.SelectedIndex == -1)
            {
                return;
            }

            PlcComConfig plcComConfig = (PlcComConfig)cmbConnectionType.SelectedItem;
            plcInformation1.Presenter.PlcComConfig = plcComConfig;
            favoritesView1.PlcComConfig = plcComConfig;
            setChannelPresenterByPlcComConfig(plcComConfig);
            DirtyBit = true;
        }

        private void favoritesView1_OnFavoriteRowLoad(object sender, EventArgs e)
        {
            // The favorites view passes the chosen configuration as the sender.
            PlcComConfig plcComConfig = (PlcComConfig)sender;
            if (!selectConfigInCombo(plcComConfig, plcComConfig.Channel))
            {
                throw new ApplicationException("The communication Channel in the Favorites file is not one of the options of the Connection Types");
            }
            // Group 0 is Communication Parameters, because of the order the groups are added in
            // InitializeComponent.
            explorerBarMain.Groups[0].Select();
            DirtyBit = true;
        }

        private void OnCheckConnection(object sender, EventArgs e)
        {
            // Marks this fetch as a connection check, so the finished handler can tell it apart
            // from fetches started in any other way.
            inCheckConnectionMode = true;
            plcInformation1.GetPlcInformation();
        }

        private void plcInformation1_OnGetPlcInformationStart(object sender, EventArgs e)
        {
            // Assumes panel1 holds a channel view, which setChannelPresenterByPlcComConfig
            // provides once a combo entry is selected.
            IChannelView channelView = panel1.Controls[0] as IChannelView;
            cmbConnectionType.Enabled = false;
            channelView.SetCheckConnectionEnableState(false);
        }

        private void plcInformation1_OnGetPlcInformationFinished(bool success)
        {
            IChannelView channelView = panel1.Controls[0] as IChannelView;
            cmbConnectionType.Enabled = true;
            channelView.SetCheckConnectionEnableState(true);
            // Group 1 is PLC Information. The flag is reset whether the fetch succeeded or not.
            if (inCheckConnectionMode && success)
            {
                explorerBarMain.Groups[1].Select();
            }
            inCheckConnectionMode = false;
        }

        private void OnSetAsDirty(object sender, EventArgs e)
        {
            DirtyBit = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Groups are added 1, 2, 3, so Groups[0], [1] and [2] are Communication Parameters, PLC
        /// Information and Favorites. The constructor bases its scaling on AutoScaleDimensions of 6
        /// x 13, and its default size replaces the 438 x 404 set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlConnectionType = new Panel();
            this.cmbConnectionType = new ComboBox();
            this.lblConnectionType = new Label();
            this.explorerBarMain = new ExplorerBarLite.ExplorerBar();
            this.explorerBarGroup3 = new ExplorerBarLite.ExplorerBarGroup();
            this.panel3 = new Panel();
            this.favoritesView1 = new FavoritesView();
            this.explorerBarGroup2 = new ExplorerBarLite.ExplorerBarGroup();
            this.panel2 = new Panel();
            this.plcInformation1 = new PlcInformation();
            this.explorerBarGroup1 = new ExplorerBarLite.ExplorerBarGroup();
            this.panel1 = new Panel();
            this.pnlConnectionType.SuspendLayout();
            this.explorerBarMain.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlConnectionType
            // 
            this.pnlConnectionType.BackColor = SystemColors.Window;
            this.pnlConnectionType.BorderStyle = BorderStyle.FixedSingle;
            this.pnlConnectionType.Controls.Add(this.cmbConnectionType);
            this.pnlConnectionType.Controls.Add(this.lblConnectionType);
            this.pnlConnectionType.Dock = DockStyle.Top;
            this.pnlConnectionType.ForeColor = Color.Black;
            this.pnlConnectionType.Location = new Point(0, 0);
            this.pnlConnectionType.Name = "pnlConnectionType";
            this.pnlConnectionType.Size = new Size(438, 41);
            this.pnlConnectionType.TabIndex = 1;
            // 
            // cmbConnectionType
            // 
            this.cmbConnectionType.BackColor = SystemColors.Window;
            this.cmbConnectionType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbConnectionType.ForeColor = SystemColors.WindowText;
            this.cmbConnectionType.FormattingEnabled = true;
            this.cmbConnectionType.Location = new Point(187, 9);
            this.cmbConnectionType.Name = "cmbConnectionType";
            this.cmbConnectionType.Size = new Size(160, 21);
            this.cmbConnectionType.TabIndex = 0;
            this.cmbConnectionType.SelectedIndexChanged += new EventHandler(this.cmbConnectionType_SelectedIndexChanged);
            // 
            // lblConnectionType
            // 
            this.lblConnectionType.AutoSize = true;
            this.lblConnectionType.ForeColor = SystemColors.WindowText;
            this.lblConnectionType.Location = new Point(90, 12);
            this.lblConnectionType.Name = "lblConnectionType";
            this.lblConnectionType.Size = new Size(91, 13);
            this.lblConnectionType.TabIndex = 0;
            this.lblConnectionType.Text = "Connection Type:";
            // 
            // explorerBarMain
            // 
            this.explorerBarMain.BackColor = SystemColors.Window;
            this.explorerBarMain.BorderStyle = BorderStyle.FixedSingle;
            this.explorerBarMain.Controls.Add(this.explorerBarGroup3);
            this.explorerBarMain.Controls.Add(this.explorerBarGroup2);
            this.explorerBarMain.Controls.Add(this.explorerBarGroup1);
            this.explorerBarMain.Dock = DockStyle.Fill;
            this.explorerBarMain.Groups.Add(this.explorerBarGroup1);
            this.explorerBarMain.Groups.Add(this.explorerBarGroup2);
            this.explorerBarMain.Groups.Add(this.explorerBarGroup3);
            this.explorerBarMain.Location = new Point(0, 41);
            this.explorerBarMain.Name = "explorerBarMain";
            this.explorerBarMain.Size = new Size(438, 363);
            this.explorerBarMain.TabIndex = 2;
            // 
            // explorerBarGroup3
            // 
            this.explorerBarGroup3.Container = this.panel3;
            this.explorerBarGroup3.Dock = DockStyle.Top;
            this.explorerBarGroup3.ExplorerBar = this.explorerBarMain;
            this.explorerBarGroup3.Key = "Favorites";
            this.explorerBarGroup3.Location = new Point(0, 341);
            this.explorerBarGroup3.MaximumSize = new Size(2048, 2048);
            this.explorerBarGroup3.MinimumSize = new Size(0, 22);
            this.explorerBarGroup3.Name = "explorerBarGroup3";
            this.explorerBarGroup3.Size = new Size(436, 22);
            this.explorerBarGroup3.TabIndex = 0;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.favoritesView1);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Location = new Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(436, 0);
            this.panel3.TabIndex = 0;
            // 
            // favoritesView1
            // 
            this.favoritesView1.BackColor = SystemColors.Window;
            this.favoritesView1.Dock = DockStyle.Fill;
            this.favoritesView1.Location = new Point(0, 0);
            this.favoritesView1.Name = "favoritesView1";
            this.favoritesView1.Padding = new Padding(5);
            this.favoritesView1.PlcComConfig = null;
            this.favoritesView1.Size = new Size(436, 0);
            this.favoritesView1.TabIndex = 1;
            // 
            // explorerBarGroup2
            // 
            this.explorerBarGroup2.Container = this.panel2;
            this.explorerBarGroup2.Dock = DockStyle.Top;
            this.explorerBarGroup2.ExplorerBar = this.explorerBarMain;
            this.explorerBarGroup2.Key = "PLC Information";
            this.explorerBarGroup2.Location = new Point(0, 319);
            this.explorerBarGroup2.MaximumSize = new Size(2048, 2048);
            this.explorerBarGroup2.MinimumSize = new Size(0, 22);
            this.explorerBarGroup2.Name = "explorerBarGroup2";
            this.explorerBarGroup2.Size = new Size(436, 22);
            this.explorerBarGroup2.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.plcInformation1);
            this.panel2.Dock = DockStyle.Fill;
            this.panel2.Location = new Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(436, 0);
            this.panel2.TabIndex = 0;
            // 
            // plcInformation1
            // 
            this.plcInformation1.BackColor = Color.White;
            this.plcInformation1.Dock = DockStyle.Fill;
            this.plcInformation1.Location = new Point(0, 0);
            this.plcInformation1.Name = "plcInformation1";
            this.plcInformation1.Size = new Size(436, 0);
            this.plcInformation1.TabIndex = 1;
            // 
            // explorerBarGroup1
            // 
            this.explorerBarGroup1.Container = this.panel1;
            this.explorerBarGroup1.Dock = DockStyle.Top;
            this.explorerBarGroup1.ExplorerBar = this.explorerBarMain;
            this.explorerBarGroup1.Key = "Communication Parameters";
            this.explorerBarGroup1.Location = new Point(0, 0);
            this.explorerBarGroup1.MaximumSize = new Size(2048, 2048);
            this.explorerBarGroup1.MinimumSize = new Size(0, 22);
            this.explorerBarGroup1.Name = "explorerBarGroup1";
            this.explorerBarGroup1.Size = new Size(436, 319);
            this.explorerBarGroup1.TabIndex = 0;
            // 
            // panel1
            // 
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(436, 297);
            this.panel1.TabIndex = 0;
            // 
            // ComConfig
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.explorerBarMain);
            this.Controls.Add(this.pnlConnectionType);
            this.DoubleBuffered = true;
            this.Name = "ComConfig";
            this.Size = new Size(438, 404);
            this.pnlConnectionType.ResumeLayout(false);
            this.pnlConnectionType.PerformLayout();
            this.explorerBarMain.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

/// <summary>
/// An empty type used only as the type argument of the ToolboxBitmap attribute on ComConfig. It is
/// declared outside the namespace, so the attribute's resource name is used as written.
/// </summary>
internal class resfinder
{
}
