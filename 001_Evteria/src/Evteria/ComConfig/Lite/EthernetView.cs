/*
 * A WinForms user control that edits the Ethernet channel settings and PLC name options of a PLC
 * communication config held by an EthernetPresenter. Each constructor builds the controls, creates
 * the presenter with this view, forwards the presenter's dirty notice, fills the combo items and
 * then copies the config into the controls. Edits to port, IP, host name, protocol, timeout,
 * retries and unit ID go out as typed ValueChanged events to listeners. PLC name, require-name and
 * force-Jazz are written straight into the config and raise OnSetAsDirty. The shared
 * m_IgnoreEvents flag silences handlers while values are loaded, and a timer slides the IP and
 * host name fields past each other inside one panel.
 */
using System;
using Evteria.ComConfig.Lite.Globals;
using System.Windows.Forms;
using Evteria.ComConfig.Lite.Presenters;

namespace Evteria.ComConfig.Lite
{
	/// <summary>
	/// UI for Ethernet Communications
	/// </summary>
	internal class EthernetView : UserControl, IEthernetView, IChannelView
	{
		#region Field
		/// <summary>
		/// Holds the PlcComConfig that SetSettingsToGUI reads, the checkbox and text handlers write
		/// into, and GetPlcComConfig returns.
		/// </summary>
		EthernetPresenter m_Presenter;
		/// <summary>
		/// True only for the span of SetSettingsToGUI; handlers that test it return early, so
		/// values written by code are not reported back as user changes or marked dirty.
		/// </summary>
		bool m_IgnoreEvents = false;
		/// <summary>
		/// True while the host name field is the one in use; it picks which Validated handler may
		/// report and which way the toggle animation moves.
		/// </summary>
		bool hostNameActive;
		/// <summary>
		/// Animation phase flag: false while the outgoing field slides left out of view, true while
		/// the incoming field slides back in.
		/// </summary>
		bool ipHostFieldReopening;
		#endregion

		#region Designer Fields
		/// <summary>
		/// Container that owns the ErrorProvider, Timer and ToolTip, so Dispose releases them
		/// together.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TextBox txtPlcName;
		private System.Windows.Forms.Label lblPlcName;
		private System.Windows.Forms.CheckBox chkRequirePlcName;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label lblUnitID;
		private System.Windows.Forms.ComboBox cmbUnitID;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ComboBox cmbProtocol;
		private System.Windows.Forms.Label lblProtocol;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtTargetPort;
		private System.Windows.Forms.ComboBox cmbTimeout;
		private System.Windows.Forms.ComboBox cmbRetries;
		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.Label lblRetries;
		private System.Windows.Forms.Label lblTargetPort;
		private System.Windows.Forms.Label lblTargetIP;
		/// <summary>
		/// ipTarget and txtHostName share panel1; the field in use sits at Left 0, the other is
		/// parked to the left at minus its width, out of view.
		/// </summary>
		private IPAddressControl ipTarget;
		private System.Windows.Forms.ErrorProvider errBlink;
		private System.Windows.Forms.Button btnCheckConnection;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnToggleIPHostName;
		/// <summary>
		/// The designer sets a 10 ms interval, and each tick moves a field 10 pixels.
		/// </summary>
		private System.Windows.Forms.Timer timerAnimation;
		private System.Windows.Forms.TextBox txtHostName;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.GroupBox jazzGroupBox;
		private System.Windows.Forms.CheckBox chkForceJazz;
		#endregion

		#region Event

		/// <summary>
		/// OnSetAsDirty event
		/// </summary>
		public event EventHandler OnSetAsDirty;
		
		/// <summary>
		/// OnCheckConnection event
		/// </summary>
		public event EventHandler OnCheckConnection;

		#endregion

		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public EthernetView()
		{

			// Must come first, because every control field is null until InitializeComponent
			// creates it.
			this.InitializeComponent();

			//Ip address will always be the same size as strings in this combobox.
			this.ipTarget.Width = this.cmbRetries.Width;
			// The presenter is built around this view; the other constructor also hands it an
			// existing config.
			m_Presenter = new EthernetPresenter(this);
			// Presenter dirty notices are re-raised as this view's OnSetAsDirty through
			// m_Presenter_OnSetAsDirty.
			m_Presenter.OnSetAsDirty += new EventHandler(m_Presenter_OnSetAsDirty);

			// Items are added to the combos before SetSettingsToGUI passes config values to
			// SetComboValue for those same combos.
			this.prvInitGUI();
			this.SetSettingsToGUI();

			toolTip1.SetToolTip(btnToggleIPHostName, "Toggle Target IP / Host Name");
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="plcComConfig">PlcComConfig object</param>
		public EthernetView(Evteria.ComDriver.PlcComConfig plcComConfig)
		{
			this.InitializeComponent();

			//Ip address will always be the same size as strings in this combobox.
			this.ipTarget.Width = this.cmbRetries.Width;

			// Same steps as the default constructor, except that the presenter wraps the
			// PlcComConfig passed in.
			m_Presenter = new EthernetPresenter(this, plcComConfig);
			m_Presenter.OnSetAsDirty += new EventHandler(m_Presenter_OnSetAsDirty);

			this.prvInitGUI();
			this.SetSettingsToGUI();

			toolTip1.SetToolTip(btnToggleIPHostName, "Toggle Target IP / Host Name");
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// components is only non-null after InitializeComponent, and disposing is false when
			// called from a finalizer, where managed objects must not be touched.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EthernetView));
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.txtPlcName = new System.Windows.Forms.TextBox();
			this.lblPlcName = new System.Windows.Forms.Label();
			this.chkRequirePlcName = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lblUnitID = new System.Windows.Forms.Label();
			this.cmbUnitID = new System.Windows.Forms.ComboBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.cmbProtocol = new System.Windows.Forms.ComboBox();
			this.lblProtocol = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblTargetIP = new System.Windows.Forms.Label();
			this.btnToggleIPHostName = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.ipTarget = new IPAddressControl();
			this.txtHostName = new System.Windows.Forms.TextBox();
			this.txtTargetPort = new System.Windows.Forms.TextBox();
			this.cmbTimeout = new System.Windows.Forms.ComboBox();
			this.cmbRetries = new System.Windows.Forms.ComboBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.lblRetries = new System.Windows.Forms.Label();
			this.lblTargetPort = new System.Windows.Forms.Label();
			this.errBlink = new System.Windows.Forms.ErrorProvider(this.components);
			this.btnCheckConnection = new System.Windows.Forms.Button();
			this.timerAnimation = new System.Windows.Forms.Timer(this.components);
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.jazzGroupBox = new System.Windows.Forms.GroupBox();
			this.chkForceJazz = new System.Windows.Forms.CheckBox();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errBlink)).BeginInit();
			this.jazzGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox4
			// 
			this.groupBox4.BackColor = System.Drawing.SystemColors.Window;
			this.groupBox4.Controls.Add(this.txtPlcName);
			this.groupBox4.Controls.Add(this.lblPlcName);
			this.groupBox4.Controls.Add(this.chkRequirePlcName);
			this.groupBox4.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox4.Location = new System.Drawing.Point(0, 223);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(426, 47);
			this.groupBox4.TabIndex = 11;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "PLC Name";
			// 
			// txtPlcName
			// 
			this.txtPlcName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.txtPlcName.BackColor = System.Drawing.SystemColors.Window;
			this.txtPlcName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.txtPlcName.Location = new System.Drawing.Point(316, 17);
			this.txtPlcName.Name = "txtPlcName";
			this.txtPlcName.Size = new System.Drawing.Size(100, 20);
			this.txtPlcName.TabIndex = 7;
			this.txtPlcName.TextChanged += new System.EventHandler(this.txtPlcName_TextChanged);
			// 
			// lblPlcName
			// 
			this.lblPlcName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblPlcName.AutoSize = true;
			this.lblPlcName.BackColor = System.Drawing.SystemColors.Window;
			this.lblPlcName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblPlcName.Location = new System.Drawing.Point(249, 20);
			this.lblPlcName.Name = "lblPlcName";
			this.lblPlcName.Size = new System.Drawing.Size(61, 13);
			this.lblPlcName.TabIndex = 46;
			this.lblPlcName.Text = "PLC Name:";
			// 
			// chkRequirePlcName
			// 
			this.chkRequirePlcName.AutoSize = true;
			this.chkRequirePlcName.BackColor = System.Drawing.SystemColors.Window;
			this.chkRequirePlcName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chkRequirePlcName.Location = new System.Drawing.Point(9, 19);
			this.chkRequirePlcName.Name = "chkRequirePlcName";
			this.chkRequirePlcName.Size = new System.Drawing.Size(117, 17);
			this.chkRequirePlcName.TabIndex = 6;
			this.chkRequirePlcName.Text = "Require PLC Name";
			this.chkRequirePlcName.UseVisualStyleBackColor = false;
			this.chkRequirePlcName.CheckedChanged += new System.EventHandler(this.chkRequirePlcName_CheckedChanged);
			// 
			// groupBox3
			// 
			this.groupBox3.BackColor = System.Drawing.SystemColors.Window;
			this.groupBox3.Controls.Add(this.lblUnitID);
			this.groupBox3.Controls.Add(this.cmbUnitID);
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox3.Location = new System.Drawing.Point(0, 129);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(426, 47);
			this.groupBox3.TabIndex = 10;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Network ID";
			// 
			// lblUnitID
			// 
			this.lblUnitID.AutoSize = true;
			this.lblUnitID.BackColor = System.Drawing.SystemColors.Window;
			this.lblUnitID.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblUnitID.Location = new System.Drawing.Point(6, 19);
			this.lblUnitID.Name = "lblUnitID";
			this.lblUnitID.Size = new System.Drawing.Size(43, 13);
			this.lblUnitID.TabIndex = 45;
			this.lblUnitID.Text = "Unit ID:";
			// 
			// cmbUnitID
			// 
			this.cmbUnitID.BackColor = System.Drawing.SystemColors.Window;
			this.cmbUnitID.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbUnitID.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cmbUnitID.FormattingEnabled = true;
			this.cmbUnitID.Location = new System.Drawing.Point(63, 16);
			this.cmbUnitID.Name = "cmbUnitID";
			this.cmbUnitID.Size = new System.Drawing.Size(100, 21);
			this.cmbUnitID.TabIndex = 5;
			this.cmbUnitID.SelectedIndexChanged += new System.EventHandler(this.cmbUnitID_SelectedIndexChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.BackColor = System.Drawing.SystemColors.Window;
			this.groupBox2.Controls.Add(this.cmbProtocol);
			this.groupBox2.Controls.Add(this.lblProtocol);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Location = new System.Drawing.Point(0, 82);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(426, 47);
			this.groupBox2.TabIndex = 9;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Ethernet - Advanced";
			// 
			// cmbProtocol
			// 
			this.cmbProtocol.BackColor = System.Drawing.SystemColors.Window;
			this.cmbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbProtocol.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cmbProtocol.FormattingEnabled = true;
			this.cmbProtocol.Location = new System.Drawing.Point(63, 16);
			this.cmbProtocol.Name = "cmbProtocol";
			this.cmbProtocol.Size = new System.Drawing.Size(100, 21);
			this.cmbProtocol.TabIndex = 4;
			this.cmbProtocol.SelectedIndexChanged += new System.EventHandler(this.cboEthProtocol_SelectedIndexChanged);
			// 
			// lblProtocol
			// 
			this.lblProtocol.AutoSize = true;
			this.lblProtocol.BackColor = System.Drawing.SystemColors.Window;
			this.lblProtocol.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblProtocol.Location = new System.Drawing.Point(6, 19);
			this.lblProtocol.Name = "lblProtocol";
			this.lblProtocol.Size = new System.Drawing.Size(49, 13);
			this.lblProtocol.TabIndex = 30;
			this.lblProtocol.Text = "Protocol:";
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.Window;
			this.groupBox1.Controls.Add(this.lblTargetIP);
			this.groupBox1.Controls.Add(this.btnToggleIPHostName);
			this.groupBox1.Controls.Add(this.panel1);
			this.groupBox1.Controls.Add(this.txtTargetPort);
			this.groupBox1.Controls.Add(this.cmbTimeout);
			this.groupBox1.Controls.Add(this.cmbRetries);
			this.groupBox1.Controls.Add(this.lblTimeout);
			this.groupBox1.Controls.Add(this.lblRetries);
			this.groupBox1.Controls.Add(this.lblTargetPort);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Location = new System.Drawing.Point(0, 5);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(426, 77);
			this.groupBox1.TabIndex = 8;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Ethernet";
			// 
			// lblTargetIP
			// 
			this.lblTargetIP.AutoSize = true;
			this.lblTargetIP.BackColor = System.Drawing.SystemColors.Window;
			this.lblTargetIP.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblTargetIP.Location = new System.Drawing.Point(6, 19);
			this.lblTargetIP.Name = "lblTargetIP";
			this.lblTargetIP.Size = new System.Drawing.Size(54, 13);
			this.lblTargetIP.TabIndex = 10;
			this.lblTargetIP.Text = "Target IP:";
			// 
			// btnToggleIPHostName
			// 
			this.btnToggleIPHostName.Image = ((System.Drawing.Image)(resources.GetObject("btnToggleIPHostName.Image")));
			this.btnToggleIPHostName.Location = new System.Drawing.Point(169, 15);
			this.btnToggleIPHostName.Name = "btnToggleIPHostName";
			this.btnToggleIPHostName.Size = new System.Drawing.Size(42, 23);
			this.btnToggleIPHostName.TabIndex = 15;
			this.btnToggleIPHostName.UseVisualStyleBackColor = true;
			this.btnToggleIPHostName.Click += new System.EventHandler(this.btnToggleIPHostName_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.ipTarget);
			this.panel1.Controls.Add(this.txtHostName);
			this.panel1.Location = new System.Drawing.Point(63, 16);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(100, 23);
			this.panel1.TabIndex = 14;
			// 
			// ipTarget
			// 
			this.ipTarget.AllowInternalTab = false;
			this.ipTarget.AutoHeight = true;
			this.ipTarget.BackColor = System.Drawing.SystemColors.Window;
			this.ipTarget.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ipTarget.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.ipTarget.ForeColor = System.Drawing.SystemColors.WindowText;
			this.ipTarget.Location = new System.Drawing.Point(0, 0);
			this.ipTarget.MinimumSize = new System.Drawing.Size(87, 20);
			this.ipTarget.Name = "ipTarget";
			this.ipTarget.ReadOnly = false;
			this.ipTarget.Size = new System.Drawing.Size(100, 20);
			this.ipTarget.TabIndex = 0;
			this.ipTarget.Text = "...";
			this.ipTarget.Validated += new System.EventHandler(this.ipAddrEditor_Validated);
			this.ipTarget.Validating += new System.ComponentModel.CancelEventHandler(this.ipAddrEditor_Validating);
			// 
			// txtHostName
			// 
			this.txtHostName.Location = new System.Drawing.Point(-100, 0);
			this.txtHostName.Name = "txtHostName";
			this.txtHostName.Size = new System.Drawing.Size(100, 20);
			this.txtHostName.TabIndex = 16;
			this.txtHostName.Validated += new System.EventHandler(this.txtHostName_Validated);
			this.txtHostName.Validating += new System.ComponentModel.CancelEventHandler(this.txtHostName_Validating);
			// 
			// txtTargetPort
			// 
			this.txtTargetPort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.txtTargetPort.BackColor = System.Drawing.SystemColors.Window;
			this.txtTargetPort.ForeColor = System.Drawing.SystemColors.WindowText;
			this.txtTargetPort.Location = new System.Drawing.Point(316, 16);
			this.txtTargetPort.Name = "txtTargetPort";
			this.txtTargetPort.Size = new System.Drawing.Size(100, 20);
			this.txtTargetPort.TabIndex = 1;
			this.txtTargetPort.Validated += new System.EventHandler(this.txtEthPort_Validated);
			this.txtTargetPort.Validating += new System.ComponentModel.CancelEventHandler(this.txtEthPort_Validating);
			// 
			// cmbTimeout
			// 
			this.cmbTimeout.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.cmbTimeout.BackColor = System.Drawing.SystemColors.Window;
			this.cmbTimeout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbTimeout.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cmbTimeout.FormattingEnabled = true;
			this.cmbTimeout.Location = new System.Drawing.Point(316, 46);
			this.cmbTimeout.Name = "cmbTimeout";
			this.cmbTimeout.Size = new System.Drawing.Size(100, 21);
			this.cmbTimeout.TabIndex = 3;
			this.cmbTimeout.SelectedIndexChanged += new System.EventHandler(this.cmbTimeout_SelectedIndexChanged);
			// 
			// cmbRetries
			// 
			this.cmbRetries.BackColor = System.Drawing.SystemColors.Window;
			this.cmbRetries.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbRetries.ForeColor = System.Drawing.SystemColors.WindowText;
			this.cmbRetries.FormattingEnabled = true;
			this.cmbRetries.Location = new System.Drawing.Point(63, 46);
			this.cmbRetries.Name = "cmbRetries";
			this.cmbRetries.Size = new System.Drawing.Size(100, 21);
			this.cmbRetries.TabIndex = 2;
			this.cmbRetries.SelectedIndexChanged += new System.EventHandler(this.cmbRetries_SelectedIndexChanged);
			// 
			// lblTimeout
			// 
			this.lblTimeout.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblTimeout.AutoSize = true;
			this.lblTimeout.BackColor = System.Drawing.SystemColors.Window;
			this.lblTimeout.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblTimeout.Location = new System.Drawing.Point(249, 49);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(48, 13);
			this.lblTimeout.TabIndex = 13;
			this.lblTimeout.Text = "Timeout:";
			// 
			// lblRetries
			// 
			this.lblRetries.AutoSize = true;
			this.lblRetries.BackColor = System.Drawing.SystemColors.Window;
			this.lblRetries.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblRetries.Location = new System.Drawing.Point(6, 49);
			this.lblRetries.Name = "lblRetries";
			this.lblRetries.Size = new System.Drawing.Size(43, 13);
			this.lblRetries.TabIndex = 12;
			this.lblRetries.Text = "Retries:";
			// 
			// lblTargetPort
			// 
			this.lblTargetPort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.lblTargetPort.AutoSize = true;
			this.lblTargetPort.BackColor = System.Drawing.SystemColors.Window;
			this.lblTargetPort.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblTargetPort.Location = new System.Drawing.Point(249, 19);
			this.lblTargetPort.Name = "lblTargetPort";
			this.lblTargetPort.Size = new System.Drawing.Size(63, 13);
			this.lblTargetPort.TabIndex = 11;
			this.lblTargetPort.Text = "Target Port:";
			// 
			// errBlink
			// 
			this.errBlink.ContainerControl = this;
			// 
			// btnCheckConnection
			// 
			this.btnCheckConnection.Location = new System.Drawing.Point(153, 276);
			this.btnCheckConnection.Name = "btnCheckConnection";
			this.btnCheckConnection.Size = new System.Drawing.Size(120, 23);
			this.btnCheckConnection.TabIndex = 12;
			this.btnCheckConnection.Text = "Check Connection";
			this.btnCheckConnection.UseVisualStyleBackColor = true;
			this.btnCheckConnection.Click += new System.EventHandler(this.btnCheckConnection_Click);
			// 
			// timerAnimation
			// 
			this.timerAnimation.Interval = 10;
			this.timerAnimation.Tick += new System.EventHandler(this.timerAnimation_Tick);
			// 
			// jazzGroupBox
			// 
			this.jazzGroupBox.BackColor = System.Drawing.SystemColors.Window;
			this.jazzGroupBox.Controls.Add(this.chkForceJazz);
			this.jazzGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.jazzGroupBox.Location = new System.Drawing.Point(0, 176);
			this.jazzGroupBox.Name = "jazzGroupBox";
			this.jazzGroupBox.Size = new System.Drawing.Size(426, 47);
			this.jazzGroupBox.TabIndex = 13;
			this.jazzGroupBox.TabStop = false;
			this.jazzGroupBox.Text = "M90/Jazz PLC";
			// 
			// chkForceJazz
			// 
			this.chkForceJazz.AutoSize = true;
			this.chkForceJazz.BackColor = System.Drawing.SystemColors.Window;
			this.chkForceJazz.ForeColor = System.Drawing.SystemColors.WindowText;
			this.chkForceJazz.Location = new System.Drawing.Point(9, 19);
			this.chkForceJazz.Name = "chkForceJazz";
			this.chkForceJazz.Size = new System.Drawing.Size(104, 17);
			this.chkForceJazz.TabIndex = 6;
			this.chkForceJazz.Text = "Force M90, Jazz";
			this.chkForceJazz.UseVisualStyleBackColor = false;
			this.chkForceJazz.CheckedChanged += new System.EventHandler(this.chkForceJazz_CheckedChanged);
			// 
			// EthernetView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.btnCheckConnection);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.jazzGroupBox);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "EthernetView";
			this.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.Size = new System.Drawing.Size(426, 307);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errBlink)).EndInit();
			this.jazzGroupBox.ResumeLayout(false);
			this.jazzGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region Events
		
		/// <summary>
		/// IpAddressChanged Event
		/// </summary>
		public event ValueChangedEventHandler<string> IpAddressChanged;
		
		/// <summary>
		/// EthRemotePortChanged event
		/// </summary>
		public event ValueChangedEventHandler<int> EthRemotePortChanged;
		
		/// <summary>
		/// EthernetProtocolChanged event
		/// </summary>
		public event ValueChangedEventHandler<Evteria.ComDriver.EthProtocol> EthernetProtocolChanged;

		/// <summary>
		/// UI used to validate input.
		/// </summary>
		public event System.ComponentModel.CancelEventHandler IpAddressValidating;
		
		/// <summary>
		/// TimeoutChanged event
		/// </summary>
		public event ValueChangedEventHandler<int> TimeoutChanged;
		
		/// <summary>
		/// RetriesChanged event
		/// </summary>
		public event ValueChangedEventHandler<int> RetriesChanged;
		
		/// <summary>
		/// UnitIdChanged event
		/// </summary>
		public event ValueChangedEventHandler<int> UnitIdChanged;
		
		/// <summary>
		/// HostNameChanged event
		/// </summary>
		public event ValueChangedEventHandler<string> HostNameChanged;
		
		/// <summary>
		/// Loading event
		/// </summary>
		public event EventHandler Loading;

		#endregion

		

			
		#region Public Methods
		/// <summary>
		/// Sets the settings in the presenter to the GUI.
		/// </summary>
		public void SetSettingsToGUI()
		{
			// Raised before any control is written, so the Validated, SelectedIndexChanged and
			// CheckedChanged handlers that test it return instead of echoing loaded values back as
			// changes.
			m_IgnoreEvents = true;

            // Checked only in debug builds; if the channel is not Ethernet, the as-casts below
            // yield null and the property reads throw NullReferenceException.
            System.Diagnostics.Debug.Assert(m_Presenter.PlcComConfig.Channel is Evteria.ComDriver.Ethernet);
			txtTargetPort.Text = (m_Presenter.PlcComConfig.Channel as Evteria.ComDriver.Ethernet).RemotePort.ToString();

			System.Net.IPAddress ip;
			string val = (m_Presenter.PlcComConfig.Channel as Evteria.ComDriver.Ethernet).RemoteIP.ToString();
			if (System.Net.IPAddress.TryParse(val, out ip))
			{
				ipTarget.Text = val;
				// The host field stays disabled while the IP field is in use; the toggle button
				// enables it again.
				txtHostName.Enabled = false;
			}
			else
			{
				// Host mode is set up as the end state of a toggle animation: IP field disabled
				// with a placeholder address and parked off to the left, label changed, host field
				// filled and placed at Left 0.
				ipTarget.Enabled = false;
				ipTarget.Text = "192.168.0.1";
				lblTargetIP.Text = "Host:";
				txtHostName.Text = val;
				hostNameActive = true;
				// With a width of 100 this gives Left -100 and Right 0, the same spot the timer
				// parks a field in.
				ipTarget.Left = -ipTarget.Width;
				txtHostName.Left = 0;
			}

			// Protocol, timeout, retry count and unit ID are copied into their combos through the
			// Services helper, one call each.
			Evteria.ComConfig.Lite.Globals.Services.SetComboValue<Evteria.ComDriver.EthProtocol>((m_Presenter.PlcComConfig.Channel as Evteria.ComDriver.Ethernet).Protocol, cmbProtocol);
			Evteria.ComConfig.Lite.Globals.Services.SetComboValue<int>(((Evteria.ComDriver.Channel)m_Presenter.PlcComConfig.Channel).TimeOut, cmbTimeout);
			Evteria.ComConfig.Lite.Globals.Services.SetComboValue<int>(((Evteria.ComDriver.Channel)m_Presenter.PlcComConfig.Channel).Retry, cmbRetries);
			Evteria.ComConfig.Lite.Globals.Services.SetComboValue<int>(m_Presenter.PlcComConfig.UnitID, cmbUnitID);
			fillPlcName();
			fillPlcNameCheckbox();

			// Cleared last so that later user edits raise their events again.
			m_IgnoreEvents = false;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Initialize the UI
		/// </summary>
		private void prvInitGUI()
		{
			Evteria.ComConfig.Lite.Globals.Services.FillEthProtocolCombo(this.cmbProtocol);
			Evteria.ComConfig.Lite.Globals.Services.FillTimeoutCombo(this.cmbTimeout);
			Evteria.ComConfig.Lite.Globals.Services.FillRetriesCombo(this.cmbRetries);
			Evteria.ComConfig.Lite.Globals.Services.FillUnitIDCombo(this.cmbUnitID);
			// The checkbox starts unchecked from the designer, so the PLC name label and box start
			// disabled.
			lblPlcName.Enabled = chkRequirePlcName.Checked;
			txtPlcName.Enabled = chkRequirePlcName.Checked;
		}

		

		/// <summary>
		/// Fills the Plc Name.
		/// </summary>
		void fillPlcName()
		{
			if (m_IgnoreEvents)
				return;
			txtPlcName.Text = m_Presenter.PlcComConfig.PlcName;
		}

		/// <summary>
		/// Fills the Plc Name Checkbox.
		/// </summary>
		void fillPlcNameCheckbox()
		{
			if (m_IgnoreEvents)
				return;
			chkRequirePlcName.Checked = m_Presenter.PlcComConfig.RequirePlcName;
			chkForceJazz.Checked = m_Presenter.PlcComConfig.ForceJazz;
		}


		/// <summary>
		/// SelectedIndexChanged handler for cmbRetries
		/// </summary>
		/// <param name="sender">Object that fired the event</param>
		/// <param name="e">Event Argument: EventArgs</param>
		void cmbRetries_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// The selected ComboItem<int>'s Value is wrapped in ValueChangedEventArgs and raised
			// as RetriesChanged, with the combo as sender.
			var cbi = cmbRetries.SelectedItem as ComboItem<int>;
			var eventArgs = new ValueChangedEventArgs<int>(cbi.Value);
			prvRetriesChangedEvent(sender, eventArgs);
		}
		/// <summary>
		/// SelectedIndexChanged handler for cmbTimeouts
		/// </summary>
		/// <param name="sender">Object that fired the event</param>
		/// <param name="e">Event Argument: EventArgs</param>
		void cmbTimeout_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// Same pattern as retries: the selected item's int Value is raised as TimeoutChanged,
			// with the combo as sender.
			var cbi = cmbTimeout.SelectedItem as ComboItem<int>;
			var eventArgs = new ValueChangedEventArgs<int>(cbi.Value);
			prvRaiseTimeoutChangedEvent(sender, eventArgs);
		}

		/// <summary>
		/// Raises TimeoutChanged event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Argument: ValueChangedEventArgs<int></param>
		void prvRaiseTimeoutChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_IgnoreEvents)
				return;

			// Raised only when a listener is attached; the sender is passed through unchanged.
			if (TimeoutChanged != null)
				TimeoutChanged(sender, e);
		}

		/// <summary>
		/// Raises RetriesChanged event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Argument: ValueChangedEventArgs<int></param>
		void prvRetriesChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_IgnoreEvents)
				return;

			if (RetriesChanged != null)
				RetriesChanged(sender, e);
		}

		/// <summary>
		/// Raises the IpChanged event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Argument: ValueChangedEventArgs<string></param>
		void prvRaiseIpChangedEvent(object sender, ValueChangedEventArgs<string> e)
		{
			if (m_IgnoreEvents)
				return;

			if (IpAddressChanged != null)
				IpAddressChanged(sender, e);
		}

		/// <summary>
		/// Raises the IpAddressValidating event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Argument: CancelEventArgs</param>
		void prvRaiseIpAddressValidatingEvent(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// This has no m_IgnoreEvents test, so validation is forwarded whenever it is called; a
			// listener can set e.Cancel to keep focus in the control.
			if (IpAddressValidating != null)
				IpAddressValidating(sender, e);
		}

		/// <summary>
		/// Raises the EthernetRemotePortChanged event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Argument: ValueChangedEventArgs<int></param>
		void prvEthRemotePortChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_IgnoreEvents)
				return;

			if (EthRemotePortChanged != null)
				EthRemotePortChanged(sender, e);
		}

		/// <summary>
		/// Raises the EthProtocolChanged event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Argument: ValueChangedEventArgs<EthProtocol></param>
		void prvEthProtocolChangedEvent(object sender, ValueChangedEventArgs<Evteria.ComDriver.EthProtocol> e)
		{
			if (m_IgnoreEvents)
				return;

			if (EthernetProtocolChanged != null)
				EthernetProtocolChanged(sender, e);
		}

		/// <summary>
		/// SelectedIndexChanged handler for cmbUnitID
		/// </summary>
		/// <param name="sender">Object that fired the event</param>
		/// <param name="e">Event Argument: EventArgs</param>
		void cmbUnitID_SelectedIndexChanged(object sender, EventArgs e)
		{

			if (m_IgnoreEvents)
				return;

			// The selected item's int Value is raised as UnitIdChanged through
			// prvRaiseUnitIdChangedEvent.
			var cbi = cmbUnitID.SelectedItem as ComboItem<int>;
			var eventArgs = new ValueChangedEventArgs<int>(cbi.Value);
			prvRaiseUnitIdChangedEvent(sender, eventArgs);
		}

		/// <summary>
		/// Raises the UnitIDChanged event
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">Event Argument: ValueChangedEventArgs<int></param>
		void prvRaiseUnitIdChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (UnitIdChanged != null)
				UnitIdChanged(sender, e);
		}

		/// <summary>
		/// Handle the Validating event for the EthernetPortTarget textbox
		/// </summary>
		/// <param name="sender">EthernetPortTarget TextBox</param>
		/// <param name="e">CancelEventArgs</param>
		void txtEthPort_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_IgnoreEvents)
				return;
			
			ushort val;
			// Accepts 1 to 65535 only: "70000" fails the ushort parse and "0" is refused, and
			// either one puts the stored RemotePort back into the box. The parse in
			// txtEthPort_Validated then gets either a valid user number or the stored port.
			if (!ushort.TryParse(((TextBox)sender).Text, out val) || val == 0)
				((TextBox)sender).Text = (m_Presenter.PlcComConfig.Channel as Evteria.ComDriver.Ethernet).RemotePort.ToString();
		}

		/// <summary>
		/// Handler for the EthernetPort Textbox Validated event
		/// </summary>
		/// <param name="sender">EthernetPort TextBox</param>
		/// <param name="e">Event Argument</param>
		void txtEthPort_Validated(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// The ushort is widened to int for the event args, and this view, not the text box,
			// becomes the sender.
			ushort val = ushort.Parse(((TextBox)sender).Text);
			prvRaiseEthRemotePortChangedEvent(new ValueChangedEventArgs<int>(val));
		}

		/// <summary>
		/// Raises eEtherRemotePortChangedEvent
		/// </summary>
		/// <param name="e">Event Argument: ValueChanedEventArgs<int></param>
		void prvRaiseEthRemotePortChangedEvent(ValueChangedEventArgs<int> e)
		{
			if (EthRemotePortChanged != null)
				EthRemotePortChanged(this, e);
		}

		/// <summary>
		/// Event Handler for Protocol cmbbox to raise value changed events.
		/// </summary>
		/// <param name="sender">Protocol combobox</param>
		/// <param name="e">EventArgs</param>
		void cboEthProtocol_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The selected ComboItem<EthProtocol>'s Value is raised as EthernetProtocolChanged,
			// with this view as sender.
			var cbi = cmbProtocol.SelectedItem as ComboItem<Evteria.ComDriver.EthProtocol>;
			var eventArgs = new ValueChangedEventArgs<Evteria.ComDriver.EthProtocol>(cbi.Value);
			prvRaiseEthProtocolChangedEvent(eventArgs);
		}

		/// <summary>
		/// Raises the Eth Protocol changed event
		/// </summary>
		/// <param name="e">Event Argument: ValueChanedEventArgs<EthProtocol></param>
		void prvRaiseEthProtocolChangedEvent(ValueChangedEventArgs<Evteria.ComDriver.EthProtocol> e)
		{
			if (EthernetProtocolChanged != null)
				EthernetProtocolChanged(this, e);
		}

		/// <summary>
		/// Raises the IpAddressChanged event
		/// </summary>
		/// <param name="e">EventArgs</param>
		void prvRaiseIpAddressChangedEvent(ValueChangedEventArgs<string> e)
		{
			if (IpAddressChanged != null)
				IpAddressChanged(this, e);
		}

		/// <summary>
		/// Event Handler for IPAddressControl events. Responds by raising value changed
		/// and validating events.
		/// </summary>
		/// <param name="sender">IPAddressControl</param>
		/// <param name="e">EventArgs</param>
		void ipAddrEditor_Validated(object sender, EventArgs e)
		{
			// Closing a form validates every child under Mono, the hidden field too; only the
			// field in use may set RemoteIP.
			if (hostNameActive)
				return;
			errBlink.Clear();
			prvRaiseIpAddressChangedEvent(new ValueChangedEventArgs<string>(ipTarget.Text));
		}

		/// <summary>
		/// Event Handler for the IpAddress Control Validating event.
		/// </summary>
		/// <param name="sender">IPAddressControl</param>
		/// <param name="e">CancelEventArgs</param>
		void ipAddrEditor_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Forwarded so that a listener can reject the address by setting e.Cancel, which keeps
			// focus in the IP field.
			if (IpAddressValidating != null)
				IpAddressValidating(sender, e);
		}

		/// <summary>
		/// Event Handler for the text box. Sets the PlcName and notifies the user that data needs to be saved
		/// (if they are changes).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void txtPlcName_TextChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// The name goes straight into the config with no change event; only the dirty notice,
			// with null sender and args, tells listeners.
			m_Presenter.PlcComConfig.PlcName = txtPlcName.Text;
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}

		/// <summary>
		/// Event Handler for the checkbox. Sets the PlcName and notifies the user that data needs to be saved
		/// (if they are changes).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void chkRequirePlcName_CheckedChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// The config is updated first, then the label and box are enabled or disabled to match
			// the new check state.
			m_Presenter.PlcComConfig.RequirePlcName = chkRequirePlcName.Checked;
			lblPlcName.Enabled = chkRequirePlcName.Checked;
			txtPlcName.Enabled = chkRequirePlcName.Checked;
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}

		/// <summary>
		/// Event Handler for the checkbox. Sets the ForceJazz and notifies the user that data needs to be saved
		/// (if they are changes).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void chkForceJazz_CheckedChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// The flag is written to the config and a dirty notice follows, as with the PLC name
			// fields.
			m_Presenter.PlcComConfig.ForceJazz = chkForceJazz.Checked;
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}

		/// <summary>
		/// Event Handler for the presenter's events. Notifies the user that he needs to save the changes
		/// to use them.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void m_Presenter_OnSetAsDirty(object sender, EventArgs e)
		{
			// Re-raised with null sender and args, so listeners cannot tell presenter-made changes
			// from direct edits.
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}
		#endregion

		#region IEthernetView Members

		/// <summary>
		/// Interface implementation for member
		/// </summary>
		public Evteria.ComDriver.PlcComConfig GetPlcComConfig()
		{
			// Returns the presenter's config object itself, the one the handlers above write into.
			return m_Presenter.PlcComConfig;
		}

		#endregion

		#region IEthernetView Members


		/// <summary>
		/// Interface implementation for member.
		/// </summary>
		/// <param name="value"></param>
		public void ForcePlcName(bool value)
		{
			// True checks and locks the box; checking it runs chkRequirePlcName_CheckedChanged,
			// which updates the config and marks dirty unless m_IgnoreEvents is set. False only
			// unlocks the box and leaves its check state as it is.
			if (value) 
			{
				chkRequirePlcName.Checked = true;
				chkRequirePlcName.Enabled = false;
			}
			else
				chkRequirePlcName.Enabled = true;
		}

		#endregion

		#region IChannelView Members

		/// <summary>
		/// Interface Implementation for member.
		/// </summary>
		/// <param name="enable"></param>
		public void SetCheckConnectionEnableState(bool enable)
		{
			// Only enables or disables the button; OnCheckConnection is raised from its click.
			btnCheckConnection.Enabled = enable;
		}

		/// <summary>
		/// Raises OnCheckConnection event.
		/// </summary>
		/// <param name="sender">Button</param>
		/// <param name="e">EventArgs</param>
		private void btnCheckConnection_Click(object sender, EventArgs e)
		{
			// Raised with null sender and args; the view itself does no connection work.
			if (OnCheckConnection != null)
				OnCheckConnection(null, null);
		}

		/// <summary>
		/// Toggle between IP Text box and Host Name Text Box.
		/// </summary>
		/// <param name="sender">btnToggleIPHostName</param>
		/// <param name="e">EventArgs</param>
		void btnToggleIPHostName_Click(object sender, EventArgs e)
		{
			// The mode is flipped before focus moves. If leaving the old field raises its
			// Validated event, that handler sees the new mode and returns, so the hidden field
			// does not overwrite the target.
			hostNameActive = !hostNameActive;

			if (hostNameActive)
			{
				// The incoming field is enabled and focused now; the outgoing one is disabled by
				// the tick handler once it has left view.
				txtHostName.Enabled = true;
				txtHostName.Focus();
			}
			else
			{
				ipTarget.Enabled = true;
				ipTarget.Focus();
			}
			// Kept disabled until the slide-in phase ends, so a second click cannot flip the mode
			// partway through an animation.
			btnToggleIPHostName.Enabled = false;
			// Every toggle starts in the slide-out phase.
			ipHostFieldReopening = false;
			timerAnimation.Start();
		}

		/// <summary>
		/// Animate Target IP / Host Name slide and swap visibility.
		/// </summary>
		/// <param name="sender">timerAnimation</param>
		/// <param name="e">EventArgs</param>
		void timerAnimation_Tick(object sender, EventArgs e)
		{
			// Slide-out phase: the outgoing field moves 10 pixels left per tick until its right
			// edge reaches 0. It is then parked at minus its width, disabled, the label is
			// swapped, and the slide-in phase begins. A 100-wide field at Left 0 takes 10 ticks.
			if (!ipHostFieldReopening)
			{
				//If animation isn't finished sliding out and closing the fields.
				if (hostNameActive)
				{
					ipTarget.Left -= 10;
					if (ipTarget.Right <= 0)
					{
						ipTarget.Enabled = false;
						ipTarget.Left = -ipTarget.Width;
						ipHostFieldReopening = true;
						lblTargetIP.Text = "Host:";
					}
				}
				else
				{
					txtHostName.Left -= 10;
					if (txtHostName.Right <= 0)
					{
						txtHostName.Enabled = false;
						txtHostName.Left = -txtHostName.Width;
						ipHostFieldReopening = true;
						lblTargetIP.Text = "Target IP:";
					}
				}
			}
			else
			{
				//If animation has finished sliding out and now to direction change to show his brother instead.
				if (hostNameActive)
				{	
					// Slide-in phase: the incoming field moves 10 pixels right per tick from minus
					// its width and snaps to 0 once Left is 0 or more. For a width of 95, Left
					// goes -95, -85 … -5, 5, then snaps to 0; the timer then stops and the button
					// is enabled again.
					txtHostName.Left += 10;
					if (txtHostName.Left >= 0)
					{
						txtHostName.Left = 0;
						ipHostFieldReopening = false;
						timerAnimation.Stop();
						btnToggleIPHostName.Enabled = true;
					}

				}
				else
				{
					ipTarget.Left += 10;
					if (ipTarget.Left >= 0)
					{
						ipTarget.Left = 0;
						ipHostFieldReopening = false;
						timerAnimation.Stop();
						btnToggleIPHostName.Enabled = true;
					}
				}
			}
		}

		/// <summary>
		/// Host Name TextBox Validated event.
		/// </summary>
		/// <param name="sender">txtHostName</param>
		/// <param name="e">EventArgs</param>
		void txtHostName_Validated(object sender, EventArgs e)
		{
			// Reports only in host mode and not while values are being loaded; the host name is
			// forwarded as typed.
			if (m_IgnoreEvents || !hostNameActive)
				return;

			if (HostNameChanged != null)
				HostNameChanged(this, new ValueChangedEventArgs<string>(txtHostName.Text));
		}

		/// <summary>
		/// Host Name TextBox Validation
		/// </summary>
		/// <param name="sender">txtHostName</param>
		/// <param name="e">CancelEventArgs</param>
		void txtHostName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		#endregion

		
	}
}
