/*
 * Renders a thermometer-style bar graph onto a page bitmap from the element's raw binary record.
 * Draw splits the record into a 90-byte object table and the trailing object data. redraw then
 * computes a fill percentage from the linked value and the min/max operands, and
 * drawThermometerGraph paints the frame, body image, bar and scale labels in that order. Later
 * steps paint over earlier ones, so the bar and labels must come after the image.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
	class ThermometerGraph : ColorVisionEntity
	{
		#region Drawing

		public override void Draw(Bitmap bitmap)
		{
			// A record shorter than 90 bytes gives a negative length here, and the allocation
			// throws. The first 90 bytes are always the table and everything after them is the
			// data.
			byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
			byte[] objectTable = new byte[90];
			Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
			Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

			redraw(objectData, objectTable, bitmap);
		}
		private void redraw(byte[] objectData, byte[] objectTable, Bitmap bitmap)
		{
			// This one color byte is used for the body image, the bar and the scale label text.
			int fillColor = objectData[28];
			int minValue, maxValue;
			long value;
			int percentage = 0;
			computeThermometerGraphParams(out percentage, out minValue, out maxValue, out value, objectTable, objectData);
			drawThermometerGraph(percentage, fillColor, objectTable, objectData, bitmap, minValue, maxValue);
		}

		private void computeThermometerGraphParams(out int percentage, out int minValue, out int maxValue, out long linkOperandValue, byte[] objectTable, byte[] objectData)
		{
			// Each operand struct is 8 bytes: min is at data offset 30 and max follows at 38.
			byte[] buffer = new byte[8];
			int valueFormatInBinary = objectTable[54];

			Array.Copy(objectData, 30, buffer, 0, buffer.Length);

			OperandRequest oper = Utils.GetOperandStructValue(buffer, 1, ParentPageEntity.Plc);
			// Both bounds are resolved through Utils.GetOperandStructValue against the page's PLC
			// and parsed back to int from their string form.
			minValue = int.Parse(oper.Values[0].ToString());

			Array.Copy(objectData, 30 + 8, buffer, 0, buffer.Length);

			oper = Utils.GetOperandStructValue(buffer, 1, ParentPageEntity.Plc);

			maxValue = int.Parse(oper.Values[0].ToString());

			// The table byte at 54 decides how the 4 bytes at 0x3A are read: unsigned for the DW
			// kinds, signed otherwise. The long holds either range.
			switch ((Utils.en_OperandTypes)valueFormatInBinary)
			{
				case Utils.en_OperandTypes.DW:
				case Utils.en_OperandTypes.SystemDW:
				case Utils.en_OperandTypes.FastDW:
					linkOperandValue = (UInt32)BitConverter.ToUInt32(objectTable, 0x3A);
					break;
				default:
					linkOperandValue = (Int32)BitConverter.ToInt32(objectTable, 0x3A);
					break;
			}

			long div = linkOperandValue - minValue;
			// This is computed in long so that max minus min cannot overflow int, e.g. max
			// int.MaxValue and min -1.
			long divider = (long)maxValue - minValue;

			// Out-of-range values are clamped before any division, so the result stays within 0 to
			// 100.
			if (linkOperandValue > maxValue)
			{
				percentage = 100;
				return;
			}
			if (linkOperandValue < minValue)
			{
				percentage = 0;
				return;
			}

			// This is reached only when min equals max and the value equals both, which counts as
			// full.
			if (divider == 0)
			{
				percentage = 100;
				return;
			}

			//Round off the result
			percentage = (int)(((100 * div + divider / 2) / divider));
		}


		/// <summary>
		/// The frame uses table bytes 40 to 47 and the body uses data bytes 16 to 23. x, y, width
		/// and height are reassigned at each stage, so each stage uses the geometry read just
		/// before it.
		/// </summary>
		private void drawThermometerGraph(float percentage, int barGraphFillColor, byte[] objectTable, byte[] objectData, Bitmap bitmap, int minValue, int maxValue)
		{
			byte[] buffer = new byte[8];
			int characterSet, x, y, width, height;


			int textColor = objectTable[4];

			characterSet = objectData[46];
			int textHorizontalPosition = objectData[47];
			int textVerticalPosition = objectData[48];
			width = BitConverter.ToUInt16(objectTable, 40);
			height = BitConverter.ToUInt16(objectTable, 42);
			int displayAddress = BitConverter.ToInt32(objectTable, 44);

			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, ParentPageEntity.Width);

			DrawingUtils.en_RectAppearance TextAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
			DrawingUtils.en_GradientPivotColors TextAppearanceColor = (DrawingUtils.en_GradientPivotColors)objectTable[48];
			DrawingUtils.en_ButtonState TextVisualState = (DrawingUtils.en_ButtonState)objectTable[51];

			if (TouchStatus == 1 && textColor == 8)
				ActiveElementOperands = en_ActiveElementOperands.TouchColor;


			switch (ActiveElementOperands)
			{
				case en_ActiveElementOperands.Hide:
					// Hide paints the element's area with the page background and skips all other
					// drawing.
					DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap);
					return;
			}
			//Draw the frame
			if (TextAppearance != DrawingUtils.en_RectAppearance.None)
			{
				Array.Copy(objectTable, 40, buffer, 0, buffer.Length);
				DrawingUtils.getLineStructParameter(buffer, out x, out y, out width, out height, ParentPageEntity.Width);
				DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, TextAppearanceColor, TextVisualState, bitmap);
			}
			//Draw the thermometer
			Array.Copy(objectData, 16, buffer, 0, buffer.Length);
			DrawingUtils.getLineStructParameter(buffer, out x, out y, out width, out height, ParentPageEntity.Width);
			//Update regarding 3-D
			int fullWidth = BitConverter.ToUInt16(objectTable, 0x28);
			int fullHeight = BitConverter.ToUInt16(objectTable, 0x2A);
			byte[] rectBuffer = new byte[14];
			// With a gradient frame, the size passed to DrawImage shrinks by 8 in each direction.
			if (TextAppearance == DrawingUtils.en_RectAppearance.Gradient)
			{
				fullWidth -= 8;
				fullHeight -= 8;
			}
			Array.Copy(objectData, 2, rectBuffer, 0, rectBuffer.Length);
			ParentPageEntity.ImageDrawer.DrawImage(rectBuffer, bitmap, barGraphFillColor, fullWidth, fullHeight);

			//Draw the bar
			int barPercentage = 0, blankSpace = 0;
			// The bar grows up from the body's bottom edge. For example, height 80 at 26 percent
			// gives 20 (the float product is truncated), so it starts at y + 60.
			barPercentage = (int)(height * percentage / 100);
			blankSpace = y + height - barPercentage;
			DrawingUtils.DrawFlatRectangle(x, blankSpace, width, barPercentage, barGraphFillColor, bitmap);


			// textVerticalPosition is used as the label count. The label display addresses are
			// consecutive 4-byte values starting at data offset 50.
			for (int i = 0; i < textVerticalPosition; i++)
			{
				int textDisplayAddress = BitConverter.ToInt32(objectData, 50 + 4 * i);
				DrawingUtils.GetPositionFromDisplayAddress(textDisplayAddress, out x, out y, ParentPageEntity.Width);

				// Labels run from max down to min in equal steps: max 100, min 0 and 5 labels give
				// 100, 75, 50, 25, 0. Math.Max keeps a single label from dividing by zero.
				decimal scaleValue = (decimal)maxValue + (decimal)(minValue - maxValue) * i / Math.Max(1, textVerticalPosition - 1);
				string scaleText = scaleValue.ToString("0");

				// Zero and positive values get an explicit plus sign, such as "+0". Negative
				// values keep their minus sign from ToString.
				if (scaleValue >= 0)
				{
					scaleText = "+" + scaleText;
				}

				ParentPageEntity.FontDrawer.DrawText(x, y, scaleText, bitmap, characterSet, textHorizontalPosition, barGraphFillColor, Fonts.FontDrawer.en_TextAlignment.None, -1, true);


			}

			
		}

		#endregion Drawing

	}
}
