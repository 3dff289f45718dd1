/*
 * Draws a tank-style level element: a background image, a frame rectangle and a fill bar whose
 * height follows the linked operand value between a lower and an upper limit. Draw splits the
 * record into a 90-byte object table and the data after it. redraw takes the element area from the
 * table and the bar area from data bytes 16–23. It resolves both limits through the PLC operand
 * lookup and then scales the bar. Two further helpers hold a separate percentage computation and
 * bar layout that read the same offsets.
 */
using System.Drawing;
using Evteria.RemoteOperator.Fonts;
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class TankGraph : ColorVisionEntity
    {
        /// <summary>
        /// The record must be at least 90 bytes long. Note that redraw takes the data array first
        /// and the table second.
        /// </summary>
        public override void Draw(Bitmap bitmap)
        {
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            byte[] objectTable = new byte[90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            redraw(objectData, objectTable, bitmap);
        }

        private void redraw(byte[] objectData, byte[] objectTable, Bitmap bitmap)
        {
            // A fill byte of 255 becomes -1, and this value is later passed as the frame
            // rectangle's color.
            int foreColor = objectTable[48];
            if (foreColor == 255)
                foreColor = -1;
            byte operandType = objectTable[54];
            int pageNumber = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;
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
            int left, top;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top,
                ParentPageEntity.Width);
            // Hide erases the whole element area with the page background and draws nothing else.
            if (ActiveElementOperands == en_ActiveElementOperands.Hide)
            {
                DrawingUtils.DrawFlatRectangle(left, top, width,
                    height, ParentPageEntity.BackColor, bitmap);
                return;
            }
            byte[] imageStruct = new byte[14];
            Array.Copy(objectData, 2, imageStruct, 0, imageStruct.Length);

            // The image is drawn with color -1 and an extra 0xFFFFFF argument. The frame and bar
            // are drawn afterwards, so they cover the image where they overlap.
            ParentPageEntity.ImageDrawer.DrawImage(imageStruct, bitmap, -1, width, height, 0xFFFFFF);

            // The bar area has its width at data byte 16 and its height at byte 18. Its packed
            // position in bytes 20–23 decodes into displayAddresById as the left edge and
            // positionId as the top.
            ushort x = BitConverter.ToUInt16(objectData, 16);
            ushort y = BitConverter.ToUInt16(objectData, 18);
            int displayAddresById;
            int positionId;
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 20), out displayAddresById, out positionId, ParentPageEntity.Width);
            int barGraphHeight = 0;
            int yCoord = 0;

            // Each limit is an 8-byte operand struct, at data bytes 32–39 and 40–47, resolved
            // against the PLC. Its first value is converted through its string form, so a
            // non-numeric value makes Convert.ToInt64 throw.
            byte[] lowerLimitStruct = new byte[8];
            Array.Copy(objectData, 32, lowerLimitStruct, 0, lowerLimitStruct.Length);
            long lowerLimitVlaue = Convert.ToInt64(Utils.GetOperandStructValue(lowerLimitStruct, 1, ParentPageEntity.Plc).Values[0].ToString());
            byte[] upperLimitStruct = new byte[8];
            Array.Copy(objectData, 40, upperLimitStruct, 0, upperLimitStruct.Length);
            long upLimitVlaue = Convert.ToInt64(Utils.GetOperandStructValue(upperLimitStruct, 1,
                ParentPageEntity.Plc).Values[0].ToString());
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

            // The percentage is clamped and rounded: values above the upper limit give 100, values
            // below the lower limit give 0, and otherwise the result is (100·(v−lo) + (hi−lo)/2) /
            // (hi−lo). Example with lo 0, hi 200, v 50: (5000 + 100) / 200 = 25. The division runs
            // only when v > lo and v ≤ hi, so the divisor is at least 1 there.
            long percantage = (linkOperandValue - lowerLimitVlaue);
            long divider = (upLimitVlaue - lowerLimitVlaue);
            int nPercentage;
            if (linkOperandValue > upLimitVlaue)
            {
                nPercentage = 100;
            }
            else if (linkOperandValue < lowerLimitVlaue)
            {
                nPercentage = 0;
            }
            else if (percantage > 0)
            {
                nPercentage = (int)((10 * 10 * percantage + divider / 2) / (divider));
            }
            else
            {
                nPercentage = 0;
            }

            // The bar grows upward from the bottom of its area. Height 80 at 25% gives a 20-pixel
            // bar starting at top + 60. The frame is drawn first in the fill color, and the bar
            // goes on top in the color from data byte 30.
            barGraphHeight = y * nPercentage / 100;
            yCoord = positionId + y - barGraphHeight;
            DrawingUtils.DrawFlatRectangle(displayAddresById, positionId, x, y, foreColor, bitmap);
            DrawingUtils.DrawFlatRectangle(displayAddresById, yCoord, x, barGraphHeight, objectData[30], bitmap);
        }

        /// <summary>
        /// Both limits are read with int.Parse, so a value outside the int range throws. The 8-byte
        /// buffer is reused for the upper limit after the lower one has been resolved. Out-of-range
        /// values clamp to 0 or 100. Otherwise the raw value times 100 is divided by the limit span
        /// in long arithmetic before becoming a float; with min 0, max 200 and value 50, that is
        /// 5000 / 200 = 25.
        /// </summary>
        private void computeBarGraphParams(out float percentage, out int minValue, out int maxValue,
        out long linkOperandValue, byte[] objectTable, byte[] objectData)
        {
            byte[] minArray = new byte[8];
            byte operandType = objectTable[54];

            Array.Copy(objectData, 32, minArray, 0, minArray.Length);
            OperandRequest minOr = Utils.GetOperandStructValue(minArray, 1, this.ParentPageEntity.Plc);
            minValue = int.Parse(minOr.Values[0].ToString());

            Array.Copy(objectData, 40, minArray, 0, minArray.Length);
            OperandRequest maxOp = Utils.GetOperandStructValue(minArray, 1, this.ParentPageEntity.Plc);
            maxValue = int.Parse(maxOp.Values[0].ToString());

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
            percentage = (linkOperandValue) * 100 / (maxValue - minValue);
        }

        /// <summary>
        /// The bar area comes from data bytes 16–23 through getLineStructParameter. The method then
        /// applies the touch and state colors to the frame and fill colors, erases on Hide, draws
        /// the image sized to the bar area and converts the percentage to a pixel height; for
        /// example, 25% of 80 is 20.
        /// </summary>
        private void drawBarGraph(float percentage, int /*color of move bargraph*/barGraphFillColor, byte[] objectTable,
            byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            byte[] arrayToSkip = new byte[8];
            int left, top, width, height;
            int trasparent = objectTable[4];
            int foreColor = objectTable[70];
            int touchTextColor = objectTable[74];
            int buttonId = objectData[29];
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_GradientPivotColors pivotColor = (DrawingUtils.en_GradientPivotColors)objectTable[48];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];

            Array.Copy(objectData, 16, arrayToSkip, 0, arrayToSkip.Length);
            DrawingUtils.getLineStructParameter(arrayToSkip, out left, out top, out width, out height, ParentPageEntity.Width);
            // The touch rule is the same as in redraw: TouchStatus 1, table byte 4 equal to 8 and
            // not Hide. In the TouchColor case only the fill changes, because foreColor already
            // holds byte 70.
            if (TouchStatus == 1 && trasparent == 8 && this.ActiveElementOperands != en_ActiveElementOperands.Hide)
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    foreColor = ParentPageEntity.DisableModeColorAsIndex;
                    barGraphFillColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Marking:
                    foreColor = ParentPageEntity.MarkingViewColorAsIndex;
                    barGraphFillColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Focus:
                    foreColor = ParentPageEntity.FocusColorAsIndex;
                    barGraphFillColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    barGraphFillColor = touchTextColor;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(left, top, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }
            byte[] imageStruct = new byte[14];
            Array.Copy(objectData, 2, imageStruct, 0, imageStruct.Length);
            ParentPageEntity.ImageDrawer.DrawImage(imageStruct, bitmap, -1, width, height);

            ushort x = BitConverter.ToUInt16(objectData, 16);
            ushort y = BitConverter.ToUInt16(objectData, 18);
            int displayAddresById; int positionId;
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 20), out displayAddresById, out positionId, ParentPageEntity.Width);


            int barGraphHeight = 0;
            barGraphHeight = (int)(height * percentage / 100.0f);
        }
    }
}
