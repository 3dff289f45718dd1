/*
 * Draws a ColorVision timer as a background rectangle plus the bound value shown as hours,
 * minutes, seconds and hundredths in one of nine layouts. Draw splits the record into the 90-byte
 * table and the data, and rebuilds the data for one element kind. redraw chooses the colours from
 * the active state, maps the raw value into a non-negative value, reduces it modulo 3600000 and
 * breaks it into time fields. It then builds the string for the format byte at data byte 10.
 */
using System;
using System.Drawing;
using Evteria.RemoteAccess.Fonts;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    /// <summary>
    /// Represents the ColorVision Timer
    /// </summary>
    internal class Timer : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            Byte[] objectTable = new Byte[90];
            Byte[] objectData = new Byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            //No text in Timer       
            if (objectTable[2] == 29)
            {
                // When table byte 2 is 29, the name is cut out as in the numeric field. Two zero
                // bytes are followed by the data from byte 16 + name length, so later offsets line
                // up with the layout that has no name.
                int NameLenth = objectData[3];
                Byte[] temp = new Byte[objectData.Length - 12 - 2 - NameLenth];

                Array.Copy(objectData, 16 + NameLenth, temp, 2, temp.Length - 2);

                objectData = temp;
            }

            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int l_Color = objectTable[48];

            int l_TouchColor = objectTable[70];
            int l_TouchTextColor = objectTable[74];

            int l_OperandType = objectTable[54];

            long l_Data = 0;
            if (l_OperandType == (int)Utils.en_OperandTypes.DW || l_OperandType == (int)Utils.en_OperandTypes.SystemDW
                || l_OperandType == (int)Utils.en_OperandTypes.FastDW)
            {
                // DW types read the value unsigned and others signed; negative signed values are
                // shifted below.
                l_Data = BitConverter.ToUInt32(objectTable, 58);
            }
            else
            {
                l_Data = BitConverter.ToInt32(objectTable, 58);
            }

            int l_TextColor = -1;
            int l_Touch = objectTable[4];
            int l_Width = BitConverter.ToUInt16(objectTable, 40);
            int l_Height = BitConverter.ToUInt16(objectTable, 42);
            int l_ObjectOffset = BitConverter.ToInt32(objectTable, 44);

            DrawingUtils.en_RectAppearance l_Appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState l_ButtonState = (DrawingUtils.en_ButtonState)objectTable[51];

            int l_X;
            int l_Y;
            DrawingUtils.GetPositionFromDisplayAddress(l_ObjectOffset, out l_X, out l_Y, this.ParentPageEntity.Width);

            // A touched element with touch type 8 switches to TouchColor, so the switch below uses
            // the touch colours from table bytes 70 and 74.
            if (this.TouchStatus == Utils.YES && l_Touch == 8)
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // States not listed keep the byte-48 fill colour, and Hide repaints the page
            // background and draws nothing else.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    l_Color = this.ParentPageEntity.DisableModeColorAsIndex;
                    l_TextColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    l_Color = this.ParentPageEntity.MarkingViewColorAsIndex;
                    l_TextColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    l_Color = this.ParentPageEntity.FocusColorAsIndex;
                    l_TextColor = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    l_Color = l_TouchColor;
                    l_TextColor = l_TouchTextColor;
                    break;
                case en_ActiveElementOperands.Hide: //Draw a rectangle the properties color
                    DrawingUtils.DrawFlatRectangle(l_X, l_Y, l_Width, l_Height, this.ParentPageEntity.BackColor, bitmap);
                    return; // It is equal to draw nothing       
            }

            if (l_Appearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(l_X, l_Y, l_Width, l_Height, (DrawingUtils.en_GradientPivotColors)l_Color, l_ButtonState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(l_X, l_Y, l_Width, l_Height, l_Color, bitmap);
            }

            int l_FontIndex = objectData[2];
            String l_Display = "";

            int Hours = 0;
            int Minutes = 0;
            int Seconds = 0;
            int CenturySeconds = 0;

            // Without a state colour, the text colour comes from data byte 4.
            if (l_TextColor == -1)
            {
                l_TextColor = objectData[4];
            }

            // The text is placed at the display address in data bytes 6–9, not at the rectangle's
            // corner.
            l_ObjectOffset = (int)BitConverter.ToInt32(objectData, 6);
            DrawingUtils.GetPositionFromDisplayAddress(l_ObjectOffset, out l_X, out l_Y, this.ParentPageEntity.Width);

            int Format = objectData[10];
            int DecimalCount = objectData[11];
            if (l_Data < 0)
            {
                // A negative signed value is reinterpreted as unsigned 32-bit, so -1 becomes
                // 4294967295.
                l_Data += 4294967296;
            }
            // Values above 2^31 are lowered in fixed steps of 2145600000 until they are at most
            // 2^31.
            while (l_Data > 2147483648) //2^31
            {
                l_Data -= 2145600000;
            }

            // After the modulo the value is below 3600000, so the hours field computed below is
            // always between 0 and 9.
            l_Data = l_Data % 3600000;

            if (Format != 8)
            {
                // The value is split as hundredths, seconds, minutes and hours: 123456 gives 56
                // hundredths, 34 seconds, 20 minutes and 0 hours.
                CenturySeconds = (int)(l_Data % 100);
                l_Data /= 100;
                Seconds = (int)(l_Data % 60);
                l_Data /= 60;
                Minutes = (int)(l_Data % 60);
                l_Data /= 60;
                Hours = (int)l_Data;
            }

            // Each field is two digits wide and separated by dots; with the example above, format
            // 6 shows "00.20.34" and format 5 shows "20.34.56".
            switch (Format)
            {
                case 0:
                    l_Display = Seconds.ToString().PadLeft(2, '0');
                    break;
                case 1:
                    l_Display = Minutes.ToString().PadLeft(2, '0');
                    break;
                case 2:
                    l_Display = Seconds.ToString().PadLeft(2, '0') + "."
                        + CenturySeconds.ToString().PadLeft(2, '0');
                    break;
                case 3:
                    l_Display = Minutes.ToString().PadLeft(2, '0') + "."
                        + Seconds.ToString().PadLeft(2, '0');
                    break;
                case 4:
                    l_Display = Hours.ToString().PadLeft(2, '0') + "."
                        + Minutes.ToString().PadLeft(2, '0');
                    break;
                case 5:
                    l_Display = Minutes.ToString().PadLeft(2, '0') + "."
                        + Seconds.ToString().PadLeft(2, '0')
                        + "." + CenturySeconds.ToString().PadLeft(2, '0');
                    break;
                case 6:
                    l_Display = Hours.ToString().PadLeft(2, '0') + "."
                        + Minutes.ToString().PadLeft(2, '0')
                        + "." + Seconds.ToString().PadLeft(2, '0');
                    break;
                case 7:
                    l_Display = Hours.ToString().PadLeft(2, '0') + "."
                        + Minutes.ToString().PadLeft(2, '0') + "."
                        + Seconds.ToString().PadLeft(2, '0') + "."
                        + CenturySeconds.ToString().PadLeft(2, '0');
                    break;
                case 8:
                    // Format 8 shows whole units padded to DecimalCount digits plus two hundredths
                    // digits. With DecimalCount 3, 123456 gives "1234.56", longer than 6
                    // characters, so it becomes "******".
                    CenturySeconds = (int)(l_Data % 100);
                    l_Data /= 100;
                    l_Display = l_Data.ToString().PadLeft(DecimalCount, '0') + "."
                        + CenturySeconds.ToString().PadLeft(2, '0');
                    if (l_Display.Length > DecimalCount + 3)
                    {
                        l_Display = "".PadLeft(DecimalCount + 3, '*');
                    }
                    break;
            }

            // A format byte outside 0–8 leaves the string empty, so only the background is
            // visible.
            this.ParentPageEntity.FontDrawer.DrawText(l_X, l_Y, l_Display, bitmap, l_FontIndex, l_TextColor, l_Color, FontDrawer.en_TextAlignment.None, -1, false);
        }
    }
}
