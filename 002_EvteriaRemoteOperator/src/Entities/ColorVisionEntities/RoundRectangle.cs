/*
 * Draws a rounded-rectangle outline one pixel thick. The bounds come from the line struct at
 * objectData offset 4, and the colour from objectData[2], or the entity's BackColor when the
 * element is hidden.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class RoundRectangle : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            byte[] ObjectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 90, ObjectData, 0, ObjectData.Length);
            redraw(ObjectData, bitmap);
        }
        private void redraw(byte[] objectData, Bitmap bitmap)
        {
            byte[] lineStructBytes = new byte[8];

            int xPos, yPos, width, height;
            Color drawingColor;

            if (ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
                drawingColor = BackColor;
            else
                drawingColor = DrawingUtils.GetRgbFromColorTable(Convert.ToInt32(objectData[2]));

            // The single 8-byte line struct provides position, width and height for the whole
            // shape.
            Array.Copy(objectData, 4, lineStructBytes, 0, lineStructBytes.Length);
            DrawingUtils.getLineStructParameter(lineStructBytes,
                out xPos, out yPos, out width, out height, ParentPageEntity.Width);
            DrawingUtils.DrawRoundRectandle(xPos, yPos, width, height, drawingColor, 1, bitmap);
        }
    }
}
