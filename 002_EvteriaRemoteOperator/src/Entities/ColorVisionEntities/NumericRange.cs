/*
 * Draws a numeric display element, with colours chosen by value range and optional attached text,
 * onto a page bitmap. Draw splits HmiElementBinaryData into a 90-byte link table and the object
 * data that follows it. For link type 45 it rebuilds the object data first, then passes both
 * arrays to redraw. redraw reads the linked value and scans a range list whose bounds come from
 * PLC operands to pick text and back colours. The entity's active state can then override those
 * colours before the background is painted. Finally it formats the value as hex, binary, float or
 * fixed-point decimal and draws it, optionally followed by text.
 */
using System;
using System.Linq;
using System.Drawing;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.ComDriver.Messages.DataResponse;
using Evteria.ComDriver.Protocols;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class NumericRange : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            // HmiElementBinaryData must hold at least 90 bytes. With fewer, the objectData length
            // below is negative and the array allocation throws.
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            //Different link type
            if (objectTable[2] == 45)  //link type = 45   -> (numeric + range of text)
            {
                ///array objectTable = Link table
                ///array objectData = Object string element
                int nOfPointerToStorage = objectData[3];
                // The rebuilt array drops 14 + nOfPointerToStorage bytes. For example, a 100-byte
                // objectData with objectData[3] = 4 becomes 82 bytes.
                byte[] objectData_New = new byte[objectData.Length - 12 - 2 - nOfPointerToStorage];
                // Bytes from index 16 + nOfPointerToStorage to the end land at index 2, so indexes
                // 0 and 1 of the new array stay zero. With the numbers above, 80 bytes are copied
                // from index 20, which ends exactly at the last source byte.
                Array.Copy(objectData, 12 + 4 + nOfPointerToStorage, objectData_New, 2, objectData_New.Length - 2);
                objectData = objectData_New;
            }
            redraw(objectTable, objectData, p_Bitmap);
        }

        /// <summary>
        /// All offsets below index into the two arrays built by Draw, not into
        /// HmiElementBinaryData. For link type 45, objectData is the rebuilt array, so its offsets
        /// are shifted relative to the raw data.
        /// </summary>
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int backColorIndex = objectTable[48];
            int touchBackColorIndex = objectTable[70];
            int touchTextColorIndex = objectTable[74];
            byte operandType = objectTable[54];
            Int64 tempValueLink;
            int textColorIndex = -1;

            // DW operand types are read as unsigned, so 0xFFFFFFFF becomes 4294967295 instead of
            // -1. The Int64 holds either form without loss.
            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    tempValueLink = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    tempValueLink = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            var x = BitConverter.ToInt16(objectTable, 16);
            int nWidth, nHeight;
            int tempValueBackColor = objectTable[4];
            int tempValuePointerLink;
            int nOfRanges;
            int xPosition = (int)BitConverter.ToUInt16(objectTable, 40);
            int yPosition = (int)BitConverter.ToUInt16(objectTable, 42);
            int startAddress = BitConverter.ToInt32(objectTable, 44);
            var appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            var buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            int position;
            // The two outputs of this call are passed as the first two arguments of the background
            // rectangle calls below. They are overwritten later for the text position.
            DrawingUtils.GetPositionFromDisplayAddress(startAddress, out nWidth, out nHeight, ParentPageEntity.Width);
            // The range block starts after the text block whose length is objectData[66]. It holds
            // a 2-byte range count, then 20 bytes that are skipped, then the entries. For example,
            // objectData[66] = 5 puts the count at 72 and the first entry at 94.
            position = 66 + objectData[66] + 1 + 2 + 20;
            nOfRanges = BitConverter.ToUInt16(objectData, (66 + objectData[66] + 1));

            //use storage Elements
            int i = 1;
            // Each entry is 20 bytes: an 8-byte "from" operand, an 8-byte "to" operand and 4
            // colour bytes. The second entry in the example above therefore starts at 114.
            while (i <= nOfRanges)
            {
                byte[] operandForSearch = new byte[8];
                Int64? rangeFrom = null;
                Int64? rangeTo = null;
                #region Search Operands Colors And Text
                Array.Copy(objectData, position, operandForSearch, 0, operandForSearch.Length);
                // An operand whose first byte is 0 is not read, so that bound stays null and the
                // entry can never match.
                if (operandForSearch[0] != 0)
                {
                    OperandRequest oRequest = Utils.GetOperandStructValue(operandForSearch, ParentPageEntity.Plc);
                    rangeFrom = Convert.ToInt64(oRequest.Values[0]);
                }
                position += 8;

                Array.Copy(objectData, position, operandForSearch, 0, operandForSearch.Length);
                if (operandForSearch[0] != 0)
                {
                    rangeTo = Convert.ToInt64(Utils.GetOperandStructValue(operandForSearch, ParentPageEntity.Plc).Values[0]);
                }
                position += 8;
                #endregion
                // Bounds are inclusive and the first matching entry ends the scan. With from = 10
                // and to = 20, the values 10, 15 and 20 match, while 21 moves on to the next
                // entry.
                if (rangeFrom.HasValue && rangeTo.HasValue && tempValueLink >= rangeFrom && tempValueLink <= rangeTo)
                {
                    tempValuePointerLink = BitConverter.ToUInt16(objectData, (position));
                    // The text colour is the low byte of the 2-byte field at this position. The
                    // back colour is the byte two positions further on.
                    textColorIndex = objectData[position];
                    position = position + 2;
                    backColorIndex = objectData[position];
                    break;
                }
                ++i;
                // A non-matching entry skips its 4 colour bytes here, after the 16 operand bytes
                // above. That keeps the 20-byte stride.
                position += 4;
            }
            //Touch State...........................................................
            if((TouchStatus == 1) && (tempValueBackColor == 8)  
                && ActiveElementOperands != en_ActiveElementOperands.Hide)
            {
                // This is reached only when TouchStatus is 1, link-table byte 4 is 8 and the
                // element is not hidden. The new state is stored on the entity itself, so it
                // outlives this call.
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }//..................................................................................
            // This runs after the range scan, so each listed state replaces any colours a range
            // chose. Other states keep the range colours or the defaults.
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
                    // A hidden element is covered with the page background colour, and no text or
                    // value is drawn.
                    DrawingUtils.DrawFlatRectangle(nWidth, nHeight, xPosition, yPosition, ParentPageEntity.BackColor, bitmap);
                    return;
            }
            if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(nWidth, nHeight, xPosition, yPosition, (DrawingUtils.en_GradientPivotColors)backColorIndex, buttonState, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(nWidth, nHeight,
                            xPosition,
                            yPosition,
                            backColorIndex, bitmap);

            // The text section of objectData starts here. Bytes 12 and 13 give the integer and
            // fraction digit counts, and byte 14 holds the option bits tested below.
            int fontIndex = objectData[2];
            var useLink = objectData[10];
            var OperandStructType = objectData[11];
            var numberOfChars = objectData[66];
            var text = string.Empty;
            int integer = objectData[12];
            int fraction = objectData[13];
            ByteBits options = new ByteBits(objectData[14]);
            var numberType = objectData[16];
            string value = "";
            // If neither a matching range nor an active state set a text colour, byte 4 of
            // objectData provides the default.
            if (textColorIndex == -1)
            {
                textColorIndex = objectData[4];
            }

            // The outputs are reused as the first two DrawText arguments. The position comes from
            // objectData bytes 6 to 9, not from the link table.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out nWidth, out nHeight, ParentPageEntity.Width);
            Int64 Min = 0;
            Int64 Max = 0;
            Int64 newMin = 0;
            Int64 newMax = 0;

            // When useLink is 1, four operands at objectData 34, 42, 50 and 58 give the source
            // range (Min, Max) and target range (newMin, newMax) used for scaling below.
            if (useLink == 1)
            {
                byte[] operandForSearch = new byte[8];

                Array.Copy(objectData, 34, operandForSearch, 0, operandForSearch.Length);
                Min = Convert.ToInt64(Utils.GetOperandStructValue(operandForSearch, ParentPageEntity.Plc).Values[0]);

                Array.Copy(objectData, 42, operandForSearch, 0, operandForSearch.Length);
                Max = Convert.ToInt64(Utils.GetOperandStructValue(operandForSearch, ParentPageEntity.Plc).Values[0]);

                Array.Copy(objectData, 50, operandForSearch, 0, operandForSearch.Length);
                newMin = Convert.ToInt64(Utils.GetOperandStructValue(operandForSearch, ParentPageEntity.Plc).Values[0]);

                Array.Copy(objectData, 58, operandForSearch, 0, operandForSearch.Length);
                newMax = Convert.ToInt64(Utils.GetOperandStructValue(operandForSearch, ParentPageEntity.Plc).Values[0]);
            }

            bool useText = false;
            // numberOfChars, objectData[66], is also the length of the text block that the range
            // offsets above skip. A value of 0 or 1 means no text is read.
            if (numberOfChars > 1)
            {
                int n = numberOfChars;
                DrawingUtils.en_TextType textType = (DrawingUtils.en_TextType)objectData[69];
                var plcOsVersion = ParentPageEntity.GetPlsOsVersion();
                int dummyTextPriority = 0;

                switch (textType)
                {
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                        {
                            byte[] textStruct = new byte[numberOfChars];
                            // The copy is clamped to the bytes left after index 70. A text block
                            // longer than the data leaves zero bytes at the end of textStruct.
                            int size = Math.Min(textStruct.Length, (objectData.Length - 70));
                            Array.Copy(objectData, 70, textStruct, 0, size);
                            int[] checkXPos;
                            int[] checkYPos;
                            string[] textLines;
                            FontDrawer.en_TextAlignment dummyTextAlignment;
                            // The storage text is looked up with the raw linked value, because
                            // scaling happens only further down.
                            Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref dummyTextPriority, out checkXPos,
                                out checkYPos, out textLines, out dummyTextAlignment, false, (int)tempValueLink, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);
                            text = textLines[0];
                            useText = true;
                            break;
                        }
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        {
                            byte[] operandForSearch = new byte[8];
                            Array.Copy(objectData, 70, operandForSearch, 0, 8);
                            var temp2 = new Int64();
                            // The lookup key comes from the operand at objectData 70. If that
                            // operand's first byte is 0, the key stays 0.
                            if (operandForSearch[0] != 0)
                            {
                                temp2 = Convert.ToInt64(Utils.GetOperandStructValue(operandForSearch, ParentPageEntity.Plc).Values[0]);
                            }

                            // Here numberOfChars includes the 8 operand bytes. The text struct is
                            // the rest, starting at index 78. A numberOfChars below 8 would give a
                            // negative array size and throw.
                            byte[] textStruct = new byte[numberOfChars - 8];
                            int size = Math.Min(textStruct.Length, (objectData.Length - 78));
                            Array.Copy(objectData, 78, textStruct, 0, size);
                            int[] checkXPos;
                            int[] checkYPos;
                            string[] textLines;
                            FontDrawer.en_TextAlignment dummyTextAlignment;
                            Utils.GetStorageTextStructParameters(textStruct, ref fontIndex, ref dummyTextPriority, out checkXPos,
                                out checkYPos, out textLines, out dummyTextAlignment, true, (int)temp2, ParentPageEntity.Width, plcOsVersion, ParentPageEntity.Plc);
                            text = textLines[0];
                            useText = true;
                            break;
                        }
                    default:
                        {
                            byte[] textStruct = new byte[n];
                            // Fixed text is taken from the n bytes at index 67 without clamping.
                            // useText stays false, so in text-only mode an empty result is shown
                            // as asterisks.
                            Array.Copy(objectData, 67, textStruct, 0, n);
                            string[] textLines;

                            textLines = new string[1];
                            text = Utils.GetTextFromByteArray(textStruct);
                            useText = false;
                            break;
                        }
                }
            }
            // Option bit 3 set means text-only mode and skips all number formatting. Any other
            // value formats the number and appends the text.
            if (options[3] != 1)
            {
                switch ((Utils.en_OperandTypes)operandType)
                {
                    case Utils.en_OperandTypes.MemoryInt:
                    case Utils.en_OperandTypes.SystemInt:
                    case Utils.en_OperandTypes.FastInt:
                        {
                            if (useLink == 1)
                            {
                                tempValueLink = Utils.GetLinearizedValue((int)tempValueLink,
                                    (int)Min, (int)Max, (int)newMin, (int)newMax);
                                // After scaling, an Int value is cut to 16 bits. For example, a
                                // scaled 40000 becomes -25536 once cast to Int16.
                                tempValueLink = (Int16)tempValueLink;
                            }
                            break;
                        }
                    case Utils.en_OperandTypes.MemoryLong:
                    case Utils.en_OperandTypes.SystemLong:
                    case Utils.en_OperandTypes.FastLong:
                        {
                            if (useLink == 1)
                            {
                                tempValueLink = Utils.GetLinearizedValue((int)tempValueLink,
                                    (int)Min, (int)Max, (int)newMin, (int)newMax);
                            }
                            break;
                        }
                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        {
                            if (useLink == 1)
                            {
                                // DW values are scaled with unsigned arithmetic, matching the
                                // unsigned read at the top of redraw.
                                tempValueLink = Utils.GetLinearizedValueUnsigned((uint)tempValueLink,
                                    (uint)Min, (uint)Max, (uint)newMin, (uint)newMax);
                            }
                            break;
                        }
                }
                // numberType 1 selects hex and 2 selects binary. Any other value gives a float or
                // decimal result.
                if (numberType == 1)
                {
                    value = Utils.ConvertNumericToHex(tempValueLink, (Utils.en_OperandTypes)operandType);
                    // A result wider than the integer digit count is replaced by that many
                    // asterisks. For example, a 5-digit hex string with integer = 4 becomes
                    // "****".
                    if (value.Length > integer)
                        value = new string('*', integer);
                }
                else if (numberType == 2)
                {
                    value = Utils.ConvertNumericToBinary(tempValueLink, (Utils.en_OperandTypes)operandType);
                    if (value.Length > integer)
                        value = new string('*', integer);
                }
                else
                {
                    // Only MemoryFloat is formatted by ConvertNumericToFloat. Every other type
                    // takes the fixed-point path.
                    if ((Utils.en_OperandTypes)operandType == Utils.en_OperandTypes.MemoryFloat)
                    {
                        value = Utils.ConvertNumericToFloat(tempValueLink);
                    }
                    else
                    {
                        bool isMinus = false;
                        if (tempValueLink < 0)
                            isMinus = true;

                        tempValueLink = Math.Abs(tempValueLink);
                        value = tempValueLink.ToString();
                        // valueLen is the overflow width: digits, plus one for a minus sign, plus
                        // one for the decimal point. For example, -5 with integer = 3 and fraction
                        // = 2 gives 7.
                        int valueLen = integer + fraction;
                        if (isMinus)
                            valueLen += 1;

                        if (fraction > 0)
                            valueLen += 1;

                        // The overflow test counts digits only. For example, 123456 with integer =
                        // 3 and fraction = 2 has 6 digits against 5 and becomes "******".
                        if (value.Length > (integer + fraction))
                        {
                            value = new string('*', valueLen);
                        }
                        else
                        {
                            int Len = integer + fraction;
                            // The padding guarantees at least fraction digits for the split below.
                            // For example, "5" with fraction = 2 becomes "05", which splits into
                            // "" and "05" and then becomes "0.05".
                            value = value.PadLeft(fraction, '0');
                            string valueForFract = "";
                            string valueForInt = "";
                            if (fraction > 0)
                            {
                                valueForFract = value.Substring(value.Length - fraction, fraction);
                                valueForInt = value.Substring(0, value.Length - fraction);
                                if (valueForInt == "")
                                    valueForInt = "0";

                                value = valueForInt + "." + valueForFract;
                                // Len now counts the decimal point. It is the target width for the
                                // padding branches that follow.
                                Len += 1;
                            }
                            // Option bit 0 zero-pads to Len before the sign is added. For example,
                            // -5 with integer = 3 and fraction = 2 becomes "-000.05".
                            if (options[0] == 1)
                            {
                                value = value.PadLeft(Len, '0');
                                if (isMinus)
                                    value = "-" + value;
                                else if (options[4] == 0)
                                {
                                    // With option bit 4 clear, a non-negative value is prefixed
                                    // with \x0001 in the place where a minus sign would go.
                                    value = "\x0001" + value;
                                    Len++;
                                }

                            }
                            else if (options[6] == 1)
                            {
                                // Option bit 6 adds the sign or the \x0001 prefix first. It then
                                // left-pads with \x0001 to Len. For example, -5 becomes "-0.05"
                                // with two \x0001 characters in front.
                                if (isMinus)
                                {
                                    value = "-" + value;
                                    Len++;
                                }
                                else if (options[4] == 0)
                                {
                                    value = "\x0001" + value;
                                    Len++;
                                }
                                value = value.PadLeft(Len, '\x0001');
                            }
                            else
                            {
                                // With neither padding option set, only the sign or the \x0001
                                // prefix is added and the width varies with the value.
                                if (isMinus)
                                {
                                    value = "-" + value;
                                    Len++;
                                }
                                else if (options[4] == 0)
                                {
                                    value = "\x0001" + value;
                                    Len++;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Text-only mode shows asterisks, integer of them, only when the text is empty and
                // came from the fixed-text path or no text block. It draws and returns without any
                // number.
                if (text.Length == 0 && !useText)
                    value = new string('*', integer);
                else
                    value = text;

                ParentPageEntity.FontDrawer.DrawText(nWidth, nHeight, value, bitmap,
                    fontIndex, textColorIndex, backColorIndex, FontDrawer.en_TextAlignment.None, -1, false);
                return;
            }
            // The text follows the formatted number, separated by a single space. Empty text
            // leaves the number unchanged.
            if (text.Length > 0)
                value = value + " " + text;

            ParentPageEntity.FontDrawer.DrawText(nWidth, nHeight, value, bitmap,
                fontIndex, textColorIndex, backColorIndex, FontDrawer.en_TextAlignment.None, -1, false);

        }
    }
}
