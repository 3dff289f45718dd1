/*
 * Draws a rectangle outline as four line segments read from the element data, with the colour at
 * objectData[2] and the line thickness at objectData[3]. A hidden element is drawn in the entity's
 * BackColor instead.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Rectangle : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            byte[] ObjectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 90, ObjectData, 0, ObjectData.Length);
            redraw(ObjectData, bitmap);
        }
        /// <summary>
        /// objectData begins 90 bytes into HmiElementBinaryData. The four 8-byte line structs sit
        /// at offsets 4, 12, 20 and 28.
        /// </summary>
        private void redraw(byte[] objectData, Bitmap bitmap)
        {
            byte[] lineStructBytes = new byte[8];

            int lineThickness = Convert.ToInt32(objectData[3]);
            int xPos, yPos, width, height;
            Color drawingColor;

            if (ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
                drawingColor = BackColor;
            else
                drawingColor = DrawingUtils.GetRgbFromColorTable(Convert.ToInt32(objectData[2]));

            for (int i = 0; i < 4; i++)
            {
                Array.Copy(objectData, i * 8 + 4, lineStructBytes, 0, lineStructBytes.Length);
                DrawingUtils.getLineStructParameter(lineStructBytes,
                    out xPos, out yPos, out width, out height, ParentPageEntity.Width);
                // A segment with zero height is drawn as a horizontal bar lineThickness tall, and
                // one with zero width as a vertical bar lineThickness wide. A segment with both
                // non-zero is not drawn.
                if (height == 0)
                    DrawingUtils.DrawFlatRectangle(xPos, yPos, width, height + lineThickness, drawingColor, bitmap);

                else if (width == 0)
                    DrawingUtils.DrawFlatRectangle(xPos, yPos, width + lineThickness, height, drawingColor, bitmap);
            }
        }
    }
}
