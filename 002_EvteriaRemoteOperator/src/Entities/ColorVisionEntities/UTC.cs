/*
 * Draws a date/time text element for a color HMI. Draw splits the element bytes into a 90-byte
 * object table and data, and for element type 28 removes the embedded label so both layouts share
 * offsets. redraw picks background and text colors from the element's active state and paints the
 * rectangle. It then treats the 32-bit value at table offset 58 as seconds counted from 1 January
 * 1900, formats date and time by two style bytes, and writes the text through the page's
 * FontDrawer.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using static Evteria.RemoteOperator.DrawingUtils;
using static Evteria.RemoteOperator.Fonts.FontDrawer;
using static Evteria.RemoteOperator.Utils;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class UTC : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            var objectTable = new byte[90];
            var objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            //in case this is button or Indicator Lamp(with push button style)
            //these types have a special label inside the rectangle.
            if (objectTable[2] == 28)
            {
                int labelLength = objectData[3];

                // For type 28 the label block of labelLength bytes is skipped, and the rest is shifted so
                // it starts at offset 2, keeping the field offsets that redraw reads the same for
                // both layouts.
                byte[] aux = new byte[objectData.Length - 12 - 2 - labelLength];
                // Example: 60 bytes of object data with labelLength 10 give a 36-byte aux filled
                // with 34 bytes taken from offset 26.
                Array.Copy(objectData, 16 + labelLength, aux, 2, aux.Length - 2);

                objectData = aux;
            }

            redraw(objectTable, objectData, p_Bitmap);
        }

        void redraw(byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            // Color indexes come from fixed table offsets: 48 is the background, 70 and 74 the
            // touched background and text.
            int background_color_as_index = objectTable[48];
            int touched_color_as_index = objectTable[70];
            int touched_text_color_as_index = objectTable[74];

            var operand_type = (Utils.en_OperandTypes)objectTable[54];
            BitConverter.ToInt16(objectTable, 16);
            long operand_address;
            // DW, FastDW and SystemDW read offset 58 as unsigned and the rest as signed; this
            // value later becomes the time shown.
            switch (operand_type)
            {
                case en_OperandTypes.DW:
                case en_OperandTypes.FastDW:
                case en_OperandTypes.SystemDW:
                    operand_address = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    operand_address = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            // -1 marks that no state has overridden the text color, so the data's own color is
            // used later.
            int text_color_as_index = -1;

            int border_type = objectTable[4];

            var w = BitConverter.ToUInt16(objectTable, 40);
            var h = BitConverter.ToUInt16(objectTable, 42);
            var pos = BitConverter.ToInt32(objectTable, 44);

            int x, y;


            var appearanceType = (DrawingUtils.en_RectAppearance)objectTable[50];

            var buttonState = (DrawingUtils.en_ButtonState)objectTable[51];

            GetPositionFromDisplayAddress(pos, out x, out y, ParentPageEntity.Width);

            // A touch on an element with border type 8 switches it to the touch colors, unless it
            // is hidden.
            if (TouchStatus == 1)
            {
                if (border_type == 8)
                {
                    if (ActiveElementOperands != en_ActiveElementOperands.Hide)
                        ActiveElementOperands = en_ActiveElementOperands.TouchColor;
                }
            }

            // Each listed state replaces both colors; Hide erases the element with the page back
            // color and returns before any text is drawn, and other values keep the table colors.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    background_color_as_index = ParentPageEntity.DisableModeColorAsIndex;
                    text_color_as_index = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    background_color_as_index = ParentPageEntity.MarkingViewColorAsIndex;
                    text_color_as_index = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    background_color_as_index = ParentPageEntity.FocusColorAsIndex;
                    text_color_as_index = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    background_color_as_index = touched_color_as_index;
                    text_color_as_index = touched_text_color_as_index;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(x, y, w, h, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            //APPEARANCE
            if (appearanceType == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(x, y, w, h, (DrawingUtils.en_GradientPivotColors)background_color_as_index, buttonState, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(x, y, w, h, background_color_as_index, bitmap);


            int Appearance = objectData[2];

            string TextToWrite = "";

            //2nd ROW - SINGLE VALUE
            if (text_color_as_index == -1)//this means it was not touched, or marked or disables..so it's normal
                text_color_as_index = objectData[4];
            // The text position comes from a display address at data offset 6, replacing the
            // rectangle's x and y.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out x, out y, ParentPageEntity.Width);

            long dt = operand_address;

            // Adding 2^32 turns a negative signed read back into its unsigned 32-bit value, so the
            // whole range counts as seconds.
            if (dt < 0) dt += 4294967296L;
            int style1 = objectData[10];
            int style2 = objectData[11];

            // Smaller values, zero included, are raised to this floor before conversion.
            if (dt < 3281904000)
                dt = 3281904000;

            DateTime RefDt = new DateTime(1900, 1, 1);
            // TimeSpan takes its seconds as an int, so the total is added in chunks of at most
            // int.MaxValue; 3300000000 adds 2147483647, then 1152516353.
            while (dt > 0)
            {
                int chunkSeconds = (int)Math.Min(int.MaxValue, dt);
                dt -= chunkSeconds;
                RefDt += new TimeSpan(0, 0, chunkSeconds);
            }
            // Padding to four digits and taking characters 2 and 3 keeps the last two digits of
            // the year, so 2004 becomes 04.
            string year = RefDt.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            string month = RefDt.Month.ToString().PadLeft(2, '0');
            string day = RefDt.Day.ToString().PadLeft(2, '0');

            int hour_int = RefDt.Hour;
            string hour = RefDt.Hour.ToString().PadLeft(2, '0');
            string minutes = RefDt.Minute.ToString().PadLeft(2, '0');
            string seconds = RefDt.Second.ToString().PadLeft(2, '0');

            // Only date styles 4 to 7 write a date; any other style1 leaves it empty, so the text
            // then begins with the space added before the time.
            switch (style1)
            {
                case 4://dd/mm
                    TextToWrite = day + "/" + month;
                    break;
                case 5://mm/dd/
                    TextToWrite = month + "/" + day;
                    break;
                case 6://dd/mm/yy
                    TextToWrite = day + "/" + month + "/" + year;
                    break;
                case 7:// mm/dd/yy
                    TextToWrite = month + "/" + day + "/" + year;
                    break;
            }

            string type = "";

            // For 12-hour styles, hours after 12 lose 12 (13 becomes 01 PM), 12 stays 12 PM and 0
            // stays 00 AM.
            switch (style2)
            {
                //switch statment for 12 clock format
                case 8:
                case 9:

                    if (hour_int >= 12)
                    {
                        if (hour_int > 12)
                        {
                            hour = (hour_int - 12).ToString().PadLeft(2, '0');
                        }
                        type = "PM";
                    }
                    else
                    {
                        type = "AM";
                    }
                    break;
            }

            //case 0    hh:mm
            //case 1    hh:mm:ss
            //case 8    hh:mm tt
            //case 9    hh:mm:ss tt
            switch (style2)
            {
                // A style2 outside these four adds no time, so only the date is drawn.
                case 0:
                    TextToWrite += " " + hour + ":" + minutes;

                    break;
                case 1:
                    TextToWrite += " " + hour + ":" + minutes + ":" + seconds;

                    break;
                case 8:
                    TextToWrite += " " + hour + ":" + minutes + " " + type;

                    break;
                case 9:
                    TextToWrite += " " + hour + ":" + minutes + ":" + seconds + " " + type;

                    break;
            }

            // The text is drawn at the data's position with the data's appearance byte, the
            // resolved colors and no alignment.
            ParentPageEntity.FontDrawer.DrawText(x, y, TextToWrite, bitmap, Appearance, text_color_as_index, background_color_as_index, Fonts.FontDrawer.en_TextAlignment.None, -1, false);
        }
    }
}
