/*
 * Draws a thermometer element: a frame, a background image, a fill bar scaled between two limits
 * and a column of numeric scale labels. redraw first has computeThermometerGraphParams resolve the
 * lower and upper limits (data bytes 30–37 and 38–45) through the PLC and turn the linked operand
 * value into a rounded, clamped percentage. It then passes the percentage, the limits and data
 * byte 28 to drawThermometerGraph. That method draws the frame, the image, the bar and the labels,
 * and it places the labels from a table of display addresses starting at data byte 50.
 */
using System.Drawing;
using Evteria.RemoteOperator.Fonts;
using System;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class ThermometerGraph : ColorVisionEntity
    {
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
            // Data byte 28 is passed in as barGraphFillColor, so it colors the image, the bar and
            // the label text.
            byte precision =objectData[28];
            int percentage;
            int minValue, maxValue;
            long linkOperandValue;
             computeThermometerGraphParams(out percentage, out minValue, out maxValue, out linkOperandValue, objectTable, objectData);
             drawThermometerGraph(percentage, precision, objectTable, objectData, bitmap, minValue, maxValue);
        }
        private void computeThermometerGraphParams(out int percentage, out int minValue, out int maxValue,
    out long linkOperandValue, byte[] objectTable, byte[] objectData)
        {
            byte[] lowArray = new byte[8];
            byte operandType = objectTable[54];
            Array.Copy(objectData, 30, lowArray, 0, lowArray.Length);
            OperandRequest minOr = Utils.GetOperandStructValue(lowArray, 1, this.ParentPageEntity.Plc);
            minValue = int.Parse(minOr.Values[0].ToString());

            Array.Copy(objectData, 38, lowArray, 0, lowArray.Length);
            OperandRequest maxOpRequest = Utils.GetOperandStructValue(lowArray, 1, this.ParentPageEntity.Plc);
            maxValue = int.Parse(maxOpRequest.Values[0].ToString());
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
            // The denominator is computed in long, so a span such as int.MaxValue minus -1 cannot
            // overflow. Example with min -20, max 80, value 30: (100·50 + 50) / 100 = 50. The
            // division runs only when value > min and value ≤ max, so the denominator is at least
            // 1 there.
            long numerator = linkOperandValue - minValue;
            long denominator = (long)maxValue - minValue;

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
            if (numerator > 0)
            {
                percentage = (int)(((100 * numerator) + (denominator / 2)) / denominator);
                return;
            }
            percentage = 0;
        }

        private void drawThermometerGraph(float percentage, int barGraphFillColor, byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap, int minValue, int maxValue)
        {
            byte[] arrayToSkip = new byte[8];
            int left, top, width, height;
            int trasparent = objectTable[4];
            int foreColor = objectTable[70];
            int touchTextColor = objectTable[74];
            int hasTextValfByte = objectData[46];
            int textAlingment = objectData[47];
            int nNumDivisions = objectData[48];
            int bNoDecimals = objectData[29];           
            width = BitConverter.ToUInt16(objectTable, 40);
            height = BitConverter.ToUInt16(objectTable, 42);
            // The element area comes from table bytes 40–47; this is the area Hide erases and the
            // area the touch rule below applies to.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectTable, 44), out left, out top, ParentPageEntity.Width);
            int buttonId = objectData[24];
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_GradientPivotColors pivotColor = (DrawingUtils.en_GradientPivotColors)objectTable[48];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            if (TouchStatus == 1 && trasparent == 8 && this.ActiveElementOperands != en_ActiveElementOperands.Hide)
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;

            //Check if Hide
            if (ActiveElementOperands == en_ActiveElementOperands.Hide)
            {
                DrawingUtils.DrawFlatRectangle(left, top, width, height, ParentPageEntity.BackColor, bitmap);
                return;
            }

            //Draw Rounded rect first
            if (rectAppearance != DrawingUtils.en_RectAppearance.Flat)
            {
                // Table bytes 40–47 are the same width, height and position address read above.
                // Here getLineStructParameter decodes them for the gradient frame.
                Array.Copy(objectTable, 40, arrayToSkip, 0, arrayToSkip.Length);
                DrawingUtils.getLineStructParameter(arrayToSkip, out left, out top, out width, out height, ParentPageEntity.Width);
                DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, pivotColor, buttonState, bitmap);
            }
            
            // From here on, left, top, width and height describe the bar column from data bytes
            // 16–23 instead of the element area.
            Array.Copy(objectData, 16, arrayToSkip, 0, arrayToSkip.Length);
            DrawingUtils.getLineStructParameter(arrayToSkip, out left, out top, out width, out height, ParentPageEntity.Width);
           
          

            // The image uses the element's full size, reduced by 8 pixels on each axis when the
            // frame is a gradient.
            ushort x = BitConverter.ToUInt16(objectTable, 40);
            ushort y = BitConverter.ToUInt16(objectTable, 42);
            byte[] imageStruct = new byte[14];
            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                x -= 8;
                y -= 8;
            }
            Array.Copy(objectData, 2, imageStruct, 0, imageStruct.Length);
            ParentPageEntity.ImageDrawer.DrawImage(imageStruct, bitmap, barGraphFillColor, x, y);
            int barGraphHeight = 0;
            int yCoord = 0;
            // The bar rises from the bottom of the column. Height 120 at 50% gives 60 pixels
            // starting at top + 60.
            barGraphHeight = (int)(height * percentage / 100.0f);
            yCoord = top + height - barGraphHeight;
            DrawingUtils.DrawFlatRectangle(left, yCoord, width, barGraphHeight, barGraphFillColor, bitmap);
            #region Temperature Scale
            // A single label divides by 1, so it shows the maximum.
            int scaleInterval = (maxValue + Math.Abs(minValue)) / Math.Max(1, nNumDivisions - 1);
            // Labels run from the maximum at i = 0 down to the minimum at the last index, evenly
            // spaced using decimal arithmetic. Example with min -20, max 80 and three labels: 80,
            // 30, -20. If byte 48 is 0, no label is drawn.
            for (int i = 0; i < nNumDivisions; i++)
            {
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 50 + 4 * i), out left, out top,ParentPageEntity.Width);
                decimal shownValue = maxValue + (decimal)(minValue - maxValue) * i / Math.Max(1, nNumDivisions - 1);
                // The absolute value is rounded to a whole number, and the sign is added back
                // after the decimal point is inserted.
                string shownStringValue = Math.Abs(shownValue).ToString("0");
                int left1 = 5;
                // The last bNoDecimals digits become the fraction, so the limits act as scaled
                // integers. With one decimal, 80 shows as +8.0; with two decimals, 5 is padded to
                // 05 and shows as +0.05.
                shownStringValue = shownStringValue.PadLeft(bNoDecimals, '0');
                string numRight="";
                string numLeft="";
                if (bNoDecimals > 0)
                {
                    numRight = shownStringValue.Substring(shownStringValue.Length -
                                                      bNoDecimals,bNoDecimals);
                    numLeft = shownStringValue.Substring(0, shownStringValue.Length - bNoDecimals);
                    if (numLeft == "") numLeft = "0";
                    shownStringValue = numLeft + "." + numRight;
                    left1++;
                }
               

                // Zero counts as non-negative and gets a plus sign.
                if (shownValue >= 0) shownStringValue = "+" + shownStringValue;
                else shownStringValue = "-" + shownStringValue;

                // Each label is drawn with alignment None and a final argument of true. Data bytes
                // 46 and 47 go in the two integer slots ahead of the fill color.
                ParentPageEntity.FontDrawer.DrawText(left , top, shownStringValue, bitmap, hasTextValfByte, textAlingment, barGraphFillColor, FontDrawer.en_TextAlignment.None, -1, true);
            }
            #endregion
        }
    }
}
