/*
 * A user control that lists the saved favorite connections in a read-only grid and passes its
 * toolbar actions to a FavoritesPresenter it creates itself. The presenter pushes each new list
 * through OnFavoritesListUpdate, and the grid is rebuilt from it, keeping each PlcComConfig object
 * in a hidden first column so that delete, load and edit can recover it from the selected row.
 * Nothing is listed until SupportedChannelsList is set, because that setter raises the first
 * update. Loading a row hands a replica to OnFavoriteRowLoad subscribers, and double-clicking a
 * row opens an edit dialog that saves on OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Evteria.ComDriver;
using Evteria.ComConfig.Lite.Presenters;

namespace Evteria.ComConfig.Lite
{
    internal partial class FavoritesView : UserControl
    {
        /**************************************************************************
         *    Events
         **************************************************************************/
        #region Events

        public event EventHandler OnFavoriteRowLoad;

        #endregion

        /**************************************************************************
         *    Constructor
         **************************************************************************/
        #region Constructor

        public FavoritesView()
        {
            InitializeComponent();

            // The presenter loads the favorites file in its own constructor but raises no update
            // there, so the grid stays empty until SupportedChannelsList is assigned.
            m_Presenter = new FavoritesPresenter();
            m_Presenter.OnFavoritesListUpdate += new EventHandler(m_Presenter_OnFavoritesListUpdate);
        }

        #endregion

        /**************************************************************************
         *    Properties
         **************************************************************************/
        #region Properties

        public PlcComConfig PlcComConfig
        {
            // Passed straight through to the presenter, which hands it to GetPlcComConfigReplica
            // when Add is clicked; setting it does not refresh the grid.
            get
            {
                return m_Presenter.PlcComConfig;
            }
            set
            {
                m_Presenter.PlcComConfig = value;
            }
        }

        /// <summary>
        /// Write-only; assigning it makes the presenter filter its favorites by these channels and
        /// raise an update, which rebuilds the grid.
        /// </summary>
        public List<ComConfig.Channels> SupportedChannelsList
        {
            set
            {
                m_Presenter.SupportedChannelsList = value;
            }
        }

        #endregion

        /**************************************************************************
         *    Private Properties
         **************************************************************************/
        #region Private Properties

        FavoritesPresenter m_Presenter;

        /// <summary>
        /// Index of the row last entered, used to restore the selection after the grid is rebuilt;
        /// it starts at 0.
        /// </summary>
        int lastSelectedRowIndex;

        #endregion Private Properties

        /**************************************************************************
         *    Private Methods
         **************************************************************************/
        #region Private Methods

        private void m_Presenter_OnFavoritesListUpdate(object sender, EventArgs e)
        {
            // The presenter sends the filtered list as the sender argument, not inside the
            // EventArgs, so this cast is what reads it.
            List<PlcComConfig> favoritesList = (List<PlcComConfig>)sender;

            DataTable favoritesTable = new DataTable();
            // The first column holds the PlcComConfig object itself; the rest are display strings
            // in the same order as the designer's headers.
            favoritesTable.Columns.AddRange(new DataColumn[] {
                new DataColumn("PlcComConfig", typeof(PlcComConfig)),
                new DataColumn("Connection Type"),
                new DataColumn("Unit ID"),
                new DataColumn("Require PLC Name"),
                new DataColumn("PLC Name") });

            foreach (PlcComConfig plcComConfig in favoritesList)
            {
                List<object> rowValues = new List<object>();
                rowValues.Add(plcComConfig);

                // The Connection Type text depends on the channel's concrete type, e.g. a Serial
                // on COM1 at 9600 becomes "Serial - COM1, 9600" and a listener on port 20256
                // becomes "Ethernet (Listen) - Port: 20256"; any other channel type gets an empty
                // cell.
                if (plcComConfig.Channel is Serial)
                {
                    Serial serial = plcComConfig.Channel as Serial;
                    rowValues.Add("Serial - " + serial.PortName.ToString() + ", " + serial.BaudRate.ToString());
                }
                else if (plcComConfig.Channel is Ethernet)
                {
                    Ethernet ethernet = plcComConfig.Channel as Ethernet;
                    rowValues.Add("Ethernet - " + ethernet.RemoteIP + ":" + ethernet.RemotePort.ToString());
                }
                else if (plcComConfig.Channel is EthernetListener)
                {
                    EthernetListener listener = plcComConfig.Channel as EthernetListener;
                    rowValues.Add("Ethernet (Listen) - Port: " + listener.LocalPort.ToString());
                }
                else
                {
                    rowValues.Add("");
                }

                rowValues.Add(plcComConfig.UnitID);
                rowValues.Add(plcComConfig.RequirePlcName ? "Yes" : "No");
                rowValues.Add(plcComConfig.PlcName);

                favoritesTable.Rows.Add(rowValues.ToArray());
            }

            gridFavorites.SuspendLayout();
            // Clearing the designer columns before binding lets the grid generate its columns from
            // the table, so these replace the ones built in InitializeComponent.
            gridFavorites.Columns.Clear();
            gridFavorites.DataSource = favoritesTable;
            // Hides the object column so only the four text columns show, while Cells[0] still
            // returns the row's config.
            gridFavorites.Columns[0].Visible = false;

            foreach (DataGridViewColumn column in gridFavorites.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // Restores the previous selection if that index still exists, otherwise selects the
            // last row: with index 4 and a delete that leaves 4 rows, row 3 is selected. An empty
            // list selects nothing.
            if (gridFavorites.Rows.Count > lastSelectedRowIndex)
            {
                gridFavorites.Rows[lastSelectedRowIndex].Selected = true;
            }
            else if (gridFavorites.Rows.Count > 0)
            {
                gridFavorites.Rows[gridFavorites.Rows.Count - 1].Selected = true;
            }

            gridFavorites.ResumeLayout();
        }

        private void toolStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Dispatches on the item's Name string, so a button whose name matches no case does
            // nothing.
            switch (e.ClickedItem.Name)
            {
                case "favAdd":
                    addConnectionToFavorites();
                    break;
                case "favDelete":
                    deleteConnectionFromFavorites();
                    break;
                case "favLoad":
                    loadConnectionFromFavorites();
                    break;
            }
        }

        private void addConnectionToFavorites()
        {
            m_Presenter.AddConnectionToFavorites();
        }

        private void deleteConnectionFromFavorites()
        {
            // With no selected row there is nothing to delete; otherwise the presenter removes,
            // saves and raises an update that rebuilds the grid.
            if (gridFavorites.SelectedRows.Count == 0)
            {
                return;
            }

            // The hidden cell holds the config object that was put in the table from the
            // presenter's list, and that object is what the presenter is asked to remove.
            PlcComConfig plcConfig = (PlcComConfig)gridFavorites.SelectedRows[0].Cells[0].Value;
            m_Presenter.DeleteConnectionFromFavorites(plcConfig);
        }

        private void loadConnectionFromFavorites()
        {
            if (gridFavorites.SelectedRows.Count == 0)
            {
                return;
            }

            PlcComConfig plcConfig = (PlcComConfig)gridFavorites.SelectedRows[0].Cells[0].Value;
            // Subscribers receive the result of GetPlcComConfigReplica as the sender, with null
            // event args, rather than the object held in the row.
            PlcComConfig replica = Globals.Utils.GetPlcComConfigReplica(plcConfig);

            if (OnFavoriteRowLoad != null)
            {
                OnFavoriteRowLoad(replica, null);
            }
        }

        private void gridFavorites_RowEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (gridFavorites.SelectedRows.Count == 0)
            {
                return;
            }

            // If reading the selected row's index throws, the stored index falls back to row 0.
            try
            {
                lastSelectedRowIndex = gridFavorites.SelectedRows[0].Index;
            }
            catch
            {
                lastSelectedRowIndex = 0;
            }
        }

        private void gridFavorites_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 is the column header, which holds no config.
            if (e.RowIndex < 0)
            {
                return;
            }

            DataGridViewRow row = gridFavorites.Rows[e.RowIndex];
            PlcComConfig plcConfig = (PlcComConfig)row.Cells[0].Value;
            PlcComConfig replica = Globals.Utils.GetPlcComConfigReplica(plcConfig);

            FavoritesEdit favoritesEdit = new FavoritesEdit();

            // The edit view is chosen from the stored config's channel type but bound to the
            // replica; a channel of any other type opens no dialog.
            if (plcConfig.Channel is Serial)
            {
                SerialView serialView = new SerialView(replica);
                favoritesEdit.SetView(serialView);
                serialView.Dock = DockStyle.Fill;
                favoritesEdit.ShowDialog();

                // Only on OK is the edit applied: the row gets the replica, the stored config is
                // updated from it, and Save writes the file and raises an update that rebuilds the
                // grid.
                if (favoritesEdit.OkClicked)
                {
                    row.Cells[0].Value = replica;
                    Globals.Utils.SetPlcComConfigFromReplica(plcConfig, replica);
                    m_Presenter.Save();
                }
            }
            else if (plcConfig.Channel is Ethernet)
            {
                // Same OK handling as the serial branch, using the Ethernet view.
                EthernetView ethernetView = new EthernetView(replica);
                favoritesEdit.SetView(ethernetView);
                ethernetView.Dock = DockStyle.Fill;
                favoritesEdit.ShowDialog();

                if (favoritesEdit.OkClicked)
                {
                    row.Cells[0].Value = replica;
                    Globals.Utils.SetPlcComConfigFromReplica(plcConfig, replica);
                    m_Presenter.Save();
                }
            }
            else if (plcConfig.Channel is EthernetListener)
            {
                // Same OK handling as the serial branch, using the listener view.
                ListenerView listenerView = new ListenerView(replica);
                favoritesEdit.SetView(listenerView);
                listenerView.Dock = DockStyle.Fill;
                favoritesEdit.ShowDialog();

                if (favoritesEdit.OkClicked)
                {
                    row.Cells[0].Value = replica;
                    Globals.Utils.SetPlcComConfigFromReplica(plcConfig, replica);
                    m_Presenter.Save();
                }
            }
        }

        #endregion
    }
}
