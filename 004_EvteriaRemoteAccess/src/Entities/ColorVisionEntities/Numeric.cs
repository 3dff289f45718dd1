/*
 * Renders a numeric display element from its binary record onto the page bitmap. Draw splits the
 * record into a 90-byte table and a data tail, reshapes the tail for one variant, and hands both
 * to redraw. redraw reads the operand, chooses frame and text colours from the active state and
 * paints the frame. It then formats the value in a fixed order: optional PLC reads for
 * linearisation, unit text decoding, password masking, masking to operand width, then hex, binary,
 * float or padded decimal text, and finally the unit suffix.
 */
using System;
using System.Text;
using Evteria.RemoteAccess.Fonts;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    internal class Numeric : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            // When table byte 2 equals 25, the tail loses its first 16 + unit-length bytes and is
            // copied in from index 2, leaving indices 0 and 1 zero. Example: a 40-byte tail with
            // unit length 5 becomes 21 bytes taken from source bytes 21..39.
            if (objectTable[2] == 25)
            {
                int unitTextLen = objectData[3];//8 lsb of arg total
                byte[] newObjectData = new byte[objectData.Length - 12 - 2 - unitTextLen];
                Array.Copy(objectData, 12 + 4 + unitTextLen, newObjectData, 2, newObjectData.Length - 2);
                objectData = newObjectData;
            }

            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int normalModeColor = objectTable[48];//background (border) &frame color
            int touchModeColor = objectTable[70];//background (border) &frame color
            int touchModeTextColor = objectTable[74];
            int addressClassAttribute = objectTable[54];
            int partialRefresh = BitConverter.ToInt16(objectTable, 16);

            // DW-class operands are read unsigned, so FF FF FF FF gives 4294967295; all other
            // classes read signed and give -1.
            long operandValue;
            Utils.en_OperandTypes addrAttribute = (Utils.en_OperandTypes)addressClassAttribute;
            switch (addrAttribute)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    {
                        operandValue = BitConverter.ToUInt32(objectTable, 58);
                    }
                    break;
                default:
                    {
                        operandValue = BitConverter.ToInt32(objectTable, 58);
                    }
                    break;
            }

            // -1 marks that no state colour was chosen; in that case the text colour later falls
            // back to data byte 4.
            int activeElementTextColor = -1;

            int elemIdFirstByte = objectTable[4];

            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance appearanceOption = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];

            int objStartLeft;
            int objStartTop;
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out objStartLeft, out objStartTop, ParentPageEntity.Width); //Get position according to Width of display

            // This assigns the entity's ActiveElementOperands member, so the following switch sees
            // the touch state.
            if (TouchStatus == 1 && elemIdFirstByte == 8)
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;

            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    normalModeColor = ParentPageEntity.DisableModeColorAsIndex;
                    activeElementTextColor = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    normalModeColor = ParentPageEntity.MarkingViewColorAsIndex;
                    activeElementTextColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    normalModeColor = ParentPageEntity.FocusColorAsIndex;
                    activeElementTextColor = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    normalModeColor = touchModeColor;
                    activeElementTextColor = touchModeTextColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    {
                        // Hide fills the element with the page back colour and returns before any
                        // value is formatted.
                        DrawingUtils.DrawFlatRectangle(objStartLeft, objStartTop, width, height, ParentPageEntity.BackColor, bitmap);
                    }
                    return;
            }

            if (appearanceOption == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(objStartLeft, objStartTop, width, height,
                                                            (DrawingUtils.en_GradientPivotColors)normalModeColor, buttonState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(objStartLeft, objStartTop, width, height, normalModeColor, bitmap);
            }

            // Data layout used below: 2 text background, 4 text colour, 6 text address, 10 touch
            // flag, 12 integer digits, 13 decimal digits, 14 format bits, 16 display format, 66
            // unit length with unit bytes from 67.
            int textBGColor = objectData[2];
            byte touchCntrl = objectData[10];//touch objectDataControl
            byte unitStringSize = objectData[66];//append units string size
            string unitString = "";//append unit
            byte integersSize = objectData[12];
            byte decimalSize = objectData[13];
            ByteBits numericFormatByte = new ByteBits(objectData[14]);
            byte displayFormat = objectData[16];
            string outputDisplayValue = "";

            if (activeElementTextColor == -1)
            {
                activeElementTextColor = objectData[4];
            }

            // The text position comes from data offset 6 and replaces the frame position.
            displayAddress = BitConverter.ToInt32(objectData, 6);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out objStartLeft, out objStartTop, ParentPageEntity.Width);

            //Touch Control Bits
            long valueOnkeyPad = 0;
            long dataMin = 0;
            long dataMax = 0;
            long linMax = 0;
            // With touch flag 1, four 8-byte operand descriptors at data offsets 34, 42, 50 and 58
            // are each resolved against the PLC. The first value of each becomes the keypad value,
            // data minimum, data maximum and linear maximum, in that order. These four values feed
            // only the linearisation step.
            if (touchCntrl == 1)
            {
                byte[] readOperand = new byte[8];
                Array.Copy(objectData, 34, readOperand, 0, readOperand.Length);
                OperandRequest operand = Utils.GetOperandStructValue(readOperand, ParentPageEntity.Plc);
                valueOnkeyPad = Convert.ToInt64(operand.Values[0]);

                Array.Copy(objectData, 42, readOperand, 0, readOperand.Length);
                operand = Utils.GetOperandStructValue(readOperand, ParentPageEntity.Plc);
                dataMin = Convert.ToInt64(operand.Values[0]);

                Array.Copy(objectData, 50, readOperand, 0, readOperand.Length);
                operand = Utils.GetOperandStructValue(readOperand, ParentPageEntity.Plc);
                dataMax = Convert.ToInt64(operand.Values[0]);

                Array.Copy(objectData, 58, readOperand, 0, readOperand.Length);
                operand = Utils.GetOperandStructValue(readOperand, ParentPageEntity.Plc);
                linMax = Convert.ToInt64(operand.Values[0]);
            }

            if (unitStringSize > 0)
            {
                byte[] unitStringBytes = new byte[unitStringSize];
                Array.Copy(objectData, 67, unitStringBytes, 0, unitStringSize);
                // The unit bytes are decoded as UTF-7, so letters and digits pass through
                // unchanged while a '+' begins an encoded sequence.
                unitString = Encoding.UTF7.GetString(unitStringBytes);
            }

            //Draw asterisks instead of the keyboard characters
            if (numericFormatByte[3] == 1) //Password format
            {
                // Password format returns early. With no unit text it shows integersSize
                // asterisks; with unit text it shows that text alone. No value, linearisation or
                // unit suffix is applied.
                if (unitString.Length == 0)
                {
                    outputDisplayValue = new string('*', integersSize);
                }
                else
                {
                    outputDisplayValue = unitString;
                }
                ParentPageEntity.FontDrawer.DrawText(objStartLeft, objStartTop, outputDisplayValue, bitmap, textBGColor, activeElementTextColor, normalModeColor, FontDrawer.en_TextAlignment.None, -1, false);
                return;
            }

            if (touchCntrl == 1)
            {
                // After linearisation the value is masked to the operand width. For example, -1
                // becomes 65535 for Int-class operands and 4294967295 for Long and DW classes, and
                // other classes keep their sign.
                operandValue = Utils.GetLinearizedValue(operandValue, valueOnkeyPad, dataMin, dataMax, linMax);

                switch (addrAttribute)
                {
                    case Utils.en_OperandTypes.MemoryInt:
                    case Utils.en_OperandTypes.SystemInt:
                    case Utils.en_OperandTypes.FastInt:
                        {
                            operandValue = operandValue & 0xFFFF;
                        }
                        break;
                    case Utils.en_OperandTypes.MemoryLong:
                    case Utils.en_OperandTypes.SystemLong:
                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastLong:
                    case Utils.en_OperandTypes.FastDW:
                        {
                            operandValue = operandValue & 0xFFFFFFFF;
                        }
                        break;
                }
            }

            // Hex and binary text is checked only against integersSize. Longer text becomes
            // integersSize asterisks, and decimalSize is ignored.
            if (displayFormat == 1)
            {
                outputDisplayValue = Utils.ConvertNumericToHex(operandValue, addrAttribute);
                if (outputDisplayValue.Length > integersSize)
                {
                    outputDisplayValue = new string('*', integersSize);
                }
            }
            else if (displayFormat == 2)
            {
                outputDisplayValue = Utils.ConvertNumericToBinary(operandValue, addrAttribute);
                if (outputDisplayValue.Length > integersSize)
                {
                    outputDisplayValue = new string('*', integersSize);
                }
            }
            //Check if it's floating point address - only then the byte
            //order is reverst
            else if (addrAttribute == Utils.en_OperandTypes.MemoryFloat)
            {
                // Float text gets no width limit.
                outputDisplayValue = Utils.ConvertNumericToFloat(operandValue);
            }
            else
            {
                // The decimal path works on the digits of the absolute value and puts the sign
                // back after the point is placed, so the point position never counts the minus.
                bool minus = false;
                if (operandValue < 0)
                {
                    minus = true;
                }

                operandValue = Math.Abs(operandValue);

                outputDisplayValue = operandValue.ToString();

                // The limit makes room for a sign and a point. With 3 integer and 2 decimal digits
                // it is 6 for positive values and 7 for negative ones, so 1234567 prints as
                // "******".
                int maxDisplaySize = integersSize + decimalSize;
                if (minus)
                {
                    maxDisplaySize++;
                }
                if (decimalSize > 0)
                {
                    maxDisplaySize++;
                }

                if (outputDisplayValue.Length > maxDisplaySize)
                {
                    outputDisplayValue = new string('*', maxDisplaySize);
                }
                else
                {
                    if (numericFormatByte[0] == 1)//Use zero padding
                    {
                        // Zero padding fills to the full digit count before the point goes in.
                        // With 3 integer and 2 decimal digits, 45 becomes "00045" and then
                        // "000.45".
                        outputDisplayValue = outputDisplayValue.PadLeft(integersSize + decimalSize, '0');

                        string valueAsString = outputDisplayValue.Substring(0, outputDisplayValue.Length - decimalSize);
                        if (decimalSize > 0)
                        {//Add the '.' in the right place (if appropriate)
                            valueAsString += ".";
                        }
                        valueAsString += outputDisplayValue.Substring(outputDisplayValue.Length - decimalSize, decimalSize);

                        outputDisplayValue = valueAsString;

                        // A positive value gets a 0x01 character when format bit 4 is clear. It
                        // takes the place a minus sign would use, so both signs print at the same
                        // length.
                        if (minus)
                        {
                            outputDisplayValue = "-" + outputDisplayValue;
                        }
                        else if (numericFormatByte[4] == 0)//Display space char
                        {
                            outputDisplayValue = (char)0x01 + outputDisplayValue;
                        }
                    }
                    else if (numericFormatByte[6] == 1)//Left fill blanks
                    {
                        int paddingSize = integersSize + decimalSize;

                        // Padding to decimalSize + 1 zeros guarantees one digit before the point.
                        // The whole string is then left-padded with 0x01 to the digit count plus
                        // point and minus. Example: 3 integer and 2 decimal digits with value 5
                        // give "0.05", then a 0x01 sign placeholder when bit 4 is clear, then
                        // padding to 6 characters.
                        outputDisplayValue = outputDisplayValue.PadLeft(decimalSize + 1, '0');
                        string valueAsString = outputDisplayValue.Substring(0, outputDisplayValue.Length - decimalSize);
                        if (decimalSize > 0)
                        {//Add the '.' in the right place (if appropriate)
                            valueAsString += ".";
                            paddingSize++;
                        }

                        valueAsString += outputDisplayValue.Substring(outputDisplayValue.Length - decimalSize, decimalSize);
                        outputDisplayValue = valueAsString;

                        if (minus)
                        {
                            outputDisplayValue = "-" + outputDisplayValue;
                            paddingSize++;
                        }
                        else if (numericFormatByte[4] == 0)
                        {//Display space char
                            outputDisplayValue = (char)0x01 + outputDisplayValue;
                        }

                        outputDisplayValue = outputDisplayValue.PadLeft(paddingSize, (char)0x01);

                    }
                    else  //Fit the output to the number of digits required following the decimal point
                    {
                        // With neither padding flag, the value gets only enough leading zeros for
                        // one digit before the point. So 5 with 2 decimals prints "0.05"; with 0
                        // decimals no point is added, the trailing Substring is empty and 5 prints
                        // "5".
                        outputDisplayValue = outputDisplayValue.PadLeft(decimalSize + 1, '0');
                        string valueAsString = outputDisplayValue.Substring(0, outputDisplayValue.Length - decimalSize);

                        if (decimalSize > 0)
                        {//Add the '.' in the right place (if appropriate)
                            valueAsString += ".";
                        }

                        valueAsString += outputDisplayValue.Substring(outputDisplayValue.Length - decimalSize, decimalSize);
                        outputDisplayValue = valueAsString;
                        if (minus)
                        {
                            outputDisplayValue = "-" + outputDisplayValue;
                        }
                        else if (numericFormatByte[4] == 0)
                        {//Display space char
                            outputDisplayValue = (char)0x01 + outputDisplayValue;
                        }

                    }
                }
            }
            // The unit is appended after one space on every non-password path, including hex,
            // binary, float and asterisk output.
            if (unitString.Length > 0)
            {
                outputDisplayValue = outputDisplayValue + ' ' + unitString;
            }

            ParentPageEntity.FontDrawer.DrawText(objStartLeft, objStartTop, outputDisplayValue, bitmap,
                                                   textBGColor, activeElementTextColor, normalModeColor, FontDrawer.en_TextAlignment.None, -1, false);
        }

    }
}
