/*
 * Draws a range-of-text element onto the page bitmap from its binary description. Draw splits the
 * element's bytes into a 90-byte object table and the data that follows, and redraw decodes size,
 * position, colours, flags and a linked operand value from the table. The data holds a list of
 * ranges, each with low and high limits read through Utils.GetOperandStructValue and an offset to
 * its own text structure. The first range whose inclusive limits contain the linked value supplies
 * the background colour and the text. The element's active state can then override the colours or
 * hide it, before the background and, only when a range matched, the text are drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Evteria.RemoteAccess.Fonts;
using Evteria.RemoteAccess.Controls.Images;


namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    class RangeOfText : ColorVisionEntity
    {
        /// <summary>
        /// The first 90 bytes are the object table and the rest the object data.
        /// HmiElementBinaryData must be at least 90 bytes long, otherwise the second array size is
        /// negative and the allocation throws.
        /// </summary>
        public override void Draw(Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            this.redraw(objectTable, objectData, bitmap);
        }

        void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            //object colors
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
            // DW-type operands are read unsigned so values with the top bit set stay positive in
            // the long; other types are read signed. Example: bytes FF FF FF FF give 4294967295
            // for a DW type and -1 otherwise.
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
            int heigth = BitConverter.ToUInt16(objectTable, Utils.HEIGHT);
            Int32 displayAddress = BitConverter.ToInt32(objectTable, Utils.DISPLAY_ADDRESS);
            DrawingUtils.en_RectAppearance appearance = (DrawingUtils.en_RectAppearance)objectTable[Utils.APPEARANCE];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[Utils.BUTTON_STATE];
            int nOfRngs;

            //get the sign position out of the display address
            Int32 surfaceLeft;
            Int32 surfaceTop;
            // Converts the linear display address into left and top pixel coordinates using the
            // page width.
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out surfaceLeft, out surfaceTop, ParentPageEntity.Width);

            // A touched element with this table byte equal to 8 switches to the touch colours in
            // the state switch below.
            if (TouchStatus == 1 && transparentBitX == 8)
                ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.TouchColor;

            //start with texts
            int textFontWidth = 0;

            // Byte 2 of the data selects how the text structure is parsed, and bytes 4-5 hold the
            // range count; a count of 0 leaves only the background to draw.
            DrawingUtils.en_TextType textType = (DrawingUtils.en_TextType)objectData[2];

            nOfRngs = BitConverter.ToUInt16(objectData, 4);// get the number of ranges
            string[] texts = new string[0];

            int[] textPositionX = null;
            int[] textPositionY = null;
            Fonts.FontDrawer.en_TextAlignment textAlignment = Fonts.FontDrawer.en_TextAlignment.None;
            int plsVersion = ParentPageEntity.GetPlsOsVersion();


            // get the range, and the text struct for every range
            bool colorByRange = false;
            List<Range> rngs = new List<Range>();
            Range r;
            byte[] op = new byte[8];
            // Range records start at byte 6 and take 18 bytes each: an 8-byte low-limit operand,
            // an 8-byte high-limit operand and a 2-byte text-structure offset. Example: the first
            // record's offset field sits at byte 22, so a stored 30 gives TextStructOffset 52, and
            // the next record starts at byte 24.
            int offSet = 6;
            for (int i = 0; i < nOfRngs; i++)
            {
                r = new Range();

                Array.Copy(objectData, offSet, op, 0, op.Length);
                OperandRequest res = Utils.GetOperandStructValue(op, 0x01, ParentPageEntity.Plc);// get the low limit value of the range
                offSet += 8; // 4 for operand structure size 4 for the operand value
                // The limit is converted through its string form, so int.Parse throws if the
                // operand value is not a valid int.
                r.FromValue = int.Parse(res.Values[0].ToString()); // the value from the operand

                Array.Copy(objectData, offSet, op, 0, op.Length);
                res = Utils.GetOperandStructValue(op, 0x01, ParentPageEntity.Plc); // get the high limit value of the range
                offSet += 8;
                r.ToValue = int.Parse(res.Values[0].ToString()); // the value from the operand
                r.TextStructOffset = BitConverter.ToUInt16(objectData, offSet);
                // The stored offset is relative to the position of the offset field itself, so it
                // is turned into an absolute index into objectData.
                r.TextStructOffset += offSet;
                offSet += 2;
                rngs.Add(r);
            }
            // Both limits are inclusive: a 10 to 20 range matches 10, 15 and 20 but not 21. When
            // several ranges match, only the first in table order is used. With no match, the
            // element keeps the table colour and draws no text.
            Range[] myRranges = rngs.Where(range => range.FromValue <= linkOperandValue && !(linkOperandValue > range.ToValue)).ToArray();
            if (myRranges.Count() > 0) // if no range is found, nothing is written
            {
                colorByRange = true;
                int textStructOffset = myRranges[0].TextStructOffset;
                // In the matched text structure, the object colour is 8 bytes in, and the text
                // parameters begin 4 bytes after that. Everything from there to the end of
                // objectData goes to the text parsers.
                textStructOffset = textStructOffset + 8;


                objectColor = objectData[textStructOffset];//object color

                textStructOffset = textStructOffset + 4;
                byte[] textStruct = new byte[objectData.Length - textStructOffset];
                Array.Copy(objectData, textStructOffset, textStruct, 0, textStruct.Length);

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
                        // For indirect storage text, the first text position is replaced by the
                        // display address held inside the text structure.
                        displayAddress = BitConverter.ToInt32(textStruct, Utils.DISPLAY_ADDRESS_OFFSET);//overwrite text stet display address
                        DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out textPositionX[0], out textPositionY[0], ParentPageEntity.Width);//overwrite text position
                        break;
                }
            }

            // The active state overrides any range colour: disable, marking and focus take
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
                // A hidden element is painted in the page background colour unless the hide flag
                // is set. It then returns before any background or text is drawn.
                case en_ActiveElementOperands.Hide:
                    if (!hideFlag)
                        DrawingUtils.DrawFlatRectangle(surfaceLeft, surfaceTop, (Int32)width, (Int32)heigth, ParentPageEntity.BackColor, bitmap);

                    return;
            }

            // The hide flag suppresses the background rectangle and is also passed on to DrawText.
            if (!hideFlag)
                if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                    DrawingUtils.DrawRectangleWithGradientEdges(surfaceLeft, surfaceTop, (Int32)width, (Int32)heigth, (DrawingUtils.en_GradientPivotColors)objectColor, buttonState, bitmap);
                else
                    DrawingUtils.DrawFlatRectangle(surfaceLeft, surfaceTop, (Int32)width, (Int32)heigth, objectColor, bitmap);//draw background rectangle                    

            // Text is drawn only when a range matched, since texts and positions are filled only
            // on that path.
            if (colorByRange)
                switch (textType)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:


                        // Fixed text may have several lines, each with its own position, while
                        // storage text uses only the first entry.
                        for (int t = 0; t < texts.Length; t++)
                        {
                            ParentPageEntity.FontDrawer.DrawText(
                                textPositionX[t], textPositionY[t], texts[t], bitmap, textFontWidth, objectTextColorFinal, objectColor, Fonts.FontDrawer.en_TextAlignment.None, -1, hideFlag);
                        }
                        break;

                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        // Below this OS version the parsed alignment is not applied and the text
                        // is drawn with no alignment.
                        if (plsVersion < 200200)
                        {
                            ParentPageEntity.FontDrawer.DrawText(
                                textPositionX[0], textPositionY[0], texts[0], bitmap, textFontWidth, objectTextColorFinal, objectColor, Fonts.FontDrawer.en_TextAlignment.None, -1, hideFlag);
                        }
                        else
                        {
                            ParentPageEntity.FontDrawer.DrawText(
                                textPositionX[0], textPositionY[0], texts[0], bitmap, textFontWidth, objectTextColorFinal, objectColor, textAlignment, -1, hideFlag);
                        }
                        break;
                }
        }
        /// <summary>
        /// Limits and absolute text-structure offset of one range record; FromValue and ToValue are
        /// both inclusive in the match above.
        /// </summary>
        struct Range
        {
            public int FromValue;
            public int ToValue;
            public int TextStructOffset;
        }

    }
}
