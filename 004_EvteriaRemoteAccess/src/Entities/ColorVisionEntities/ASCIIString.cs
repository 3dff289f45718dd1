/*
 * Draws a text element onto the page bitmap. The element's binary record is split into a 90-byte
 * table and the data after it, and a variable-length block is removed from the data when table
 * byte 2 equals 41. The redraw step paints the background box in a colour chosen by the element's
 * state. It then reads a run of PLC operand values through Utils.GetOperandStructValue and unpacks
 * their bytes into characters. Finally it draws the text with the parent page's FontDrawer. A
 * touch on an element of the touch type rewrites ActiveElementOperands on the entity itself.
 */
using System;
using System.Drawing;

using Evteria.RemoteAccess.Fonts;
using Evteria.ComDriver;
using EvteriaCommons;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
	/// <summary>
	/// ColorVision ASCII String.
	/// </summary>
	internal class AsciiString : ColorVisionEntity
	{

		#region Public methods

		/// <summary>
		/// Draws the object on the bitmap.
		/// </summary>
		/// <param name="p_Bitmap">The bitmap.</param>
		public override void Draw(Bitmap p_Bitmap)
		{
			var objectTable = new byte[90];
			var objectData = new byte[HmiElementBinaryData.Length - 90];
			Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
			Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

			if (objectTable[2] == 41) // if external operand
			{
				int charLength = objectData[3];
				// Removes 4 + 2 + charLength bytes and leaves bytes 0 and 1 of the new array zero,
				// so that later fixed offsets such as 2, 4, 6 and 10 still line up. For example,
				// with a 30-byte data block and charLength 5, the new array has 19 bytes, and
				// bytes 11 to 27 of the old block land at positions 2 to 18.
				byte[] newObjectData = new byte[(objectData.Length - 4 - 2) - charLength];
				Array.Copy(objectData, 6 + charLength, newObjectData, 2, newObjectData.Length - 2);
				objectData = newObjectData;

			}
			this.redraw(objectTable, objectData, p_Bitmap);
		}

		/// <summary>
		/// Redraws the ascii string on the bitmap.
		/// </summary>
		/// <param name="objectTable">The object table.</param>
		/// <param name="objectData">The object data.</param>
		/// <param name="bitmap">The bitmap.</param>
		private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
		{
			int fillColor = objectTable[48];
			int fontColorTextActive = objectTable[70];
			int fontBackColorTextActive = objectTable[74];
			int memType = objectTable[54];
			var operandOther = (Utils.en_OperandTypes)memType;
			switch (operandOther)
			{
				case Utils.en_OperandTypes.DW:
				case Utils.en_OperandTypes.SystemDW:
				case Utils.en_OperandTypes.FastDW:
					long t4 = BitConverter.ToUInt32(objectTable, 58);
					break;
				default:
					Int32 t5 = BitConverter.ToInt32(objectTable, 58);
					break;
			}

			int fontColorText = -1;
			int type = objectTable[4];
			int width = BitConverter.ToUInt16(objectTable, 40);
			int height = BitConverter.ToUInt16(objectTable, 42);
			int displayAddress = BitConverter.ToInt32(objectTable, 44);
			var buttonAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
			var buttonstate = (DrawingUtils.en_ButtonState)objectTable[51];


			int x, y;
			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, this.ParentPageEntity.Width);


			// This assigns the entity property, so the TouchColor state stays on this entity after
			// this draw call.
			if ((this.TouchStatus == 1) && (type == ((int)Utils.en_MemoryTypes.TouchFunctions)))
			{
				this.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
			}
			//now we use colors according to type
			switch (this.ActiveElementOperands)
			{
				// In the Hide case only the page background is painted and the method returns, so
				// no text is drawn. Any state not listed keeps the table's fill colour and leaves
				// fontColorText at -1.
				case ColorVisionEntity.en_ActiveElementOperands.Disable:
					fillColor = this.ParentPageEntity.DisableModeColorAsIndex;
					fontColorText = this.ParentPageEntity.DisableModeTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Marking:
					fillColor = this.ParentPageEntity.MarkingViewColorAsIndex;
					fontColorText = this.ParentPageEntity.MarkingViewTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Focus:
					fillColor = this.ParentPageEntity.FocusColorAsIndex;
					fontColorText = this.ParentPageEntity.FocusTextColorAsIndex;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.TouchColor:
					fillColor = fontColorTextActive;
					fontColorText = fontBackColorTextActive;
					break;
				case ColorVisionEntity.en_ActiveElementOperands.Hide:
					DrawingUtils.DrawFlatRectangle(x, y, width, height, this.ParentPageEntity.BackColor, bitmap);
					return;
			}


			if (buttonAppearance == DrawingUtils.en_RectAppearance.Gradient)
			{
				// In gradient mode the fill colour index is reused as a gradient pivot colour
				// value.
				DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)fillColor, buttonstate, bitmap);
			}
			else
			{
				DrawingUtils.DrawFlatRectangle(x, y, width, height, fillColor, bitmap);
			}


			int fontId2 = BitConverter.ToUInt16(objectData, 2);

			string textOut = "";
			int charCounter = 0;
			bool stopWrite = false;
			//counter takes place when determining in how many font characters wrote in the display.

			if (fontColorText == -1)
			{
				// This is reached only when none of the state cases above picked a text colour.
				fontColorText = objectData[4];
			} //in case ther is no index text color at the coding session we go for the parent defult color.

			displayAddress = BitConverter.ToInt32(objectData, 6);
			// The text has its own display address, separate from the box position at table offset
			// 44.
			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, this.ParentPageEntity.Width);


			int numOfChars = objectData[10];
			int numOfCharsInSmallStr = numOfChars;
			var opComplete = new byte[8];
			Array.Copy(objectData, 12, opComplete, 0, opComplete.Length);
			var op = (Utils.en_OperandTypes)opComplete[0];
			switch (op)//number of operands for str structure (lmv,address...etc) is [number of characters as first parameter ] /[not null int parameters as uint type which contains 2 ascii values by default].
			{
				case Utils.en_OperandTypes.MemoryInt:
				case Utils.en_OperandTypes.SystemInt:
				case Utils.en_OperandTypes.FastInt:
					// Each Int operand carries 2 characters and each Long or DW operand carries 4,
					// so the count is rounded up. For example, 5 characters need (5-1)/2+1 = 3 Int
					// operands or (5-1)/4+1 = 2 Long operands. For any other operand type the
					// count stays at numOfChars, and the loop below has no matching case, so it
					// appends nothing.
					numOfCharsInSmallStr = (numOfChars - 1) / 2 + 1;
					break;
				case Utils.en_OperandTypes.MemoryLong:
				case Utils.en_OperandTypes.SystemLong:
				case Utils.en_OperandTypes.DW:
				case Utils.en_OperandTypes.SystemDW:
				case Utils.en_OperandTypes.FastLong:
				case Utils.en_OperandTypes.FastDW:
					numOfCharsInSmallStr = (numOfChars - 1) / 4 + 1;
					break;
			}
			// Reads numOfCharsInSmallStr consecutive values from the PLC, starting at the operand
			// described by the 8-byte opComplete.
			var smallStr = Utils.GetOperandStructValue(opComplete, (ushort)numOfCharsInSmallStr, this.ParentPageEntity.Plc);
			//final string value
			for (int i = 0; i < numOfCharsInSmallStr; i++)
			{
				switch (op)
				{
					case Utils.en_OperandTypes.MemoryInt:
					case Utils.en_OperandTypes.SystemInt:
					case Utils.en_OperandTypes.FastInt:
						// The bytes come out in BitConverter order, which on little-endian
						// machines is low byte first. So the value 0x4241 yields 'A' and then 'B'.
						var valuesSmallStr1 = BitConverter.GetBytes(Convert.ToInt16(smallStr.Values[i]));
						for (int j = 0; j <= 1; j++)
						{
							byte byte1 = valuesSmallStr1[j];
							// A zero byte ends the string, as does reaching the declared character
							// count, whichever comes first.
							if (byte1 == 0 || charCounter >= numOfChars)
							{
								stopWrite = true;
								break;
							}
							else
							{
								charCounter++;
								textOut += ((char)valuesSmallStr1[j]);
							}
						}
						break;
					case Utils.en_OperandTypes.MemoryLong:
					case Utils.en_OperandTypes.SystemLong:
					case Utils.en_OperandTypes.FastLong:
						var valuesSmallStr2 = BitConverter.GetBytes(Convert.ToInt32(smallStr.Values[i]));
						for (int w = 0; w <= 3; w++)
						{
							byte byte2 = valuesSmallStr2[w];
							if (byte2 == 0 || charCounter >= numOfChars)
							{
								stopWrite = true;
								break;
							}
							else
							{
								charCounter++;
								textOut += ((char)valuesSmallStr2[w]);
							}
						}
						break;
					case Utils.en_OperandTypes.DW:
					case Utils.en_OperandTypes.SystemDW:
					case Utils.en_OperandTypes.FastDW:
						var valuesSmallStr3 = BitConverter.GetBytes(Convert.ToUInt32(smallStr.Values[i]));
						for (int k = 0; k <= 3; k++)
						{
							byte byte3 = valuesSmallStr3[k];
							if (byte3 == 0 || charCounter >= numOfChars)
							{
								stopWrite = true;
								break;
							}
							else
							{
								charCounter++;
								textOut += ((char)valuesSmallStr3[k]);
							}
						}
						break;
				}
				// This leaves the outer operand loop as well once the inner loop has hit a
				// terminator or the limit.
				if (stopWrite)
				{
					break;
				}//if reaches end of writeable chars we stop the loop.  
			}
			// The fill colour is passed as the text background so the glyph cells match the box.
			this.ParentPageEntity.FontDrawer.DrawText(x, y, textOut, bitmap, fontId2, fontColorText, fillColor, FontDrawer.en_TextAlignment.None, -1, false);
		}

		#endregion

	}
}
