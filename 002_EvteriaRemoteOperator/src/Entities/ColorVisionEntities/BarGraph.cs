/*
 * Renders a bar graph that shows where a linked operand value lies between a minimum and a
 * maximum. Draw splits the element blob into a 90-byte table and its data. redraw reads the fill
 * color and has computeBarGraphParams read the bounds from the PLC and turn the linked value into
 * a rounded 0–100 percentage, then passes that to drawBarGraph. drawBarGraph picks colors from the
 * element's active state and draws the frame flat or with gradient edges. It then draws a filled
 * bar whose length is scaled by the percentage along one of four directions.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class BarGraph : ColorVisionEntity        
    {
        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            // Unlike the other elements, redraw here takes the data array before the table.
            redraw(objectData, objectTable, bitmap);
        }

        private void redraw(byte[] objectData, byte[] objectTable, Bitmap bitmap)
        {
            // The bar fill color is a palette index at data byte 4; states may replace it later.
            int fillColor = objectData[4];

            int percentage = 0x00;
            int buttonType = objectData[2];
            int topLocation = objectTable[48];
            int minValue, maxValue;
            long linkOperandValue;

            // Only the percentage is used afterwards; the bounds and the linked value serve only
            // to compute it.
            computeBarGraphParams(out percentage, out minValue, out maxValue, out linkOperandValue, objectTable, objectData);

            drawBarGraph(percentage, fillColor, objectTable, objectData, bitmap);
        }


        /// <summary>
        /// The minimum and maximum are each described by an 8-byte operand descriptor, at data
        /// offsets 6 and 14, and each resolves to one value read from the PLC. The values pass
        /// through ToString and int.Parse, so a value that is not an integer in the Int32 range
        /// makes int.Parse throw.
        /// </summary>
        private void computeBarGraphParams(out int percentage, out int minValue, out int maxValue, out long linkOperandValue, byte[] objectTable, byte[] objectData)
        {

            #region Parsing data

            /// 06 - 13
            byte[] tmpArr = new byte[8];
            // The linked value sits at table offset 58; the type byte at 54 decides whether it is
            // read as unsigned (DW kinds) or signed, and the long keeps unsigned values above
            // Int32.MaxValue positive.
            byte dataType = objectTable[54];
            Array.Copy(objectData, 6, tmpArr, 0, tmpArr.Length);
            OperandRequest oRequest = Utils.GetOperandStructValue(tmpArr, 1, ParentPageEntity.Plc);
            minValue = int.Parse(oRequest.Values[0].ToString());

            Array.Copy(objectData, 14, tmpArr, 0, tmpArr.Length);
            oRequest = Utils.GetOperandStructValue(tmpArr, 1, ParentPageEntity.Plc);
            maxValue = int.Parse(oRequest.Values[0].ToString());

            Utils.en_OperandTypes dataTypeEnum = (Utils.en_OperandTypes)dataType;
            switch (dataTypeEnum)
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
            #endregion

            #region Computing percentage

            // A zero span gives 0, values above the maximum give 100, values below the minimum
            // give 0, and values in range are rounded to nearest. Example: minimum 0, maximum 200,
            // value 101 gives (100 * 101 + 100) / 200 = 51.
            long operandVal_Minus_MininValue = linkOperandValue - minValue;
            // The cast to long comes before the subtraction, so a span such as Int32.MaxValue -
            // (-1) does not overflow.
            long maxValue_Minus_MinValue = ((long)maxValue - minValue);

            ////compute the percentage
            if (maxValue_Minus_MinValue == 0)
                percentage = 0x00;
            else if (linkOperandValue > maxValue)
                percentage = Convert.ToInt32(100);
            else if (linkOperandValue < minValue)
                percentage = Convert.ToInt32(0);
            else if (operandVal_Minus_MininValue > 0x00)
                percentage = Convert.ToInt32(((((Convert.ToInt64(100) * operandVal_Minus_MininValue) + maxValue_Minus_MinValue / 2) / maxValue_Minus_MinValue)));
            else
                percentage = 0x00;
            #endregion
        }

        /// <summary>
        /// Draws the frame and then the bar, using the percentage from computeBarGraphParams; an
        /// orientation not listed below leaves the bar at zero size, so only the frame appears.
        /// </summary>
        private void drawBarGraph(int percentage, int barGraphFillColor, byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
#region Parse params
            short sh_Width;
            short sh_Height;

            byte[] Line;
            int LeftPost, TopPost, Width, Height;

            // Table byte 4 only serves as the touch flag tested against 8 below; the frame color
            // comes from byte 48.
            int background = objectTable[4];
            int pressColor = objectTable[70];
            int pressFntColor = objectTable[74];
            int painting = objectTable[48];

            sh_Width = BitConverter.ToInt16(objectTable, 40);
            sh_Height = BitConverter.ToInt16(objectTable, 42);
            DrawingUtils.en_BarGraphDrawType drawOrirntation = (DrawingUtils.en_BarGraphDrawType)objectData[3];
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            // The same byte 48 feeds both the flat frame color and the gradient edge color.
            DrawingUtils.en_GradientPivotColors edgeEffectColor = (DrawingUtils.en_GradientPivotColors)objectTable[48];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            Line = new byte[8];
            Array.Copy(objectTable, 40, Line, 0, Line.Length);
            // The 8 bytes at table offset 40 hold the width, height and display address; this call
            // turns them into the frame position and size used for flat drawing and for clearing.
            DrawingUtils.getLineStructParameter(Line, out LeftPost, out TopPost, out Width, out Height, ParentPageEntity.Width);
#endregion

            // A touch switches to TouchColor only when table byte 4 equals 8 and the element is
            // not hidden; the state stays on the entity.
            if ((TouchStatus == 1)
#region added for operand.
            && (background == 8)
            && (ActiveElementOperands != en_ActiveElementOperands.Hide)
#endregion
                )
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }


            // Disable and Marking replace the edge color, the bar color and the flat frame color.
            // Focus and TouchColor replace only the edge color and the bar color, so a flat frame
            // keeps its table color. Hide clears the area to the page back color and returns
            // without drawing a bar.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    {
                        edgeEffectColor = (DrawingUtils.en_GradientPivotColors)ParentPageEntity.DisableModeColorAsIndex;
                        barGraphFillColor = ParentPageEntity.DisableModeTextColorAsIndex;
                        painting = ParentPageEntity.DisableModeColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Marking:
                    {
                        edgeEffectColor = (DrawingUtils.en_GradientPivotColors)ParentPageEntity.MarkingViewColorAsIndex;
                        barGraphFillColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                        painting = ParentPageEntity.MarkingViewColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Focus:
                    {
                        edgeEffectColor = (DrawingUtils.en_GradientPivotColors)ParentPageEntity.FocusColorAsIndex;
                        barGraphFillColor = ParentPageEntity.FocusTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.TouchColor:
                    {
                        edgeEffectColor = (DrawingUtils.en_GradientPivotColors)pressColor;
                        barGraphFillColor = pressFntColor;
                        break;
                    }
                case en_ActiveElementOperands.Hide:
                    {
                        DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, Width, Height, ParentPageEntity.BackColor, bitmap);
                        return;
                    }
            }



            #region Compute LeftPost, TopPost, BarWidth, BarHeight
            // In gradient mode the bar is inset 4 pixels on every side. Example, BottomToTop,
            // gradient, height 100, 50%: barHeight = 92 * 50 / 100 = 46 and barTopPost = TopPost +
            // 54 - 4, so the bar ends 4 pixels above the frame's bottom.
            int barWidth = 0;
            int barHeight = 0;
            int barTopPost = 0;
            int barLeftPost = 0;
            switch (drawOrirntation)
            {
                case DrawingUtils.en_BarGraphDrawType.BottomToTop:
                barWidth = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Width - 8 : sh_Width;
                barHeight = (rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Height - 8 : sh_Height) * percentage / 100;
                barTopPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? (TopPost + (sh_Height - barHeight)) - 4 : TopPost + (sh_Height - barHeight);
                barLeftPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? LeftPost + 4 : LeftPost;
                break;
                case DrawingUtils.en_BarGraphDrawType.TopToBottom:
                barWidth = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Width - 8 : sh_Width;
                barHeight = (rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Height - 8 : sh_Height) * percentage / 100;

                // Top-to-bottom bars stay anchored at the top edge and grow downward.
                barTopPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? TopPost + 4 : TopPost;
                barLeftPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? LeftPost + 4 : LeftPost;
                break;
                case DrawingUtils.en_BarGraphDrawType.LeftToRight:
                // Horizontal bars scale the width instead and keep the full inner height.
                barWidth = (rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Width - 8 : sh_Width) * percentage / 100;
                barHeight = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Height - 8 : sh_Height;
                barTopPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? TopPost + 4 : TopPost;
                barLeftPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? LeftPost + 4 : LeftPost;
                break;
                case DrawingUtils.en_BarGraphDrawType.RightToLeft:
                barWidth = (rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Width - 8 : sh_Width) * percentage / 100;
                barHeight = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? sh_Height - 8 : sh_Height;

                barTopPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? TopPost + 4 : TopPost;
                // Right-to-left bars are anchored at the right edge, so the left position moves
                // left as the width grows.
                barLeftPost = rectAppearance.Equals(DrawingUtils.en_RectAppearance.Gradient) ? (LeftPost + sh_Width - 4) - barWidth : LeftPost + sh_Width - barWidth;
                break;
            }
            #endregion


            // Appearance 0 means a flat frame in the painting color; any other value draws
            // gradient edges with the state's edge color.
            if ((int)rectAppearance == 0)
            {
                DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, Width, Height, painting, bitmap);
            }
            else
            {
                DrawingUtils.DrawRectangleWithGradientEdges(LeftPost, TopPost, sh_Width, sh_Height, (DrawingUtils.en_GradientPivotColors)edgeEffectColor, buttonState, bitmap);
            }

            // The bar is drawn last so it lies over the frame; at 0% its length is zero.
            DrawingUtils.DrawFlatRectangle(barLeftPost, barTopPost, barWidth, barHeight, barGraphFillColor, bitmap);
        }
    }
}
