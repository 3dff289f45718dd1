/*
 * Draws a string element whose text comes from one of three sources. These are direct storage text
 * indexed by the linked operand value, indirect storage text indexed by a value read from an
 * embedded operand structure, or literal text bytes carried in the data. Draw first removes a
 * variable-length block, whose character count is at data byte 3, so the remaining layout starts
 * at fixed positions. redraw paints the background according to the entity state, just as the
 * counter element does. It then locates the text header, whose start depends on a size byte and a
 * type byte, and dispatches on the text type.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    internal class PasswordString : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            var numOfChars = objectData[3];
            // Example: 60 data bytes with numOfChars 5 give 60-4-5 = 51 bytes, filled at 2..50
            // from source 11..59, which ends exactly at the source end. Positions 0 and 1 stay
            // zero.
            var arrNewData = new byte[objectData.Length - 2 - 2 - numOfChars];
            Array.Copy(objectData, 6 + numOfChars, arrNewData, 2, arrNewData.Length - 2);

            objectData = arrNewData;

            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            //Data
            int backColor = objectTable[48];
            int highlightColor = objectTable[70];
            int highlightTextColor = objectTable[74];
            Utils.en_OperandTypes linkOperandType = (Utils.en_OperandTypes)objectTable[54];
            short linkOperandIndex = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }
            int alignment = -1;
            int method = objectTable[4];

            int x, y;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, ParentPageEntity.Width);

            // du dont do anything when in hide mode.
            if (this.TouchStatus == 1 && method == (int)Method.Constant && this.ActiveElementOperands != en_ActiveElementOperands.Hide)
            {
                // The state change persists on the entity, so later draws also use the touch
                // colors.
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    backColor = ParentPageEntity.DisableModeColorAsIndex;
                    alignment = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    backColor = ParentPageEntity.MarkingViewColorAsIndex;
                    alignment = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    backColor = ParentPageEntity.FocusColorAsIndex;
                    alignment = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    backColor = highlightColor;
                    alignment = highlightTextColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    // Hide clears the area with the page background and returns before any text
                    // work.
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)backColor, buttonState, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(x, y, width, height, backColor, bitmap);

            //Text on top
            int size = objectData[10];
            // The header length at byte 10 is adjusted by the type at byte 13: the two storage and
            // password types add one, indirect storage uses 3, and other types use the byte
            // unchanged.
            switch (objectData[13])
            {
                case (byte)DrawingUtils.en_TextType.StorageIdToText:
                case (byte)DrawingUtils.en_TextType.PasswordToText:
                    size++;
                    break;
                case (byte)DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    size = 3;
                    break;
            }
            // The text block begins at 11 + size. With size 4 and a type not listed above, offset
            // is 15, alignment2 is byte 15, the text color is byte 17 and the position is bytes
            // 19..22.
            int offset = 11 + size;
            // alignment2 goes into the DrawText argument slot that the counter element fills with
            // its size byte, and the storage-text helpers may replace it by reference.
            int alignment2 = objectData[offset];
            if (alignment == -1)
                alignment = objectData[offset + 2];
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, offset + 4), out x, out y, ParentPageEntity.Width);
            // A zero length byte at offset+10 means there is no text, so only the background is
            // drawn.
            if (objectData[offset + 10] == 0)
                return;

            DrawingUtils.en_TextType textType = DrawingUtils.en_TextType.FixedText;
            textType = (DrawingUtils.en_TextType)objectData[offset + 13];
            // The version is passed to the storage-text helper, which resolves text for that
            // target.
            int plsOsVersion = ParentPageEntity.GetPlsOsVersion();
            // Text caclulation
            string[] strText;
            int[] pntTextPos, pntSize;
            FontDrawer.en_TextAlignment textAlignment;
            int mask = 0;
            switch (textType)
            {
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    // Copy the structure that cantain the need parameters to relvent text.
                    var objDataStorageById = new byte[objectData[offset + 10]];
                    var lenStructDataTextDirect = Math.Min(objDataStorageById.Length, objectData.Length - offset - 14);
                    Array.Copy(objectData, offset + 14, objDataStorageById, 0, lenStructDataTextDirect);

                    // Calculate the parameters to relvent text.
                    Utils.GetStorageTextStructParameters(objDataStorageById, ref alignment2, ref mask, out pntTextPos, out pntSize, out strText, out textAlignment, false, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);

                    // The first entries of the two arrays from the helper are passed as the text's
                    // x and y coordinates.
                    ParentPageEntity.FontDrawer.DrawText(pntTextPos[0], pntSize[0], strText[0], bitmap, alignment2, alignment, backColor, textAlignment);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    {
                        // Copy the structure that cantain operand that indicate to the row.
                        var objDataElementTextbyLink = new byte[8];
                        Array.Copy(objectData, offset + 14, objDataElementTextbyLink, 0, 8);

                        //Get value
                        long elementTextId = 0;
                        if (objDataElementTextbyLink[0] != 0)
                        {
                            elementTextId = Convert.ToInt64(Utils.GetOperandStructValue(objDataElementTextbyLink, ParentPageEntity.Plc).Values[0]);
                        }

                        // Copy the structure that cantain the need parameters to relvent text.
                        var objDataStorageByLink = new byte[objectData[offset + 10] - 8];
                        var lenStructDataTextByLink = Math.Min(objDataStorageByLink.Length, objectData.Length - offset - 22);
                        Array.Copy(objectData, offset + 22, objDataStorageByLink, 0, lenStructDataTextByLink);

                        // Calculate the parameters to relvent text.
                        Utils.GetStorageTextStructParameters(objDataStorageByLink, ref alignment2, ref mask, out pntTextPos, out pntSize, out strText, out textAlignment, true, (int)elementTextId, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);

                        var isDisplayAddress = BitConverter.ToInt32(objDataStorageByLink, 6);
                        // The helper's position is overwritten by the display address at byte 6 of
                        // the storage structure.
                        DrawingUtils.GetPositionFromDisplayAddress(isDisplayAddress, out pntTextPos[0], out pntSize[0], ParentPageEntity.Width);

                        ParentPageEntity.FontDrawer.DrawText(pntTextPos[0], pntSize[0], strText[0], bitmap, alignment2, alignment, backColor, textAlignment);
                        break;
                    }
                default:
                    // Literal text: the length is at offset+10, and the bytes start at offset+11.
                    // They are decoded by GetTextFromByteArray and drawn at the position read from
                    // the text block.
                    int textLength = objectData[offset + 10];
                    byte[] byteText = new byte[textLength];
                    Array.Copy(objectData, offset + 11, byteText, 0, textLength);
                    strText = new string[1]
                    {
                        Utils.GetTextFromByteArray(byteText)
                    };
                    ParentPageEntity.FontDrawer.DrawText(x, y, strText[0], bitmap, alignment2, alignment, backColor, FontDrawer.en_TextAlignment.None);
                    break;
            }
        }
    }
}
