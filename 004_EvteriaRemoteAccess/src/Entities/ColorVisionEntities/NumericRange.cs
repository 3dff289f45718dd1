/*
 * Draws a ColorVision numeric field: a background rectangle and the bound value formatted as text,
 * with optional suffix text. Draw splits the record into the 90-byte table and the data, and
 * rebuilds the data for one element kind. redraw first scans a table of value ranges whose match
 * sets the fill and text colours, and lets the active state override them. It can linearize the
 * value, then formats it as hex, binary, float or decimal with digit and decimal counts. The flag
 * byte chooses zero fill, padding or sign handling, and fields that do not fit become asterisks.
 */
using System;
using System.Drawing;
using System.Text;

using Evteria.RemoteAccess.Fonts;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    /// <summary>
    /// Represents the ColorVision NumericRange
    /// </summary>
    internal class NumericRange : ColorVisionEntity
    {

        public override void Draw(Bitmap p_Bitmap)
        {
            Byte[] objectTable = new Byte[90];
            Byte[] objectData = new Byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            //No text in Data Range Scale        
            if (objectTable[2] == 0x2d)
            {
                // When table byte 2 is 0x2d, the name (length at data byte 3) is cut out. The new
                // buffer keeps two zero bytes and then the data from byte 16 + name length on;
                // with 100 data bytes and a name length of 4, the buffer holds 82 bytes, 80 of
                // them copied from byte 20.
                int NameLenth = objectData[3];
                Byte[] temp = new Byte[objectData.Length - 12 - 2 - NameLenth];

                Array.Copy(objectData, 16 + NameLenth, temp, 2, temp.Length - 2);

                objectData = temp;
            }

            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            // Starting colours from the table; a matching range below, and then the active state,
            // can replace them.
            int l_Color = objectTable[48];

            int l_TouchColor = objectTable[70];
            int l_TouchTextColor = objectTable[74];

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

            // The suffix text length sits at data byte 66 and the range count right after the
            // text. Range entries begin 22 bytes past that count: with a text length of 5, the
            // count is at 72 and the first entry at 94.
            int StartOfRangesOffset = 66 + objectData[66] + 1 + 2 + 10 + 10;
            int l_NumberOfRanges = BitConverter.ToUInt16(objectData, 66 + objectData[66] + 1);
            // Each entry holds an 8-byte "from" operand, an 8-byte "to" operand and 4 colour
            // bytes. For the first entry above, "to" is at 102, the text colour at 110, the fill
            // colour at 112, and the next entry at 114.
            for (int i = 1; i <= l_NumberOfRanges; i++)
            {
                byte[] ranges = new byte[8];
                long? fromValue = null;
                long? toValue = null;

                Array.Copy(objectData, StartOfRangesOffset, ranges, 0, ranges.Length);
                // A zero first byte means the bound is absent, and a range missing either bound
                // never matches.
                if (ranges[0] != 0)
                {
                    // The operand structure is resolved against the page's PLC, and its first
                    // value becomes the bound.
                    OperandRequest l_OperandRequest = Utils.GetOperandStructValue(ranges, this.ParentPageEntity.Plc);
                    fromValue = Convert.ToInt64(l_OperandRequest.Values[0]);
                }

                StartOfRangesOffset += 8;

                Array.Copy(objectData, StartOfRangesOffset, ranges, 0, ranges.Length);
                if (ranges[0] != 0)
                {
                    OperandRequest l_OperandRequest = Utils.GetOperandStructValue(ranges, this.ParentPageEntity.Plc);
                    toValue = Convert.ToInt64(l_OperandRequest.Values[0]);
                }

                StartOfRangesOffset += 8;

                // The match is inclusive at both ends, and the first matching range wins because
                // the loop breaks.
                if (fromValue != null && toValue != null
                    && l_Data >= fromValue && l_Data <= toValue)
                {
                    int StartOfRangeByOffset = StartOfRangesOffset;
                    int ObjectStringDataOffset = BitConverter.ToUInt16(objectData, StartOfRangeByOffset);
                    ObjectStringDataOffset += StartOfRangeByOffset;
                    // The text colour is the first colour byte and the fill colour is two bytes
                    // after it.
                    l_TextColor = objectData[StartOfRangeByOffset];
                    StartOfRangeByOffset += 2;
                    l_Color = objectData[StartOfRangeByOffset];

                    break;
                }

                StartOfRangesOffset += 4;
            }

            // A touched element with touch type 8 switches to TouchColor, which overrides any
            // range colours.
            if (this.TouchStatus == Utils.YES && l_Touch == 8)
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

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


            // Formatting settings from the data: font at 2, range and scale flags at 10–11, digit
            // and decimal counts at 12–13, flag bits at 14 and number system at 16.
            int l_FontIndex = objectData[2];
            int l_DataRange = objectData[10];
            int l_Scale = objectData[11];
            int l_TextLength = objectData[66];
            String l_Text = "";
            int l_Digits = objectData[12];
            int l_Decimals = objectData[13];
            ByteBits l_Flags = new ByteBits(objectData[14]);
            int l_NumSystem = objectData[16];
            String l_Display = "";

            // If neither a range nor the active state set a text colour, the default at data byte
            // 4 is used.
            if (l_TextColor == -1)
            {
                l_TextColor = objectData[4];
            }

            // The text is placed at its own display address from data bytes 6–9, separate from the
            // rectangle position.
            l_ObjectOffset = (int)BitConverter.ToInt32(objectData, 6);
            DrawingUtils.GetPositionFromDisplayAddress(l_ObjectOffset, out l_X, out l_Y, this.ParentPageEntity.Width);

            Int64 FromDataRange = 0;
            Int64 ToDataRange = 0;
            Int64 FromLinearized = 0;
            Int64 ToLinearized = 0;

            // With the data-range flag set, four 8-byte operand structures at 34, 42, 50 and 58
            // give the source range and the linearized range, each resolved against the PLC.
            if (l_DataRange == (int)Utils.YES)
            {
                Byte[] rallen = new Byte[8];

                Array.Copy(objectData, 34, rallen, 0, rallen.Length);
                var l_OperandRequest = Utils.GetOperandStructValue(rallen, this.ParentPageEntity.Plc);
                FromDataRange = (long)Convert.ToInt64(l_OperandRequest.Values[0]);

                Array.Copy(objectData, 42, rallen, 0, rallen.Length);
                l_OperandRequest = Utils.GetOperandStructValue(rallen, this.ParentPageEntity.Plc);
                ToDataRange = (long)Convert.ToInt64(l_OperandRequest.Values[0]);

                Array.Copy(objectData, 50, rallen, 0, rallen.Length);
                l_OperandRequest = Utils.GetOperandStructValue(rallen, this.ParentPageEntity.Plc);
                FromLinearized = (long)Convert.ToInt64(l_OperandRequest.Values[0]); ;

                Array.Copy(objectData, 58, rallen, 0, rallen.Length);
                l_OperandRequest = Utils.GetOperandStructValue(rallen, this.ParentPageEntity.Plc);
                ToLinearized = (long)Convert.ToInt64(l_OperandRequest.Values[0]);
            }

            // The suffix text is read only when its length byte exceeds 1. It is decoded as UTF-7
            // from data byte 67 and cut at the first NUL.
            if (l_TextLength > 1)
            {
                Byte[] rallName = new Byte[l_TextLength];
                Array.Copy(objectData, 67, rallName, 0, l_TextLength);
                l_Text = UTF7Encoding.UTF7.GetString(rallName);
                l_Text = l_Text.Substring(0, l_Text.IndexOf('\0'));
            }

            // Flag bit 3 shows only the suffix text, or asterisks as wide as the digit count if
            // there is none, and skips the number.
            if (l_Flags[3] == (int)Utils.YES)
            {
                if (l_Text.Length == 0)
                {
                    l_Display = "".PadLeft(l_Digits, '*');
                }
                else
                {
                    l_Display = l_Text;
                }
                this.ParentPageEntity.FontDrawer.DrawText(l_X, l_Y, l_Display, bitmap, l_FontIndex, l_TextColor, l_Color, FontDrawer.en_TextAlignment.None, -1, false);
                return;
            }

            if (l_DataRange == (int)Utils.YES)
            {
                // The linearized value is masked to the operand width, so -1 on a 16-bit type
                // becomes 65535 and on a 32-bit type 4294967295.
                l_Data = Utils.GetLinearizedValue(l_Data, FromDataRange, ToDataRange, FromLinearized, ToLinearized);

                switch (l_OperandType)
                {
                    case (int)Utils.en_OperandTypes.MemoryInt:
                    case (int)Utils.en_OperandTypes.SystemInt:
                    case (int)Utils.en_OperandTypes.FastInt:
                        l_Data = l_Data & 0xffff;
                        break;
                    case (int)Utils.en_OperandTypes.MemoryLong:
                    case (int)Utils.en_OperandTypes.SystemLong:
                    case (int)Utils.en_OperandTypes.DW:
                    case (int)Utils.en_OperandTypes.SystemDW:
                    case (int)Utils.en_OperandTypes.FastLong:
                    case (int)Utils.en_OperandTypes.FastDW:
                        l_Data = l_Data & 0xffffffff;
                        break;
                    default:
                        break;
                }
            }

            // Number system 1 is hex and 2 is binary, and results longer than the digit count
            // become that many asterisks.
            if (l_NumSystem == 1)
            {
                l_Display = Utils.ConvertNumericToHex(l_Data, (Utils.en_OperandTypes)l_OperandType);

                if (l_Display.Length > l_Digits)
                {
                    l_Display = "".PadLeft(l_Digits, '*');
                }
            }
            else if (l_NumSystem == 2)
            {
                l_Display = Utils.ConvertNumericToBinary(l_Data, (Utils.en_OperandTypes)l_OperandType);
                if (l_Display.Length > l_Digits)
                {
                    l_Display = "".PadLeft(l_Digits, '*');
                }
            }
            else
            {
                if (l_OperandType == (int)Utils.en_OperandTypes.MemoryFloat)
                {
                    // MemoryFloat operands are formatted by the float converter, with no digit or
                    // decimal limits applied.
                    l_Display = Utils.ConvertNumericToFloat(l_Data);
                }
                else
                {
                    bool l_NegativeNumber = false;
                    if (l_Data < 0)
                    {
                        l_NegativeNumber = true;
                    }
                    l_Data = Math.Abs(l_Data);

                    l_Display = "" + l_Data;

                    // The maximum width is digits + decimals, plus one for a minus sign and one
                    // for the decimal point. With 3 digits and 2 decimals a positive value may use
                    // 6 characters, so 1234567 becomes "******".
                    int l_Length = l_Digits + l_Decimals;
                    if (l_NegativeNumber)
                    {
                        l_Length++;
                    }
                    if (l_Decimals > 0)
                    {
                        l_Length++;
                    }

                    if (l_Display.Length > l_Length)
                    {
                        l_Display = "".PadLeft(l_Length, '*');
                    }
                    else if (l_Flags[0] == (int)Utils.YES)
                    {
                        // Zero fill pads to digits + decimals and then inserts the point: 1234
                        // with 3 digits and 2 decimals becomes "01234" and then "012.34".
                        l_Display = l_Display.PadLeft(l_Digits + l_Decimals, '0');
                        String l_ZerosTempString = l_Display.Substring(0, l_Display.Length - l_Decimals);

                        if (l_Decimals > 0)
                        {
                            l_ZerosTempString += ".";
                        }

                        l_ZerosTempString += l_Display.Substring(l_Display.Length - l_Decimals, l_Decimals);
                        l_Display = l_ZerosTempString;

                        if (l_NegativeNumber)
                        {
                            l_Display = "-" + l_Display;
                        }
                        else if (l_Flags[4] == (int)Utils.YES)
                        {
                            //Do nothing
                        }
                        else
                        {
                            // Positive values get a leading 0x01 character unless flag bit 4 is
                            // set, and the same rule is used in all three decimal branches.
                            l_Display = (char)0x01 + l_Display;
                        }
                    }
                    else if (l_Flags[6] == (int)Utils.YES)
                    {
                        // Flag bit 6 zero-fills only enough for one integer digit, then left-pads
                        // with 0x01 up to the full width. The value 5 with 3 digits and 2 decimals
                        // gives "0.05", which gains a 0x01 prefix and then one more pad character
                        // to reach 6.
                        int l_TotalChars = l_Digits + l_Decimals;
                        l_Display = l_Display.PadLeft(l_Decimals + 1, '0');
                        String l_TempString = l_Display.Substring(0, l_Display.Length - l_Decimals);
                        if (l_Decimals > 0)
                        {
                            l_TempString += ".";
                            l_TotalChars++;
                        }

                        l_TempString += l_Display.Substring(l_Display.Length - l_Decimals, l_Decimals);

                        l_Display = l_TempString;

                        if (l_NegativeNumber)
                        {
                            l_Display = "-" + l_Display;
                            l_TotalChars++;
                        }
                        else if (l_Flags[4] == (int)Utils.YES)
                        {
                            //Do nothing
                        }
                        else
                        {
                            l_Display = (char)0x01 + l_Display;
                        }

                        l_Display = l_Display.PadLeft(l_TotalChars, (char)0x01);
                    }
                    else
                    {
                        // Without padding the value is zero-filled to one more digit character than
                        // decimals; a value of 5 with 2 decimals shows as 0.05.
                        l_Display = l_Display.PadLeft(l_Decimals + 1, '0');
                        String l_TempString = l_Display.Substring(0, l_Display.Length - l_Decimals);
                        if (l_Decimals > 0)
                        {
                            l_TempString += ".";
                        }

                        l_TempString += l_Display.Substring(l_Display.Length - l_Decimals, l_Decimals);
                        // The value with its decimal point inserted is then given its sign prefix
                        // below.
                        l_Display = l_TempString;

                        if (l_NegativeNumber)
                        {
                            l_Display = "-" + l_Display;
                        }
                        else if (l_Flags[4] == (int)Utils.YES)
                        {
                            //Do nothing
                        }
                        else
                        {
                            l_Display = (char)0x01 + l_Display;
                        }
                    }
                }
            }

            // Any suffix text follows the number after one space.
            if (l_Text.Length > 0)
            {
                l_Display = l_Display + " " + l_Text;
            }
            this.ParentPageEntity.FontDrawer.DrawText(l_X, l_Y, l_Display, bitmap, l_FontIndex, l_TextColor, l_Color, FontDrawer.en_TextAlignment.None, -1, false);

        }

    }
}
