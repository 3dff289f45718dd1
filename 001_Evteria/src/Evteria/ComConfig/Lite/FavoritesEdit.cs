/*
 * Shows one supplied view in a fixed-size modal dialog and records how the dialog was closed.
 * OkClicked starts false and only the OK handler sets it true, so closing through the title bar
 * also counts as a cancel. Enter and Escape reach the same two handlers through AcceptButton and
 * CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Evteria.ComConfig.Lite
{
    /// <summary>
    /// Modal dialog that hosts a channel view over a favourite's replica. The caller copies the
    /// replica back only when OkClicked is true.
    /// </summary>
    internal class FavoritesEdit : Form
    {
        private Panel pnlView;
        private Button btnOk;
        private Button btnCancel;

        public FavoritesEdit()
        {
            InitializeComponent();
        }

        public bool OkClicked { get; private set; }

        /// <summary>
        /// Nothing answers a connection check inside the dialog, so the view's button is disabled.
        /// </summary>
        public void SetView(UserControl view)
        {
            // Clearing first keeps only the latest view in the panel when the dialog is reused.
            // The removed view is not disposed here.
            pnlView.Controls.Clear();
            pnlView.Controls.Add(view);
            IChannelView channelView = view as IChannelView;
            if (channelView != null)
            {
                channelView.SetCheckConnectionEnableState(false);
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Closing validates the field still being edited, so its value reaches the replica.
            OkClicked = true;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            OkClicked = false;
            Close();
        }

        private void InitializeComponent()
        {
            this.pnlView = new Panel();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // pnlView
            // 
            this.pnlView.BackColor = SystemColors.Window;
            this.pnlView.Location = new Point(0, 0);
            this.pnlView.Name = "pnlView";
            this.pnlView.Size = new Size(426, 307);
            this.pnlView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOk.Location = new Point(258, 313);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.CausesValidation = false;
            this.btnCancel.Location = new Point(339, 313);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // FavoritesEdit
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(426, 345);
            this.Controls.Add(this.pnlView);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FavoritesEdit";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Edit Favorite";
            this.ResumeLayout(false);
        }
    }
}
