/*
 * Renders a ColorVision button onto a bitmap from the element's raw binary record. Draw splits
 * HmiElementBinaryData into a 90-byte object table and the data that follows it. redraw reads
 * size, position, colours and the bound value from the table, and resolves the label text through
 * Utils according to the label method. It picks colours from the element's active state, then
 * paints the background, an optional image and the text in that order. The Hide state only
 * repaints the area with the page background, and the invisible-touch flag suppresses every
 * background fill.
 */
using System;
using System.Drawing;

using Evteria.RemoteAccess.Fonts;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    /// <summary>
    /// Represents the ColorVision Button instance
    /// </summary>
    internal class Button : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            // The first 90 bytes are the fixed object table and the rest is element-specific data;
            // a record shorter than 90 bytes gives a negative array size, which throws.
            Byte[] objectTable = new Byte[90];
            Byte[] objectData = new Byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            // Byte 48 holds the normal fill colour index, and bytes 70 and 74 hold the fill and
            // text colours used only in the TouchColor state.
            int l_Color = objectTable[48];

            int l_TouchColor = objectTable[70];
            int l_TouchTextColor = objectTable[74];

            int l_OperandType = objectTable[54];
            // Double-word operand types read the four bytes at 58 as unsigned and the others as
            // signed, and a long holds either range; bytes FF FF FF FF give 4294967295 for DW but
            // -1 otherwise.
            long l_Data = 0;
            if (l_OperandType == (int)Utils.en_OperandTypes.DW || l_OperandType == (int)Utils.en_OperandTypes.SystemDW
                || l_OperandType == (int)Utils.en_OperandTypes.FastDW)
            {
                l_Data = BitConverter.ToUInt32(objectTable, 58);
            }
            else
            {
                l_Data = BitConverter.ToInt32(objectTable, 58);
            }

            //Touch has been configured with invisible in ColorVison builder
            Boolean l_InVisibleTouch = false;
            if(objectTable[6] == (int)Utils.YES)
            {
                l_InVisibleTouch = true;
            }

            // -1 means no text colour yet; the text-parsing calls below fill it in by ref.
            int l_TextColor = -1;
            int l_Touch = objectTable[4];
            int l_Width = BitConverter.ToUInt16(objectTable, 40);
            int l_Height = BitConverter.ToUInt16(objectTable, 42);
            int l_ObjectOffset = BitConverter.ToInt32(objectTable, 44);

            DrawingUtils.en_RectAppearance l_Appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState l_ButtonState = (DrawingUtils.en_ButtonState)objectTable[51];

            int l_X;
            int l_Y;
            // Turns the linear display address at table bytes 44–47 into X/Y coordinates, using
            // the page width.
            DrawingUtils.GetPositionFromDisplayAddress(l_ObjectOffset, out l_X, out l_Y, this.ParentPageEntity.Width);

            // A touch-type element (table byte 4 equal to 8) that is currently touched switches
            // this element's active state to TouchColor, so the colour switch below takes the
            // colours from bytes 70 and 74.
            if (this.TouchStatus == Utils.YES && l_Touch == 8)
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            //LabelMethod

            int l_Index = 0;
            // Byte 18 of the data selects the label method, and the text structures begin at byte
            // 20, so the copy drops the first 20 bytes before parsing.
            DrawingUtils.en_TextType l_LabelMethod = (DrawingUtils.en_TextType)objectData[18];
            byte[] l_ObjDataOrig = new Byte[objectData.Length - 20];
            Array.Copy(objectData, 20, l_ObjDataOrig, 0, l_ObjDataOrig.Length);

            int[] l_TextX = null;
            int[] l_TextY = null;
            String[] l_Display = null;
            FontDrawer.en_TextAlignment l_TextAlignment = FontDrawer.en_TextAlignment.None;
            // The OS version is read once and used twice: for the storage-text lookup and to
            // decide whether the parsed alignment is honoured when drawing.
            int l_PlsOsVersion = this.ParentPageEntity.GetPlsOsVersion();
            switch (l_LabelMethod)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    // False and FixedText both parse inline text into per-line position and string
                    // arrays. l_Index is updated through ref and later passed to DrawText.
                    Utils.GetTextStructParameters(l_ObjDataOrig, ref l_Index, ref l_TextColor,
                        out l_TextX, out l_TextY, out l_Display, this.ParentPageEntity.Width);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    // Direct mode passes false and the bound value, truncated to int, so the text
                    // is looked up from that value.
                    Utils.GetStorageTextStructParameters(l_ObjDataOrig, ref l_Index, ref l_TextColor,
                        out l_TextX, out l_TextY, out l_Display, out l_TextAlignment, false, (int)l_Data, this.ParentPageEntity.Width, l_PlsOsVersion, this.ParentPageEntity.Plc);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    Utils.GetStorageTextStructParameters(l_ObjDataOrig, ref l_Index, ref l_TextColor,
                         out l_TextX, out l_TextY, out l_Display, out l_TextAlignment, true, (int)l_Data, this.ParentPageEntity.Width, l_PlsOsVersion, this.ParentPageEntity.Plc);
                    // Indirect mode replaces the first line's position with the display address at
                    // bytes 6–9 of the stripped data, which are bytes 26–29 of objectData.
                    l_ObjectOffset = (int)BitConverter.ToInt32(l_ObjDataOrig, 6);
                    DrawingUtils.GetPositionFromDisplayAddress(l_ObjectOffset, out l_TextX[0], out l_TextY[0], this.ParentPageEntity.Width);
                    break;

            }

            // States not listed here keep the byte-48 fill colour and the parsed text colour.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    l_Color = this.ParentPageEntity.DisableModeColorAsIndex;
                    l_TextColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    l_Color = this.ParentPageEntity.MarkingViewColorAsIndex;
                    l_TextColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    l_Color = this.ParentPageEntity.FocusColorAsIndex;
                    l_TextColor = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    l_Color = l_TouchColor;
                    l_TextColor = l_TouchTextColor;
                    break;
                case en_ActiveElementOperands.Hide: //Draw a rectangle the properties color

                    // Hide repaints the element area with the page background unless the touch is
                    // invisible, then returns without drawing the image or text.
                    if (!l_InVisibleTouch)
                    {
                        DrawingUtils.DrawFlatRectangle(l_X, l_Y, l_Width, l_Height, this.ParentPageEntity.BackColor, bitmap);
                    }
                    return; // some objects are not a square, it is not 100% return; 
            }

            // With invisible touch no background is painted, but the image and text below are
            // still drawn.
            if (!l_InVisibleTouch)
            {
                if (l_Appearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    // For gradients the colour index is cast to a pivot-colour value and combined
                    // with the pressed state from table byte 51.
                    DrawingUtils.DrawRectangleWithGradientEdges(l_X, l_Y, l_Width, l_Height, (DrawingUtils.en_GradientPivotColors)l_Color, l_ButtonState, bitmap);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(l_X, l_Y, l_Width, l_Height, l_Color, bitmap);
                }
            }

            Boolean l_ImageDraw = false;
            // Data byte 2 flags an image, whose 14-byte descriptor starts at data byte 4.
            // l_ImageDraw is also passed to every DrawText call.
            if (objectData[2] == (int)Utils.YES)
            {
                l_ImageDraw = true;
                Byte[] l_ObjDataOrig2 = new Byte[14];
                Array.Copy(objectData, 4, l_ObjDataOrig2, 0, l_ObjDataOrig2.Length);
                if (l_Appearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    // The image gets a box 8 pixels smaller each way inside a gradient frame, so
                    // 100×40 becomes 92×32. The background was already drawn at full size.
                    l_Width -= 8;
                    l_Height -= 8;
                }

                this.ParentPageEntity.ImageDrawer.DrawImage(l_ObjDataOrig2, bitmap, l_Color, l_Width, l_Height);
            }

            switch (l_LabelMethod)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    //Multiline
                    for (int i = 0; i < l_Display.Length; i++)
                    {
                        // Each parsed line is drawn at its own coordinates with no alignment.
                        this.ParentPageEntity.FontDrawer.DrawText(l_TextX[i], l_TextY[i], l_Display[i], bitmap, l_Index, l_TextColor,
                            l_Color, FontDrawer.en_TextAlignment.None, -1, l_ImageDraw);
                    }
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    // Before OS version 200200 the storage text is drawn without alignment; from
                    // 200200 on, the alignment returned by the parser is applied.
                    if (l_PlsOsVersion < 200200)
                    {
                        this.ParentPageEntity.FontDrawer.DrawText(l_TextX[0], l_TextY[0], l_Display[0], bitmap, l_Index, l_TextColor,
                            l_Color, FontDrawer.en_TextAlignment.None, -1, l_ImageDraw);
                    }
                    else
                    {
                        this.ParentPageEntity.FontDrawer.DrawText(l_TextX[0], l_TextY[0], l_Display[0], bitmap, l_Index, l_TextColor,
                            l_Color, l_TextAlignment, -1, l_ImageDraw);
                    }
                    break;
            }
        }
    }
}
