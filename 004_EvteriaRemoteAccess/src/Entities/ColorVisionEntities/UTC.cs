/*
 * Renders a date/time element whose value is a count of seconds added to 1 January 1900. Draw
 * splits the record into a 90-byte table and the data, and reshapes the data for one layout.
 * redraw reads the value, picks frame and text colors from the element's active state, and draws
 * the frame. It then builds the date and time text from two format bytes and draws that text.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
	class UTC : ColorVisionEntity
	{

		#region Drawing

		public override void Draw(Bitmap p_Bitmap)
		{
			//Update Binary in case it came from a page for a different PLC - the Version number is incorrect in the XML file
			byte[] objectTable = new byte[90];
			byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
			Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
			Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

			// For this table byte value, 14 + n bytes (n is data byte 3) are dropped starting at
			// offset 2, so that later offsets line up. The first two bytes of the new array stay
			// zero rather than being copied.
			if (objectTable[2] == 28)
			{
				//Remove the excess bytes containing the color values at the end
				int numberOfInitialValueBytes = objectData[3];
				byte[] newObjectData = new byte[objectData.Length - 12 - 2 - numberOfInitialValueBytes];
				// The copy takes length minus 16 minus n bytes from offset 16 + n, which ends
				// exactly at the end of the old data.
				Array.Copy(objectData, 16 + numberOfInitialValueBytes, newObjectData, 2, newObjectData.Length - 2);
				objectData = newObjectData;
			}

			redraw(objectTable, objectData, p_Bitmap);
		}

		private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
		{
			int focusColor = objectTable[0x30];
			int markingColor = objectTable[0x46];
			int touchColor = objectTable[0x4A];
			int formatOperandDataType = objectTable[0x36];
			long value;
			int backColor = -1;

			// The format operand type decides whether the 4 bytes at 0x3A are read as unsigned
			// (the DW kinds) or signed.
			switch ((Utils.en_OperandTypes)formatOperandDataType)
			{
				case Utils.en_OperandTypes.DW:
				case Utils.en_OperandTypes.SystemDW:
				case Utils.en_OperandTypes.FastDW:
					value = BitConverter.ToUInt32(objectTable, 0x3A);
					break;
				default:
					value = BitConverter.ToInt32(objectTable, 0x3A);
					break;
			}
			int x, y;
			int characterSet = objectData[2];
			int textColor = objectTable[4];
			int address = BitConverter.ToInt32(objectData, 6);
			int width = BitConverter.ToUInt16(objectTable, 0x28);
			int height = BitConverter.ToUInt16(objectTable, 0x2A);
			int displayAddress = BitConverter.ToInt32(objectTable, 0x2C);
			DrawingUtils.en_RectAppearance TextAppearance = (DrawingUtils.en_RectAppearance)objectTable[0x32];
			DrawingUtils.en_ButtonState TextVisualState = (DrawingUtils.en_ButtonState)objectTable[0x33];

			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, ParentPageEntity.Width);

			if (TouchStatus == 1 && textColor == 8)
				ActiveElementOperands = en_ActiveElementOperands.TouchColor;
			// Each listed state overrides both colors. backColor stays -1 only in the other
			// states, and is then taken from data byte 4.
			switch (ActiveElementOperands)
			{
				case en_ActiveElementOperands.Disable:
					focusColor = ParentPageEntity.DisableModeColorAsIndex;
					backColor = ParentPageEntity.DisableModeTextColorAsIndex;
					break;
				case en_ActiveElementOperands.Marking:
					focusColor = ParentPageEntity.MarkingViewColorAsIndex;
					backColor = ParentPageEntity.MarkingViewTextColorAsIndex;
					break;
				case en_ActiveElementOperands.Focus:
					focusColor = ParentPageEntity.FocusColorAsIndex;
					backColor = ParentPageEntity.FocusTextColorAsIndex;
					break;
				case en_ActiveElementOperands.TouchColor:
					focusColor = markingColor;
					backColor = touchColor;
					break;
				case en_ActiveElementOperands.Hide:
					DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap);
					return;
			}

			// For gradient frames, the focus color byte is reused as the gradient pivot color.
			if (TextAppearance == DrawingUtils.en_RectAppearance.Gradient)
				DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)focusColor, TextVisualState, bitmap);
			else
				DrawingUtils.DrawFlatRectangle(x, y, width, height, focusColor, bitmap);

			string text = "";

			string second = "00", minute = "00", hour = "00", day = "00", month = "00", year = "00", pmOrAm = "";

			if (backColor == -1)
				backColor = objectData[4];

			address = BitConverter.ToInt32(objectData, 6);
			// x and y move from the frame corner to the text position given at data offset 6.
			DrawingUtils.GetPositionFromDisplayAddress(address, out x, out y, ParentPageEntity.Width);
			// A negative signed reading is reinterpreted as its unsigned 32-bit value, e.g. -1
			// becomes 4294967295.
			if (value < 0)
				value += (long)UInt32.MaxValue + 1;
			int converterOutputFormat = objectData[10];
			int converterFormat = objectData[11];
			// Any smaller value is raised to this floor before the date is built.
			if (value < 3281904000)
				value = 3281904000;
			DateTime date = new DateTime(1900, 1, 1);
			// TimeSpan takes seconds as an int, so the value is added in chunks of at most
			// int.MaxValue. A 32-bit unsigned value needs at most two passes.
			while (value > 0)
			{
				int v = (int)Math.Min(int.MaxValue, value);
				value -= v;
				date += new TimeSpan(0, 0, v);
			}
			// Only the last two digits of the year are kept, e.g. 2023 becomes "23".
			year = date.Year.ToString().PadLeft(4, '0').Substring(2, 2);
			month = date.Month.ToString().PadLeft(2, '0');
			day = date.Day.ToString().PadLeft(2, '0');
			hour = date.Hour.ToString().PadLeft(2, '0');
			minute = date.Minute.ToString().PadLeft(2, '0');
			second = date.Second.ToString().PadLeft(2, '0');

			// Output formats other than 4 to 7 leave the date empty, so the text then begins with
			// the space before the time.
			switch (converterOutputFormat)
			{
				//dd/mm
				case 4:
					text = day + "/" + month;
					break;
				//mm/dd
				case 5:
					text = month + "/" + day;
					break;
				//dd/mm/yy
				case 6:
					text = day + "/" + month + "/" + year;
					break;
				//mm/dd/yy
				case 7:
					text = month + "/" + day + "/" + year;
					break;
			}
			// In 12-hour formats, hours above 12 drop by 12 ("13" becomes "01" PM), 12 stays "12"
			// PM, and earlier hours stay unchanged as AM.
			switch (converterFormat)
			{
				//12 hour
				case 8:
				case 9:
					if (Convert.ToInt32(hour) >= 12)
					{
						if (Convert.ToInt32(hour) > 12)
						{
							hour = (Convert.ToInt32(hour) - 12).ToString().PadLeft(2, '0');
						}
						pmOrAm = "PM";
					}
					else
					{
						pmOrAm = "AM";
					}
					break;
			}
			// Formats other than 0, 1, 8 and 9 add no time part.
			switch (converterFormat)
			{
				//24 hour
				case 0:
					text += " " + hour + ":" + minute;
					break;
				case 1:
					text += " " + hour + ":" + minute + ":" + second;
					break;
				//12 hour
				case 8:
					text += " " + hour + ":" + minute + " " + pmOrAm;
					break;
				case 9:
					text += " " + hour + ":" + minute + ":" + second + " " + pmOrAm;
					break;

			}

			ParentPageEntity.FontDrawer.DrawText(x, y, text, bitmap, characterSet, backColor, focusColor, Fonts.FontDrawer.en_TextAlignment.None, -1, false);
		}



		#endregion Drawing

	}

}
