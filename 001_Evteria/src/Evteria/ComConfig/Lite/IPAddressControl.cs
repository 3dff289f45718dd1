using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Evteria.ComConfig.Lite.Properties;

namespace Evteria.ComConfig.Lite
{
	/// <summary>
	/// Dotted-quad entry: four number fields with the separator painted between them. Text reads and writes the whole
	/// address ("..." when blank); checking the numbers is left to Validating subscribers.
	/// </summary>
	[Designer(typeof(IPAddressControlDesigner))]
	internal class IPAddressControl : UserControl
	{
		private const int FieldCount = 4;

		private readonly FieldControl[] m_Fields = new FieldControl[FieldCount];
		private readonly Rectangle[] m_Separators = new Rectangle[FieldCount - 1];
		private bool m_AutoHeight = true;
		private bool m_AllowInternalTab;

		public IPAddressControl()
		{
			SuspendLayout();
			for (int i = 0; i < FieldCount; i++)
			{
				m_Fields[i] = new FieldControl(i);
				m_Fields[i].CedeFocus += field_CedeFocus;
				m_Fields[i].FieldChanged += field_FieldChanged;
				Controls.Add(m_Fields[i]);
			}
			AllowInternalTab = false;
			BackColor = SystemColors.Window;
			ResumeLayout(false);
		}

		/// <summary>
		/// With internal tabbing, Tab moves from field to field; without, Tab leaves the control.
		/// </summary>
		public bool AllowInternalTab
		{
			get { return m_AllowInternalTab; }
			set
			{
				m_AllowInternalTab = value;
				foreach (FieldControl fieldControl in m_Fields)
					fieldControl.TabStop = value;
			}
		}

		/// <summary>
		/// When set, the height follows the font and the user cannot change it.
		/// </summary>
		public bool AutoHeight
		{
			get { return m_AutoHeight; }
			set
			{
				m_AutoHeight = value;
				if (value)
					Height = 0;
			}
		}

		public bool ReadOnly
		{
			get { return m_Fields[0].ReadOnly; }
			set
			{
				foreach (FieldControl fieldControl in m_Fields)
					fieldControl.ReadOnly = value;
			}
		}

		/// <summary>
		/// Distance from the control's top to the text baseline, for the designer's snap line.
		/// </summary>
		public int Baseline
		{
			get
			{
				FontFamily family = Font.FontFamily;
				float ascent = Font.GetHeight() * family.GetCellAscent(Font.Style) / family.GetLineSpacing(Font.Style);
				return (Height - ClientSize.Height) / 2 + m_Fields[0].Top + (int)ascent;
			}
		}

		[Browsable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return string.Join(Resources.FieldSeparator, m_Fields.Select(fieldControl => fieldControl.Text)); }
			set
			{
				string[] parts = (value ?? "").Split(new[] { Resources.FieldSeparator }, StringSplitOptions.None);
				for (int i = 0; i < FieldCount; i++)
					m_Fields[i].Text = i < parts.Length ? parts[i].Trim() : "";
			}
		}

		private int borderSize
		{
			get
			{
				switch (BorderStyle)
				{
					case BorderStyle.Fixed3D: return SystemInformation.Border3DSize.Height;
					case BorderStyle.FixedSingle: return SystemInformation.BorderSize.Height;
					default: return 0;
				}
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (m_AutoHeight)
				height = Math.Max(m_Fields[0].PreferredHeight + 2 * borderSize, MinimumSize.Height);
			base.SetBoundsCore(x, y, width, height, specified);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			if (m_AutoHeight)
				Height = 0;
		}

		/// <summary>
		/// Each field is as wide as FieldMeasureText (narrower where the row would not fit), each
		/// separator as FieldSeparator; the row is centred in the client area.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int fieldWidth = TextRenderer.MeasureText(Resources.FieldMeasureText, Font, Size.Empty, TextFormatFlags.NoPadding).Width + 2;
			int separatorWidth = TextRenderer.MeasureText(Resources.FieldSeparator, Font, Size.Empty, TextFormatFlags.NoPadding).Width + 2;
			fieldWidth = Math.Min(fieldWidth, (ClientSize.Width - (FieldCount - 1) * separatorWidth) / FieldCount);
			int fieldHeight = m_Fields[0].PreferredHeight;
			int x = Math.Max(0, (ClientSize.Width - FieldCount * fieldWidth - (FieldCount - 1) * separatorWidth) / 2);
			int y = Math.Max(0, (ClientSize.Height - fieldHeight) / 2);
			for (int i = 0; i < FieldCount; i++)
			{
				m_Fields[i].SetBounds(x, y, fieldWidth, fieldHeight);
				x += fieldWidth;
				if (i < FieldCount - 1)
				{
					m_Separators[i] = new Rectangle(x, y, separatorWidth, fieldHeight);
					x += separatorWidth;
				}
			}
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			foreach (Rectangle separator in m_Separators)
				TextRenderer.DrawText(e.Graphics, Resources.FieldSeparator, Font, separator, Enabled ? ForeColor : SystemColors.GrayText,
					TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPadding);
		}

		/// <summary>
		/// Focus given to the control goes on to its first field.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			m_Fields[0].Focus();
		}

		private void field_FieldChanged(object sender, FieldChangedEventArgs e)
		{
			OnTextChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Moves the caret into the neighbouring field the way the args ask.
		/// </summary>
		private void field_CedeFocus(object sender, CedeFocusEventArgs e)
		{
			int index = e.FieldIndex + (e.Direction == Direction.Forward ? 1 : -1);
			if (index < 0 || index >= FieldCount)
				return;

			FieldControl field = m_Fields[index];
			field.Focus();
			switch (e.Action)
			{
				case Action.Home:
					field.Select(0, 0);
					break;
				case Action.End:
					field.Select(field.TextLength, 0);
					break;
				case Action.Trim:
					if (field.TextLength > 0)
						field.Text = field.Text.Substring(0, field.TextLength - 1);
					field.Select(field.TextLength, 0);
					break;
			}
			if (e.Selection == Selection.All)
				field.SelectAll();
		}

		/// <summary>
		/// One number of the address: digits only, at most three. It hands focus on when it is
		/// full, on the separator key, and when the caret is pushed past either end.
		/// </summary>
		private class FieldControl : TextBox
		{
			private readonly int m_FieldIndex;

			public event EventHandler<CedeFocusEventArgs> CedeFocus;
			public event EventHandler<FieldChangedEventArgs> FieldChanged;

			public FieldControl(int fieldIndex)
			{
				m_FieldIndex = fieldIndex;
				BorderStyle = BorderStyle.None;
				MaxLength = 3;
				TextAlign = HorizontalAlignment.Center;
			}

			private void cedeFocus(Direction direction, Action action, Selection selection)
			{
				if (CedeFocus != null)
					CedeFocus(this, new CedeFocusEventArgs { FieldIndex = m_FieldIndex, Direction = direction, Action = action, Selection = selection });
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				base.OnKeyDown(e);
				bool atStart = SelectionStart == 0 && SelectionLength == 0;
				if (e.KeyCode == Keys.Left && atStart)
					cedeFocus(Direction.Reverse, Action.End, Selection.None);
				else if (e.KeyCode == Keys.Back && atStart)
					cedeFocus(Direction.Reverse, Action.Trim, Selection.None);
				else if (e.KeyCode == Keys.Right && SelectionStart == TextLength && SelectionLength == 0)
					cedeFocus(Direction.Forward, Action.Home, Selection.None);
			}

			protected override void OnKeyPress(KeyPressEventArgs e)
			{
				if (e.KeyChar.ToString() == Resources.FieldSeparator || e.KeyChar == ' ')
				{
					e.Handled = true;
					if (TextLength > 0 && SelectionLength == 0)
						cedeFocus(Direction.Forward, Action.None, Selection.All);
				}
				else if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
					e.Handled = true;
				base.OnKeyPress(e);
			}

			protected override void OnTextChanged(EventArgs e)
			{
				base.OnTextChanged(e);
				if (FieldChanged != null)
					FieldChanged(this, new FieldChangedEventArgs { FieldIndex = m_FieldIndex, Text = Text });
				// A full field passes on to the next one as the user types the last digit.
				if (Focused && TextLength == MaxLength && SelectionStart == TextLength)
					cedeFocus(Direction.Forward, Action.None, Selection.All);
			}
		}
	}
}
