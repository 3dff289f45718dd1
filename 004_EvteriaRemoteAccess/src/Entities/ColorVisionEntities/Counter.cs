/*
 * Draws a counter element from its binary record onto the page bitmap. Draw splits the record into
 * a fixed 90-byte table and a data tail, reshapes the tail for one record variant, and passes both
 * to redraw. redraw reads the operand value and picks frame and text colours from the element's
 * active state. It then paints the frame and prints the value as decimal text, or as asterisks
 * when it does not fit. Colours, back colour, page width and font drawer all come from
 * ParentPageEntity.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    internal class Counter : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            // The first 90 bytes form the element table and the rest is element data. A record
            // shorter than 90 bytes gives a negative array size, and the array creation throws.
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            // When table byte 2 equals 30, the tail is rebuilt from the bytes after offset 16 plus
            // the unit text length, copied in from index 2 so indices 0 and 1 stay zero. Example:
            // a 40-byte tail with unit length 5 gives a 21-byte array filled from source bytes
            // 21..39, so the copy ends exactly at the old tail's end.
            if (objectTable[2] == 30)
            {
                int unitTextLen = objectData[3];//8 lsb of arg total
                byte[] newObjectData = new byte[objectData.Length - 12 - 2 - unitTextLen];
                Array.Copy(objectData, 12 + 4 + unitTextLen, newObjectData, 2, newObjectData.Length - 2);
                objectData = newObjectData;
            }

            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int normalModeColor = objectTable[48];//background (border) &frame color
            int touchModeColor = objectTable[70];//background (border) &frame color
            int touchModeTextColor = objectTable[74];
            int addressClassAttribute = objectTable[54];
            int partialRefresh = BitConverter.ToInt16(objectTable, 16);

            // DW-class operands are read as unsigned 32-bit, so bytes FF FF FF FF give 4294967295,
            // while every other class reads them as signed and gives -1.
            long operandValue;
            Utils.en_OperandTypes addrAttribute = (Utils.en_OperandTypes)addressClassAttribute;
            switch (addrAttribute)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    {
                        operandValue = BitConverter.ToUInt32(objectTable, 58);
                    }
                    break;
                default:
                    {
                        operandValue = BitConverter.ToInt32(objectTable, 58);
                    }
                    break;
            }

            // -1 means no state colour was chosen. Only the Disable, Marking, Focus and TouchColor
            // cases replace it; otherwise the text colour falls back to data byte 4.
            int activeElementTextColor = -1;

            int elemIdFirstByte = objectTable[4];

            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance appearanceOption = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];

            int objStartLeft;
            int objStartTop;
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out objStartLeft, out objStartTop, ParentPageEntity.Width); //Get position according to Width of display

            // The touch state is written to the entity's ActiveElementOperands member, not to a
            // local, and the switch below acts on that member.
            if (TouchStatus == 1 && elemIdFirstByte == 8)
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    normalModeColor = ParentPageEntity.DisableModeColorAsIndex;
                    activeElementTextColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    normalModeColor = ParentPageEntity.MarkingViewColorAsIndex;
                    activeElementTextColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    normalModeColor = ParentPageEntity.FocusColorAsIndex;
                    activeElementTextColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    normalModeColor = touchModeColor;
                    activeElementTextColor = touchModeTextColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    {
                        // Hide covers the element with the page back colour and returns, so
                        // neither frame nor text is drawn.
                        DrawingUtils.DrawFlatRectangle(objStartLeft, objStartTop, width, height, ParentPageEntity.BackColor, bitmap);
                    }
                    return;
            }

            if (appearanceOption == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(objStartLeft, objStartTop, width, height,
                                                            (DrawingUtils.en_GradientPivotColors)normalModeColor, buttonState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(objStartLeft, objStartTop, width, height, normalModeColor, bitmap);
            }

            int textBGColor = objectData[2];
            long countedMicDecounter = 0;
            string outputString = "";
            if (activeElementTextColor == -1)
            {
                activeElementTextColor = objectData[4];
            }

            // The text has its own display address at data offset 6, and it replaces the frame
            // position computed earlier.
            displayAddress = BitConverter.ToInt32(objectData, 6);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out objStartLeft, out objStartTop, ParentPageEntity.Width);

            byte argumentsNumber = objectData[10];

            countedMicDecounter = operandValue;
            outputString = countedMicDecounter.ToString();
            // Only the digit count is checked. With 3 allowed digits, 123 prints "123", -123
            // prints "-123", 1234 prints "***" and -1234 prints "****", where the extra asterisk
            // takes the minus sign's place.
            if (Math.Abs(countedMicDecounter).ToString().Length > argumentsNumber)
            {
                if (countedMicDecounter < 0)
                {
                    outputString = new string('*', argumentsNumber + 1);
                }
                else
                {
                    outputString = new string('*', argumentsNumber);
                }
            }

            ParentPageEntity.FontDrawer.DrawText(objStartLeft, objStartTop, outputString, bitmap, textBGColor, activeElementTextColor, normalModeColor, Fonts.FontDrawer.en_TextAlignment.None, -1, false);
        }
    }
}
