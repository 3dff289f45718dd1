/*
 * A WinForms user control that edits the Ethernet settings of a PLC communication config through
 * an EthernetPresenter created for it. Construction builds the controls, fills the combos and
 * copies the config into them while m_IgnoreEvents is set, so that loading values is not taken for
 * user edits. After that, combo, port, IP and host-name edits are raised as typed events for
 * subscribers, while PLC-name and Jazz edits write straight into the presenter's PlcComConfig and
 * raise OnSetAsDirty. A timer slides the IP editor and the host-name box through a shared panel to
 * switch the target between address and name.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Net;
using Evteria.ComDriver;
using Evteria.ComConfig.Globals;
using Evteria.ComConfig.Presenters;

namespace Evteria.ComConfig
{

	/// <summary>
	/// Implements both IEthernetView and IChannelView, so a single instance serves as the
	/// presenter's view and as a channel page.
	/// </summary>
	internal class EthernetView : UserControl, IEthernetView, IChannelView
	{

		#region public events *********************************************************

		/// <summary>
		/// Event is raised when IP address is changed by user.
		/// </summary>
		public event ValueChangedEventHandler<string> IpAddressChanged;

		/// <summary>
		/// Event is raised when TCP port is changed by user.
		/// </summary>
		public event ValueChangedEventHandler<int> EthRemotePortChanged;

		/// <summary>
		/// Event is raised when Ethernet protocol is changed by user.
		/// </summary>
		public event ValueChangedEventHandler<EthProtocol> EthernetProtocolChanged;

		/// <summary>
		/// Event is raised when IP address is being validated.
		/// </summary>
		public event CancelEventHandler IpAddressValidating;

		///<summary>When Timeout changed</summary>
		public event ValueChangedEventHandler<int> TimeoutChanged;

		///<summary>When Retries changed</summary>
		public event ValueChangedEventHandler<int> RetriesChanged;

		///<summary>When Unit changed</summary>
		public event ValueChangedEventHandler<int> UnitIdChanged;

		/// <summary>
		/// Event gets raised when Host Name is changed
		/// </summary>
		public event ValueChangedEventHandler<string> HostNameChanged;

		public event EventHandler Loading;

		#endregion


		#region EthernetView implementation **********************************************

		public EthernetView()
		{

			InitializeComponent();

			// Keeps the IP editor as wide as the combos; the toggle animation parks a hidden field
			// at -Width, so this width sets how far it moves.
			ipTarget.Width = cmbRetries.Width;
			// The presenter must exist before SetSettingsToGUI, which reads every value from
			// m_Presenter.PlcComConfig.
			m_Presenter = new EthernetPresenter(this);
			// Forwards the presenter's dirty notice through this control's own OnSetAsDirty.
			m_Presenter.OnSetAsDirty += new EventHandler(this.m_Presenter_OnSetAsDirty);

			// The combos are filled first so that SetSettingsToGUI has items to select from.
			prvInitGUI();
			SetSettingsToGUI();

			toolTip1.SetToolTip(this.btnToggleIPHostName, "Toggle Target IP / Host Name");
		}

		/// <summary>
		/// Same as the default constructor, but the presenter is built around the given config.
		/// </summary>
		public EthernetView(PlcComConfig plcComConfig)
		{

			InitializeComponent();

			ipTarget.Width = cmbRetries.Width;
			m_Presenter = new EthernetPresenter(this, plcComConfig);
			m_Presenter.OnSetAsDirty += new EventHandler(this.m_Presenter_OnSetAsDirty);

			prvInitGUI();
			SetSettingsToGUI();

			toolTip1.SetToolTip(this.btnToggleIPHostName, "Toggle Target IP / Host Name");
		}


		/// <summary>
		/// Needs PlcComConfig.Channel to be an Ethernet instance; any other channel type makes the
		/// casts throw InvalidCastException. m_IgnoreEvents stays set until the last control is
		/// filled.
		/// </summary>
		public void SetSettingsToGUI()
		{
			m_IgnoreEvents = true;

			this.txtTargetPort.Text = ((Ethernet)m_Presenter.PlcComConfig.Channel).RemotePort.ToString();

			IPAddress result;
			var ip = ((Ethernet)m_Presenter.PlcComConfig.Channel).RemoteIP.ToString();

			if (IPAddress.TryParse(ip, out result))
			{
				// Use as IP address
				this.ipTarget.Text = ip;
				txtHostName.Enabled = false;
			}
			else
			{
				// Use as host name
				this.ipTarget.Enabled = false;
				// The hidden IP editor gets a placeholder address, because the stored value is a
				// name and not an address.
				ipTarget.Text = "192.168.0.1";
				lblTargetIP.Text = "Host:";
				txtHostName.Text = ip;
				// Marks host mode as current, so the next toggle slides back to the IP editor.
				hostNameActive = true;
				// Sets the same end state the animation reaches: with width 100 the editor is
				// parked at Left -100, outside the panel, and the host box sits at 0.
				ipTarget.Left = -ipTarget.Width;
				txtHostName.Left = 0;
			}

			// Each stored value is handed with its combo to a Services helper.
			Services.SetComboValue(((Ethernet)m_Presenter.PlcComConfig.Channel).Protocol, this.cmbProtocol);
			Services.SetComboValue(((Ethernet)m_Presenter.PlcComConfig.Channel).TimeOut, this.cmbTimeout);
			Services.SetComboValue(((Ethernet)m_Presenter.PlcComConfig.Channel).Retry, this.cmbRetries);
			Services.SetComboValue(m_Presenter.PlcComConfig.UnitID, this.cmbUnitID);
			fillPlcName();
			fillPlcNameCheckbox();

			m_IgnoreEvents = false;
		}

		private void prvInitGUI()
		{
			Services.FillEthProtocolCombo(this.cmbProtocol);

			Services.FillTimeoutCombo(this.cmbTimeout);
			Services.FillRetriesCombo(this.cmbRetries);
			Services.FillUnitIDCombo(this.cmbUnitID);

			// The PLC-name label and text box are enabled only while the require checkbox is
			// checked.
			this.lblPlcName.Enabled = this.chkRequirePlcName.Checked;
			this.txtPlcName.Enabled = this.chkRequirePlcName.Checked;
		}

		private void fillPlcName()
		{
			this.txtPlcName.Text = m_Presenter.PlcComConfig.PlcName;
		}

		private void fillPlcNameCheckbox()
		{
			this.chkRequirePlcName.Checked = m_Presenter.PlcComConfig.RequirePlcName;
			this.chkForceJazz.Checked = m_Presenter.PlcComConfig.ForceJazz;
			// Repeats the enabling done in chkRequirePlcName_CheckedChanged, because that handler
			// returns early while m_IgnoreEvents is set.
			this.lblPlcName.Enabled = this.chkRequirePlcName.Checked;
			this.txtPlcName.Enabled = this.chkRequirePlcName.Checked;
		}

		#endregion


		#region controls' event handlers *************************************************

		/// <summary>
		/// Every combo item must be a ComboItem&lt;int&gt;, or the cast throws.
		/// </summary>
		private void cmbRetries_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents) return;
			ValueChangedEventArgs<int> eArgs = new ValueChangedEventArgs<int>(((ComboItem<int>)cmbRetries.SelectedItem).Value);
			this.prvRetriesChangedEvent(sender, eArgs);
		}

		private void cmbTimeout_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents) return;
			ValueChangedEventArgs<int> eArgs = new ValueChangedEventArgs<int>(((ComboItem<int>)cmbTimeout.SelectedItem).Value);
			this.prvRaiseTimeoutChangedEvent(sender, eArgs);
		}

		private void prvRaiseTimeoutChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_IgnoreEvents) return;
			if (this.TimeoutChanged != null)
				this.TimeoutChanged(sender, e);
		}

		private void prvRetriesChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_IgnoreEvents) return;
			if (this.RetriesChanged != null)
				RetriesChanged(sender, e);
		}

		private void prvRaiseIpChangedEvent(object sender, ValueChangedEventArgs<string> e)
		{
			if (m_IgnoreEvents) return;
			if (this.IpAddressChanged != null)
				this.IpAddressChanged(sender, e);
		}

		private void prvRaiseIpAddressValidatingEvent(object sender, CancelEventArgs e)
		{
			if (this.IpAddressValidating != null)
				this.IpAddressValidating.Invoke(sender, e);
		}

		private void prvEthRemotePortChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (m_IgnoreEvents) return;
			if (this.EthRemotePortChanged != null)
				this.EthRemotePortChanged(sender, e);
		}

		private void prvEthProtocolChangedEvent(object sender, ValueChangedEventArgs<EthProtocol> e)
		{
			if (m_IgnoreEvents) return;
			if (this.EthernetProtocolChanged != null)
				this.EthernetProtocolChanged(sender, e);
		}

		private void cmbUnitID_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents) return;
			ValueChangedEventArgs<int> eArgs = new ValueChangedEventArgs<int>(((ComboItem<int>)cmbUnitID.SelectedItem).Value);
			this.prvRaiseUnitIdChangedEvent(sender, eArgs);
		}

		/// <summary>
		/// Has no m_IgnoreEvents check of its own and relies on the caller's.
		/// </summary>
		private void prvRaiseUnitIdChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (this.UnitIdChanged != null)
				UnitIdChanged(sender, e);
		}

		/// <summary>
		/// Only 1 to 65535 is kept; empty text, "0", "70000" or "abc" reverts to the stored
		/// RemotePort. e.Cancel is never set, so focus moves on and Validated always follows.
		/// </summary>
		private void txtEthPort_Validating(object sender, CancelEventArgs e)
		{
			if (m_IgnoreEvents) return;
			ushort uPort;
			if (!ushort.TryParse(((TextBox)sender).Text, out uPort) || (uPort == 0))
				((TextBox)sender).Text = ((Ethernet)m_Presenter.PlcComConfig.Channel).RemotePort.ToString();
		}

		private void txtEthPort_Validated(object sender, EventArgs e)
		{
			if (m_IgnoreEvents) return;
			// Parse relies on Validating having left valid ushort text in the box.
			ushort uPort = ushort.Parse(((TextBox)sender).Text);
			this.prvRaiseEthRemotePortChangedEvent(new ValueChangedEventArgs<int>(uPort));
		}

		private void prvRaiseEthRemotePortChangedEvent(ValueChangedEventArgs<int> e)
		{
			if (this.EthRemotePortChanged != null)
				this.EthRemotePortChanged(this, e);
		}

		/// <summary>
		/// Unlike the other combo handlers, this one has no m_IgnoreEvents check, so the selection
		/// made in SetSettingsToGUI also raises EthernetProtocolChanged.
		/// </summary>
		private void cboEthProtocol_SelectedIndexChanged(object sender, EventArgs e)
		{
			ValueChangedEventArgs<EthProtocol> eArgs = new ValueChangedEventArgs<EthProtocol>(((ComboItem<EthProtocol>)cmbProtocol.SelectedItem).Value);
			this.prvRaiseEthProtocolChangedEvent(eArgs);
		}

		private void prvRaiseEthProtocolChangedEvent(ValueChangedEventArgs<EthProtocol> e)
		{
			if (this.EthernetProtocolChanged != null)
				this.EthernetProtocolChanged(this, e);
		}

		private void prvRaiseIpAddressChangedEvent(ValueChangedEventArgs<string> e)
		{
			if (this.IpAddressChanged != null)
				this.IpAddressChanged(this, e);
		}

		/// <summary>
		/// Clears any error shown by errBlink and publishes the editor text. WinForms skips this
		/// handler if a validating subscriber set Cancel.
		/// </summary>
		private void ipAddrEditor_Validated(object sender, EventArgs e)
		{
			this.errBlink.Clear();
			this.prvRaiseIpAddressChangedEvent(new ValueChangedEventArgs<string>(this.ipTarget.Text));
		}

		/// <summary>
		/// The control does no address checking itself; any check is left to IpAddressValidating
		/// subscribers through e.Cancel.
		/// </summary>
		private void ipAddrEditor_Validating(object sender, CancelEventArgs e)
		{
			if (this.IpAddressValidating != null)
				this.IpAddressValidating(sender, e);
		}

		/// <summary>
		/// Writes into the config directly, with no typed event, then flags the config as dirty
		/// with null sender and args.
		/// </summary>
		private void txtPlcName_TextChanged(object sender, System.EventArgs e)
		{
			if (m_IgnoreEvents) return;
			m_Presenter.PlcComConfig.PlcName = this.txtPlcName.Text;
			if (OnSetAsDirty != null) OnSetAsDirty(null, null);
		}

		/// <summary>
		/// Stores the flag and keeps the PLC-name label and text box enabled to match it.
		/// </summary>
		private void chkRequirePlcName_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_IgnoreEvents) return;
			m_Presenter.PlcComConfig.RequirePlcName = this.chkRequirePlcName.Checked;
			this.lblPlcName.Enabled = this.chkRequirePlcName.Checked;
			this.txtPlcName.Enabled = this.chkRequirePlcName.Checked;
			if (this.OnSetAsDirty != null)  OnSetAsDirty(null, null);
		}

		private void chkForceJazz_CheckedChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents) return;
			m_Presenter.PlcComConfig.ForceJazz = chkForceJazz.Checked;
			if (OnSetAsDirty != null) OnSetAsDirty(null, null);
		}


		/// <summary>
		/// Relays the presenter's dirty signal with null sender and args, the same way as this
		/// control's own edits.
		/// </summary>
		private void m_Presenter_OnSetAsDirty(object sender, EventArgs e)
		{
			if (this.OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}

		#endregion


		#region public methods ***********************************************************

		/// <summary>
		/// Returns the presenter's PlcComConfig, which holds both presenter-applied values and the
		/// direct PLC-name and Jazz writes.
		/// </summary>
		public PlcComConfig GetPlcComConfig()
		{
			return m_Presenter.PlcComConfig;
		}

		/// <summary>
		/// true checks and locks the checkbox; setting Checked runs its handler, which stores
		/// RequirePlcName and raises dirty. false only unlocks it and leaves the checked state as
		/// it is.
		/// </summary>
		public void ForcePlcName(bool value)
		{
			if (value)
			{
				this.chkRequirePlcName.Checked = true;
				this.chkRequirePlcName.Enabled = false;
			}
			else
			{
				this.chkRequirePlcName.Enabled = true;
			}
		}

		public void SetCheckConnectionEnableState(bool enable)
		{
			btnCheckConnection.Enabled = enable;
		}

		public event EventHandler OnSetAsDirty;
		public event EventHandler OnCheckConnection;

		/// <summary>
		/// Raised with null sender and args; the connection check runs wherever this event is
		/// handled.
		/// </summary>
		private void btnCheckConnection_Click(object sender, EventArgs e)
		{
			if (OnCheckConnection!=null)
				OnCheckConnection(null,null);
		}

		#endregion

		#region private fields ***********************************************************

		private EthernetPresenter m_Presenter;
		/// <summary>
		/// Set only while SetSettingsToGUI fills controls, so that handlers skip writes and events.
		/// </summary>
		private bool m_IgnoreEvents;
		/// <summary>
		/// true while the host-name box is the visible target field.
		/// </summary>
		private bool hostNameActive;
		/// <summary>
		/// Animation phase: false while the outgoing field slides left, true while the incoming
		/// field slides back in.
		/// </summary>
		private bool ipHostFieldReopening;

		/// <summary>
		/// The button stays disabled until the animation finishes, so a second toggle cannot start
		/// mid-slide.
		/// </summary>
		private void btnToggleIPHostName_Click(object sender, EventArgs e)
		{
			hostNameActive = !hostNameActive;

			if (hostNameActive)
			{
				this.txtHostName.Enabled = true;
				txtHostName.Focus();
			}
			else
			{
				this.ipTarget.Enabled = true;
				ipTarget.Focus();
			}

			btnToggleIPHostName.Enabled = false;
			ipHostFieldReopening = false;
			timerAnimation.Start();
		}

		/// <summary>
		/// Moves 10 px every 10 ms tick. With a 100 px field, the outgoing one reaches Right 0
		/// after 10 ticks, is disabled and parked at -Width, and the label switches; the incoming
		/// one starts from -100 and reaches Left 0 after 10 more ticks, where it is clamped and the
		/// timer stops.
		/// </summary>
		private void timerAnimation_Tick(object sender, EventArgs e)
		{
			if (!ipHostFieldReopening)
			{
				if (hostNameActive)
				{
					ipTarget.Left -= 10;

					if (ipTarget.Right <= 0)
					{
						ipTarget.Enabled = false;
						ipTarget.Left = -ipTarget.Width;
						ipHostFieldReopening = true;
						lblTargetIP.Text = "Host:";
						return;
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
						return;
					}
				}

			}
			else
			{
				if (hostNameActive)
				{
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
		/// Any text, empty included, is published, because the host-name Validating handler does
		/// nothing.
		/// </summary>
		private void txtHostName_Validated(object sender, EventArgs e)
		{
			if (m_IgnoreEvents) return;
			
			if (HostNameChanged != null)
				HostNameChanged(this, new ValueChangedEventArgs<string>(txtHostName.Text));
		}

		private void txtHostName_Validating(object sender, CancelEventArgs e)
		{
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components holds the error provider, timer and tooltip, so disposing it releases
			// them.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion



		#region Windows Forms Designer generated code ****************************************

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.GroupBox groupBox4;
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

		private IPAddressControl ipTarget;
		private System.Windows.Forms.ErrorProvider errBlink;
		private System.Windows.Forms.Button btnCheckConnection;
		/// <summary>
		/// This 100-px panel clips its children, so a field moved to a negative Left is hidden.
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnToggleIPHostName;
		private System.Windows.Forms.Timer timerAnimation;
		private System.Windows.Forms.TextBox txtHostName;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.TextBox txtPlcName;
		private System.Windows.Forms.Label lblPlcName;
		private System.Windows.Forms.GroupBox jazzGroupBox;
		private System.Windows.Forms.CheckBox chkForceJazz;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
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
			this.txtPlcName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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
			this.lblPlcName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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
			this.ipTarget.Validating += new System.ComponentModel.CancelEventHandler(this.ipAddrEditor_Validating);
			this.ipTarget.Validated += new System.EventHandler(this.ipAddrEditor_Validated);
			// 
			// txtHostName
			// 
			this.txtHostName.Location = new System.Drawing.Point(-100, 0);
			this.txtHostName.Name = "txtHostName";
			this.txtHostName.Size = new System.Drawing.Size(100, 20);
			this.txtHostName.TabIndex = 16;
			this.txtHostName.Validating += new System.ComponentModel.CancelEventHandler(this.txtHostName_Validating);
			this.txtHostName.Validated += new System.EventHandler(this.txtHostName_Validated);
			// 
			// txtTargetPort
			// 
			this.txtTargetPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.txtTargetPort.BackColor = System.Drawing.SystemColors.Window;
			this.txtTargetPort.ForeColor = System.Drawing.SystemColors.WindowText;
			this.txtTargetPort.Location = new System.Drawing.Point(316, 16);
			this.txtTargetPort.Name = "txtTargetPort";
			this.txtTargetPort.Size = new System.Drawing.Size(100, 20);
			this.txtTargetPort.TabIndex = 1;
			this.txtTargetPort.Validating += new System.ComponentModel.CancelEventHandler(this.txtEthPort_Validating);
			this.txtTargetPort.Validated += new System.EventHandler(this.txtEthPort_Validated);
			// 
			// cmbTimeout
			// 
			this.cmbTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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
			this.lblTimeout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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
			this.lblTargetPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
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
	}



}
