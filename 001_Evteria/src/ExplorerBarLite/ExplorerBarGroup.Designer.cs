namespace ExplorerBarLite
{
    partial class ExplorerBarGroup
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExplorerBarGroup));
            this.pnlMain = new System.Windows.Forms.Panel();
            this.explorerBarGroupHeader1 = new ExplorerBarLite.ExplorerBarGroupHeader();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.SystemColors.Window;
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 22);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(241, 198);
            this.pnlMain.TabIndex = 1;
            // 
            // explorerBarGroupHeader1
            // 
            this.explorerBarGroupHeader1.BackColor = System.Drawing.SystemColors.Window;
            this.explorerBarGroupHeader1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("explorerBarGroupHeader1.BackgroundImage")));
            this.explorerBarGroupHeader1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.explorerBarGroupHeader1.Dock = System.Windows.Forms.DockStyle.Top;
            this.explorerBarGroupHeader1.Key = "New Group";
            this.explorerBarGroupHeader1.Location = new System.Drawing.Point(0, 0);
            this.explorerBarGroupHeader1.MaximumSize = new System.Drawing.Size(2048, 22);
            this.explorerBarGroupHeader1.MinimumSize = new System.Drawing.Size(2, 22);
            this.explorerBarGroupHeader1.Name = "explorerBarGroupHeader1";
            this.explorerBarGroupHeader1.Size = new System.Drawing.Size(241, 22);
            this.explorerBarGroupHeader1.TabIndex = 0;
            // 
            // ExplorerBarGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlMain);
            this.Controls.Add(this.explorerBarGroupHeader1);
            this.DoubleBuffered = true;
            this.MaximumSize = new System.Drawing.Size(2048, 2048);
            this.MinimumSize = new System.Drawing.Size(0, 22);
            this.Name = "ExplorerBarGroup";
            this.Size = new System.Drawing.Size(241, 220);
            this.ResumeLayout(false);
        }

        #endregion

        private ExplorerBarGroupHeader explorerBarGroupHeader1;
        private System.Windows.Forms.Panel pnlMain;
    }
}
