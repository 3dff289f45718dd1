using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinDataSource;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinExplorerBar;

namespace Evteria.ComConfig
{
    partial class FavoritesView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance26 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("Band 0", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn21 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Connection Type");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn20 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Unit ID");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn18 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("Require PLC Name");
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn19 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("PLC Name");
            Infragistics.Win.Appearance appearance27 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance28 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance29 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance30 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn13 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Connection Type");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn14 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Unit ID");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn15 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Require PLC Name");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn16 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("PLC Name");
            Infragistics.Win.UltraWinToolbars.UltraToolbar FavoritesToolBar = new Infragistics.Win.UltraWinToolbars.UltraToolbar("FavoritesToolBar");
            Infragistics.Win.UltraWinToolbars.ButtonTool favAddButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("favAdd");
            Infragistics.Win.UltraWinToolbars.ButtonTool favDeleteButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("favDelete");
            Infragistics.Win.UltraWinToolbars.ButtonTool favLoadButton = new Infragistics.Win.UltraWinToolbars.ButtonTool("favLoad");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("favAdd");
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FavoritesView));
            Infragistics.Win.Appearance appearance32 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("favDelete");
            Infragistics.Win.Appearance appearance33 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance34 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("favLoad");
            Infragistics.Win.Appearance appearance35 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance36 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn17 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Connection Type");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn18 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Unit ID");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn19 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("Requires PLC Name");
            Infragistics.Win.UltraWinDataSource.UltraDataColumn ultraDataColumn20 = new Infragistics.Win.UltraWinDataSource.UltraDataColumn("PLC Name");
            this.FavoritesView_Fill_Panel = new System.Windows.Forms.Panel();
            this.ultraGridFavorites = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.ultraDataSource2 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this._FavoritesView_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.ultraToolbarsManager1 = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._FavoritesView_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FavoritesView_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._FavoritesView_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.ultraDataSource1 = new Infragistics.Win.UltraWinDataSource.UltraDataSource(this.components);
            this.FavoritesView_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridFavorites)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).BeginInit();
            this.SuspendLayout();
            // 
            // FavoritesView_Fill_Panel
            // 
            this.FavoritesView_Fill_Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.FavoritesView_Fill_Panel.Controls.Add(this.ultraGridFavorites);
            this.FavoritesView_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.FavoritesView_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FavoritesView_Fill_Panel.Location = new System.Drawing.Point(5, 35);
            this.FavoritesView_Fill_Panel.Name = "FavoritesView_Fill_Panel";
            this.FavoritesView_Fill_Panel.Size = new System.Drawing.Size(416, 211);
            this.FavoritesView_Fill_Panel.TabIndex = 0;
            // 
            // ultraGridFavorites
            // 
            this.ultraGridFavorites.DataSource = this.ultraDataSource2;
            appearance26.BackColor = System.Drawing.Color.White;
            appearance26.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance26.BackGradientStyle = Infragistics.Win.GradientStyle.ForwardDiagonal;
            this.ultraGridFavorites.DisplayLayout.Appearance = appearance26;
            this.ultraGridFavorites.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ExtendLastColumn;
            ultraGridColumn21.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn21.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridColumn21.Header.VisiblePosition = 0;
            ultraGridColumn21.Width = 148;
            ultraGridColumn20.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn20.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridColumn20.Header.VisiblePosition = 1;
            ultraGridColumn20.Width = 42;
            ultraGridColumn18.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn18.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridColumn18.Header.VisiblePosition = 2;
            ultraGridColumn18.Width = 105;
            ultraGridColumn19.AutoCompleteMode = Infragistics.Win.AutoCompleteMode.None;
            ultraGridColumn19.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            ultraGridColumn19.Header.VisiblePosition = 3;
            ultraGridColumn19.Width = 88;
            ultraGridBand1.Columns.AddRange(new object[] {
            ultraGridColumn21,
            ultraGridColumn20,
            ultraGridColumn18,
            ultraGridColumn19});
            this.ultraGridFavorites.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.ultraGridFavorites.DisplayLayout.InterBandSpacing = 10;
            this.ultraGridFavorites.DisplayLayout.Override.AllowColMoving = Infragistics.Win.UltraWinGrid.AllowColMoving.NotAllowed;
            this.ultraGridFavorites.DisplayLayout.Override.AllowColSwapping = Infragistics.Win.UltraWinGrid.AllowColSwapping.NotAllowed;
            appearance27.BackColor = System.Drawing.Color.Transparent;
            this.ultraGridFavorites.DisplayLayout.Override.CardAreaAppearance = appearance27;
            appearance28.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(249)))));
            appearance28.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance28.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance28.ForeColor = System.Drawing.Color.Black;
            appearance28.TextHAlignAsString = "Left";
            appearance28.ThemedElementAlpha = Infragistics.Win.Alpha.Transparent;
            this.ultraGridFavorites.DisplayLayout.Override.HeaderAppearance = appearance28;
            appearance29.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            this.ultraGridFavorites.DisplayLayout.Override.RowAppearance = appearance29;
            appearance30.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(249)))));
            appearance30.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance30.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            this.ultraGridFavorites.DisplayLayout.Override.RowSelectorAppearance = appearance30;
            this.ultraGridFavorites.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            this.ultraGridFavorites.DisplayLayout.Override.RowSelectorWidth = 12;
            this.ultraGridFavorites.DisplayLayout.Override.RowSizing = Infragistics.Win.UltraWinGrid.RowSizing.Fixed;
            this.ultraGridFavorites.DisplayLayout.Override.RowSpacingBefore = 2;
            Infragistics.Win.Appearance appearance31 = new Infragistics.Win.Appearance();
            appearance31.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            appearance31.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(247)))), ((int)(((byte)(249)))));
            appearance31.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance31.ForeColor = System.Drawing.Color.Black;
            this.ultraGridFavorites.DisplayLayout.Override.SelectedRowAppearance = appearance31;
            this.ultraGridFavorites.DisplayLayout.Override.SelectTypeCell = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridFavorites.DisplayLayout.Override.SelectTypeCol = Infragistics.Win.UltraWinGrid.SelectType.None;
            this.ultraGridFavorites.DisplayLayout.Override.SelectTypeRow = Infragistics.Win.UltraWinGrid.SelectType.Single;
            this.ultraGridFavorites.DisplayLayout.RowConnectorColor = System.Drawing.Color.FromArgb(((int)(((byte)(168)))), ((int)(((byte)(167)))), ((int)(((byte)(191)))));
            this.ultraGridFavorites.DisplayLayout.RowConnectorStyle = Infragistics.Win.UltraWinGrid.RowConnectorStyle.Solid;
            this.ultraGridFavorites.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraGridFavorites.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
            this.ultraGridFavorites.Location = new System.Drawing.Point(0, 0);
            this.ultraGridFavorites.Name = "ultraGridFavorites";
            this.ultraGridFavorites.Size = new System.Drawing.Size(414, 209);
            this.ultraGridFavorites.TabIndex = 0;
            this.ultraGridFavorites.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.ultraGridFavorites_AfterSelectChange);
            this.ultraGridFavorites.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.ultraGridFavorites_DoubleClickRow);
            // 
            // ultraDataSource2
            // 
            this.ultraDataSource2.Band.Columns.AddRange(new object[] {
            ultraDataColumn13,
            ultraDataColumn14,
            ultraDataColumn15,
            ultraDataColumn16});
            // 
            // _FavoritesView_Toolbars_Dock_Area_Left
            // 
            this._FavoritesView_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FavoritesView_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(230)))), ((int)(((byte)(246)))));
            this._FavoritesView_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._FavoritesView_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FavoritesView_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(5, 35);
            this._FavoritesView_Toolbars_Dock_Area_Left.Name = "_FavoritesView_Toolbars_Dock_Area_Left";
            this._FavoritesView_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 211);
            this._FavoritesView_Toolbars_Dock_Area_Left.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // ultraToolbarsManager1
            // 
            this.ultraToolbarsManager1.DesignerFlags = 1;
            this.ultraToolbarsManager1.DockWithinContainer = this;
            this.ultraToolbarsManager1.LockToolbars = true;
            this.ultraToolbarsManager1.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.ultraToolbarsManager1.Style = Infragistics.Win.UltraWinToolbars.ToolbarStyle.Office2007;
            FavoritesToolBar.DockedColumn = 0;
            FavoritesToolBar.DockedRow = 0;
            FavoritesToolBar.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            favAddButton,
            favDeleteButton,
            favLoadButton});
            FavoritesToolBar.Settings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Settings.AllowDockBottom = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Settings.AllowDockLeft = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Settings.AllowDockRight = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Settings.AllowDockTop = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Settings.AllowFloating = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Settings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Settings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
            FavoritesToolBar.Settings.UseLargeImages = Infragistics.Win.DefaultableBoolean.False;
            FavoritesToolBar.Text = "FavoritesToolBar";
            this.ultraToolbarsManager1.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            FavoritesToolBar});
            appearance13.Image = ((object)(resources.GetObject("appearance13.Image")));
            buttonTool1.SharedProps.AppearancesLarge.Appearance = appearance13;
            appearance32.Image = ((object)(resources.GetObject("appearance11.Image")));
            buttonTool1.SharedProps.AppearancesSmall.Appearance = appearance32;
            buttonTool1.SharedProps.Caption = "Add Current Connection to Favorites";
            buttonTool1.SharedProps.CustomizerCaption = "Add Current Connection to Favorites";
            appearance33.Image = ((object)(resources.GetObject("appearance14.Image")));
            buttonTool2.SharedProps.AppearancesLarge.Appearance = appearance33;
            appearance34.Image = ((object)(resources.GetObject("appearance12.Image")));
            buttonTool2.SharedProps.AppearancesSmall.Appearance = appearance34;
            buttonTool2.SharedProps.Caption = "Delete Selected Row from Favorites";
            buttonTool2.SharedProps.CustomizerCaption = "Delete Selected Row from Favorites";
            appearance35.Image = ((object)(resources.GetObject("appearance16.Image")));
            buttonTool3.SharedProps.AppearancesLarge.Appearance = appearance35;
            appearance36.Image = ((object)(resources.GetObject("appearance15.Image")));
            buttonTool3.SharedProps.AppearancesSmall.Appearance = appearance36;
            buttonTool3.SharedProps.Caption = "Load Connection from Selected Row";
            buttonTool3.SharedProps.CustomizerCaption = "Load Connection from Selected Row";
            this.ultraToolbarsManager1.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            buttonTool3});
            this.ultraToolbarsManager1.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.ultraToolbarsManager1_ToolClick);
            // 
            // _FavoritesView_Toolbars_Dock_Area_Right
            // 
            this._FavoritesView_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FavoritesView_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(230)))), ((int)(((byte)(246)))));
            this._FavoritesView_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._FavoritesView_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FavoritesView_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(421, 35);
            this._FavoritesView_Toolbars_Dock_Area_Right.Name = "_FavoritesView_Toolbars_Dock_Area_Right";
            this._FavoritesView_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 211);
            this._FavoritesView_Toolbars_Dock_Area_Right.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _FavoritesView_Toolbars_Dock_Area_Top
            // 
            this._FavoritesView_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FavoritesView_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(230)))), ((int)(((byte)(246)))));
            this._FavoritesView_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._FavoritesView_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FavoritesView_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(5, 5);
            this._FavoritesView_Toolbars_Dock_Area_Top.Name = "_FavoritesView_Toolbars_Dock_Area_Top";
            this._FavoritesView_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(416, 30);
            this._FavoritesView_Toolbars_Dock_Area_Top.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // _FavoritesView_Toolbars_Dock_Area_Bottom
            // 
            this._FavoritesView_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._FavoritesView_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(230)))), ((int)(((byte)(246)))));
            this._FavoritesView_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._FavoritesView_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._FavoritesView_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(5, 246);
            this._FavoritesView_Toolbars_Dock_Area_Bottom.Name = "_FavoritesView_Toolbars_Dock_Area_Bottom";
            this._FavoritesView_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(416, 0);
            this._FavoritesView_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.ultraToolbarsManager1;
            // 
            // ultraDataSource1
            // 
            this.ultraDataSource1.Band.Columns.AddRange(new object[] {
            ultraDataColumn17,
            ultraDataColumn18,
            ultraDataColumn19,
            ultraDataColumn20});
            // 
            // FavoritesView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.FavoritesView_Fill_Panel);
            this.Controls.Add(this._FavoritesView_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._FavoritesView_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._FavoritesView_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._FavoritesView_Toolbars_Dock_Area_Bottom);
            this.Name = "FavoritesView";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.Size = new System.Drawing.Size(426, 251);
            this.FavoritesView_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraGridFavorites)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraToolbarsManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraDataSource1)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel FavoritesView_Fill_Panel;
        private UltraToolbarsDockArea _FavoritesView_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _FavoritesView_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _FavoritesView_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _FavoritesView_Toolbars_Dock_Area_Bottom;
        private UltraToolbarsManager ultraToolbarsManager1;
        private UltraGrid ultraGridFavorites;
        private UltraDataSource ultraDataSource1;
        private UltraDataSource ultraDataSource2;
    }
}
