/*
 * Renders one display element from its binary record onto a bitmap as a background rectangle, an
 * optional image and one or more text strings. Draw splits the record into a 90-byte object table
 * and the data that follows. redraw reads geometry, colors and the linked operand value from the
 * table, trims the data to its declared size and resolves the text either as fixed strings or
 * through a storage lookup. It then lets the entity's active state (disabled, marked, focused,
 * touched, hidden) choose the colors, and draws the rectangle, then the image, then the text.
 */
using System;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class SdBrowser : ColorVisionEntity
    {
        /// <summary>
        /// HmiElementBinaryData must hold at least 90 bytes; a shorter record makes the data array
        /// size negative and the allocation throws. Both arrays are copies, so redraw can trim or
        /// replace them without touching the entity's buffer.
        /// </summary>
        public override void Draw(System.Drawing.Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            this.redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bmp)
        {
            // Colors are palette indexes read from single bytes: byte 48 is the normal fill, and
            // bytes 70 and 74 are the fill and text colors used while the element is touched.
            int foreColor = objectTable[48];
            int touchColor = objectTable[70];
            int touchTextColor = objectTable[74];
            byte operandType = objectTable[54];
            int pageNumber = BitConverter.ToInt16(objectTable, 16);
            bool hidden = false;
            // Byte 6 equal to 1 suppresses every background rectangle, both the normal fill and
            // the Hide erase, but text is still drawn.
            if (objectTable[6] == 1) hidden = true;
            long linkOperandValue;
            // Bytes 58–61 hold the linked operand value, read as unsigned for the DW kinds and as
            // signed otherwise. For example, bytes FF FF FF FF give 4294967295 for DW and -1
            // otherwise; the later (int) cast for the storage lookup turns both into -1.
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
            // The packed address in bytes 44–47 is decoded into pixel left and top, and the
            // decoding takes the page width as input.
            DrawingUtils.GetPositionFromDisplayAddress(screenPositionAddress, out left, out top, ParentPageEntity.Width);
            // Touch colors apply only while TouchStatus is 1, byte 4 is 8 and the element is not
            // in Hide. The new state is written back to ActiveElementOperands, so the color switch
            // below takes the TouchColor branch.
            if (TouchStatus == 1 && trasparent == 8 && this.ActiveElementOperands != en_ActiveElementOperands.Hide) 
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            // Data byte 3 gives the data's real length, and anything past it is dropped. The later
            // offsets (image struct at 4, text type at 18, text struct from 20) all fall inside
            // this trimmed block, so a length under 20 makes the text-struct array size negative.
            int cstSize = objectData[3];
            byte[] byteArray;
            byteArray = new byte[cstSize];
            Array.Copy(objectData, 0, byteArray, 0, cstSize);
            objectData = byteArray;
            int sizeofTextStruct = 0;
            DrawingUtils.en_TextType txtType = (DrawingUtils.en_TextType)objectData[18];
            byte[] textStructArray = new byte[objectData.Length - 20];
            Array.Copy(objectData, 20, textStructArray, 0, textStructArray.Length);
            int[] xcoords = null, ycoords = null;
            string[] textContents = null ;
            FontDrawer.en_TextAlignment fontAlignment = FontDrawer.en_TextAlignment.None;
            int plsOsVersion = ParentPageEntity.GetPlsOsVersion();

            // Fixed text can yield several strings, each with its own position. The storage
            // variants look up a single string by the linked operand value and also return an
            // alignment. For the indirect variant, the first position is then overwritten from the
            // display address in bytes 6–9 of the text struct. Any other type leaves textContents
            // null, and the drawing switch at the end skips those types too.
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
                    Utils.GetStorageTextStructParameters(textStructArray, ref sizeofTextStruct, ref textColor, out xcoords, out ycoords, out textContents, out fontAlignment, true, (int)linkOperandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc); DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStructArray, 6), out xcoords[0], out ycoords[0], ParentPageEntity.Width);
                    break;
            }

            // Each state color replaces both the fill and the text color; without a state, byte 48
            // and the text struct's color stay in effect. Hide erases with the page background and
            // returns before the image or the text is drawn.
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    foreColor = ParentPageEntity.DisableModeColorAsIndex;
                    textColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Marking:
                    foreColor = ParentPageEntity.MarkingViewColorAsIndex;
                    textColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Focus:
                    foreColor = ParentPageEntity.FocusColorAsIndex;
                    textColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    foreColor = touchColor;
                    textColor = touchTextColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    if (!hidden)
                        DrawingUtils.DrawFlatRectangle(left, top, width, height, ParentPageEntity.BackColor, bmp);
                    return;
            }
            if (!hidden)
            {
                // The gradient drawer gets the fill index cast to a pivot-color value, together
                // with the button state from byte 51.
                if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                    DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, (DrawingUtils.en_GradientPivotColors)(foreColor), (DrawingUtils.en_ButtonState)buttonState, bmp);
                else
                    DrawingUtils.DrawFlatRectangle(left, top, width, height, foreColor, bmp);
            }
            bool transparent = false;
            // Data byte 2 equal to 1 marks an image struct in bytes 4–17, and the same flag
            // becomes DrawText's last argument. For a gradient rectangle the image gets 8 pixels
            // less width and height. The rectangle has already been drawn at this point, so the
            // shrink affects only the image.
            if (objectData[2] == 1)
            { 
                transparent = true;
                byte[] imageStruct = new byte[14];
                Array.Copy(objectData, 4, imageStruct, 0, imageStruct.Length);
                if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    width -= 8;
                    height -= 8;
                }
                ParentPageEntity.ImageDrawer.DrawImage(imageStruct, bmp, foreColor, width, height);
            }
            switch (txtType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    for (int j = 0; j < textContents.Length; j++)
                        ParentPageEntity.FontDrawer.DrawText(xcoords[j], ycoords[j], textContents[j], bmp, sizeofTextStruct, textColor, foreColor, FontDrawer.en_TextAlignment.None, -1, transparent);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    // Below OS version 200200, the alignment from the storage struct is ignored
                    // and None is used instead.
                    if (plsOsVersion < 200200)
                        ParentPageEntity.FontDrawer.DrawText(xcoords[0], ycoords[0], textContents[0], bmp, sizeofTextStruct, textColor, foreColor, FontDrawer.en_TextAlignment.None, -1, transparent);
                    else
                        ParentPageEntity.FontDrawer.DrawText(xcoords[0], ycoords[0], textContents[0], bmp, sizeofTextStruct, textColor, foreColor, fontAlignment, -1, transparent);
                    break;
            }
        }
    }
}
