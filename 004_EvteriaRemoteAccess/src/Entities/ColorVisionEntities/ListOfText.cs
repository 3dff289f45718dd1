/*
 * Draws a list-of-text element. The linked operand value selects one entry from a table in the
 * element data, and the code then draws the element frame and that entry's text. Each entry has a
 * 2-byte offset slot; the slot value, plus the slot's own position, plus 8 locates the entry
 * record. The record's first byte is the frame color, and from 4 bytes on it holds a text struct
 * that is parsed according to the text type. The active state overrides colors, and a hidden flag
 * in table byte 6 suppresses the frame and is passed on to the font drawer. Storage-ID text uses
 * its stored alignment only from PLC OS version 200200 upward.
 */
using System;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    class ListOfText : ColorVisionEntity
    {
        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[this.HmiElementBinaryData.Length - 90];

            // This splits the buffer into the 90-byte object table and the data that follows, so
            // input must be at least 90 bytes.
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            int color = objectTable[48];
            int touchColor = objectTable[70];
            int touchTextColor = objectTable[74];
            int operandType = objectTable[54];

            short OperandAddRessHigh16Bits = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;

            bool isHidden = false;
            // Only a value of exactly 1 marks the element as hidden.
            if (objectTable[6] == 1)
            {
                isHidden = true;
            }

            // DW-family operands are read unsigned and all others signed, so a negative index is
            // possible only for non-DW types and is rejected below.
            switch ((Utils.en_OperandTypes)operandType)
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
            // textColor stays -1 unless entry parsing or an active-state override sets it.
            int textColor = -1;
            int eventType = objectTable[4];
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);

            int textPositionInDisplayMemory = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance Rect3D = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState ButtonState = (DrawingUtils.en_ButtonState)objectTable[51];
            int x;
            int y;
            DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out x, out y, this.ParentPageEntity.Width);

            if ((this.TouchStatus == 1) && (eventType == 8))
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            int textBackColor = 0;
            // Data byte 2 gives the text type for every entry, and bytes 4–5 give the number of
            // entries.
            DrawingUtils.en_TextType TextType = (DrawingUtils.en_TextType)objectData[2];
            int entriesQuantity = BitConverter.ToUInt16(objectData, 4);

            // If no entry record is found, isItStorageId stays false and no text is drawn at all.
            string[] text = new string[0];
            bool isItStorageId = false;
            int[] textPositionX = null;
            int[] textPositionY = null;
            Fonts.FontDrawer.en_TextAlignment alignment = Fonts.FontDrawer.en_TextAlignment.None;

            int plsOsVersion = this.ParentPageEntity.GetPlsOsVersion();
            // The index must lie in 0..count-1, and its 2-byte slot at 6 + 2·index must fit,
            // ending at 8 + 2·index.
            if ((linkOperandValue > -1) && (linkOperandValue < entriesQuantity) && (8 + 2 * linkOperandValue <= objectData.Length))
            {
                int ptrDisplayStruct = 0;
                // Worked example: for index 2 the slot is at offset 10. If it holds 30, the record
                // starts at 30 + 10 + 8 = 48.
                ptrDisplayStruct = BitConverter.ToUInt16(objectData, 6 + (int)(2 * linkOperandValue));
                ptrDisplayStruct += 6 + (int)(2 * linkOperandValue);
                ptrDisplayStruct += 8;
                // The record needs its color byte plus three more bytes before the text struct
                // begins.
                if (ptrDisplayStruct + 4 <= objectData.Length)
                {
                    color = objectData[ptrDisplayStruct];
                    ptrDisplayStruct += 4;
                    // The text struct runs from record start + 4 to the end of the data.
                    byte[] displayStruct = new byte[objectData.Length - ptrDisplayStruct];
                    Array.Copy(objectData, ptrDisplayStruct, displayStruct, 0, displayStruct.Length);
                    // This flag is set once a record is found, whatever the text type, and it
                    // gates all text drawing below.
                    isItStorageId = true;
                    switch (TextType)
                    {
                        // False and FixedText parse possibly several lines, each with its own
                        // position.
                        case DrawingUtils.en_TextType.False:
                        case DrawingUtils.en_TextType.FixedText:
                            Utils.GetTextStructParameters(displayStruct,
                            ref textBackColor,
                            ref textColor,
                            out textPositionX,
                            out textPositionY,
                            out text,
                            this.ParentPageEntity.Width);
                            break;
                        // Direct and indirect storage text differ in the boolean passed. The
                        // selected index and the page's PLC are handed to the parser.
                        case DrawingUtils.en_TextType.StorageIdToTextDirect:
                            Utils.GetStorageTextStructParameters(displayStruct,
                                ref textBackColor,
                                ref textColor,
                                out textPositionX,
                                out textPositionY,
                                out text,
                                out alignment,
                                false,
                                (int)linkOperandValue, this.ParentPageEntity.Width, plsOsVersion, this.ParentPageEntity.Plc);
                            break;
                        case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                            Utils.GetStorageTextStructParameters(displayStruct,
                                ref textBackColor,
                                ref textColor,
                                out textPositionX,
                                out textPositionY,
                                out text,
                                out alignment,
                                true,
                                (int)linkOperandValue, this.ParentPageEntity.Width, plsOsVersion, this.ParentPageEntity.Plc);

                            // For indirect text, the first line's position is re-read from text
                            // struct offset 6. This overrides the parsed position and relies on
                            // textPositionX having at least one slot.
                            textPositionInDisplayMemory = BitConverter.ToInt32(displayStruct, 6);
                            DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out textPositionX[0], out textPositionY[0], this.ParentPageEntity.Width);
                            break;
                    }
                }
            }
            // The override runs after parsing, so the active state's colors win over the entry's
            // own colors.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    color = this.ParentPageEntity.DisableModeColorAsIndex;
                    textColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    color = this.ParentPageEntity.MarkingViewColorAsIndex;
                    textColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    color = this.ParentPageEntity.FocusColorAsIndex;
                    textColor = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    {
                        color = touchColor;
                        textColor = touchTextColor;
                        break;
                    }
                // Hide erases the frame area only when the element is not already hidden, and it
                // returns without drawing any text.
                case en_ActiveElementOperands.Hide:
                    if (!isHidden)
                    {
                        DrawingUtils.DrawFlatRectangle(x, y, width, height, this.ParentPageEntity.BackColor, bitmap);
                    }
                    return;
                default:
                    break;
            }

            // A hidden element skips its frame but still reaches text drawing, where isHidden is
            // passed to the drawer.
            if (!isHidden)
            {
                if (Rect3D == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)color, ButtonState, bitmap);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, color, bitmap);
                }
            }

            if (isItStorageId == true)
            {
                switch (TextType)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:
                        // Each fixed-text line is drawn at its own parsed position with no
                        // alignment.
                        for (int nextLine = 0; nextLine < text.Length; nextLine++)
                        {
                            this.ParentPageEntity.FontDrawer.DrawText(
                                textPositionX[nextLine],
                                textPositionY[nextLine],
                                text[nextLine],
                                bitmap,
                                textBackColor,
                                textColor,
                                color, Evteria.RemoteAccess.Fonts.FontDrawer.en_TextAlignment.None, -1, isHidden);
                        }
                        break;
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        // Below OS version 200200, the alignment parsed from storage is ignored
                        // and None is used.
                        if (plsOsVersion < 200200)
                        {
                            this.ParentPageEntity.FontDrawer.DrawText(textPositionX[0],
                                            textPositionY[0],
                                            text[0],
                                            bitmap,
                                            textBackColor,
                                            textColor,
                                            color, Evteria.RemoteAccess.Fonts.FontDrawer.en_TextAlignment.None, -1, isHidden);

                        }
                        else//For newer OS versions, the stored text alignment is used.
                        {
                            this.ParentPageEntity.FontDrawer.DrawText(textPositionX[0],
                                textPositionY[0],
                                text[0],
                                bitmap,
                                textBackColor,
                                textColor,
                                color, alignment, -1, isHidden);
                        }
                        break;
                }
            }
        }
    }
}
