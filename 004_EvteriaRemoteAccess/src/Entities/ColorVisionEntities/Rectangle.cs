/*
 * Draws a ColorVision rectangle as four line segments read from the element's binary data, in the
 * colour table entry it names, or in BackColor when the element is hidden.
 */
namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    class Rectangle : ColorVisionEntity
    {
        #region Public Method

        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            // Skips the first 90 bytes; the rest holds colour index at byte 2, thickness at byte 3
            // and four 8-byte segments, so at least 126 bytes are needed.
            byte[] rectangleData = new byte[HmiElementBinaryData.Length - 90];
            System.Array.Copy(HmiElementBinaryData, 90, rectangleData, 0, rectangleData.Length);
            redraw(rectangleData, bitmap);
        }

        #endregion

        #region Private Method

        private void redraw(byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            byte[] lineStructParameterData = new byte[8];
            int thickness = System.Convert.ToInt32(objectData[3]);
            int left, top, width, height;
            System.Drawing.Color actColor;
            if (ActiveElementOperands.Equals(en_ActiveElementOperands.Hide))
                actColor = BackColor;
            else
            {
                int colorIndex = System.Convert.ToInt32(objectData[2]);
                actColor = DrawingUtils.GetRgbFromColorTable(colorIndex);
            }
            // Segment i comes from offset i*8+4 (4, 12, 20, 28); a segment with height 0 is drawn
            // thickness pixels tall, one with width 0 thickness pixels wide, and any other is
            // skipped.
            for (int i = 0; i < 4; i++)
            {
                System.Array.Copy(objectData, i * 8 + 4, lineStructParameterData, 0, lineStructParameterData.Length);
                DrawingUtils.getLineStructParameter(lineStructParameterData, out left, out top, out width, out height, ParentPageEntity.Width);
                if (height == 0)
                    DrawingUtils.DrawFlatRectangle(left, top, width, height + thickness, actColor, bitmap);
                else if (width == 0)
                    DrawingUtils.DrawFlatRectangle(left, top, width + thickness, height, actColor, bitmap);
            }

        }

        #endregion
    }
}
