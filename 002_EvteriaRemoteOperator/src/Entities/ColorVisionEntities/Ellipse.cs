/*
 * Draws a one-pixel-wide ellipse outline from the element data that follows the 90-byte table.
 * Data byte 2 is a color-table index, and the 8 bytes at data offset 4 are decoded into the
 * bounding box by getLineStructParameter.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    internal class Ellipse : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectData, bitmap);
        }

        private void redraw(byte[] objectData, Bitmap bitmap)
        {
            byte[] displayParams = new byte[8];
            int x, y, width, height;
            Color penColor;
            if (this.ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
            {
                // In Hide state the outline is still drawn, but in the entity's BackColor, so it
                // paints over an ellipse already on the bitmap instead of being skipped.
                penColor = BackColor;
            }
            else
            {
                penColor = DrawingUtils.GetRgbFromColorTable(Convert.ToInt32(objectData[2]));//color is in 2
            }

            Array.Copy(objectData, 4, displayParams, 0, displayParams.Length);
            DrawingUtils.getLineStructParameter(displayParams, out x, out y, out width, out height, ParentPageEntity.Width);
            DrawingUtils.DrawEllipse(x, y, width, height, penColor, 1, bitmap);
        }
    }
}
