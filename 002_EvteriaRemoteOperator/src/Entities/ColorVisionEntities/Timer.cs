/*
 * Draws a timer element onto a bitmap as text built from its 32-bit operand value. Draw splits
 * HmiElementBinaryData into a 90-byte object table and the object data, reshapes the data when the
 * object type is Timer, and passes both to Redraw. Redraw paints the background in the color
 * chosen by the element's active-mode state and brings the value into range. It then breaks the
 * value into hours, minutes, seconds and a two-digit miliSeconds field, and writes the fields
 * selected by objectData[10], joined with dots.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	internal class Timer : ColorVisionEntity
	{
		public override void Draw(Bitmap p_Bitmap)
		{
			var objectTable = new byte[90];
			var objectData = new byte[HmiElementBinaryData.Length - 90];
			Array.Copy
				(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
			Array.Copy
				(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

			if (objectTable[2] == (int)Format.en_ObjectType.Timer)
			{
				// objectData[3] is the length of a leading block to skip. The result keeps two
				// zero bytes at the front, so fixed reads such as [2], [4], [6] and [10] come from
				// the copied block.
				int offsetToTextsBlockInObjectData = objectData[3];
				var arrayObjectData = new byte
												[objectData.Length - 12 - 2 - offsetToTextsBlockInObjectData];
				Array.Copy(objectData, 16 + offsetToTextsBlockInObjectData, arrayObjectData, 2,
						   arrayObjectData.Length - 2);
				objectData = arrayObjectData;
			}

			Redraw(objectTable, objectData, p_Bitmap);
		}

		private void Redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
		{
			int bkgColor = objectTable[48];
			int activeModeTouchColor =
				objectTable[70];

			int activeModeTouchTextColor =
				objectTable[74];

			var objectAdrress = BitConverter.ToInt16(objectTable, 16);

			var en_OperandType =
				(Utils.en_OperandTypes) objectTable[54];
			// DW kinds are read unsigned and all others signed, both from table offset 58.
			long uintValue;

			switch (en_OperandType)
			{
				case Utils.en_OperandTypes.DW:
				case Utils.en_OperandTypes.SystemDW:
				case Utils.en_OperandTypes.FastDW:
					uintValue = BitConverter.ToUInt32
									(objectTable, 58);
					break;
				default:
					uintValue
						= BitConverter.ToInt32(objectTable, 58);
					break;
			}

			Int32 colorIndex = -1;
			var touchImgList = objectTable[4];
			int x;
			int y;

			var displayWidth = BitConverter.ToUInt16(objectTable, 40);

			var displayHeight =
				BitConverter.ToUInt16(objectTable, 42);

			var displayAddress =
				BitConverter.ToInt32(objectTable, 44);

			var appearance =
				(DrawingUtils.en_RectAppearance)
					(objectTable[50]);

			var buttonState =
				(DrawingUtils.en_ButtonState)(objectTable[51]);

			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, ParentPageEntity.Width);


			//if the element is touchable and touch active wants image to be displayed it will be drawn only if its actually touched
			if (TouchStatus == 1 && touchImgList == (int)Format.en_ImageSource.AdditionalTouchImages &&
				ActiveElementOperands != en_ActiveElementOperands.Hide)
			{
				// This assigns the element's own property, so the TouchColor state outlives this
				// call.
				ActiveElementOperands = en_ActiveElementOperands.TouchColor;
			}

			// Modes not listed keep background byte 48 and leave colorIndex at -1, which is later
			// replaced by objectData[4]. Hide clears the area with the page back color and draws
			// no text.
			switch (ActiveElementOperands)
			{
				case en_ActiveElementOperands.Disable:
					bkgColor = ParentPageEntity.DisableModeColorAsIndex;
					colorIndex = ParentPageEntity.DisableModeTextColorAsIndex;
					break;
				case en_ActiveElementOperands.Marking:
					bkgColor = ParentPageEntity.MarkingViewColorAsIndex;
					colorIndex = ParentPageEntity.MarkingViewTextColorAsIndex;
					break;
				case en_ActiveElementOperands.Focus:
					bkgColor = ParentPageEntity.FocusColorAsIndex;
					colorIndex = ParentPageEntity.FocusTextColorAsIndex;
					break;
				case en_ActiveElementOperands.TouchColor:
					bkgColor = activeModeTouchColor;
					colorIndex = activeModeTouchTextColor;
					break;
				case en_ActiveElementOperands.Hide:
					DrawingUtils.DrawFlatRectangle
						(x, y, displayWidth, displayHeight, ParentPageEntity.BackColor, bitmap);
					return; // Do not draw
			}
			if (appearance == DrawingUtils.en_RectAppearance.Gradient)
			{
				DrawingUtils.DrawRectangleWithGradientEdges
					(x, y, displayWidth, displayHeight,
					 (DrawingUtils.en_GradientPivotColors)bkgColor, buttonState, bitmap);
			}
			else
			{
				DrawingUtils.DrawFlatRectangle(x, y, displayWidth, displayHeight, bkgColor, bitmap);
			}

			var fontIndex = objectData[2];
			var dataToPreset = string.Empty;
			int mode;
			int opt;
			var miliSeconds = 0;
			var seconds = 0;
			var minutes = 0;
			var hours = 0;

			if (colorIndex == -1)
			{
				colorIndex = objectData[4];
			}

			// x and y now hold the text position, taken from objectData[6].
			DrawingUtils.GetPositionFromDisplayAddress
				(BitConverter.ToInt32(objectData, 6), out x, out y,
				 ParentPageEntity.Width);

			mode = objectData[10];
			opt = objectData[11];

			// Adding 2^32 turns a negative signed read into its unsigned value; values above 2^31
			// are then reduced in steps of 2145600000. The modulo keeps the count below
			// 36,000,000, so the split below yields at most 99 hours.
			while (uintValue < 0)
			{
				uintValue += 4294967296;
			}

			while (uintValue > 2147483648)
			{
				uintValue -= 2145600000;
			}

			uintValue = uintValue % 36000000;

			if (mode != 8)
			{
				// Example: 123456 gives miliSeconds 56, seconds 34, minutes 20 and hours 0, so
				// HoursMinutesSeconds shows "00.20.34". Mode 8 skips this split and keeps the
				// whole count in uintValue.
				miliSeconds = (int)(uintValue % 100);
				uintValue = uintValue / 100;
				seconds = (int)(uintValue % 60);
				uintValue = uintValue / 60;
				minutes = (int)(uintValue % 60);
				uintValue = uintValue / 60;
				hours = (int)(uintValue);
			}

			switch (mode)
			{
				case (int)Format.en_Timers.Seconds:
					dataToPreset = seconds.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.Minutes:
					dataToPreset = minutes.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.SecondsMilis:
					dataToPreset = seconds.ToString().PadLeft(2, '0') + "." + miliSeconds.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.MinutesSeconds:
					dataToPreset = minutes.ToString().PadLeft(2, '0') + "." + seconds.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.HoursMinutes:
					dataToPreset = hours.ToString().PadLeft(2, '0') + "." + minutes.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.MinutesSecondsMilis:
					dataToPreset = minutes.ToString().PadLeft(2, '0') + "." + seconds.ToString().PadLeft(2, '0') + "." + miliSeconds.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.HoursMinutesSeconds:
					dataToPreset = hours.ToString().PadLeft(2, '0') + "." + minutes.ToString().PadLeft(2, '0') + "." + seconds.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.HoursMinutesSecondsMilis:
					dataToPreset = hours.ToString().PadLeft(2, '0') + "." + minutes.ToString().PadLeft(2, '0') + "." + seconds.ToString().PadLeft(2, '0') + "." + miliSeconds.ToString().PadLeft(2, '0');
					break;
				case (int)Format.en_Timers.MiliSeconds:
					// This case splits the low two digits from uintValue as it stands and pads the
					// rest to opt digits. Text longer than opt + 3 is replaced by opt + 3 stars.
					// Example: with opt 3, 123456 gives "1234.56" (7 characters), which is shown
					// as "******".
					miliSeconds = (int)(uintValue % 100);
					uintValue = uintValue / 100;
					dataToPreset = uintValue.ToString().PadLeft(opt, '0') + "." + miliSeconds.ToString().PadLeft(2, '0');

					if (dataToPreset.Length > opt + 3)
					{
						dataToPreset = new string('*', opt + 3);
					}

					break;
			}

			// A mode matching no case draws an empty string.
			ParentPageEntity.FontDrawer.DrawText
				(x, y, dataToPreset, bitmap, fontIndex, colorIndex, bkgColor, FontDrawer.en_TextAlignment.None);
		}
	}
}
