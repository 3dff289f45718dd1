/*
 * Draws a date or time element onto a page bitmap. Draw splits HmiElementBinaryData into a 90-byte
 * link table and the object data that follows it, rebuilding the object data for link type 26.
 * redraw paints the background with the same active-state colour rules as the other colour-vision
 * entities. It then reads five consecutive SystemInt operands from address 30 through the page's
 * PLC and formats them according to objectData[10]. Modes 0 to 9 produce clock, weekday, two-part,
 * three-part or 12-hour strings. Any other mode draws an empty string over the background.
 */
using System;
using Evteria.RemoteOperator.Entities;
using Evteria.ComDriver.Messages.DataRequest;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class RTC : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            // HmiElementBinaryData must hold at least 90 bytes, or the objectData size below is
            // negative and the allocation throws.
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            //Different link type
            if (objectTable[2] == 26)  //link type = 26
            {
                ///array objectTable = Link table
                ///array objectData = Object string element
                int nOfPointerToStorage = objectData[3];
                // As in the numeric element, the rebuilt array is 14 + nOfPointerToStorage bytes
                // shorter than objectData.
                byte[] objectData_New = new byte[objectData.Length - 12 - 2 - nOfPointerToStorage];
                // The tail from index 16 + nOfPointerToStorage is copied to index 2 and ends
                // exactly at the source's last byte. Indexes 0 and 1 of the new array stay zero.
                Array.Copy(objectData, 12 + 4 + nOfPointerToStorage, objectData_New, 2, objectData_New.Length - 2);
                objectData = objectData_New;
            }
            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            // The colour indexes are read from fixed link-table positions. The active-state switch
            // below may replace them.
            int backColorIndex = objectTable[48];
            int touchBackColorIndex = objectTable[70];
            int touchTextColorIndex = objectTable[74];
            byte operandType = objectTable[54];
            int textColorIndex = -1;

            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            var x = BitConverter.ToInt16(objectTable, 16);
            int nWidth, nHeight;
            int tempValueBackColor = objectTable[4];
            int xPosition = (int)BitConverter.ToUInt16(objectTable, 40);
            int yPosition = (int)BitConverter.ToUInt16(objectTable, 42);
            int startAddress = BitConverter.ToInt32(objectTable, 44);
            var appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            var buttonState = (DrawingUtils.en_ButtonState)objectTable[51];

            DrawingUtils.GetPositionFromDisplayAddress(startAddress, out nWidth, out nHeight, ParentPageEntity.Width);

            //Touch State...........................................................
            if ((TouchStatus == 1) && (tempValueBackColor == 8) 
                && ActiveElementOperands != en_ActiveElementOperands.Hide)
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }//...........................................................................
            // States not listed here keep backColorIndex from the link table and leave
            // textColorIndex at -1, so the byte-4 fallback applies.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    backColorIndex = ParentPageEntity.DisableModeColorAsIndex;
                    textColorIndex = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    backColorIndex = ParentPageEntity.MarkingViewColorAsIndex;
                    textColorIndex = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    backColorIndex = ParentPageEntity.FocusColorAsIndex;
                    textColorIndex = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    backColorIndex = touchBackColorIndex;
                    textColorIndex = touchTextColorIndex;
                    break;
                case en_ActiveElementOperands.Hide:
                    // A hidden element is covered with the page background colour and no text is
                    // drawn.
                    DrawingUtils.DrawFlatRectangle(nWidth, nHeight, xPosition, yPosition, ParentPageEntity.BackColor, bitmap);
                    return;
            }
            // The gradient style uses backColorIndex as a gradient pivot value rather than as a
            // plain colour index.
            if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(nWidth, nHeight, xPosition, yPosition, (DrawingUtils.en_GradientPivotColors)backColorIndex, buttonState, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(nWidth, nHeight,
                            xPosition,
                            yPosition,
                            backColorIndex, bitmap);

            var fontIndex = objectData[2];
            var displayModeFormat = objectData[10];
            var text = string.Empty;
            string value = "";
            if (textColorIndex == -1)
            {
                // If no active state set a text colour, byte 4 of objectData provides it.
                textColorIndex = objectData[4];
            }

            // nWidth and nHeight are reused here for the text position read from objectData bytes
            // 6 to 9.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out nWidth, out nHeight, ParentPageEntity.Width);
            int hour;
            string minute;
            string second;
            int day;
            string month;
            string year;
            string am = string.Empty;
            // The five operands are read in one ReadWrite round trip. Their response values are
            // unpacked below by index 0 to 4.
            var readOperands = new ReadOperands
            {
                OperandType = Evteria.ComDriver.OperandTypes.SystemInt,
                StartAddress = 30,
                NumberOfOperands = 5                
            };
            var request = new[] { readOperands };
            ParentPageEntity.Plc.ReadWrite(ref request);
            object[] responseOperands = (object[])request[0].ResponseValues;


            // objectData[10] selects the layout. Each mode builds text from the response indexes
            // it needs.
            switch (displayModeFormat)
            {
                case 0:
                    {

                        minute = Convert.ToUInt16(responseOperands[0]).ToString().PadLeft(2, '0');
                        // Operand 1 is padded to four digits and split into two 2-digit halves.
                        // For example, 930 becomes "0930" and produces "09:30".
                        string hourMin = Convert.ToUInt16(responseOperands[1]).ToString().PadLeft(4, '0');
                        hour = int.Parse(hourMin.Substring(0, 2));
                        string hourString = hourMin.Substring(0, 2);
                        minute = hourMin.Substring(2, 2);
                        text = hourString + ":" + minute;
                        break;
                    }
                case 1:
                    {
                        minute = Convert.ToUInt16(responseOperands[0]).ToString().PadLeft(2, '0');
                        string hourMin = Convert.ToUInt16(responseOperands[1]).ToString().PadLeft(4, '0');
                        hour = int.Parse(hourMin.Substring(0, 2));
                        string hourString = hourMin.Substring(0, 2);
                        minute = hourMin.Substring(2, 2);
                        // The seconds field is padded to two digits, so the value 7 shows as "07".
                        second = Convert.ToUInt16(responseOperands[0]).ToString().PadLeft(2, '0');
                        text = hourString + ":" + minute + ":" + second;
                        break;
                    }
                case 2:
                    {
                        // Operand 4 selects an abbreviated weekday from 1 to 7. Any other value
                        // leaves text empty, so an empty string is drawn.
                        day = Convert.ToUInt16(responseOperands[4]);
                        switch (day)
                        {
                            case 1:
                                text = "Sun";
                                break;
                            case 2:
                                text = "Mon";
                                break;
                            case 3:
                                text = "Tue";
                                break;
                            case 4:
                                text = "Wed";
                                break;
                            case 5:
                                text = "Thu";
                                break;
                            case 6:
                                text = "Fri";
                                break;
                            case 7:
                                text = "Sat";
                                break;
                        }
                        break;
                    }
                case 3:
                    {
                        // This is the same 1 to 7 lookup as mode 2, but with full day names. An
                        // unmatched value again leaves text empty.
                        day = Convert.ToUInt16(responseOperands[4]);
                        switch (day)
                        {
                            case 1:
                                text = "Sunday";
                                break;
                            case 2:
                                text = "Monday";
                                break;
                            case 3:
                                text = "Tuesday";
                                break;
                            case 4:
                                text = "Wednesday";
                                break;
                            case 5:
                                text = "Thursday";
                                break;
                            case 6:
                                text = "Friday";
                                break;
                            case 7:
                                text = "Saturday";
                                break;
                        }
                        break;
                    }
                case 4:
                    {                                
                        month = Convert.ToUInt16(responseOperands[2]).ToString("00");
                        year = Convert.ToUInt16(responseOperands[3]).ToString();
                        // Operand 2 is padded to four digits and split into two halves. For
                        // example, 1203 produces "12/03".
                        string month_year = Convert.ToUInt16(responseOperands[2]).ToString().PadLeft(4, '0');
                        month = month_year.Substring(0, 2);
                        year = month_year.Substring(2, 2);
                        text = month + "/" + year;
                        break;
                    }
                case 5:
                    {
                        month = Convert.ToUInt16(responseOperands[2]).ToString("00");
                        year = Convert.ToUInt16(responseOperands[3]).ToString("00");
                        string month_year = Convert.ToUInt16(responseOperands[2]).ToString().PadLeft(4, '0');
                        month = month_year.Substring(0, 2);
                        year = month_year.Substring(2, 2);
                        // Mode 5 uses the same split as mode 4 but prints the halves in reverse
                        // order. For example, 1203 produces "03/12".
                        text = year + "/" + month;
                        break;
                    }
                case 6:
                    {

                        day = Convert.ToUInt16(responseOperands[1]);
                        month = Convert.ToUInt16(responseOperands[2]).ToString("00");
                        year = Convert.ToUInt16(responseOperands[3]).ToString("00");
                        // The last part comes from characters 2 and 3 of operand 3's decimal
                        // string. For example, 2024 gives "24", while a value with fewer than four
                        // digits makes Substring throw.
                        string year_Last = Convert.ToUInt16(responseOperands[3]).ToString();
                        string month_year = Convert.ToUInt16(responseOperands[2]).ToString().PadLeft(4, '0');
                        month = month_year.Substring(0, 2);
                        year = month_year.Substring(2, 2);
                        year_Last = year_Last.Substring(2, 2);

                        // Operand 2's halves are followed by the last two digits of operand 3. For
                        // example, 1203 and 2024 give "12/03/24".
                        text = month + "/" + year + "/" + year_Last;
                        break;
                    }
                case 7:
                    {
                        day = Convert.ToUInt16(responseOperands[1]);
                        month = Convert.ToUInt16(responseOperands[2]).ToString("00");
                        year = Convert.ToUInt16(responseOperands[3]).ToString("00");
                        string year_Last = Convert.ToUInt16(responseOperands[3]).ToString();
                        string month_year = Convert.ToUInt16(responseOperands[2]).ToString().PadLeft(4, '0');
                        month = month_year.Substring(0, 2);
                        year = month_year.Substring(2, 2);
                        year_Last = year_Last.Substring(2, 2);

                        // This matches mode 6 with the first two parts swapped. For example, 1203
                        // and 2024 give "03/12/24".
                        text = year + "/" + month + "/" + year_Last;
                        break;
                    }
                case 8:
                    {

                        minute = Convert.ToUInt16(responseOperands[0]).ToString().PadLeft(2, '0');
                        string hourMin = Convert.ToUInt16(responseOperands[1]).ToString().PadLeft(4, '0');
                        hour = int.Parse(hourMin.Substring(0, 2));
                        string hourString = hourMin.Substring(0, 2);
                        minute = hourMin.Substring(2, 2);
                        // This is a 12-hour conversion. 17 becomes "05 PM" and 12 stays "12 PM".
                        // Hour 0 stays "00" and gets "AM", because only hours above 12 are
                        // reduced.
                        if (hour >= 12)
                        {
                            if (hour > 12)
                                hourString = (hour - 12).ToString().PadLeft(2, '0');
                            am = "PM";
                        }
                        else
                        {
                            am = "AM";
                        }
                        text = hourString + ":" + minute + " " + am;
                        break;
                    }
                case 9:
                    {
                        minute = Convert.ToUInt16(responseOperands[0]).ToString().PadLeft(2, '0');
                        string hourMin = Convert.ToUInt16(responseOperands[1]).ToString().PadLeft(4, '0');
                        hour = int.Parse(hourMin.Substring(0, 2));
                        string hourString = hourMin.Substring(0, 2);
                        minute = hourMin.Substring(2, 2);
                        second = Convert.ToUInt16(responseOperands[0]).ToString().PadLeft(2, '0');
                        if (hour >= 12)
                        {
                            if (hour > 12)
                                hourString = (hour - 12).ToString().PadLeft(2, '0');
                            am = "PM";
                        }
                        else
                        {
                            am = "AM";
                        }
                        // Mode 9 is mode 8 with seconds added. For example, 1745 becomes "05:45:ss
                        // PM", where ss is the two-digit seconds field.
                        text = hourString + ":" + minute + ":" + second + " " + am;
                        break;
                    }
                default: break;
            }
            // The text, which may be empty, is drawn with no alignment at the position read from
            // objectData.
            ParentPageEntity.FontDrawer.DrawText(nWidth, nHeight, text, bitmap, fontIndex, textColorIndex, backColorIndex, FontDrawer.en_TextAlignment.None, -1, false);
        }
    }
}
