/*
 * Renders a text field whose characters are packed into PLC operand values. Draw splits the
 * element blob into a 90-byte header table and the data that follows, strips an extra string from
 * type-41 elements, and hands both to redraw. redraw picks colors from the element's active state
 * and paints the background. It then unpacks each operand's bytes into characters until a zero
 * byte or the length limit, masks them if the password flag is set, and draws the result with the
 * page's font drawer. A touch can switch ActiveElementOperands to TouchColor, and that change
 * stays on the entity after the call.
 */
using System;
using System.Drawing;
using System.Text;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class AsciiString : ColorVisionEntity
    {
        /// <summary>
        /// HmiElementBinaryData must hold at least 90 bytes; with fewer, the data array gets a
        /// negative size and its allocation throws.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            // object table
            byte[] objectTable = new byte[90];
            // object data
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            // Everything after the 90-byte table is data; the offsets used later (2, 4, 5, 6, 10,
            // 12) count from its start.
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            // Object type 41 carries an extra string of objectData[3] bytes; it is cut out so the
            // remaining fields line up with the ordinary layout, keeping two leading bytes so
            // offset 2 onward stays at the same positions.
            if (objectTable[2] == 41)
            {
                int extraStringLength = objectData[3];
                // Example: data length 40 with extraStringLength 10 gives 40 - 4 - 10 = 26 bytes, filled
                // from offset 16 into positions 2..25; the first two bytes stay zero.
                byte[] trimmedData = new byte[objectData.Length - 2 - 2 - extraStringLength];
                // The copy ends exactly at the last data byte: it starts at 6 + n and takes length
                // - 6 - n bytes, where n is the extra string length.
                Array.Copy(objectData, 6 + extraStringLength, trimmedData, 2, (trimmedData.Length - 2));
                objectData = trimmedData;
            }
            redraw(objectTable, objectData, p_Bitmap);
        }

        #region Redraw
        private void redraw(byte[] objectTable, byte[] ObjectData, Bitmap bitmap)
        {
            #region Common data
            // Colors are palette indexes, not RGB values; the press colors at table bytes 70 and
            // 74 are used only in the TouchColor state.
            int background = objectTable[48];
            int pressColor = objectTable[70];
            int pressFntColor = objectTable[74];
            byte dataType = objectTable[54];
            short storageId = BitConverter.ToInt16(objectTable, 16);

            int linkOperand;
            Utils.en_OperandTypes dataTypeEnum = (Utils.en_OperandTypes)dataType;
            switch (dataTypeEnum)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                linkOperand = (int)BitConverter.ToUInt32(objectTable, 58);
                break;

                default:
                linkOperand = BitConverter.ToInt32(objectTable, 58);
                break;
            }
            int sh_Width = BitConverter.ToUInt16(objectTable, 40);
            int sh_Height = BitConverter.ToUInt16(objectTable, 42);
            int displayAdd = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            int LeftPost = 0;
            int TopPost = 0;
            // This position places the background rectangle; the text position is read separately
            // from the data further down.
            DrawingUtils.GetPositionFromDisplayAddress(displayAdd, out LeftPost, out TopPost, ParentPageEntity.Width);
            #endregion

            // -1 marks that no state has chosen a text color; it is then replaced by the data's
            // own text color at byte 4.
            int textBackground = -1; //text color
            int directionFlage = objectTable[4];
            // A touch turns the element to TouchColor only when table byte 4 equals 8 and it is
            // not hidden; the assignment persists on the entity, so later draws keep TouchColor
            // until something resets it.
            if ((TouchStatus == 1)
#region added for operand.
            && (directionFlage == 8)
            && (ActiveElementOperands != en_ActiveElementOperands.Hide)
#endregion
                )
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // Each listed state replaces both the background and the text color; any other state
            // keeps the table background and the data's text color. Hide paints the element's area
            // in the page back color and returns before any text is drawn.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    {
                        background = ParentPageEntity.DisableModeColorAsIndex;
                        textBackground = ParentPageEntity.DisableModeTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Marking:
                    {
                        background = ParentPageEntity.MarkingViewColorAsIndex;
                        textBackground = ParentPageEntity.MarkingViewTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Focus:
                    {
                        background = ParentPageEntity.FocusColorAsIndex;
                        textBackground = ParentPageEntity.FocusTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.TouchColor:
                    {
                        background = pressColor;
                        textBackground = pressFntColor;
                        break;
                    }
                case en_ActiveElementOperands.Hide:
                    {
                        DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, sh_Width, sh_Height, ParentPageEntity.BackColor, bitmap);
                        return;
                    }
            }

            // In gradient mode the background index is passed as the gradient pivot color instead
            // of a flat fill index.
            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(LeftPost, TopPost, sh_Width, sh_Height, (DrawingUtils.en_GradientPivotColors)background, buttonState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, sh_Width, sh_Height, background, bitmap);
            }

            #region Preparing the drawing
            int buttonLength;
            string drawString = "";
            int newStrLength = 0;
            bool stringTooLnog = false;
            int fontType = BitConverter.ToUInt16(ObjectData, 2);
            byte[] tempArray;
            bool isPassword;
            OperandRequest operandRequest;

            if (textBackground == -1) { textBackground = ObjectData[4]; }
            isPassword = ObjectData[5] == 1 ? true : false;
            // The text is placed from the address at data offset 6, overwriting the rectangle
            // position used above; the background has already been drawn by now.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(ObjectData, 6), out LeftPost, out TopPost, ParentPageEntity.Width);
            // This byte caps how many characters are drawn, whatever the operands contain.
            buttonLength = ObjectData[10]; //number of characters
            int lengthRemaining = buttonLength;
            tempArray = new byte[8]; //operand binary size
            // The 8-byte operand descriptor at data offset 12 starts with the operand type, which
            // decides how many characters each value carries.
            Array.Copy(ObjectData, 12, tempArray, 0, tempArray.Length);

            Utils.en_OperandTypes type1 = (Utils.en_OperandTypes)tempArray[0];
            switch (type1)
            {
                case Utils.en_OperandTypes.MemoryInt:
                case Utils.en_OperandTypes.SystemInt:
                case Utils.en_OperandTypes.FastInt:
                // Two characters fit in a 16-bit operand, so the count rounds up: 5 characters
                // need (4 / 2) + 1 = 3 operands. A limit of 0 still asks for one operand, since -1
                // / 2 truncates to 0.
                lengthRemaining = ((lengthRemaining - 1) / 2) + 1; //number of operands
                break;

                case Utils.en_OperandTypes.MemoryLong:
                case Utils.en_OperandTypes.SystemLong:
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastLong:
                case Utils.en_OperandTypes.FastDW:
                // Four characters fit per 32-bit operand: 9 characters need (8 / 4) + 1 = 3
                // operands. For any other type the character count is used as the operand count
                // unchanged.
                lengthRemaining = ((lengthRemaining - 1) / 4) + 1;
                break;
            }

            // All needed operands are read from the PLC in one request, starting at the
            // descriptor's address.
            operandRequest = Utils.GetOperandStructValue(tempArray, Convert.ToUInt16(lengthRemaining), ParentPageEntity.Plc);
            #endregion

            #region Drawing
            // Bytes are taken in the order BitConverter.GetBytes returns them, so on a
            // little-endian machine the 16-bit value 0x4241 yields "AB". For operand types not
            // handled below nothing is appended, and an empty string is drawn.
            for (int i = 0; i < lengthRemaining; i++)
            {
                switch (type1)
                {
                    case Utils.en_OperandTypes.MemoryInt:
                    case Utils.en_OperandTypes.SystemInt:
                    case Utils.en_OperandTypes.FastInt: //int
                    // Convert.ToInt16 throws an OverflowException if the value lies outside the
                    // signed 16-bit range.
                    tempArray = BitConverter.GetBytes(Convert.ToInt16(operandRequest.Values[i]));
                    for (int j = 0; j <= 1; j++)
                    {
                        // A zero byte ends the text like a C terminator, and reaching the
                        // character limit ends it too; both set the same flag so the outer loop
                        // stops as well.
                        if ((tempArray[j] == 0) || (newStrLength >= buttonLength))
                        {
                            stringTooLnog = true;
                            break;
                        }
                        newStrLength++;
                        drawString += ((char)tempArray[j]).ToString();
                    }
                    break;

                    case Utils.en_OperandTypes.MemoryLong:
                    case Utils.en_OperandTypes.SystemLong:
                    case Utils.en_OperandTypes.FastLong: // long
                    tempArray = BitConverter.GetBytes(Convert.ToInt32(operandRequest.Values[i]));
                    for (int j = 0; j <= 3; j++)
                    {
                        if ((tempArray[j] == 0) || (newStrLength >= buttonLength))
                        {
                            stringTooLnog = true;
                            break;
                        }
                        newStrLength++;
                        drawString += ((char)tempArray[j]).ToString();
                    }
                    break;

                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW: // dw
                    tempArray = BitConverter.GetBytes(Convert.ToUInt32(operandRequest.Values[i]));
                    for (int j = 0; j <= 3; j++)
                    {
                        if ((tempArray[j] == 0) || (newStrLength >= buttonLength))
                        {
                            stringTooLnog = true;
                            break;
                        }
                        newStrLength++;
                        drawString += ((char)tempArray[j]).ToString();
                    }
                    break;
                }
                // Without this break, later operands would keep adding characters after a
                // terminator.
                if (stringTooLnog)
                    break;
            }
            if (isPassword)
            {
                // Masking keeps the length, so "abc" is drawn as "***".
                drawString = "".PadRight(drawString.Length, '*');
            }


            // Drawn without alignment, with the resolved text color on the resolved background.
            ParentPageEntity.FontDrawer.DrawText(LeftPost, TopPost, drawString, bitmap, fontType, textBackground, background, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, false);
            #endregion
        }
        #endregion
    }
}
