/*
 * Draws a tank graph element. It draws an image from the element data, then a vertical bar whose
 * filled part rises from the bottom in proportion to the linked operand value. The minimum and
 * maximum come from two operand structs resolved through the page's PLC. redraw reads the layout
 * from the 90-byte table and the data after it, then clamps the percentage before drawing.
 * computeBarGraphParams derives a float percentage from the same offsets with its own formula.
 * drawBarGraph applies active-state colors, draws the image and derives bar geometry.
 */
using System;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    class TankGraph : ColorVisionEntity
    {
        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            byte[] objectData = new byte[this.HmiElementBinaryData.Length - 90];
            byte[] objectTable = new byte[90];

            // The first 90 bytes are the object table and the remainder is element data, so input
            // must be at least 90 bytes.
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectData, objectTable, bitmap);
        }

        private void redraw(byte[] objectData, byte[] objectTable, System.Drawing.Bitmap bitmap)
        {
            int color = objectTable[48];
            // A color byte of 0xff becomes -1 before it is used as the color of the whole bar
            // rectangle.
            if (color == 0xff)
            {
                color = -1;
            }
            int operandType = objectTable[54];
            short OperandAddRessHigh16Bits = BitConverter.ToInt16(objectTable, 16);

            long linkOperandValue;
            // DW, SystemDW and FastDW are read unsigned; all other operand types are read signed.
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

            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int x;
            int y;
            int textPositionInDisplayMemory = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out x, out y, this.ParentPageEntity.Width);

            // Only Hide is handled here: it erases the element area with the page background and
            // returns. Every other state draws with the table colors.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Hide:
                    {
                        DrawingUtils.DrawFlatRectangle(x, y, width, height, this.ParentPageEntity.BackColor, bitmap);
                        return;
                    }
            }
            // A 14-byte image struct at data offset 2 is drawn by the page's ImageDrawer, sized to
            // the element's width and height.
            byte[] ImageStruct = new byte[14];
            Array.Copy(objectData, 2, ImageStruct, 0, ImageStruct.Length);
            this.ParentPageEntity.ImageDrawer.DrawImage(ImageStruct, bitmap, -1, width, height, 0xffffff);

            int barGraphFillColor = 0;
            int barGraphBackColor = 0;

            // The bar's size is at data offsets 16 and 18 and its display address at 20. Byte 30
            // colors the filled part.
            int barGraphWidth = BitConverter.ToUInt16(objectData, 16);
            int barGraphHeight = BitConverter.ToUInt16(objectData, 18);

            barGraphBackColor = objectData[30];

            textPositionInDisplayMemory = BitConverter.ToInt32(objectData, 20);
            int barGraphPositionX;
            int barGraphPositionY;
            DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out barGraphPositionX, out barGraphPositionY, this.ParentPageEntity.Width);

            int percentage;

            byte[] OperandStructBuffer = new byte[8];

            OperandRequest minimumValueStruct;
            long minValueOperand;
            OperandRequest maximumValueStruct;
            long maxValueOperand;

            // The minimum operand struct is at data offset 32 and the maximum at 40, each 8 bytes
            // resolved to one value. Conversion goes through the value's string form, so a
            // non-integer value makes Convert.ToInt64 throw.
            Array.Copy(objectData, 32, OperandStructBuffer, 0, OperandStructBuffer.Length);
            minimumValueStruct = Utils.GetOperandStructValue(OperandStructBuffer, (ushort)1, this.ParentPageEntity.Plc);
            minValueOperand = Convert.ToInt64(minimumValueStruct.Values[0].ToString());

            Array.Copy(objectData, 40, OperandStructBuffer, 0, OperandStructBuffer.Length);
            maximumValueStruct = Utils.GetOperandStructValue(OperandStructBuffer, (ushort)1, this.ParentPageEntity.Plc);
            maxValueOperand = Convert.ToInt64(maximumValueStruct.Values[0].ToString());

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

            // Values at or above the maximum show full and below the minimum show empty; in range the
            // percentage is rounded, e.g. min 0, max 200, value 101 gives (10100 + 100) / 200 =
            // 51. Equal min and max with an in-range value shows full.
            long difference = linkOperandValue - minValueOperand;
            long range = maxValueOperand - minValueOperand;
            if (linkOperandValue >= maxValueOperand)
            {
                percentage = 100;
            }
            else if (linkOperandValue < minValueOperand)
            {
                percentage = 0;
            }
            else
            {
                // This division runs only when min ≤ value < max, so range is at least 1 here.
                percentage = (int)((100 * difference + (range / 2)) / (range));
            }

            // This variable holds the fill height in pixels, not a color. For example, a height of
            // 80 at 51% gives 80·51/100 = 40, so the fill starts 40 pixels above the bar's bottom
            // edge.
            barGraphFillColor =
                barGraphHeight * percentage / 100;
            int y1 = barGraphPositionY + barGraphHeight - barGraphFillColor;
            // The full bar is drawn first and the fill is drawn over its lower part; the reverse
            // order would hide the fill.
            DrawingUtils.DrawFlatRectangle(barGraphPositionX, barGraphPositionY, barGraphWidth, barGraphHeight, color, bitmap);
            DrawingUtils.DrawFlatRectangle(barGraphPositionX, y1, barGraphWidth, barGraphFillColor, barGraphBackColor, bitmap);

        }

        /// <summary>
        /// Min and max are parsed with int.Parse, so a value outside the int range throws. The
        /// percentage is value·100 / (max - min), computed in long before being stored as float.
        /// For example, min 0, max 200 and value 101 give 50. A value above max gives 100 and a
        /// value below min gives 0.
        /// </summary>
        private void computeBarGraphParams(out float percentage, out int minValue, out int maxValue,
            out long linkOperandValue, byte[] objectTable, byte[] objectData)
        {
            byte[] OperandStructBuffer = new byte[8];
            int operandType = objectTable[54];

            OperandRequest minimumValueStruct;
            OperandRequest maximumValueStruct;
            System.Array.Copy(objectData, 32, OperandStructBuffer, 0, OperandStructBuffer.Length);
            minimumValueStruct = Utils.GetOperandStructValue(OperandStructBuffer, (ushort)1, this.ParentPageEntity.Plc);
            minValue = int.Parse(minimumValueStruct.Values[0].ToString());

            System.Array.Copy(objectData, 40, OperandStructBuffer, 0, OperandStructBuffer.Length);
            maximumValueStruct = Utils.GetOperandStructValue(OperandStructBuffer, (ushort)1, this.ParentPageEntity.Plc);
            maxValue = int.Parse(maximumValueStruct.Values[0].ToString());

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

            if (linkOperandValue > maxValue)
            {
                percentage = 100;
                return;
            }
            if (linkOperandValue < minValue)
            {
                percentage = 0;
                return;
            }
            else
            {
                percentage = (linkOperandValue * 100) / (maxValue - minValue);
            }
        }
        /// <summary>
        /// The 8-byte line struct at data offset 16 gives the rectangle that is erased on hide and
        /// the size used for the image. The inner bar offset is lineHeight·percentage/100; for
        /// example, 80 and 25 give 20.
        /// </summary>
        private void drawBarGraph(float percentage, int barGraphFillColor,
            byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            byte[] lineStructBuffer = new byte[8];
            int lineX;
            int lineY;
            int lineWidth;
            int lineHeight;

            int eventType = objectTable[4];
            int barFillColor = objectTable[70];
            int barFillTextColor = objectTable[74];
            int imageStructCancel = objectData[29];
            int barBackColor = objectTable[50];
            int color = objectTable[48];
            int isHidden = objectTable[51];

            Array.Copy(objectData, 16, lineStructBuffer, 0, lineStructBuffer.Length);
            DrawingUtils.getLineStructParameter(lineStructBuffer, out lineX, out lineY, out lineWidth, out lineHeight, this.ParentPageEntity.Width);

            // A touch status of 1 with event type 8 switches the stored active state to
            // TouchColor.
            if ((this.TouchStatus == 1) && (eventType == 8))
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    color = this.ParentPageEntity.DisableModeColorAsIndex;
                    barGraphFillColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    color = this.ParentPageEntity.MarkingViewColorAsIndex;
                    barGraphFillColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    color = this.ParentPageEntity.FocusColorAsIndex;
                    barGraphFillColor = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                // Unlike the other states, TouchColor changes only the fill color, taking it from
                // table byte 74.
                case en_ActiveElementOperands.TouchColor:
                    {
                        barGraphFillColor = barFillTextColor;

                        break;
                    }
                case en_ActiveElementOperands.Hide:
                    {
                        DrawingUtils.DrawFlatRectangle(lineX, lineY, lineWidth, lineHeight, this.ParentPageEntity.BackColor, bitmap);
                        return;
                    }
                default:
                    break;
            }

            byte[] ImageStruct = new byte[14];
            Array.Copy(objectData, 2, ImageStruct, 0, ImageStruct.Length);
            this.ParentPageEntity.ImageDrawer.DrawImage(ImageStruct, bitmap, -1, lineWidth, lineHeight);

            int barGraphWidth = BitConverter.ToUInt16(objectData, 16);
            int barGraphHeight = BitConverter.ToUInt16(objectData, 18);

            int textPositionInDisplayMemory = BitConverter.ToInt32(objectData, 20);
            int barGraphPositionX;
            int barGraphPositionY;
            DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out barGraphPositionX, out barGraphPositionY, this.ParentPageEntity.Width);

            int barGraphInnerPositionY = 0;
            barGraphInnerPositionY = (int)(lineHeight * percentage / 100);
        }

    }
}
