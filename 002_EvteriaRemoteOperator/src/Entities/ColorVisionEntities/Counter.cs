/*
 * Renders a numeric counter element onto a bitmap from its binary definition. The first 90 bytes
 * form an object table with geometry, colors and the linked operand's value, and the rest is
 * element data that describes the text. Draw splits the buffer and, when table byte 2 is 0x1E,
 * strips a variable-length block from the data; redraw then paints the background rectangle and
 * writes the number on top. The entity's ActiveElementOperands state picks the background and text
 * colors, and a touch on a Constant-method element switches that state to TouchColor on the entity
 * itself. A value with more digits than the element allows is shown as asterisks.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    internal class Counter : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            // HmiElementBinaryData must hold at least 90 bytes; with fewer, this length is
            // negative and the array allocation throws.
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            if (objectTable[2] == 0x1E)
            {
                // Byte 3 counts the characters in the block being removed. Example: 40 data bytes
                // with numOfChars 4 gives a new array of 40-14-4 = 22 bytes, filled at positions
                // 2..21 from source 20..39, so the copy ends exactly at the source end.
                var numOfChars = objectData[3];

                var arrNewData = new byte[objectData.Length - 12 - 2 - numOfChars];
                // Positions 0 and 1 of the new array stay zero, so later reads at fixed offsets
                // such as 2, 4, 6, 10 and 11 line up with the layout used when no block is
                // present.
                Array.Copy(objectData, 10 + 6 + numOfChars, arrNewData, 2, arrNewData.Length - 2);

                objectData = arrNewData;
            }

            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            //Data
            int backColor = objectTable[48];
            int highlightColor = objectTable[70];
            int highlightTextColor = objectTable[74];
            // The DW family is read as unsigned 32-bit so large values stay positive in the long.
            // Bytes FF FF FF FF give 4294967295 for DW and -1 for other types.
            Utils.en_OperandTypes operandOpCode = (Utils.en_OperandTypes)objectTable[54];
            short linkOperandIndex = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;
            switch (operandOpCode)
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
            // Holds the text color index when a state overrides it; -1 means no override, so the
            // color is taken from element data byte 4.
            int alignment = -1;
            int method = objectTable[4];

            int x, y;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            // Turns the packed 32-bit display address into pixel x and y, using the page width.
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, ParentPageEntity.Width);

            // du dont do anything when in hide mode.
            if (this.TouchStatus == 1 && method == (int)Method.Constant && this.ActiveElementOperands != en_ActiveElementOperands.Hide)
            {
                // The new state is written to the entity, so the following switch and any later
                // draw see TouchColor until something else changes it.
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // States not listed here keep the table's own background color and the data's text
            // color.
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
                    // Hide paints over the area with the page background and returns before any
                    // text is drawn.
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            // For the gradient look, the color index is cast directly to a gradient pivot color.
            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)backColor, buttonState, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(x, y, width, height, backColor, bitmap);

            //Text on top
            int size = objectData[2];
            long textColor_ = 0;
            string text = "";
            if (alignment == -1)
                alignment = objectData[4];
            // The text has its own display address at data offset 6, separate from the rectangle's
            // position.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out x, out y, ParentPageEntity.Width);
            int numberOfDigits = objectData[10];
            int flags1 = objectData[11];

            textColor_ = linkOperandValue;
            text = textColor_.ToString();
            // Only the digits of the absolute value are counted, and a negative value gets one
            // extra star for its sign. With numberOfDigits 3, the value 999 shows "999", 1000
            // shows "***" and -1234 shows "****".
            if (Math.Abs(textColor_).ToString().Length > numberOfDigits)
            {
                if (textColor_ < 0)
                    text = new string('*', numberOfDigits + 1);
                else
                    text = new string('*', numberOfDigits);
            }

            // The text is drawn at the data position with no alignment, and the size byte from
            // data offset 2 fills the argument that follows the bitmap.
            ParentPageEntity.FontDrawer.DrawText(x, y, text, bitmap, size, alignment, backColor, FontDrawer.en_TextAlignment.None);
        }
    }
}
