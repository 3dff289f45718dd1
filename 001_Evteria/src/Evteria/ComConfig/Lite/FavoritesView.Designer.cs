namespace Evteria.ComConfig.Lite
{
    partial class FavoritesView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FavoritesView));
            this.FavoritesView_Fill_Panel = new System.Windows.Forms.Panel();
            this.gridFavorites = new System.Windows.Forms.DataGridView();
            this.ConnectionType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.UnitID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RequirePLCName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PLCName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.favAdd = new System.Windows.Forms.ToolStripButton();
            this.favDelete = new System.Windows.Forms.ToolStripButton();
            this.favLoad = new System.Windows.Forms.ToolStripButton();
            this.FavoritesView_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridFavorites)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // FavoritesView_Fill_Panel
            // 
            this.FavoritesView_Fill_Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.FavoritesView_Fill_Panel.Controls.Add(this.gridFavorites);
            this.FavoritesView_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FavoritesView_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FavoritesView_Fill_Panel.Location = new System.Drawing.Point(5, 30);
            this.FavoritesView_Fill_Panel.Name = "FavoritesView_Fill_Panel";
            this.FavoritesView_Fill_Panel.Size = new System.Drawing.Size(416, 216);
            this.FavoritesView_Fill_Panel.TabIndex = 0;
            // 
            // gridFavorites
            // 
            this.gridFavorites.AllowUserToAddRows = false;
            this.gridFavorites.AllowUserToDeleteRows = false;
            this.gridFavorites.AllowUserToResizeRows = false;
            this.gridFavorites.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.gridFavorites.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.gridFavorites.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ConnectionType,
            this.UnitID,
            this.RequirePLCName,
            this.PLCName});
            this.gridFavorites.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridFavorites.Location = new System.Drawing.Point(0, 0);
            this.gridFavorites.MultiSelect = false;
            this.gridFavorites.Name = "gridFavorites";
            this.gridFavorites.ReadOnly = true;
            this.gridFavorites.RowHeadersVisible = false;
            this.gridFavorites.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridFavorites.Size = new System.Drawing.Size(414, 214);
            this.gridFavorites.TabIndex = 1;
            this.gridFavorites.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridFavorites_RowEnter);
            this.gridFavorites.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridFavorites_CellDoubleClick);
            // 
            // ConnectionType
            // 
            this.ConnectionType.HeaderText = "Connection Type";
            this.ConnectionType.Name = "ConnectionType";
            this.ConnectionType.ReadOnly = true;
            this.ConnectionType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // UnitID
            // 
            this.UnitID.HeaderText = "Unit ID";
            this.UnitID.Name = "UnitID";
            this.UnitID.ReadOnly = true;
            this.UnitID.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // RequirePLCName
            // 
            this.RequirePLCName.HeaderText = "Require PLC Name";
            this.RequirePLCName.Name = "RequirePLCName";
            this.RequirePLCName.ReadOnly = true;
            this.RequirePLCName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // PLCName
            // 
            this.PLCName.HeaderText = "PLC Name";
            this.PLCName.Name = "PLCName";
            this.PLCName.ReadOnly = true;
            this.PLCName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("toolStrip1.BackgroundImage")));
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.favAdd,
            this.favDelete,
            this.favLoad});
            this.toolStrip1.Location = new System.Drawing.Point(5, 5);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(416, 25);
            this.toolStrip1.TabIndex = 5;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.toolStrip1_ItemClicked);
            // 
            // favAdd
            // 
            this.favAdd.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.favAdd.Image = ((System.Drawing.Image)(resources.GetObject("favAdd.Image")));
            this.favAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.favAdd.Name = "favAdd";
            this.favAdd.Size = new System.Drawing.Size(23, 22);
            this.favAdd.Text = "Add Current Connection to Favorites";
            // 
            // favDelete
            // 
            this.favDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.favDelete.Image = ((System.Drawing.Image)(resources.GetObject("favDelete.Image")));
            this.favDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.favDelete.Name = "favDelete";
            this.favDelete.Size = new System.Drawing.Size(23, 22);
            this.favDelete.Text = "Delete Selected Row from Favorites";
            // 
            // favLoad
            // 
            this.favLoad.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.favLoad.Image = ((System.Drawing.Image)(resources.GetObject("favLoad.Image")));
            this.favLoad.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.favLoad.Name = "favLoad";
            this.favLoad.Size = new System.Drawing.Size(23, 22);
            this.favLoad.Text = "Load Connection from Selected Row";
            // 
            // FavoritesView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.FavoritesView_Fill_Panel);
            this.Controls.Add(this.toolStrip1);
            this.Name = "FavoritesView";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(426, 251);
            this.FavoritesView_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridFavorites)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel FavoritesView_Fill_Panel;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton favAdd;
        private System.Windows.Forms.ToolStripButton favDelete;
        private System.Windows.Forms.ToolStripButton favLoad;
        private System.Windows.Forms.DataGridView gridFavorites;
        private System.Windows.Forms.DataGridViewTextBoxColumn ConnectionType;
        private System.Windows.Forms.DataGridViewTextBoxColumn UnitID;
        private System.Windows.Forms.DataGridViewTextBoxColumn RequirePLCName;
        private System.Windows.Forms.DataGridViewTextBoxColumn PLCName;
    }

}
