/*
 * Draws a straight line, or a single pixel, from the element data after the 90-byte table. Data
 * byte 2 is the color index and byte 3 the thickness, and the 8 bytes at offset 4 give the start
 * point and extent. In Hide state the line is drawn in the entity's BackColor.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    internal class Line : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectData, p_Bitmap);
        }

        private void redraw(byte[] objectData, Bitmap bitmap)
        {
            byte[] displayParams = new byte[8];
            int size = Convert.ToInt32(objectData[3]);
            int originalPosX, originalPosY, width, height;
            Color penColor;
            if (this.ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
            {
                penColor = BackColor;
            }
            else
            {
                penColor = DrawingUtils.GetRgbFromColorTable(Convert.ToInt32(objectData[2]));//color is in 2
            }

            Array.Copy(objectData, 4, displayParams, 0, displayParams.Length);
            DrawingUtils.getLineStructParameter(displayParams, out originalPosX, out originalPosY, out width, out height, ParentPageEntity.Width);

            // Width and height both 0xFFFF mark an end point stored as a display address at data
            // offset 12. The extent is then the end minus the start: from (10,5) to (40,5), width
            // is 30 and height is 0.
            if (width == ushort.MaxValue && height == ushort.MaxValue)
            {
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 4 + 8), out width, out height, ParentPageEntity.Width);
                width -= originalPosX;
                height -= originalPosY;
            }

            // For a one-pixel horizontal or vertical line the extent shrinks by one, so width 30
            // from x=10 ends at x=39 instead of 40.
            if (size == 1)
            {
                if (height == 0)
                {
                    width -= 1;
                }
                else if (width == 0)
                {
                    height -= 1;
                }
            }
            Point pos = new Point(originalPosX, originalPosY);
            Point end = new Point(originalPosX + width, originalPosY + height);

            // A thin line whose extent was 1 or 0 ends up with equal start and end, and it is
            // drawn as a single pixel instead.
            if (pos.X == end.X && pos.Y == end.Y && size == 1)
                DrawingUtils.DrawPixel(pos, penColor, bitmap);
            else
                DrawingUtils.DrawLine(pos, end, penColor, size, bitmap);
        }
    }
}
