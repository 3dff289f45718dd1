/*
 * Draws a ColorVision meter: an optional background rectangle, the element's image, and a needle
 * whose angle follows the bound value. Draw splits the binary record into the 90-byte object table
 * and the trailing data, and redraw decodes both. The value is mapped onto the range stored in the
 * data, clamped, turned into an angle between the begin and end angles, and drawn as a line from a
 * pivot point.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    /// <summary>
    /// Represents the ColorVision Meter instance
    /// </summary>
    internal class Meter : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            Byte[] objectTable = new Byte[90];
            Byte[] objectData = new Byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int l_Color = objectTable[48];
            // A colour byte of 0xFF becomes -1, which skips the background rectangle below; the -1
            // is still passed to DrawImage.
            if (l_Color == 0xFF)
            {
                l_Color = -1;
            }

            int l_OperandType = objectTable[54];
            long l_Data = 0;
            if (l_OperandType == (int)Utils.en_OperandTypes.DW || l_OperandType == (int)Utils.en_OperandTypes.SystemDW
                || l_OperandType == (int)Utils.en_OperandTypes.FastDW)
            {
                l_Data = BitConverter.ToUInt32(objectTable, 58);
            }
            else
            {
                l_Data = BitConverter.ToInt32(objectTable, 58);
            }

            int l_Width = BitConverter.ToUInt16(objectTable, 40);
            int l_Height = BitConverter.ToUInt16(objectTable, 42);
            int l_ObjectOffset = BitConverter.ToInt32(objectTable, 44);

            int l_X;
            int l_Y;
            DrawingUtils.GetPositionFromDisplayAddress(l_ObjectOffset, out l_X, out l_Y, this.ParentPageEntity.Width);

            switch (this.ActiveElementOperands)
            {
                // Hide repaints the area with the page background and returns before the image and
                // needle are drawn.
                case en_ActiveElementOperands.Hide: //Draw a rectangle the properties color
                    DrawingUtils.DrawFlatRectangle(l_X, l_Y, l_Width, l_Height, this.ParentPageEntity.BackColor, bitmap);
                    return; // It is equal to draw nothing       
            }

            if (l_Color > -1)
            {
                DrawingUtils.DrawFlatRectangle(l_X, l_Y, l_Width, l_Height, l_Color, bitmap);
            }

            Byte[] l_ObjDataOrig = new Byte[14];
            // The 14-byte image descriptor starts at data byte 2, and the image is drawn on every
            // visible redraw.
            Array.Copy(objectData, 2, l_ObjDataOrig, 0, l_ObjDataOrig.Length);
            this.ParentPageEntity.ImageDrawer.DrawImage(l_ObjDataOrig, bitmap, l_Color, l_Width, l_Height);

            int l_Type = objectData[16];
            int l_Size = objectData[17];
            int l_Width2 = objectData[18];
            int l_Appearance = objectData[19];
            // The element position is overwritten here with the needle's pivot point from data
            // bytes 20 and 22, which the line below starts from.
            l_X = BitConverter.ToUInt16(objectData, 20);
            l_Y = BitConverter.ToUInt16(objectData, 22);
            int l_BeginAngle = BitConverter.ToUInt16(objectData, 24);
            int l_EndTemp = BitConverter.ToUInt16(objectData, 26);

            long l_FromData;
            long l_ToData;

            // The range bounds are read with the same signedness rule as the value, so a DW value
            // and its bounds compare consistently.
            if (l_OperandType == (int)Utils.en_OperandTypes.DW || l_OperandType == (int)Utils.en_OperandTypes.SystemDW
                || l_OperandType == (int)Utils.en_OperandTypes.FastDW)
            {
                l_FromData = BitConverter.ToUInt32(objectData, 28);
                l_ToData = BitConverter.ToUInt32(objectData, 32);
            }
            else
            {
                l_FromData = BitConverter.ToInt32(objectData, 28);
                l_ToData = BitConverter.ToInt32(objectData, 32);
            }

            // With appearance 0 the sweep runs downward (end is moved below begin); otherwise it
            // runs upward (begin is moved below end). For example, appearance 0 with begin 225 and
            // end 315 gives end -45, a sweep of -270 degrees.
            if (l_Appearance == 0)
            {
                if (l_EndTemp >= l_BeginAngle)
                {
                    l_EndTemp -= 360;
                }

            }
            else
            {
                if (l_BeginAngle >= l_EndTemp)
                {
                    l_BeginAngle -= 360;
                }
            }

            double l_PlotAngle;
            // The value's position in its range, as a fraction. A zero-width range gives 0, and
            // the result is clamped to 0–1, so value 50 in 0–100 gives 0.5 and value 150 gives 1.
            if (l_ToData == l_FromData)
            {
                l_PlotAngle = 0;
            }
            else
            {
                l_PlotAngle = (double)((double)l_Data - (double)l_FromData) / (double)((double)l_ToData - (double)l_FromData);
            }

            if (l_PlotAngle > 1)
            {
                l_PlotAngle = 1;
            }
            else if (l_PlotAngle < 0)
            {
                l_PlotAngle = 0;
            }

            if (l_Appearance == 0)
            {
                l_PlotAngle = l_BeginAngle + l_PlotAngle * (l_EndTemp - l_BeginAngle);
            }
            else
            {
                l_PlotAngle = l_BeginAngle + l_PlotAngle * (l_EndTemp - l_BeginAngle);
            }

            // Converts to the angle fed to Sin and Cos, rounded to whole degrees. With begin 225,
            // end -45 and a fraction of 0.5, the angle is 90 and then 0, which points the needle
            // straight up.
            l_PlotAngle = 90 - l_PlotAngle;
            l_PlotAngle = Math.Round(l_PlotAngle, 0);

            // The needle end lies l_Size pixels from the pivot, with Y decreasing upward. Data
            // byte 16 gives the line type and byte 18 its width.
            DrawingUtils.DrawLine(l_X, l_Y, l_X + (int)(l_Size * Math.Sin((l_PlotAngle * Math.PI) / 180)),
                l_Y - (int)(l_Size * Math.Cos((l_PlotAngle * Math.PI) / 180)), l_Type, ((float)l_Width2), bitmap);
        }
    }

}
