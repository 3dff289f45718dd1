/*
 * Draws an element whose text and back colour depend on which value range the linked value falls
 * in. Draw splits HmiElementBinaryData into a 90-byte link table and the object data that follows
 * it, without any link-type rebuilding. redraw reads a list of ranges whose bounds come from PLC
 * operands. The first range containing the linked value supplies a back colour and a text struct.
 * That struct is decoded as fixed text or storage text depending on objectData[2]. Active-state
 * colours override the range colours, and the hide flag from link-table byte 6 suppresses
 * backgrounds and is passed on to DrawText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evteria.RemoteOperator.Entities;
using System.Drawing;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Fonts;
using Evteria.ComDriver.Protocols;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class RangeOfText : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            redraw(objectTable, objectData, bitmap);
        }
        /// <summary>
        /// Offsets below are relative to objectData or objectTable as built by Draw.
        /// </summary>
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int backColorIndex = objectTable[48];
            int touchBackColorIndex = objectTable[70];
            int touchTextColorIndex = objectTable[74];
            byte operandType = objectTable[54];
            bool hide = false;
            // With byte 6 set to 1, no background rectangle is painted. The flag is also passed as
            // the last DrawText argument.
            if (objectTable[6] == 1)
            {
                hide = true;
            }

            Int64 tempValueLink;
            // DW types are read unsigned, so a value above 2147483647 stays positive in the Int64
            // before the range comparisons.
            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    tempValueLink = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    tempValueLink = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            var x = BitConverter.ToInt16(objectTable, 16);
            int textColorIndex = -1;
            int tempValueBackColor = objectTable[4];
            int xPosition = (int)BitConverter.ToUInt16(objectTable, 40);
            int yPosition = (int)BitConverter.ToUInt16(objectTable, 42);
            int startAddress = BitConverter.ToInt32(objectTable, 44);
            var appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            var buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            int nWidth, nHeight;
            DrawingUtils.GetPositionFromDisplayAddress(startAddress, out nWidth, out nHeight, ParentPageEntity.Width);

            int fontIndex = 0;
            DrawingUtils.en_TextType textType = (DrawingUtils.en_TextType)objectData[2];

            // Bytes 4 and 5 give the number of range entries. The entries start at offset 6.
            int storageOrTextSize = BitConverter.ToUInt16(objectData, 4);
            byte[] textStruct;
            string[] text = new string[0];
            int[] xPos = null;
            int[] yPos = null;
            FontDrawer.en_TextAlignment calcTextAlignment = FontDrawer.en_TextAlignment.None;
            int position = 6;
            int plcOsVersion = ParentPageEntity.GetPlsOsVersion();
            bool useText = false;
            //Touch State...........................................................
            if ((TouchStatus == 1) && (tempValueBackColor == 8)
                && ActiveElementOperands != en_ActiveElementOperands.Hide)
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }//..................................................................................
            #region Search Ranges
            List<Range> ranges = new List<Range>();
            OperandRequest oRequest;
            byte[] fromOperandForSearch = new byte[8];
            // Each entry is 18 bytes: an 8-byte "from" operand, an 8-byte "to" operand and a
            // 2-byte text-struct offset. The first entry spans 6 to 23 and the second starts at
            // 24.
            for (int i = 0; i < storageOrTextSize; i++)
            {
                Range newRange = new Range();
                bool dontInsert = false;
                Array.Copy(objectData, position, fromOperandForSearch, 0, fromOperandForSearch.Length);
                // An operand whose first byte is 0 marks the whole entry as skipped, even if the
                // other bound is set.
                if (fromOperandForSearch[0] != 0)
                {
                    oRequest = Utils.GetOperandStructValue(fromOperandForSearch, (ushort)1, ParentPageEntity.Plc);
                    // The operand value is parsed through its string form into an int, so a value
                    // outside the int range makes int.Parse throw.
                    newRange.FromValue = int.Parse(oRequest.Values[0].ToString());
                }
                else
                    dontInsert = true;

                position += 8;

                Array.Copy(objectData, position, fromOperandForSearch, 0, fromOperandForSearch.Length);
                if (fromOperandForSearch[0] != 0)
                {
                    oRequest = Utils.GetOperandStructValue(fromOperandForSearch, (ushort)1, ParentPageEntity.Plc);
                    newRange.ToValue = int.Parse(oRequest.Values[0].ToString());
                }
                else
                    dontInsert = true;

                position += 8;
                newRange.TextStructOffset = BitConverter.ToUInt16(objectData, position);
                // The stored offset is relative to the offset field itself. For example, a field
                // at 22 holding 40 points to 62.
                newRange.TextStructOffset += position;
                position += 2;
                if (!dontInsert)
                    ranges.Add(newRange);
            }
            #endregion
            // Bounds are inclusive and list order decides: when ranges overlap, the earliest entry
            // in the data wins.
            Range[] foundRange = ranges
                                .Where(range => range.FromValue <= tempValueLink && range.ToValue >= tempValueLink)
                                .ToArray();
            if (foundRange.Count() > 0)
            {
                useText = true;
                int textStructOffset = foundRange[0].TextStructOffset;
                // The struct starts with 8 bytes that are skipped, then the back colour byte, then
                // 4 bytes that are skipped. From an offset of 62, the back colour is at 70 and the
                // text struct starts at 74.
                textStructOffset += 8;
                backColorIndex = objectData[textStructOffset];
                textStructOffset += 4;
                // The text struct runs to the end of objectData. The parsers read only what they
                // need from it.
                textStruct = new byte[objectData.Length - textStructOffset];
                Array.Copy(objectData, textStructOffset, textStruct, 0, textStruct.Length);
                switch (textType)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:
                        {
                            Utils.GetTextStructParameters(textStruct, ref fontIndex, ref textColorIndex,
                                out xPos, out yPos, out text, ParentPageEntity.Width);
                            break;
                        }
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                        {
                            Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref textColorIndex,
                                out xPos, out yPos, out text, out calcTextAlignment, false, (int)tempValueLink, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);
                            break;
                        }
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        {
                            Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref textColorIndex,
                                out xPos, out yPos, out text, out calcTextAlignment, true, (int)tempValueLink, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);
                            // For indirect storage text, the first line's position is replaced by
                            // the display address in text-struct bytes 6 to 9.
                            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(textStruct, 6), out xPos[0], out yPos[0], ParentPageEntity.Width);
                            break;
                        }
                }
            }
            //Check Active Elements
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    backColorIndex = ParentPageEntity.DisableModeColorAsIndex;
                    textColorIndex = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    backColorIndex = ParentPageEntity.MarkingViewColorAsIndex;
                    textColorIndex = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    backColorIndex = ParentPageEntity.FocusColorAsIndex;
                    textColorIndex = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    backColorIndex = touchBackColorIndex;
                    textColorIndex = touchTextColorIndex;
                    break;
                case en_ActiveElementOperands.Hide:
                    // A hidden element is covered with the page background unless the hide flag is
                    // set. Either way, nothing else is drawn.
                    if (!hide)
                        DrawingUtils.DrawFlatRectangle(nWidth, nHeight, xPosition, yPosition, ParentPageEntity.BackColor, bitmap);
                    return;
            }
            if (!hide)
            {
                if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                    DrawingUtils.DrawRectangleWithGradientEdges(nWidth, nHeight, xPosition, yPosition, (DrawingUtils.en_GradientPivotColors)backColorIndex, buttonState, bitmap);
                else
                    DrawingUtils.DrawFlatRectangle(nWidth, nHeight,
                                xPosition, yPosition, backColorIndex, bitmap);
            }
            // When no range matched, only the background is painted.
            if (useText)
            {
                switch (textType)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:
                        {
                            // Fixed text can have several lines, and each line is drawn at its own
                            // parsed position.
                            for (int i = 0; i < text.Length; i++)
                            {
                                ParentPageEntity.FontDrawer.DrawText(xPos[i], yPos[i], text[i], bitmap,
                                    fontIndex, textColorIndex, backColorIndex, FontDrawer.en_TextAlignment.None, -1, hide);
                            }
                            break;
                        }
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        {
                            // Storage text draws only its first line. The calculated alignment is
                            // applied only when the PLC OS version is 200200 or higher.
                            if (plcOsVersion < 200200)
                            {
                                ParentPageEntity.FontDrawer.DrawText(xPos[0], yPos[0], text[0], bitmap,
                                    fontIndex, textColorIndex, backColorIndex, FontDrawer.en_TextAlignment.None, -1, hide);
                            }
                            else
                            {
                                ParentPageEntity.FontDrawer.DrawText(xPos[0], yPos[0], text[0], bitmap,
                                    fontIndex, textColorIndex, backColorIndex, calcTextAlignment, -1, hide);
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// One parsed range entry. TextStructOffset is absolute within objectData after the
        /// adjustment in the parsing loop.
        /// </summary>
        private struct Range
        {
            public int FromValue;
            public int ToValue;
            public int TextStructOffset;
        }
    }
}
