using Evteria.RemoteOperator;
namespace Evteria.RemoteOperator
{
    partial class RemoteDisplay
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerRemoteDisplay = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // timerRemoteDisplay
            // 
            this.timerRemoteDisplay.Tick += new System.EventHandler(this.timerRemoteDisplay_Tick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(8, 8);
            this.button1.TabIndex = 19;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            // 
            // RemoteDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.button1);
            this.DoubleBuffered = true;
            this.Name = "RemoteDisplay";
            this.Size = new System.Drawing.Size(1039, 610);
            this.BackColorChanged += new System.EventHandler(this.RemoteDisplay_BackColorChanged);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.RemoteDisplay_KeyUp);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.RemoteDisplay_MouseDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RemoteDisplay_MouseDown);
            this.MouseLeave += new System.EventHandler(this.RemoteDisplay_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RemoteDisplay_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RemoteDisplay_MouseUp);
            this.Resize += new System.EventHandler(this.RemoteDisplay_Resize);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Timer timerRemoteDisplay;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.Button button1;
    }
}
