/*
 * Draws an element of this type onto the page bitmap from its binary description. As in the other
 * element types, the first 90 bytes give size, position, colours, a linked operand value and
 * flags. The element's active state may override the colours or hide it. The data that follows is
 * cut to the length in its byte 3, and holds an optional image description plus a text structure
 * from byte 20 whose type byte sits at 18. The background is drawn first, then the image if
 * flagged, then the text, which does not depend on any range.
 */
using System;
using System.Drawing;
using Evteria.RemoteAccess.Fonts;
using Evteria.RemoteAccess.Controls.Images;


namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    internal class SdBrowser : ColorVisionEntity
    {
        /// <summary>
        /// Splits the bytes at offset 90 into the object table and the element data; fewer than 90
        /// bytes makes the second allocation size negative and throw.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            this.redraw(objectTable, objectData, p_Bitmap);
        }

        void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int objectColor = objectTable[48];
            int touchColor = objectTable[70];
            //end: object colors
            int touchTextColor = objectTable[74];

            int objectColorStruct = objectTable[54];
            int refreshRate = BitConverter.ToInt16(objectTable, Utils.V2_REFRESH_RATE);
            bool hideFlag = false;

            if (objectTable[Utils.V2_HIDE_FLAG] == 1)
                hideFlag = true;

            Utils.en_OperandTypes operandType = (Utils.en_OperandTypes)objectColorStruct;
            long linkOperandValue;
            // DW types are read unsigned so values above int.MaxValue stay positive; other types
            // are read signed.
            switch (operandType)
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

            int objectTextColorFinal = -1;

            int transparentBitX = objectTable[4];
            int width = BitConverter.ToUInt16(objectTable, Utils.WIDTH);
            int height = BitConverter.ToUInt16(objectTable, Utils.HEIGHT);
            Int32 displayAddress = BitConverter.ToInt32(objectTable, Utils.DISPLAY_ADDRESS);
            DrawingUtils.en_RectAppearance appearance = (DrawingUtils.en_RectAppearance)objectTable[Utils.APPEARANCE];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[Utils.BUTTON_STATE];

            //get the sign position out of the display address
            Int32 surfaceLeft;
            Int32 surfaceTop;
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out surfaceLeft, out surfaceTop, ParentPageEntity.Width);

            // A touched element with this table byte equal to 8 uses the touch colours in the
            // state switch below.
            if (TouchStatus == 1 && transparentBitX == 8)
            {
                ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;
            }

            //start with texts
            int textFontWidth = 0;

            // Byte 3 gives the used length of the data, and bytes beyond it are dropped. dataLen
            // must be at least 20, or the text-structure size below is negative and the allocation
            // throws. A dataLen larger than the data makes Array.Copy throw.
            int dataLen = objectData[3];
            byte[] res = new byte[dataLen];
            Array.Copy(objectData, 0, res, 0, dataLen);
            objectData = res;

            // The text type sits at byte 18, and the text structure fills the trimmed data from
            // byte 20 to its end.
            DrawingUtils.en_TextType textType = (DrawingUtils.en_TextType)objectData[18];

            //text struct
            byte[] textStruct = new byte[objectData.Length - 20];
            Array.Copy(objectData, 20, textStruct, 0, textStruct.Length);

            int[] textPositionX = null;
            int[] textPositionY = null;

            string[] texts = null;
            Evteria.RemoteAccess.Fonts.FontDrawer.en_TextAlignment textAlignment = Fonts.FontDrawer.en_TextAlignment.None;
            int plsVersion = ParentPageEntity.GetPlsOsVersion();
            // Storage text is looked up from the linked operand value. The indirect kind also
            // takes its first position from the display address inside the text structure.
            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    Utils.GetTextStructParameters(textStruct, ref textFontWidth, ref objectTextColorFinal, out textPositionX, out textPositionY, out texts, ParentPageEntity.Width);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    Utils.GetStorageTextStructParameters(textStruct, ref textFontWidth, ref objectTextColorFinal, out textPositionX, out textPositionY, out texts, out textAlignment, false, (int)linkOperandValue, ParentPageEntity.Width, plsVersion, ParentPageEntity.Plc);
                    break;
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    Utils.GetStorageTextStructParameters(textStruct, ref textFontWidth, ref objectTextColorFinal, out textPositionX, out textPositionY, out texts, out textAlignment, true, (int)linkOperandValue, ParentPageEntity.Width, plsVersion, ParentPageEntity.Plc);
                    displayAddress = BitConverter.ToInt32(textStruct, Utils.DISPLAY_ADDRESS_OFFSET);//overwrite text stet display address
                    DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out textPositionX[0], out textPositionY[0], ParentPageEntity.Width);//overwrite text position
                    break;
            }

            // The active state replaces the table colours: disable, marking and focus use
            // page-wide colours, and touch uses the table's touch colours.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    objectColor = ParentPageEntity.DisableModeColorAsIndex;//disable mode color                
                    objectTextColorFinal = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    objectColor = ParentPageEntity.MarkingViewColorAsIndex;//marking view color 
                    objectTextColorFinal = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    objectColor = ParentPageEntity.FocusColorAsIndex;//focus mode color                  
                    objectTextColorFinal = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    objectColor = touchColor;//touch mode color    
                    objectTextColorFinal = touchTextColor;//touch text color    
                    break;
                // Hidden elements are painted in the page background colour unless the hide flag
                // is set, and return before the image and text.
                case en_ActiveElementOperands.Hide:
                    if (!hideFlag)
                        DrawingUtils.DrawFlatRectangle(surfaceLeft, surfaceTop, (Int32)width, (Int32)height, ParentPageEntity.BackColor, bitmap);

                    return;
            }

            // Here the hide flag only suppresses the background rectangle; it is not passed to
            // DrawText.
            if (!hideFlag)
            {
                if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                    DrawingUtils.DrawRectangleWithGradientEdges(surfaceLeft, surfaceTop, (Int32)width, (Int32)height, (DrawingUtils.en_GradientPivotColors)objectColor, buttonState, bitmap);
                else
                    DrawingUtils.DrawFlatRectangle(surfaceLeft, surfaceTop, (Int32)width, (Int32)height, objectColor, bitmap);//draw background rectangle                    
            }
            // Becomes true when an image is drawn and is then passed to DrawText as its last
            // argument.
            bool any_char_drawn = false;
            // Byte 2 set to 1 marks an image. Its 14-byte description starts at byte 4, so it
            // occupies bytes 4-17, just ahead of the text type at 18.
            if (objectData[2] == 1)//is_image
            {
                any_char_drawn = true;
                byte[] imageScalableMetadata = new byte[14];
                Array.Copy(objectData, 4, imageScalableMetadata, 0, imageScalableMetadata.Length);

                if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    // With gradient appearance the image area passed to DrawImage is 8 pixels
                    // smaller on each axis, so a 100x40 element gives 92x32.
                    width -= 8;
                    height -= 8;
                }
                ParentPageEntity.ImageDrawer.DrawImage(imageScalableMetadata, bitmap, objectColor, width, height);
            }

            // For a text type outside these cases nothing is drawn and texts stays null.
            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:                    
                    for (int t = 0; t < texts.Length; t++)
                    {
                        ParentPageEntity.FontDrawer.DrawText(
                            textPositionX[t], textPositionY[t], texts[t], bitmap, textFontWidth, objectTextColorFinal, objectColor, Fonts.FontDrawer.en_TextAlignment.None, -1, any_char_drawn);
                    }
                    break;

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    // Below this OS version the parsed alignment is not applied and the text is
                    // drawn with no alignment.
                    if (plsVersion < 200200)
                    {
                        ParentPageEntity.FontDrawer.DrawText(
                            textPositionX[0], textPositionY[0], texts[0], bitmap, textFontWidth, objectTextColorFinal, objectColor, Fonts.FontDrawer.en_TextAlignment.None, -1, any_char_drawn);
                    }
                    else
                    {
                        ParentPageEntity.FontDrawer.DrawText(
                            textPositionX[0], textPositionY[0], texts[0], bitmap, textFontWidth, objectTextColorFinal, objectColor, textAlignment, -1, any_char_drawn);
                    }
                    break;
            }
        }
    }
}
