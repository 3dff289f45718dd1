/*
 * Draws an ellipse outline for a color vision element from the element's data after its 90-byte
 * header. When the element is hidden, it draws in the background color so the shape is painted
 * over.
 */
using System;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    class Ellipse : ColorVisionEntity
    {
        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            // Input shorter than 90 bytes gives a negative array length, and the allocation
            // throws.
            byte[] objectData = new byte[this.HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            redraw(objectData, bitmap);
        }

        private void redraw(byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            byte[] lineStructBuffer = new byte[8];
            int x;
            int y;
            int width;
            int height;

            System.Drawing.Color color;

            if (this.ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
            {
                color = this.BackColor;
            }
            else
            {
                int colorIndex = Convert.ToInt32(objectData[2]);
                color = DrawingUtils.GetRgbFromColorTable(colorIndex);
            }
            // The 8-byte line struct at offset 4 holds the bounding box, which is scaled to
            // coordinates using the page width.
            Array.Copy(objectData, 4, lineStructBuffer, 0, lineStructBuffer.Length);
            DrawingUtils.getLineStructParameter(lineStructBuffer, out x, out y, out width, out height, this.ParentPageEntity.Width);
            DrawingUtils.DrawEllipse(x, y, width, height, color, 1, bitmap);
        }
    }
}
