/*
 * Draws a time-related element onto a bitmap from its raw binary description. Draw splits
 * HmiElementBinaryData into a fixed 90-byte object table and the remaining object data, and
 * reshapes the data when the object type is StructInArray. It then hands both parts to Redraw.
 * Redraw paints the background in colors chosen by the element's active-mode state. It then either
 * writes the 32-bit operand value as four hex digits, or draws a grid of labelled cells whose look
 * follows numberStructure built from that value.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
	internal class TimeFunctions : ColorVisionEntity
	{
		public override void Draw(Bitmap p_Bitmap)
		{
			// The first 90 bytes form the object table that Redraw reads at fixed offsets; the
			// rest is object data, so HmiElementBinaryData must be at least 90 bytes long.
			var objectTable = new byte[90];
			var objectData = new byte[HmiElementBinaryData.Length - 90];
			Array.Copy
				(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
			Array.Copy
				(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

			if (objectTable[2] == (int)Format.en_ObjectType.StructInArray)
			{
				// objectData[3] is the size of a leading block to skip. The new array drops 14 +
				// offset bytes, is filled from index 16 + offset, and keeps its first two bytes
				// zero, so reads such as [2] and [4] land in the copied block. Example: length 100
				// and offset 10 give a 76-byte array, with source bytes 26..99 copied to positions
				// 2..75.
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
				(Utils.en_OperandTypes)
					(objectTable[54]);
			// DW operand kinds are read as unsigned 32-bit at table offset 58, and all others as
			// signed 32-bit; a long holds both ranges.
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

			var DisplayAddress =
				BitConverter.ToInt32(objectTable, 44);

			var appearance =
				(DrawingUtils.en_RectAppearance)
					(objectTable[50]);

			var buttonState =
				(DrawingUtils.en_ButtonState)(objectTable[51]);

			DrawingUtils.GetPositionFromDisplayAddress(DisplayAddress, out x, out y, ParentPageEntity.Width);


			//if the element is touchable and touch active wants image to be displayed it will be drawn only if its actually touched
			if (TouchStatus == 1 && touchImgList == (int)Format.en_ImageSource.AdditionalTouchImages &&
				ActiveElementOperands != en_ActiveElementOperands.Hide)
			{
				// This assigns the element's own property rather than a local, so the TouchColor
				// state stays set after this draw.
				ActiveElementOperands = en_ActiveElementOperands.TouchColor;
			}

			// Modes not listed keep the table's background byte 48 and leave colorIndex at -1.
			// Hide only clears the element's area with the page back color and skips all further
			// drawing.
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
			const int HMI_ELEMENT_DATA_TABLE_START_OFFSET = 26;
			int funcSelect;
			var cellOffsetX = 0;
			var cellOffsetY = 0;
			var cellHeight = 0;
			var cellWidth = 0;
			var outlineColor = 0;
			var padding = 0;
			var textToDraw = "";
			var numberOfDrawableElements = 0;
			var numberOfCellsInRow = 0;
			var cellFont = 0;

			// A value of -1 means no mode picked a text color, so the element's own text color
			// from objectData[4] is used.
			if (colorIndex == -1)
			{
				colorIndex = objectData[4];
			}

			// x and y are reused from here on: they now hold the text position from objectData[6]
			// instead of the frame position.
			DrawingUtils.GetPositionFromDisplayAddress
				(BitConverter.ToInt32(objectData, 6), out x, out y,
				 ParentPageEntity.Width);

			// objectData[10] selects the output: 0 and 4 draw hex text, and 1 to 3 draw a cell
			// grid. Any other value leaves only the background.
			funcSelect = objectData[10];

			switch (funcSelect)
			{
				case 1:
				case 2:
				case 3:
					cellWidth = BitConverter.ToUInt16
						(objectData, 12);
					cellHeight = BitConverter.ToUInt16
						(objectData, 14);
					DrawingUtils.GetPositionFromDisplayAddress
						(BitConverter.ToInt32(
							objectData, 16), out cellOffsetX,
						 out cellOffsetY, ParentPageEntity.Width);
					padding = objectData[20];
					outlineColor = objectData[21];
					cellFont = objectData[24];
					break;
			}

			switch (funcSelect)
			{
				case 1:
					// Each grid variant fixes the cell count and the number of cells per row. For
					// example, 31 cells at 7 per row fill 4 rows and put 3 cells in a fifth.
					numberOfDrawableElements = 7;
					numberOfCellsInRow = 3;
					break;
				case 2:
					numberOfDrawableElements = 31;
					numberOfCellsInRow = 7;
					break;
				case 3:
					numberOfDrawableElements = 12;
					numberOfCellsInRow = 3;
					break;
			}

			switch (funcSelect)
			{
				case 0:
					// Only the last four hex digits are kept, split by a colon. Example: 0x1234
					// gives "12:34", while 0x12345 is trimmed to "2345" and shown as "23:45".
					textToDraw = uintValue.ToString("X").PadLeft(4, '0');
					textToDraw = textToDraw.Substring(textToDraw.Length - 4, 4);
					textToDraw = textToDraw.Substring(0, 2) + ":" + textToDraw.Substring(2, 2);
					ParentPageEntity.FontDrawer.DrawText
						(x, y, textToDraw, bitmap, fontIndex, colorIndex, bkgColor,
						 FontDrawer.en_TextAlignment.None);
					break;
				case 4:
					textToDraw = uintValue.ToString("X").PadLeft(4, '0');
					textToDraw = textToDraw.Substring(textToDraw.Length - 4, 4);
					ParentPageEntity.FontDrawer.DrawText
						(x, y, textToDraw, bitmap, fontIndex, colorIndex, bkgColor,
						 FontDrawer.en_TextAlignment.None);
					break;
				case 1:
				case 2:
				case 3:
					var numberStructure = new UIntBits((uint)uintValue);
					for (var i = 0; i < numberOfDrawableElements; i++)
					{
						// mod is the column and div the row; with 7 cells per row, i = 8 gives
						// column 1, row 1.
						var mod = i % numberOfCellsInRow;
						var div = (i - mod) / numberOfCellsInRow;
						if (numberStructure[i] == 1)
						{
							// Cells whose numberStructure entry equals 1 use the page focus color
							// in the pressed state, and the others use padding as their color.
							// Gradient cells are drawn one pixel lower. Flat cells get a fill plus
							// a one-pixel outline that is one pixel smaller in each direction.
							if (appearance == DrawingUtils.en_RectAppearance.Gradient)
							{
								DrawingUtils.DrawRectangleWithGradientEdges
									(cellOffsetX + (cellWidth * mod), cellOffsetY + (cellHeight * div) + 1, cellWidth,
									 cellHeight, (DrawingUtils.en_GradientPivotColors)ParentPageEntity.FocusColorAsIndex,
									 DrawingUtils.en_ButtonState.Pressed, bitmap);
							}
							else
							{
								DrawingUtils.DrawFlatRectangle
									(cellOffsetX + (cellWidth * mod), cellOffsetY + (cellHeight * div), cellWidth, cellHeight,
									 ParentPageEntity.FocusColorAsIndex, bitmap);
								DrawingUtils.DrawHollowRectangle
									(cellOffsetX + (cellWidth * mod), cellOffsetY + (cellHeight * div), cellWidth - 1,
									 cellHeight - 1, outlineColor, 1, bitmap);
							}
						}
						else
						{
							if (appearance == DrawingUtils.en_RectAppearance.Gradient)
							{
								DrawingUtils.DrawRectangleWithGradientEdges
									(cellOffsetX + (cellWidth * mod), cellOffsetY + (cellHeight * div) + 1, cellWidth,
									 cellHeight, (DrawingUtils.en_GradientPivotColors)padding,
									 DrawingUtils.en_ButtonState.Unpressed, bitmap);
							}
							else
							{
								DrawingUtils.DrawFlatRectangle
									(cellOffsetX + (cellWidth * mod), cellOffsetY + (cellHeight * div), cellWidth, cellHeight,
									 padding, bitmap);
								DrawingUtils.DrawHollowRectangle
									(cellOffsetX + (cellWidth * mod), cellOffsetY + (cellHeight * div), cellWidth - 1,
									 cellHeight - 1, outlineColor, 1, bitmap);
							}
						}

						// The text table starts at offset 26 with one entry per cell: cellFont
						// bytes of text followed by a 4-byte display address. Example with
						// cellFont 8: cell 0 text is bytes 26..33 and its address is 34..37, so
						// cell 1 starts at 38.
						var charArray = new byte[cellFont];
						Array.Copy
						(objectData, HMI_ELEMENT_DATA_TABLE_START_OFFSET + i * (cellFont + 4), charArray, 0, cellFont);
						textToDraw = FontDrawer.GetStringFromBytes(charArray);
						// The text is cut at the first NUL, so each entry must hold one within its
						// cellFont bytes; otherwise IndexOf returns -1 and Substring throws.
						textToDraw = textToDraw.Substring(0, textToDraw.IndexOf('\0'));

						DrawingUtils.GetPositionFromDisplayAddress
							(BitConverter.ToInt32(
								 objectData,
								 HMI_ELEMENT_DATA_TABLE_START_OFFSET + (i + 1) * (cellFont + 4) - 4), out x, out y,
							 ParentPageEntity.Width);

						// Set cells get focus text on the focus color; the others get the element
						// text color on padding.
						if (numberStructure[i] == 1)
						{
							ParentPageEntity.FontDrawer.DrawText
								(x, y, textToDraw, bitmap, fontIndex, ParentPageEntity.FocusTextColorAsIndex,
								 ParentPageEntity.FocusColorAsIndex, FontDrawer.en_TextAlignment.None);
						}
						else
						{
							ParentPageEntity.FontDrawer.DrawText
								(x, y, textToDraw, bitmap, fontIndex, colorIndex, padding,
								 FontDrawer.en_TextAlignment.None);
						}
					}
					break;
			}
		}
	}
}
