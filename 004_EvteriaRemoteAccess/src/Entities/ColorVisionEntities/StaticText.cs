/*
 * Draws a static text element from its binary record as a frame plus either fixed lines of text or
 * a single text looked up by storage id. redraw reads the table and gets text lines, positions and
 * colours through the Utils helpers. It then applies the active-state colours over them, paints
 * the frame unless the element is flagged hidden, and finally draws the text. The PLC OS version
 * from ParentPageEntity is read once and steers both the storage lookup and the text alignment.
 */
using System;
using Evteria.RemoteAccess.Fonts;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    internal class StaticText : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            // The data tail is passed on as is, without the variant reshaping that other element
            // types apply.
            redraw(objectTable, objectData, bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int normalModeColor = objectTable[48];//background (border) &frame color
            int touchModeColor = objectTable[70];//background (border) &frame color
            int touchModeTextColor = objectTable[74];
            int addressClassAttribute = objectTable[54];
            int partialRefresh = BitConverter.ToInt16(objectTable, 16);

            bool isHiddenElement = false;
            // Table byte 6 equal to 1 flags a hidden element. Its frame and the Hide back-colour
            // fill are skipped, and the flag is passed as the last DrawText argument.
            if (objectTable[6] == 1)
            {
                isHiddenElement = true;
            }

            long operandValue;
            Utils.en_OperandTypes addrAttribute = (Utils.en_OperandTypes)addressClassAttribute;
            // The operand is read unsigned for DW classes and signed otherwise. It is used here
            // only as the storage id, cast to int, for storage texts.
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

            int activeElementTextColor = -1;

            int elemIdFirstByte = objectTable[4];

            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int imageTopLeftCornerAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance appearanceOption = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            int imageLeft;
            int imageTop;

            DrawingUtils.GetPositionFromDisplayAddress(imageTopLeftCornerAddress, out imageLeft, out imageTop, ParentPageEntity.Width); //Get position according to Width of display

            if (TouchStatus == 1 && elemIdFirstByte == 8)
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;

            // textBGColor and activeElementTextColor go by reference into the text helpers, so the
            // helpers can supply the record's colours.
            int textBGColor = 0;

            DrawingUtils.en_TextType textType = (DrawingUtils.en_TextType)objectData[2];
            // actualData drops the first four data bytes, so actualData offset 6 used below is
            // data offset 10.
            byte[] actualData = new byte[objectData.Length - 4];
            Array.Copy(objectData, 4, actualData, 0, actualData.Length);

            // The "widths" array is used as each line's vertical coordinate: it is DrawText's
            // second argument, and the indirect case writes the text's top into element 0.
            int[] textOrFixedTextLineWidths = null;
            int[] textOrFixedTextLineLeftPositions = null;
            string[] textOrFixedTextLines = null;
            FontDrawer.en_TextAlignment textHorizontalAlignment = FontDrawer.en_TextAlignment.None;

            int plsOsVersion = ParentPageEntity.GetPlsOsVersion();
            // Text types other than these get no helper call and leave the arrays null. The
            // default branch of the final switch stops them before the arrays are read.
            switch (textType)
            {
                //Fixed
                case DrawingUtils.en_TextType.False:
                    //Fixed Text
                case DrawingUtils.en_TextType.FixedText:
                    {
                        Utils.GetTextStructParameters(actualData, ref textBGColor, ref activeElementTextColor, out textOrFixedTextLineLeftPositions, 
                                                      out textOrFixedTextLineWidths, out textOrFixedTextLines, ParentPageEntity.Width);
                    }
                    break;
                //Direct
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    {
                        Utils.GetStorageTextStructParameters(actualData, ref textBGColor, ref activeElementTextColor, 
                                                             out textOrFixedTextLineLeftPositions, out textOrFixedTextLineWidths, out textOrFixedTextLines, out textHorizontalAlignment, false,
                                                             (int)operandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                    }
                    break;
                //Indirect
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    {
                        Utils.GetStorageTextStructParameters(actualData, ref textBGColor, ref activeElementTextColor, 
                                                             out textOrFixedTextLineLeftPositions, out textOrFixedTextLineWidths, out textOrFixedTextLines, out textHorizontalAlignment, true,
                                                             (int)operandValue, ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);

                        // For indirect text, the first line's position is replaced by the display
                        // address at actualData offset 6, overriding the position the helper
                        // produced.
                        imageTopLeftCornerAddress = BitConverter.ToInt32(actualData, 6);
                        DrawingUtils.GetPositionFromDisplayAddress(imageTopLeftCornerAddress, out textOrFixedTextLineLeftPositions[0], out textOrFixedTextLineWidths[0], ParentPageEntity.Width);
                    }
                    break;
            }      

            // This switch runs after the helpers so that a state colour overrides the text colour
            // they returned. If it ran first, the record's colour would win over the Disable,
            // Marking, Focus or touch colours.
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
                        // Hide returns before any text is drawn. For a hidden element even the
                        // back-colour fill is skipped, so nothing is painted.
                        if (isHiddenElement == false)
                            DrawingUtils.DrawFlatRectangle(imageLeft, imageTop, width, height, ParentPageEntity.BackColor, bitmap);
                    }
                    return;
            }

            if (isHiddenElement == false)
            {
                if (appearanceOption == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(imageLeft, imageTop, width, height,
                                                                (DrawingUtils.en_GradientPivotColors)normalModeColor, buttonState, bitmap);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(imageLeft, imageTop, width, height, normalModeColor, bitmap);
                }
            }

            switch (textType)
            {
                // Unknown text types still get their frame, but no text.
                default:
                    {
                        return;
                    }
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                    // Fixed text draws every returned line at its own position with no alignment.
                    for (int textIter = 0; textIter < textOrFixedTextLines.Length; textIter++)
                    {
                        ParentPageEntity.FontDrawer.DrawText(textOrFixedTextLineLeftPositions[textIter], textOrFixedTextLineWidths[textIter], textOrFixedTextLines[textIter], bitmap,
                                               (int)textBGColor, (int)activeElementTextColor, normalModeColor, FontDrawer.en_TextAlignment.None, -1, isHiddenElement);
                    }
                    break;
                // the following texts consist of one text only (no line-break tags)
                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    
                    // PLC with OS 2.00.2 or higher
                    if (plsOsVersion >= 200200)
                    {
                        // Storage texts draw only the first line. The helper's horizontal
                        // alignment is used only from version value 200200 up; below that the text
                        // is never aligned.
                        ParentPageEntity.FontDrawer.DrawText(textOrFixedTextLineLeftPositions[0], textOrFixedTextLineWidths[0], textOrFixedTextLines[0], bitmap,
                                               (int)textBGColor, (int)activeElementTextColor, normalModeColor, textHorizontalAlignment, -1, isHiddenElement);
                    }
                    else //PLC with OS 1.x.x 
                    {
                        ParentPageEntity.FontDrawer.DrawText(textOrFixedTextLineLeftPositions[0], textOrFixedTextLineWidths[0], textOrFixedTextLines[0], bitmap,
                                               (int)textBGColor, (int)activeElementTextColor, normalModeColor, FontDrawer.en_TextAlignment.None, -1, isHiddenElement);
                    }
                    break;
            }
        }

    }
}
