/*
 * Draws an element whose 90-byte table holds a numeric value and whose data describes how to show
 * it. When table byte 2 equals 27, a variable-length block is removed from the data first. The
 * redraw step reads the value at table offset 58 and paints the background according to the
 * element's state. Depending on data byte 10, it then prints the value as hex digits (types 0 and
 * 4) or draws a grid of labelled buttons (types 1 to 3), where each bit of the value marks a
 * button as pressed. All colours and positions are palette indices and display addresses, resolved
 * through DrawingUtils and the parent page.
 */
using System;
using System.Drawing;
using Evteria.RemoteAccess.Fonts;
using EvteriaCommons;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
	/// <summary>
	/// ColorVision Time Functions.
	/// </summary>
	internal class TimeFunctions : ColorVisionEntity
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

			if (objectTable[2] == 27) // if external operand
			{
				int charLength = objectData[3];
				// Removes 12 + 2 + charLength bytes and leaves bytes 0 and 1 zero. For example,
				// with 40 data bytes and charLength 5, the new array has 21 bytes, filled at
				// positions 2 to 20 from old bytes 21 to 39.
				byte[] newObjectData = new byte[(objectData.Length- 12-2) - charLength];
				Array.Copy(objectData, 16 + charLength, newObjectData, 2, newObjectData.Length - 2);
				objectData = newObjectData;

			}
			this.redraw(objectTable,objectData, p_Bitmap);
		}

		/// <summary>
		/// Redraws the specified object data.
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
			// Both branches of the switch below replace this value.
			Int64 counterDisplay = BitConverter.ToInt16(objectTable, 16);
			var operandOther = (Utils.en_OperandTypes)memType;
			switch (operandOther)
			{
				case Utils.en_OperandTypes.DW:
				case Utils.en_OperandTypes.SystemDW:
				case Utils.en_OperandTypes.FastDW:
					// An unsigned read keeps DW values at or above 2^31 positive in the Int64.
					counterDisplay = BitConverter.ToUInt32(objectTable, 58);
					break;
				default:
					counterDisplay = BitConverter.ToInt32(objectTable, 58);
					break;
			}
			
			int fontColorText = -1;
			int type = objectTable[4];
			int width = BitConverter.ToUInt16(objectTable, 40);
			int height = BitConverter.ToUInt16(objectTable, 42);
			int displayAddress = BitConverter.ToInt32(objectTable, 44);
			var buttonAppearance = (DrawingUtils.en_RectAppearance) objectTable[50];
			var buttonstate = (DrawingUtils.en_ButtonState) objectTable[51];


			int x, y;
			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, this.ParentPageEntity.Width);


			if ((this.TouchStatus == 1) && (type == ((int) Utils.en_MemoryTypes.TouchFunctions)))
				this.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
			//now we use colors according to type
			switch (this.ActiveElementOperands)
			{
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
				DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors) fillColor, buttonstate, bitmap);
			}
			else
			{
				DrawingUtils.DrawFlatRectangle(x, y, width, height, fillColor, bitmap);
			}
			// Here the font id is a single byte at data offset 2.
			int fontId2 = objectData[2];
			int widthButtonsInDisplay = 0;
			int heightButtonsInDisplay = 0;
			int horButtonsCount = 0;
			int buttonsCount = 0;
			string buttonText = "";
			int widthOfButton = 0;
			int heightOfButton = 0;
			int displayAddressOfButton = 0;
			int buttonosContainerFrameColor = 0;
			int buttonButtonsAddressOfFirst = 26;
			int buttonColor = 0;
			int buttonLength = 0;
			if (fontColorText == -1)
				fontColorText = objectData[4];
				//in case ther is no index text color at the coding session we go for the parent defult color.

			displayAddress = BitConverter.ToInt32(objectData, 6);
			DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, this.ParentPageEntity.Width);

			int buttonsTableType = objectData[10];
			// The button size, grid origin, colours and label length exist only for table types 1
			// to 3, and other types leave them at zero.
			switch (buttonsTableType)
			{
				case 1:
				case 2:
				case 3:
					widthOfButton = BitConverter.ToUInt16(objectData, 12);
					heightOfButton = BitConverter.ToUInt16(objectData, 14);
					displayAddressOfButton = BitConverter.ToInt32(objectData, 16);
					// The out parameters receive the x and y pixel origin of the button grid,
					// despite their names.
					DrawingUtils.GetPositionFromDisplayAddress(displayAddressOfButton, out widthButtonsInDisplay, out heightButtonsInDisplay, this.ParentPageEntity.Width);
					buttonColor = objectData[20];
					buttonosContainerFrameColor = objectData[21];
					buttonLength = objectData[24];
					break;
				default:
					break;
			}
			switch (buttonsTableType)
			{
				case 1:
					// These are the button count and buttons per row for each layout: type 1 has 7
					// buttons in rows of 3, type 2 has 31 in rows of 7, and type 3 has 12 in rows
					// of 3.
					buttonsCount = (8 - 1);
					horButtonsCount = 3;
					break;
				case 2:
					buttonsCount = (32 - 1);
					horButtonsCount = 7;
					break;
				case 3:
					buttonsCount = 12;
					horButtonsCount = 3;
					break;
				default:
					break;
			}
			switch (buttonsTableType)
			{
				case 0:
					// For example, 0x1234 formats as "1234" and becomes "12:34". Only the last
					// four hex digits are kept, so 0x12345 gives "23:45", and a negative Int32
					// such as -1 gives "FF:FF".
					buttonText = counterDisplay.ToString("X").PadLeft(4, '0');
					buttonText = buttonText.Substring((buttonText.Length - 4), 4);
					buttonText = buttonText.Substring(0, 2) + ":" + buttonText.Substring(2, 2);
					this.ParentPageEntity.FontDrawer.DrawText(x, y, buttonText, bitmap, fontId2, fontColorText, fillColor, FontDrawer.en_TextAlignment.None, -1, false);
					break;
				case 4:
					buttonText = counterDisplay.ToString("X").PadLeft(4, '0');
					buttonText = buttonText.Substring((buttonText.Length - 4), 4);
					this.ParentPageEntity.FontDrawer.DrawText(x, y, buttonText, bitmap, fontId2, fontColorText, fillColor, FontDrawer.en_TextAlignment.None, -1, false);
					break;
				case 1:
				case 2:
				case 3:
					// Bit i of the value decides whether button i is drawn as pressed.
					UIntBits vars = new UIntBits((uint) counterDisplay);
					for (int i = 0; i < buttonsCount; i++)
					{
						// Buttons fill the grid row by row. For example, with 3 per row, i = 4
						// gives column 1 and row 1.
						int widthUpdate = i % horButtonsCount;
						int heightUpdate = (i - widthUpdate) / horButtonsCount;
						if (vars[i] == 1) //if button pressed
						{
							//first  draw the pressed button in focus colors and one pixel heiger to create visual effect
							if (buttonAppearance == DrawingUtils.en_RectAppearance.Gradient)
							{
								// Both gradient branches place the button one pixel lower than the
								// flat branches do.
								DrawingUtils.DrawRectangleWithGradientEdges(widthButtonsInDisplay + widthOfButton * widthUpdate, heightButtonsInDisplay + heightOfButton * heightUpdate + 1,
									widthOfButton, heightOfButton, (DrawingUtils.en_GradientPivotColors) this.ParentPageEntity.FocusColorAsIndex, DrawingUtils.en_ButtonState.Pressed, bitmap);

							}
							else
							{
								DrawingUtils.DrawFlatRectangle(widthButtonsInDisplay + widthOfButton * widthUpdate, heightButtonsInDisplay + heightOfButton * heightUpdate,
									widthOfButton, heightOfButton, this.ParentPageEntity.FocusColorAsIndex, bitmap);
								// The frame is one pixel smaller than the fill so it sits inside
								// the button cell.
								DrawingUtils.DrawHollowRectangle(widthButtonsInDisplay + widthOfButton * widthUpdate, heightButtonsInDisplay + heightOfButton * heightUpdate, widthOfButton - 1, heightOfButton - 1, buttonosContainerFrameColor, 1, bitmap);
							}
						}
						else //if button is unpressed
						{
							if (buttonAppearance == DrawingUtils.en_RectAppearance.Gradient)
							{
								DrawingUtils.DrawRectangleWithGradientEdges(widthButtonsInDisplay + widthOfButton * widthUpdate, heightButtonsInDisplay + heightOfButton * heightUpdate + 1,
									widthOfButton, heightOfButton, (DrawingUtils.en_GradientPivotColors) buttonColor, DrawingUtils.en_ButtonState.Unpressed, bitmap);
							}
							else
							{
								DrawingUtils.DrawFlatRectangle(widthButtonsInDisplay + widthOfButton * widthUpdate, heightButtonsInDisplay + heightOfButton * heightUpdate,
									widthOfButton, heightOfButton, buttonColor, bitmap);
								DrawingUtils.DrawHollowRectangle(widthButtonsInDisplay + widthOfButton * widthUpdate, heightButtonsInDisplay + heightOfButton * heightUpdate, widthOfButton - 1, heightOfButton - 1, buttonosContainerFrameColor, 1, bitmap);
							}
						}

						//than write the according text on button.
						byte[] opComplete = new byte[buttonLength];
						// Each button record is buttonLength label bytes followed by a 4-byte
						// display address. For example, with buttonLength 8 and i = 2, the label
						// sits at bytes 50 to 57 and its address at byte 58.
						Array.Copy(objectData, (buttonButtonsAddressOfFirst + (i * (buttonLength + 4))), opComplete, 0, buttonLength);
						buttonText = System.Text.Encoding.UTF7.GetString(opComplete);
						// The label is cut at its first NUL character.
						buttonText = buttonText.Substring(0, buttonText.IndexOf((char) 0));
						displayAddress = BitConverter.ToInt32(objectData, ((buttonButtonsAddressOfFirst + ((i + 1) * (buttonLength + 4))) - 4));
						DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, this.ParentPageEntity.Width);
						if (vars[i] == 1)
						{
							// A pressed button's label uses the page focus colours to match its
							// focus-coloured fill.
							this.ParentPageEntity.FontDrawer.DrawText(x, y, buttonText, bitmap, fontId2, this.ParentPageEntity.FocusTextColorAsIndex, this.ParentPageEntity.FocusColorAsIndex, FontDrawer.en_TextAlignment.None, -1, false);
						}
						else
						{
							this.ParentPageEntity.FontDrawer.DrawText(x, y, buttonText, bitmap, fontId2, fontColorText, buttonColor, FontDrawer.en_TextAlignment.None, -1, false);
						}
					}
					break;
			}
		}

		#endregion

	}
}
