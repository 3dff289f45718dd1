/*
 * Edits the serial settings, unit ID and PLC-name options of one PlcComConfig. The constructor
 * builds the controls, creates a SerialPresenter over this view and the config, fills each combo
 * with typed ComboItem entries, and then copies the config into the controls. Combo changes go out
 * as typed ValueChanged events. The PLC-name text box and checkbox write straight to the config
 * instead. Both paths end in OnSetAsDirty. m_IgnoreEvents keeps programmatic fills from counting
 * as user edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Evteria.ComDriver;
using Evteria.ComConfig.Lite.Globals;
using Evteria.ComConfig.Lite.Presenters;

namespace Evteria.ComConfig.Lite
{
	/// <summary>
	/// UI for Serial Communications. Edits the Serial channel of the given PlcComConfig in place.
	/// </summary>
	internal class SerialView : UserControl, ISerialView, IChannelView
	{
		#region Field
		/// <summary>
		/// Holds the config being edited, which GetPlcComConfig returns.
		/// </summary>
		SerialPresenter m_Presenter;
		/// <summary>
		/// True only while SetSettingsToGUI runs.
		/// </summary>
		bool m_IgnoreEvents = false;
		#endregion

		#region Designer Fields
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private GroupBox groupBox4;
		private ComboBox cmbPort;
		private ComboBox cmbBaudRate;
		private ComboBox cmbRetries;
		private ComboBox cmbTimeout;
		private ComboBox cmbDataBits;
		private ComboBox cmbParity;
		private ComboBox cmbStopBits;
		private ComboBox cmbUnitID;
		private CheckBox chkRequirePlcName;
		private Label lblPlcName;
		private TextBox txtPlcName;
		private Button btnCheckConnection;
		#endregion

		#region Events

		/// <summary>
		/// Raised with a null sender and null args. Listeners learn only that something changed.
		/// </summary>
		public event EventHandler OnSetAsDirty;
		public event EventHandler OnCheckConnection;
		public event ValueChangedEventHandler<SerialPortNames> PortNameChanged;
		public event ValueChangedEventHandler<BaudRate> BaudRateChanged;
		public event ValueChangedEventHandler<DataBits> DataBitsChanged;
		public event ValueChangedEventHandler<Parity> ParityChanged;
		public event ValueChangedEventHandler<StopBits> StopBitsChanged;
		public event ValueChangedEventHandler<int> RetriesChanged;
		public event ValueChangedEventHandler<int> TimeoutChanged;
		public event ValueChangedEventHandler<int> UnitIdChanged;

		#endregion

		#region Constructor

		/// <summary>
		/// The combos are filled first so that SetSettingsToGUI can select the stored values.
		/// </summary>
		public SerialView(PlcComConfig plcComConfig)
		{
			// The controls must exist before the presenter is built around this view and before
			// prvInitGUI fills them.
			InitializeComponent();
			m_Presenter = new SerialPresenter(this, plcComConfig);
			m_Presenter.OnSetAsDirty += new EventHandler(m_Presenter_OnSetAsDirty);
			prvInitGUI();
			SetSettingsToGUI();
		}

		#endregion

		#region Public Methods

		public void SetSettingsToGUI()
		{
			// Filling the controls raises their change events; the handlers skip them meanwhile.
			m_IgnoreEvents = true;

			// Assumes the config's channel is a Serial. Any other channel type throws
			// InvalidCastException here.
			Serial serial = (Serial)m_Presenter.PlcComConfig.Channel;
			Services.SetComboValue(serial.PortName, cmbPort);
			Services.SetComboValue(serial.BaudRate, cmbBaudRate);
			Services.SetComboValue(serial.Retry, cmbRetries);
			Services.SetComboValue(serial.TimeOut, cmbTimeout);
			Services.SetComboValue(serial.DataBits, cmbDataBits);
			Services.SetComboValue(serial.Parity, cmbParity);
			Services.SetComboValue(serial.StopBits, cmbStopBits);
			// The unit ID and PLC-name options belong to the config itself, not to its channel.
			Services.SetComboValue(m_Presenter.PlcComConfig.UnitID, cmbUnitID);
			txtPlcName.Text = m_Presenter.PlcComConfig.PlcName;
			// CheckedChanged is skipped here, so the name fields are enabled explicitly.
			chkRequirePlcName.Checked = m_Presenter.PlcComConfig.RequirePlcName;
			lblPlcName.Enabled = txtPlcName.Enabled = chkRequirePlcName.Checked;

			m_IgnoreEvents = false;
		}

		#endregion

		#region Private Methods

		private void prvInitGUI()
		{
			// Port and parity entries show the enum member name. Baud rate and data bits show the
			// underlying number, so a member whose value is 9600 is listed as "9600".
			fillCombo(cmbPort, Enum.GetValues(typeof(SerialPortNames)).Cast<SerialPortNames>(), value => value.ToString());
			fillCombo(cmbBaudRate, Enum.GetValues(typeof(BaudRate)).Cast<BaudRate>(), value => ((int)value).ToString());
			fillCombo(cmbDataBits, Enum.GetValues(typeof(DataBits)).Cast<DataBits>(), value => ((int)value).ToString());
			fillCombo(cmbParity, Enum.GetValues(typeof(Parity)).Cast<Parity>(), value => value.ToString());
			// A serial port cannot be opened with StopBits.None.
			fillCombo(cmbStopBits, new[] { StopBits.One, StopBits.OnePointFive, StopBits.Two }, value => value.ToString());
			// These three combos must hold ComboItem<int> entries, because raiseValueChanged reads
			// them as that type.
			Services.FillRetriesCombo(cmbRetries);
			Services.FillTimeoutCombo(cmbTimeout);
			Services.FillUnitIDCombo(cmbUnitID);

			// Handlers are attached only after filling, so building the lists raises nothing.
			// Later selections made by SetSettingsToGUI are muted by m_IgnoreEvents.
			cmbPort.SelectedIndexChanged += (sender, e) => raiseValueChanged(PortNameChanged, cmbPort);
			cmbBaudRate.SelectedIndexChanged += (sender, e) => raiseValueChanged(BaudRateChanged, cmbBaudRate);
			cmbDataBits.SelectedIndexChanged += (sender, e) => raiseValueChanged(DataBitsChanged, cmbDataBits);
			cmbParity.SelectedIndexChanged += (sender, e) => raiseValueChanged(ParityChanged, cmbParity);
			cmbStopBits.SelectedIndexChanged += (sender, e) => raiseValueChanged(StopBitsChanged, cmbStopBits);
			cmbRetries.SelectedIndexChanged += (sender, e) => raiseValueChanged(RetriesChanged, cmbRetries);
			cmbTimeout.SelectedIndexChanged += (sender, e) => raiseValueChanged(TimeoutChanged, cmbTimeout);
			cmbUnitID.SelectedIndexChanged += (sender, e) => raiseValueChanged(UnitIdChanged, cmbUnitID);
		}

		private static void fillCombo<T>(ComboBox pCombo, IEnumerable<T> pValues, Func<T, string> pText)
		{
			// Clearing first means a second call replaces the list instead of appending
			// duplicates.
			pCombo.Items.Clear();
			foreach (T value in pValues)
				pCombo.Items.Add(new ComboItem<T>(pText(value), value));
		}

		/// <summary>
		/// Reports the combo's value to the presenter, which stores it and marks a real change dirty.
		/// </summary>
		private void raiseValueChanged<T>(ValueChangedEventHandler<T> handler, ComboBox pCombo)
		{
			// Skipped during SetSettingsToGUI, and skipped when nobody has subscribed.
			if (m_IgnoreEvents || handler == null)
				return;

			// The as-cast gives null when no item is selected or the entry type differs from T.
			// The next line then throws.
			var cbi = pCombo.SelectedItem as ComboItem<T>;
			handler(this, new ValueChangedEventArgs<T>(cbi.Value));
		}

		void txtPlcName_TextChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// Writes straight to the config without a comparison, so every keystroke marks the
			// view dirty.
			m_Presenter.PlcComConfig.PlcName = txtPlcName.Text;
			m_Presenter_OnSetAsDirty(null, null);
		}

		void chkRequirePlcName_CheckedChanged(object sender, EventArgs e)
		{
			if (m_IgnoreEvents)
				return;

			// The label and text box follow the checkbox, so the name can be edited only while a
			// name is required.
			m_Presenter.PlcComConfig.RequirePlcName = chkRequirePlcName.Checked;
			lblPlcName.Enabled = txtPlcName.Enabled = chkRequirePlcName.Checked;
			m_Presenter_OnSetAsDirty(null, null);
		}

		void m_Presenter_OnSetAsDirty(object sender, EventArgs e)
		{
			// Replaces the presenter's sender and args with null before passing the event on.
			if (OnSetAsDirty != null)
				OnSetAsDirty(null, null);
		}

		private void btnCheckConnection_Click(object sender, EventArgs e)
		{
			if (OnCheckConnection != null)
				OnCheckConnection(null, null);
		}

		#endregion

		#region IChannelView Members

		public PlcComConfig GetPlcComConfig()
		{
			// Returns the config object the presenter holds, including all edits made through this
			// view.
			return m_Presenter.PlcComConfig;
		}

		/// <summary>
		/// Checking the box stores RequirePlcName (and marks dirty unless events are ignored);
		/// the box is then locked so the user cannot clear it.
		/// </summary>
		public void ForcePlcName(bool value)
		{
			// Passing false only unlocks the box and leaves its checked state as it is.
			if (value)
			{
				chkRequirePlcName.Checked = true;
				chkRequirePlcName.Enabled = false;
			}
			else
				chkRequirePlcName.Enabled = true;
		}

		public void SetCheckConnectionEnableState(bool enable)
		{
			// FavoritesEdit turns this off, since nothing answers a connection check there.
			btnCheckConnection.Enabled = enable;
		}

		#endregion

		#region Component Designer generated code

		// The right-hand column (x past the middle) keeps to the right edge, as in EthernetView.
		private static AnchorStyles anchor(int x)
		{
			// The combos at x 316 and the label at 249 anchor right, while the column at x 6 and
			// 63 anchors left.
			return x > 200 ? AnchorStyles.Top | AnchorStyles.Right : AnchorStyles.Top | AnchorStyles.Left;
		}

		private static Label newLabel(string text, int x, int y)
		{
			// The 3-pixel drop lines the label text up with a combo placed at the same y.
			return new Label { AutoSize = true, Anchor = anchor(x), BackColor = SystemColors.Window, ForeColor = SystemColors.WindowText, Location = new Point(x, y + 3), Text = text };
		}

		private static ComboBox newCombo(string name, int x, int y)
		{
			// DropDownList allows only listed entries, so a selected item is always one of the
			// ComboItems added by fillCombo.
			return new ComboBox
			{
				Name = name, Anchor = anchor(x), BackColor = SystemColors.Window, ForeColor = SystemColors.WindowText,
				DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true, Location = new Point(x, y), Size = new Size(100, 21)
			};
		}

		private static GroupBox newGroup(string text, int height, params Control[] controls)
		{
			// Docked groups stack from the top, and the one added to the parent last lands
			// topmost. That is why InitializeComponent adds groupBox4 first and groupBox1 last.
			var groupBox = new GroupBox { BackColor = SystemColors.Window, Dock = DockStyle.Top, Size = new Size(426, height), TabStop = false, Text = text };
			groupBox.Controls.AddRange(controls);
			return groupBox;
		}

		/// <summary>
		/// Padding 5 plus group heights 77, 77, 47 and 47 give 253 pixels, so the button at y 259
		/// sits 6 pixels below the last group.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbPort = newCombo("cmbPort", 63, 16);
			this.cmbBaudRate = newCombo("cmbBaudRate", 316, 16);
			this.cmbRetries = newCombo("cmbRetries", 63, 46);
			this.cmbTimeout = newCombo("cmbTimeout", 316, 46);
			this.cmbDataBits = newCombo("cmbDataBits", 63, 16);
			this.cmbParity = newCombo("cmbParity", 316, 16);
			this.cmbStopBits = newCombo("cmbStopBits", 63, 46);
			this.cmbUnitID = newCombo("cmbUnitID", 63, 16);
			this.chkRequirePlcName = new CheckBox { AutoSize = true, BackColor = SystemColors.Window, Location = new Point(9, 19), Name = "chkRequirePlcName", Text = "Require PLC Name" };
			this.lblPlcName = newLabel("PLC Name:", 249, 17);
			this.txtPlcName = new TextBox { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(316, 17), Name = "txtPlcName", Size = new Size(100, 20) };
			this.btnCheckConnection = new Button { Location = new Point(153, 259), Name = "btnCheckConnection", Size = new Size(120, 23), Text = "Check Connection", UseVisualStyleBackColor = true };
			this.SuspendLayout();

			this.groupBox1 = newGroup("Serial", 77, newLabel("Port:", 6, 16), cmbPort, newLabel("Baud Rate:", 249, 16), cmbBaudRate,
				newLabel("Retries:", 6, 46), cmbRetries, newLabel("Timeout:", 249, 46), cmbTimeout);
			this.groupBox2 = newGroup("Serial - Advanced", 77, newLabel("Data Bits:", 6, 16), cmbDataBits, newLabel("Parity:", 249, 16), cmbParity,
				newLabel("Stop Bits:", 6, 46), cmbStopBits);
			this.groupBox3 = newGroup("Network ID", 47, newLabel("Unit ID:", 6, 16), cmbUnitID);
			this.groupBox4 = newGroup("PLC Name", 47, chkRequirePlcName, lblPlcName, txtPlcName);
			this.txtPlcName.TextChanged += new EventHandler(this.txtPlcName_TextChanged);
			this.chkRequirePlcName.CheckedChanged += new EventHandler(this.chkRequirePlcName_CheckedChanged);
			this.btnCheckConnection.Click += new EventHandler(this.btnCheckConnection_Click);

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.Controls.Add(this.btnCheckConnection);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "SerialView";
			this.Padding = new Padding(0, 5, 0, 0);
			this.Size = new Size(426, 307);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
