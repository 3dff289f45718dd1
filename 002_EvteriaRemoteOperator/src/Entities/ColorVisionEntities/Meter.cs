/*
 * Draws a meter element. Draw splits the record into the 90-byte object table and the object data,
 * and redraw fills the background, draws the dial image and then draws a needle from the dial
 * center. The needle angle comes from placing the current value within the configured range and
 * mapping that fraction linearly onto the arc between the start and end angles, in the configured
 * direction.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;


namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Meter : ColorVisionEntity
    {


        public override void Draw(Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            this.redraw(objectTable, objectData, bitmap);
        }

        /// <summary>
        /// redraw the current object - used when screen or element was changed
        /// </summary>
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {

            int foreColor = objectTable[48];
            // A color byte of 0xFF means no background color: the fill below is skipped and -1 is
            // passed to the image drawer.
            if (foreColor == 0xFF)
            {
                foreColor = -1;
            }
            byte dataType = objectTable[54];
            short indirect1 = BitConverter.ToInt16(objectTable, 16);
            long value;
            switch ((Utils.en_OperandTypes)dataType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    value = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    value = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int address = BitConverter.ToInt32(objectTable, 44);
            int x, y;
            DrawingUtils.GetPositionFromDisplayAddress(address, out x, out y, this.ParentPageEntity.Width);

            // A hidden meter is blanked with the page background, and neither the dial nor the
            // needle is drawn.
            if (this.ActiveElementOperands == en_ActiveElementOperands.Hide)
            {
                DrawingUtils.DrawFlatRectangle(x, y, width, height, this.ParentPageEntity.BackColor, bitmap);
                return;
            }

            if (foreColor > -1)
            {
                DrawingUtils.DrawFlatRectangle(x, y, width, height, foreColor, bitmap);
            }

            // Fourteen bytes from offset 2 of the object data describe the dial image. The needle
            // fields follow from offset 16.
            byte[] image = new byte[12 + 2];
            Array.Copy(objectData, 2, image, 0, image.Length); //image uses first two bytes as a filler
            this.ParentPageEntity.ImageDrawer.DrawImage(image, bitmap, foreColor, width, height);
            int startAngle = objectData[16];
            int length = objectData[17];
            int thick = objectData[18];
            int direction = objectData[19];
            int centerX = BitConverter.ToUInt16(objectData, 20);
            int centerY = BitConverter.ToUInt16(objectData, 22);
            int startValue = BitConverter.ToUInt16(objectData, 24);
            int endValue = BitConverter.ToUInt16(objectData, 26);
            long minRange;
            long maxRange;
            // The range limits use the same signed or unsigned reading as the value, so all three
            // compare on one scale.
            switch ((Utils.en_OperandTypes)dataType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    minRange = BitConverter.ToUInt32(objectData, 28);
                    maxRange = BitConverter.ToUInt32(objectData, 32);
                    break;
                default:
                    minRange = BitConverter.ToInt32(objectData, 28);
                    maxRange = BitConverter.ToInt32(objectData, 32);
                    break;
            }
            // startValue and endValue are arc angles in degrees. Shifting one of them by 360 makes
            // the sweep negative for direction 0 and positive otherwise. Example: start 225 and
            // end 315 with direction 0 give an end of -45, a sweep of -270.
            if (direction == 0)
            {
                if (endValue >= startValue)
                {
                    endValue = endValue - 360; //going cw. we need to make sure that end is smaller than start, so that it will draw clock wise
                }

            }
            else
            {
                if (startValue >= endValue)
                {
                    startValue = startValue - 360; //going ccw. we need to make sure that end is bigger than start, so that it will draw counter clock wise
                }
            }
            double angle;
            // This is the fraction of the range the value has reached. An empty range gives 0, and
            // values outside the range are clamped so the needle stops at either end of the arc.
            if (maxRange == minRange)
            {
                angle = 0;
            }
            else
            {
                angle = ((double)value - (double)minRange) / ((double)maxRange - (double)minRange);
            }
            if (angle > 1)
            {
                angle = 1;
            }
            else if (angle < 0)
            {
                angle = 0;
            }
            // Interpolates along the sweep. Continuing the example, a value halfway through the
            // range gives 225 + 0.5 * -270 = 90 degrees.
            if (direction == 0)
            {
                angle = startValue + angle * (endValue - startValue);
            }
            else
            {
                angle = startValue + angle * (endValue - startValue);
            }
            // Turns the counterclockwise angle from the positive x axis into one measured
            // clockwise from straight up, which the sine and cosine below expect. In the example,
            // 90 becomes 0, and the needle points straight up because screen y grows downward.
            angle = 90 - angle;

            angle = Math.Round(angle, 0); // round to an int

            // The needle end lies length pixels from the center: x grows with the sine and y
            // shrinks with the cosine of the rounded angle. Byte 16 and the thickness from byte 18
            // are passed straight to the line drawer.
            DrawingUtils.DrawLine(centerX, centerY,
                                            centerX + (int)(length * Math.Sin(angle * Math.PI / 180)),
                                    centerY - (int)(length * Math.Cos(angle * Math.PI / 180)), startAngle, (float)thick, bitmap);
        }

    }
}
