/*
 * Shows the model, OS version and name of the connected PLC and lets the user request them again.
 * The constructor creates the presenter and subscribes to all four of its events. Each handler
 * unpacks the sender and posts its work through onUiThread. Start clears the value labels, the
 * information event fills them, and GUI-state events set the button and the wait cursor. Start and
 * finish are also raised again on this control for outside listeners. Requests come from code or
 * from the Check Connection button, and both go through GetPlcInformation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Evteria.ComDriver;
using Evteria.ComConfig.Lite.Presenters;

namespace Evteria.ComConfig.Lite
{
    /// <summary>
    /// The "PLC Information" view: reads the connected PLC's model, OS version and name through
    /// PlcInformationPresenter. The presenter reports from a worker thread; every report is
    /// brought back to the UI thread before it touches a control or reaches a listener.
    /// </summary>
    internal class PlcInformation : UserControl
    {
        /// <summary>
        /// Finish listeners receive only the success flag. The values themselves appear only in the
        /// labels.
        /// </summary>
        public delegate void GetPlcInformationFinishedDelegate(bool success);

        public event EventHandler OnGetPlcInformationStart;
        public event GetPlcInformationFinishedDelegate OnGetPlcInformationFinished;

        /// <summary>
        /// Created once in the constructor and owned by this control. The Presenter property
        /// exposes it to the assembly.
        /// </summary>
        private readonly PlcInformationPresenter m_Presenter;

        private GroupBox groupBox1;
        private Label lblModel;
        private Label lblModelValue;
        private Label lblOSVersion;
        private Label lblOSVersionValue;
        private Label lblPlcName;
        private Label lblPlcNameValue;
        private Button btnCheckConnection;

        public PlcInformation()
        {
            InitializeComponent();

            m_Presenter = new PlcInformationPresenter();
            m_Presenter.OnGetPlcInformationStart += new EventHandler(m_Presenter_OnGetPlcInformationStart);
            m_Presenter.OnGetPlcInformationFinished += new GetPlcInformationFinishedDelegate(m_Presenter_OnGetPlcInformationFinished);
            m_Presenter.OnGetPlcInformation += new EventHandler(m_Presenter_OnGetPlcInformation);
            m_Presenter.OnGuiStateChanged += new EventHandler(m_Presenter_OnGuiStateChanged);
        }

        internal PlcInformationPresenter Presenter
        {
            get { return m_Presenter; }
        }

        public void GetPlcInformation()
        {
            // The worker's reports are marshalled through this control's handle, so it must exist
            // even while the group is closed.
            if (!IsHandleCreated)
            {
                CreateHandle();
            }
            m_Presenter.GetPlcInformation();
        }

        private void onUiThread(MethodInvoker action)
        {
            // True when called from a thread other than the one that owns the handle. BeginInvoke
            // queues the action and returns without waiting, while on the UI thread the action
            // runs at once.
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        private void m_Presenter_OnGetPlcInformationStart(object sender, EventArgs e)
        {
            onUiThread(delegate
            {
                // A new request clears the previous PLC's details.
                lblModelValue.Text = lblOSVersionValue.Text = lblPlcNameValue.Text = "";
                if (OnGetPlcInformationStart != null)
                    OnGetPlcInformationStart(this, EventArgs.Empty);
            });
        }

        private void m_Presenter_OnGetPlcInformationFinished(bool success)
        {
            onUiThread(delegate
            {
                if (OnGetPlcInformationFinished != null)
                    OnGetPlcInformationFinished(success);
            });
        }

        /// <summary>
        /// The sender is object[] { PlcVersion, PLC name }.
        /// </summary>
        private void m_Presenter_OnGetPlcInformation(object sender, EventArgs e)
        {
            // The casts throw InvalidCastException if the sender is not an object[] holding a
            // PlcVersion and then a string.
            object[] information = (object[])sender;
            PlcVersion plcVersion = (PlcVersion)information[0];
            string plcName = (string)information[1];
            // Unpacked on the calling thread, so the closure captures only the two values.
            onUiThread(delegate
            {
                lblModelValue.Text = plcVersion.OPLCModel;
                // For example, OSVersion 4.1 and build 23 show as "4.1 (Build 23)".
                lblOSVersionValue.Text = plcVersion.OSVersion + " (Build " + plcVersion.OSBuildNum + ")";
                lblPlcNameValue.Text = plcName;
            });
        }

        private void m_Presenter_OnGuiStateChanged(object sender, EventArgs e)
        {
            // The state travels in the sender and is read before the hop to the UI thread.
            PlcInformationPresenter.GuiState guiState = (PlcInformationPresenter.GuiState)sender;
            onUiThread(delegate
            {
                // The button's enabled state is set only here, from the presenter's report.
                btnCheckConnection.Enabled = guiState.GetPlcInformationButtonEnabled;
                UseWaitCursor = guiState.BusyCursorVisible;
            });
        }

        private void btnCheckConnection_Click(object sender, EventArgs e)
        {
            GetPlcInformation();
        }

        /// <summary>
        /// The group docks to the top at 100 pixels high, and the button sits just below it at y
        /// 110.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.lblModel = new Label();
            this.lblModelValue = new Label();
            this.lblOSVersion = new Label();
            this.lblOSVersionValue = new Label();
            this.lblPlcName = new Label();
            this.lblPlcNameValue = new Label();
            this.btnCheckConnection = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.BackColor = SystemColors.Window;
            this.groupBox1.Controls.Add(this.lblModel);
            this.groupBox1.Controls.Add(this.lblModelValue);
            this.groupBox1.Controls.Add(this.lblOSVersion);
            this.groupBox1.Controls.Add(this.lblOSVersionValue);
            this.groupBox1.Controls.Add(this.lblPlcName);
            this.groupBox1.Controls.Add(this.lblPlcNameValue);
            this.groupBox1.Dock = DockStyle.Top;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(426, 100);
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "PLC Information";
            // 
            // labels
            // 
            this.lblModel.AutoSize = true;
            this.lblModel.Location = new Point(6, 22);
            this.lblModel.Name = "lblModel";
            this.lblModel.Text = "PLC Model:";
            this.lblModelValue.AutoSize = true;
            this.lblModelValue.Location = new Point(100, 22);
            this.lblModelValue.Name = "lblModelValue";
            this.lblOSVersion.AutoSize = true;
            this.lblOSVersion.Location = new Point(6, 46);
            this.lblOSVersion.Name = "lblOSVersion";
            this.lblOSVersion.Text = "OS Version:";
            this.lblOSVersionValue.AutoSize = true;
            this.lblOSVersionValue.Location = new Point(100, 46);
            this.lblOSVersionValue.Name = "lblOSVersionValue";
            this.lblPlcName.AutoSize = true;
            this.lblPlcName.Location = new Point(6, 70);
            this.lblPlcName.Name = "lblPlcName";
            this.lblPlcName.Text = "PLC Name:";
            this.lblPlcNameValue.AutoSize = true;
            this.lblPlcNameValue.Location = new Point(100, 70);
            this.lblPlcNameValue.Name = "lblPlcNameValue";
            // 
            // btnCheckConnection
            // 
            this.btnCheckConnection.Location = new Point(153, 110);
            this.btnCheckConnection.Name = "btnCheckConnection";
            this.btnCheckConnection.Size = new Size(120, 23);
            this.btnCheckConnection.TabIndex = 1;
            this.btnCheckConnection.Text = "Check Connection";
            this.btnCheckConnection.UseVisualStyleBackColor = true;
            this.btnCheckConnection.Click += new EventHandler(this.btnCheckConnection_Click);
            // 
            // PlcInformation
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Window;
            this.Controls.Add(this.btnCheckConnection);
            this.Controls.Add(this.groupBox1);
            this.Name = "PlcInformation";
            this.Padding = new Padding(0, 5, 0, 0);
            this.Size = new Size(426, 251);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
