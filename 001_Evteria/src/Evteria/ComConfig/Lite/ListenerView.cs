/*
 * A WinForms control for editing a listening Ethernet channel: local port, retries, timeout and a
 * unit ID, all read from the PlcComConfig held by a ListenerPresenter the control creates.
 * SetSettingsToGUI copies the model into the controls with m_IgnoreEvents set, so those writes are
 * not taken for user edits. User edits to port, retries and timeout go out as ValueChanged events
 * for subscribers. A unit ID choice is written into the config directly and reported through
 * OnSetAsDirty, which also relays the presenter's own dirty notice.
 */
using System;
using Evteria.ComDriver;
using Evteria.ComConfig.Lite.Globals;
using Evteria.ComConfig.Lite.Presenters;
using System.Windows.Forms;

namespace Evteria.ComConfig.Lite
{
	public class FieldChangedEventArgs : EventArgs
	{
		private int _fieldIndex;
		private string _text;

		public int FieldIndex
		{
			get { return _fieldIndex; }
			set { _fieldIndex = value; }
		}
        public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
	}
	class ListenerView : UserControl, IListenerView, IChannelView
	{
		#region Designer

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtLocalPort;
		private System.Windows.Forms.Label lblLocalPort;
		private System.Windows.Forms.ComboBox cmbTimeout;
		private System.Windows.Forms.ComboBox cmbRetries;
		private System.Windows.Forms.Label lblTimeout;
		private System.Windows.Forms.Label lblRetries;
		private System.Windows.Forms.Button btnCheckConnection;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label lblUnitID;
		private System.Windows.Forms.ComboBox cmbUnitID;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtLocalPort = new System.Windows.Forms.TextBox();
			this.lblLocalPort = new System.Windows.Forms.Label();
			this.cmbTimeout = new System.Windows.Forms.ComboBox();
			this.cmbRetries = new System.Windows.Forms.ComboBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.lblRetries = new System.Windows.Forms.Label();
			this.btnCheckConnection = new System.Windows.Forms.Button();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.lblUnitID = new System.Windows.Forms.Label();
			this.cmbUnitID = new System.Windows.Forms.ComboBox();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.BackColor = System.Drawing.SystemColors.Window;
			this.groupBox1.Controls.Add(this.txtLocalPort);
			this.groupBox1.Controls.Add(this.lblLocalPort);
			this.groupBox1.Controls.Add(this.cmbTimeout);
			this.groupBox1.Controls.Add(this.cmbRetries);
			this.groupBox1.Controls.Add(this.lblTimeout);
			this.groupBox1.Controls.Add(this.lblRetries);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.ForeColor = System.Drawing.SystemColors.WindowText;
			this.groupBox1.Location = new System.Drawing.Point(0, 5);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(426, 77);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Ethernet (Listen)";
			// 
			// txtLocalPort
			// 
			this.txtLocalPort.BackColor = System.Drawing.SystemColors.Window;
			this.txtLocalPort.ForeColor = System.Drawing.SystemColors.WindowText;
			this.txtLocalPort.Location = new System.Drawing.Point(63, 16);
			this.txtLocalPort.Name = "txtLocalPort";
			this.txtLocalPort.Size = new System.Drawing.Size(100, 20);
			this.txtLocalPort.TabIndex = 0;
			this.txtLocalPort.Validated += new System.EventHandler(this.txtEthPort_Validated);
			this.txtLocalPort.Validating += new System.ComponentModel.CancelEventHandler(this.txtEthPort_Validating);
			// 
			// lblLocalPort
			// 
			this.lblLocalPort.AutoSize = true;
			this.lblLocalPort.BackColor = System.Drawing.SystemColors.Window;
			this.lblLocalPort.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblLocalPort.Location = new System.Drawing.Point(6, 19);
			this.lblLocalPort.Name = "lblLocalPort";
			this.lblLocalPort.Size = new System.Drawing.Size(58, 13);
			this.lblLocalPort.TabIndex = 17;
			this.lblLocalPort.Text = "Local Port:";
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
			this.cmbTimeout.TabIndex = 2;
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
			this.cmbRetries.TabIndex = 1;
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
			// btnCheckConnection
			// 
			this.btnCheckConnection.Location = new System.Drawing.Point(153, 135);
			this.btnCheckConnection.Name = "btnCheckConnection";
			this.btnCheckConnection.Size = new System.Drawing.Size(120, 23);
			this.btnCheckConnection.TabIndex = 7;
			this.btnCheckConnection.Text = "Check Connection";
			this.btnCheckConnection.UseVisualStyleBackColor = true;
			this.btnCheckConnection.Click += new System.EventHandler(this.btnCheckConnection_Click);
			// 
			// groupBox3
			// 
			this.groupBox3.BackColor = System.Drawing.SystemColors.Window;
			this.groupBox3.Controls.Add(this.lblUnitID);
			this.groupBox3.Controls.Add(this.cmbUnitID);
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox3.Location = new System.Drawing.Point(0, 82);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(426, 47);
			this.groupBox3.TabIndex = 11;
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
			// ListenerView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.btnCheckConnection);
			this.Controls.Add(this.groupBox1);
			this.Name = "ListenerView";
			this.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.Size = new System.Drawing.Size(426, 251);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#region IListenerView Members

		public event EventHandler OnSetAsDirty;

		public event EventHandler OnCheckConnection;

		ListenerPresenter m_Presenter;

		/// <summary>
		/// True only while SetSettingsToGUI writes model values into the controls, so the port,
		/// retries and timeout handlers skip those programmatic changes.
		/// </summary>
		bool m_IgnoreEvents;

		public event ValueChangedEventHandler<int> TimeoutChanged;

		public event ValueChangedEventHandler<int> RetriesChanged;

		public event ValueChangedEventHandler<int> EthLocalPortChanged;

		public event EventHandler Loading;

		/// <summary>
		/// Casts the presenter's channel to EthernetListener, so the config must hold that channel
		/// type before this runs; the unit ID combo is not refreshed here.
		/// </summary>
		public void SetSettingsToGUI()
		{
			m_IgnoreEvents = true;

			txtLocalPort.Text = (m_Presenter.PlcComConfig.Channel as EthernetListener).LocalPort.ToString();
			Evteria.ComConfig.Lite.Globals.Services.SetComboValue((m_Presenter.PlcComConfig.Channel as EthernetListener).TimeOut, cmbTimeout);
			Evteria.ComConfig.Lite.Globals.Services.SetComboValue((m_Presenter.PlcComConfig.Channel as EthernetListener).Retry, cmbRetries);

			m_IgnoreEvents = false;
		}
		
		#endregion

		#region Constructor

		/// <summary>
		/// Controls must exist before the presenter is created, and the presenter must exist before
		/// fillUnitIDCombo and SetSettingsToGUI read its PlcComConfig.
		/// </summary>
		public ListenerView()
		{
			InitializeComponent();
			m_Presenter = new ListenerPresenter(this);
			m_Presenter.OnSetAsDirty += m_Presenter_OnSetAsDirty;
			prvInitGUI();
			SetSettingsToGUI();
		}

		public ListenerView(PlcComConfig plcComConfig)
		{
			InitializeComponent();
			m_Presenter = new ListenerPresenter(this, plcComConfig);
			m_Presenter.OnSetAsDirty += m_Presenter_OnSetAsDirty;
			prvInitGUI();
			SetSettingsToGUI();
		}

		#endregion

		#region GUI Init

		private void prvInitGUI()
		{
			Evteria.ComConfig.Lite.Globals.Services.FillTimeoutCombo(cmbTimeout);
			Evteria.ComConfig.Lite.Globals.Services.FillRetriesCombo(cmbRetries);
			fillUnitIDCombo();
		}

		#endregion

		#region Combobox Events

		private void cmbRetries_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			ComboItem<int> item = cmbRetries.SelectedItem as ComboItem<int>;
			ValueChangedEventArgs<int> args = new ValueChangedEventArgs<int>(item.Value);
			prvRetriesChangedEvent(sender, args);
		}

		private void cmbTimeout_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			ComboItem<int> item = cmbTimeout.SelectedItem as ComboItem<int>;
			ValueChangedEventArgs<int> args = new ValueChangedEventArgs<int>(item.Value);
			prvRaiseTimeoutChangedEvent(sender, args);
		}

		#endregion

		#region TextBox Events

		/// <summary>
		/// Text that is not a ushort (0 to 65535), e.g. "70000" or "abc", is replaced by the port
		/// stored in the config instead of cancelling, so focus can still leave.
		/// </summary>
		private void txtEthPort_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			ushort val;
			bool res = ushort.TryParse((sender as TextBox).Text, out val);

			if (!res)
				(sender as TextBox).Text = (m_Presenter.PlcComConfig.Channel as EthernetListener).LocalPort.ToString();
		}

		/// <summary>
		/// Validating has already replaced unparsable text, so Parse succeeds here; the event is
		/// raised even when the port did not change.
		/// </summary>
		private void txtEthPort_Validated(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			ushort val = ushort.Parse((sender as TextBox).Text);

			prvRaiseEthPortChangedEvent(new ValueChangedEventArgs<int>(val));
		}

		#endregion

		#region Events Raises

		private void prvRaiseEthPortChangedEvent(ValueChangedEventArgs<int> e)
		{
			if (EthLocalPortChanged != null)
				EthLocalPortChanged(this, e);
		}

		private void prvRaiseTimeoutChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (TimeoutChanged != null)
				TimeoutChanged(sender, e);
		}

		private void prvRetriesChangedEvent(object sender, ValueChangedEventArgs<int> e)
		{
			if (RetriesChanged != null)
				RetriesChanged(sender, e);
		}

		#endregion

		/// <summary>
		/// Relays the presenter's dirty notice to this view's subscribers with null sender and
		/// arguments.
		/// </summary>
		private void m_Presenter_OnSetAsDirty(object sender, EventArgs e)
		{
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}
		
		#region IChannelView Members
		public PlcComConfig GetPlcComConfig()
		{
			return (m_Presenter.PlcComConfig);
		}

		public void ForcePlcName(bool value)
		{
		}

		public void SetCheckConnectionEnableState(bool enable)
		{
			btnCheckConnection.Enabled = enable;
		}

		private void btnCheckConnection_Click(object sender, EventArgs e)
		{
			if (OnCheckConnection != null)
				OnCheckConnection(null, null);
		}
		#endregion

		/// <summary>
		/// This handler has no m_IgnoreEvents check; the selected index is stored as the unit ID
		/// without going through the presenter.
		/// </summary>
		private void cmbUnitID_SelectedIndexChanged(object sender, EventArgs e)
		{
			m_Presenter.PlcComConfig.UnitID = cmbUnitID.SelectedIndex;
			
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}
		
		/// <summary>
		/// Builds 128 entries whose index equals the unit ID: 0 is Direct, 1 to 63 CANbus and 64 to
		/// 127 RS485.
		/// </summary>
		private void fillUnitIDCombo()
		{
			cmbUnitID.Items.Clear();
			
			//Direct 
			cmbUnitID.Items.Add("0   (Direct)");
			
			//CANbus 
			for (int i = 1; i <= 63; i++)
			{
				// PadRight(4) aligns the suffix, e.g. 7 gives "7   (CANbus)" and 42 gives "42
				// (CANbus)".
				cmbUnitID.Items.Add(i.ToString().PadRight(4, ' ') + "(CANbus)");
			}
			
			//RS485
			for (int i = 64; i <= 127; i++)
			{
				cmbUnitID.Items.Add(i.ToString().PadRight(4, ' ') + "(RS485)");
			}
			
			// UnitID must lie in 0 to 127 or this throws; a changed selection runs
			// cmbUnitID_SelectedIndexChanged, which writes the same index back before anyone could
			// subscribe to OnSetAsDirty.
			cmbUnitID.SelectedIndex = m_Presenter.PlcComConfig.UnitID;
		}
	}
}
