/*
 * Draws a text element from its binary record as an optional background rectangle plus one or more
 * strings, with no image step. Draw splits off the 90-byte object table. redraw decodes geometry,
 * colors and the linked operand value, then resolves the text as fixed strings or as a storage
 * lookup keyed by that value. Finally it applies the active state's colors and draws the rectangle
 * first and the text over it.
 */
using System;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class StaticText : ColorVisionEntity
    {
        /// <summary>
        /// HmiElementBinaryData must hold at least 90 bytes, or the data array size turns negative
        /// and the allocation throws.
        /// </summary>
        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            this.redraw(objectTable, objectData, bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            // Bytes 48, 70 and 74 are palette indexes for the normal fill, the touched fill and
            // the touched text color. textColor starts at -1 and is set by the text-struct parser.
            int foreColor = objectTable[48];
            int touchColor = objectTable[70];
            int touchTextColor = objectTable[74];
            byte operandType = objectTable[54];
            int pageNumber = BitConverter.ToInt16(objectTable, 16);
            bool hidden = false;
            // With byte 6 equal to 1, no rectangle is drawn at all, neither the fill nor the Hide
            // erase. The same flag is passed to DrawText as its final argument.
            if (objectTable[6] == 1) hidden = true;
            long linkOperandValue;
            // Bytes 58–61 are read as unsigned for the DW kinds and as signed otherwise. For
            // example, FF FF FF FF is 4294967295 or -1, and both become -1 after the (int) cast
            // used for the storage lookup.
            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    {
                        linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                        break;
                    }
                default:
                    {
                        linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                        break;
                    }
            }
            int textColor = -1;
            int trasparent = objectTable[4];
            int left, top;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int screenPositionAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            DrawingUtils.GetPositionFromDisplayAddress(screenPositionAddress, out left, out top, ParentPageEntity.Width);
            // The element switches to touch colors only when TouchStatus is 1, byte 4 is 8 and the
            // state is not Hide. The new state is stored in ActiveElementOperands, so the color
            // switch below uses bytes 70 and 74.
            if (TouchStatus == 1 && trasparent == 8 && this.ActiveElementOperands != en_ActiveElementOperands.Hide)
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            int sizeofTextStruct = 0;
            // Data byte 2 selects the text type and the text struct starts at byte 4, so the data
            // must be at least 4 bytes long.
            DrawingUtils.en_TextType txtType = (DrawingUtils.en_TextType)objectData[2];
            byte[] textStructArray = new byte[objectData.Length - 4];
            Array.Copy(objectData, 4, textStructArray, 0, textStructArray.Length);
            int[] xcoords = null, ycoords = null;
            string[] textContents = null;
            FontDrawer.en_TextAlignment fontAlignment = FontDrawer.en_TextAlignment.None;
            int plsOsVersion = ParentPageEntity.GetPlsOsVersion();

            // Fixed text can return several positioned strings, while the storage variants return
            // one string and an alignment. For the indirect variant, the first position is then
            // replaced by the display address in text-struct bytes 6–9. Other types leave
            // textContents null and are skipped by the drawing switch as well.
            switch (txtType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    Utils.GetTextStructParameters(textStructArray, ref sizeofTextStruct, ref textColor, out xcoords, out ycoords, out textContents, ParentPageEntity.Width);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    Utils.GetStorageTextStructParameters(textStructArray, ref sizeofTextStruct, ref textColor, out xcoords, out ycoords, out textContents, out fontAlignment, false, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    Utils.GetStorageTextStructParameters(textStructArray, ref sizeofTextStruct, ref textColor, out xcoords, out ycoords, out textContents, out fontAlignment, true, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                    DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStructArray, 6), out xcoords[0], out ycoords[0], ParentPageEntity.Width);
                    break;
            }

            // Each state color overrides both fill and text color. Hide clears the area with the
            // page background unless byte 6 is set, and returns before any text is drawn.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    foreColor = ParentPageEntity.DisableModeColorAsIndex;
                    textColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    foreColor = ParentPageEntity.MarkingViewColorAsIndex;
                    textColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    foreColor = ParentPageEntity.FocusColorAsIndex;
                    textColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    foreColor = touchColor;
                    textColor = touchTextColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    if (!hidden)
                        DrawingUtils.DrawFlatRectangle(left, top, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }
            if (!hidden)
            {
                // For a gradient rectangle, the fill index is cast to a pivot-color value and
                // combined with the button state from byte 51.
                if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                    DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, (DrawingUtils.en_GradientPivotColors)(foreColor), (DrawingUtils.en_ButtonState)buttonState, bitmap);
                else
                    DrawingUtils.DrawFlatRectangle(left, top, width, height, foreColor, bitmap);
            }
            switch (txtType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    for (int j = 0; j < textContents.Length; j++)
                        ParentPageEntity.FontDrawer.DrawText(xcoords[j], ycoords[j], textContents[j], bitmap, sizeofTextStruct, textColor, foreColor, FontDrawer.en_TextAlignment.None, -1, hidden);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    // From OS version 200200 onward, storage text uses the alignment returned by
                    // the lookup; below that version, None is used.
                    if (plsOsVersion < 200200)
                        ParentPageEntity.FontDrawer.DrawText(xcoords[0], ycoords[0], textContents[0], bitmap, sizeofTextStruct, textColor, foreColor, FontDrawer.en_TextAlignment.None, -1, hidden);
                    else
                        ParentPageEntity.FontDrawer.DrawText(xcoords[0], ycoords[0], textContents[0], bitmap, sizeofTextStruct, textColor, foreColor, fontAlignment, -1, hidden);
                    break;
            }
        }
    }
}
