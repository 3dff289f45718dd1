/*
 * Draws a straight line element from the bytes after the 90-byte header: byte 2 is a colour index,
 * byte 3 the pen width and bytes 4–11 the start point and extent.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    internal class Line : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] sData = new byte[base.HmiElementBinaryData.Length - 90];
            Array.Copy(base.HmiElementBinaryData, 90, sData, 0, sData.Length);
            redraw(sData, p_Bitmap);
        }

        private void redraw(byte[] objectData, Bitmap bitmap)
        {
            byte[] LineStruct = new byte[8];
            int iWidth = Convert.ToInt32(objectData[3]);

            Color color;
            // Hide redraws the same line in the entity's BackColor, so the line is erased rather
            // than skipped.
            if (base.ActiveElementOperands == en_ActiveElementOperands.Hide)
            {
                color = base.BackColor;
            }
            else
            {
                // Original - Line Color Index
                int iColor = Convert.ToInt32(objectData[2]);
                color = DrawingUtils.GetRgbFromColorTable(iColor);
            }

            Array.Copy(objectData, 4, LineStruct, 0, LineStruct.Length);

            int X, dwLength, Y, dwHeight;
            DrawingUtils.getLineStructParameter(LineStruct, out X, out Y, out dwLength, out dwHeight ,base.ParentPageEntity.Width);
            
            // When both extents are 65535, the end point is given instead as a display address at
            // offset 12. It is converted to a position and made relative to the start, so start
            // (10,20) and end (50,25) give length 40 and height 5.
            if (dwLength == 65535 && dwHeight == 65535 )
            {
                int DisplayAddress = BitConverter.ToInt32(objectData, 12);
               
                DrawingUtils.GetPositionFromDisplayAddress(DisplayAddress, out dwLength, out dwHeight, base.ParentPageEntity.Width);

                dwLength -= X;
                dwHeight -= Y;
            }           

            Point pStart = new Point(X, Y);
            Point pEnd = new Point(X + dwLength, Y + dwHeight);

            DrawingUtils.DrawLine(pStart, pEnd, color, iWidth, bitmap);
        }
    }
}
