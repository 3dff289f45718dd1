/*
 * Shows saved connection configurations in a grid and lets the user add, delete, load or edit them
 * through a FavoritesPresenter. When the presenter raises OnFavoritesListUpdate with the list as
 * sender, the view rebuilds a four-column DataTable, binds it, and tags each grid row with its
 * PlcComConfig. Toolbar actions and double-click read that tag from the selected or clicked row.
 * Loading hands listeners the result of Utils.GetPlcComConfigReplica rather than the tagged
 * object. lastSelectedRowIndex carries the selection across each rebind.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Evteria.ComConfig.Presenters;
using Evteria.ComConfig.Globals;
using Evteria.ComDriver;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;

namespace Evteria.ComConfig
{
    internal partial class FavoritesView : UserControl
    {
        public event EventHandler OnFavoriteRowLoad;

        /// <summary>
        /// Created in the constructor and owned by this view; it holds the configuration and the
        /// favorites list and announces list changes.
        /// </summary>
        private FavoritesPresenter m_Presenter;
        /// <summary>
        /// Row index to reselect after the next rebind; starts at 0 and is updated whenever the
        /// selection changes.
        /// </summary>
        private int lastSelectedRowIndex;

        public FavoritesView()
        {
            InitializeComponent();

            // The handler is attached right after the presenter is created, so no list update
            // raised later is missed.
            this.m_Presenter = new FavoritesPresenter();
            this.m_Presenter.OnFavoritesListUpdate += new EventHandler(m_Presenter_OnFavoritesListUpdate);
        }

        public PlcComConfig PlcComConfig
        {
            get
            {
                return this.m_Presenter.PlcComConfig;
            }

            set
            {
                this.m_Presenter.PlcComConfig = value;
            }
        }

        /// <summary>
        /// Write-only pass-through; the view never reads the list back.
        /// </summary>
        public List<ComConfig.Channels> SupportedChannelsList
        {
            set
            {
                this.m_Presenter.SupportedChannelsList = value;
            }
        }

        /// <summary>
        /// The sender must be a List&lt;PlcComConfig&gt;; any other sender makes the cast throw
        /// InvalidCastException.
        /// </summary>
        void m_Presenter_OnFavoritesListUpdate(object sender, EventArgs e)
        {
            List<PlcComConfig> favorites = (List<PlcComConfig>)sender;
            DataTable table = new DataTable();
            table.Columns.AddRange(new DataColumn[] { new DataColumn("Connection Type"),
                                                      new DataColumn("Unit ID"),
                                                      new DataColumn("Require PLC Name"),
                                                      new DataColumn("PLC Name")});

            foreach (PlcComConfig favorite in favorites)
            {
                List<object> rowList = new List<object>();

                // First cell text depends on the channel type, e.g. port name COM1 at 9600 baud
                // gives "Serial - COM1, 9600", and a listener on local port 20256 gives "Ethernet
                // (Listen) - Port: 20256".
                if (favorite.Channel is Serial)
                {
                    Serial serialChannel = favorite.Channel as Serial;
                    rowList.Add("Serial - " + serialChannel.PortName.ToString() + ", " + serialChannel.BaudRate.ToString());
                }
                else if (favorite.Channel is Ethernet)
                {
                    Ethernet ethernetChannel = favorite.Channel as Ethernet;
                    rowList.Add("Ethernet - " + ethernetChannel.RemoteIP + ":" + ethernetChannel.RemotePort.ToString());
                }
                else if (favorite.Channel is EthernetListener)
                {
                    EthernetListener listenerChannel = favorite.Channel as EthernetListener;
                    rowList.Add("Ethernet (Listen) - Port: " + listenerChannel.LocalPort.ToString());
                }
                else
                {
                    // An unrecognised channel type still gets an empty first cell so every row has
                    // exactly four values.
                    rowList.Add("");
                }

                rowList.Add(favorite.UnitID);

                // The boolean is shown as "Yes" or "No" text rather than as a checkbox value.
                if (favorite.RequirePlcName == true)
                    rowList.Add("Yes");
                else
                    rowList.Add("No");

                rowList.Add(favorite.PlcName);

                table.Rows.Add(rowList.ToArray());
            }

            this.ultraGridFavorites.DataSource = table;

            // Tags are assigned by position, which relies on the grid having one row per favorite
            // in the same order as the list.
            for (int i = 0; i < ultraGridFavorites.Rows.Count; i++)
            {
                ultraGridFavorites.Rows[i].Tag = favorites[i];
            }

            // Reselect the remembered row if it still exists, otherwise the last row. With
            // lastSelectedRowIndex 3 and a list that shrank to 3 rows, 3 > 3 fails, so row 2 is
            // selected; an empty list selects nothing.
            if (this.ultraGridFavorites.Rows.Count > lastSelectedRowIndex)
            {
                
                this.ultraGridFavorites.Rows[lastSelectedRowIndex].Selected = true;
            }
            else if (this.ultraGridFavorites.Rows.Count > 0 )
            {
                this.ultraGridFavorites.Rows[this.ultraGridFavorites.Rows.Count - 1].Selected = true; 
            }

        }

        private void ultraToolbarsManager1_ToolClick(object sender, ToolClickEventArgs e)
        {
            // Keys match the ButtonTool keys created in InitializeComponent; any other key is
            // ignored.
            switch (e.Tool.Key)
            {
                case "favAdd":
                    this.addConnectionToFavorites();
                    break;

                case "favDelete":
                    this.deleteConnectionFromFavorites();
                    break;

                case "favLoad":
                    this.loadConnectionFromFavorites();
                    break;
            }
        }

        private void addConnectionToFavorites()
        {
            this.m_Presenter.AddConnectionToFavorites();
        }

        private void deleteConnectionFromFavorites()
        {
            // Delete and load both act only on the first selected row and do nothing when no row
            // is selected.
            if (this.ultraGridFavorites.Selected.Rows.Count == 0)
                return;

            PlcComConfig favorite = (PlcComConfig)this.ultraGridFavorites.Selected.Rows[0].Tag;
            this.m_Presenter.DeleteConnectionFromFavorites(favorite);
        }

        private void loadConnectionFromFavorites()
        {
            if (this.ultraGridFavorites.Selected.Rows.Count == 0)
                return;

            PlcComConfig favorite = (PlcComConfig)this.ultraGridFavorites.Selected.Rows[0].Tag;
            // Listeners receive the replica as the sender and null event args.
            PlcComConfig favoriteReplica = Utils.GetPlcComConfigReplica(favorite);

            if (OnFavoriteRowLoad != null)
            {
                OnFavoriteRowLoad(favoriteReplica, null);
            }
        }

        private void ultraGridFavorites_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {

            // The dialog edits ChannelConfiguration, not the tagged object; the tagged object
            // changes only through SetPlcComConfigFromReplica after OK.
            PlcComConfig rowConfigurationRaw = (PlcComConfig)e.Row.Tag;
            PlcComConfig ChannelConfiguration = Utils.GetPlcComConfigReplica(rowConfigurationRaw);

            FavoritesEdit popup = new FavoritesEdit();

            if (rowConfigurationRaw.Channel is Serial)
            {
                SerialView serialView = new SerialView(ChannelConfiguration);
                popup.SetView(serialView);
                serialView.Dock = DockStyle.Fill;
                popup.ShowDialog();

                if (popup.OkClicked == true)
                {
                    // On OK the row keeps the original, the original is updated from the edited
                    // object, and the list is saved. Channel types not matched here open no dialog.
                    e.Row.Tag = rowConfigurationRaw;
                    Utils.SetPlcComConfigFromReplica(rowConfigurationRaw, ChannelConfiguration);
                    m_Presenter.Save();
                }

                return;
            }
            // Same edit, write-back and save sequence as the serial branch, using the Ethernet
            // editor.
            if (rowConfigurationRaw.Channel is Ethernet)
            {
                EthernetView ethernetView = new EthernetView(ChannelConfiguration);
                popup.SetView(ethernetView);
                ethernetView.Dock = DockStyle.Fill;
                popup.ShowDialog();

                if (popup.OkClicked == true)
                {
                    e.Row.Tag = rowConfigurationRaw;
                    Utils.SetPlcComConfigFromReplica(rowConfigurationRaw, ChannelConfiguration);
                    m_Presenter.Save();
                }

                return;
            }
            // Same sequence for a listener channel; other channel types reach the end of the
            // method and nothing happens.
            if (rowConfigurationRaw.Channel is EthernetListener)
            {
                ListenerView listenerView = new ListenerView(ChannelConfiguration);
                popup.SetView(listenerView);
                listenerView.Dock = DockStyle.Fill;
                popup.ShowDialog();

                if (popup.OkClicked == true)
                {
                    e.Row.Tag = rowConfigurationRaw;
                    Utils.SetPlcComConfigFromReplica(rowConfigurationRaw, ChannelConfiguration);
                    m_Presenter.Save();
                }

                return;
            }
        }

        private void ultraGridFavorites_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            // A cleared selection keeps the previous index, so a rebind after a deselect still
            // restores the last row the user picked.
            if(this.ultraGridFavorites.Selected.Rows.Count == 0)
            return;

            try
            {
                this.lastSelectedRowIndex = this.ultraGridFavorites.Selected.Rows[0].Index;
            }
            catch
            {
                // If reading the index throws, fall back to the first row.
                this.lastSelectedRowIndex = 0;
            }
        }
    }
}
