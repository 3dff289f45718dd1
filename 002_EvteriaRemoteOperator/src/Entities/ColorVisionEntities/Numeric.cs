/*
 * Draws a numeric display element: it fills the element's rectangle in the color for its current
 * state and renders the operand value as text at a separate text position. The value can first be
 * linearized through four operands read from the PLC. It is then formatted as hex, binary, float
 * or fixed-point decimal, with sign, padding and overflow asterisks, and followed by a unit that
 * is either fixed text or a text storage entry. Draw prepares the object data first, reshaping it
 * for table type 25, so that redraw reads the same offsets in either layout.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Numeric : ColorVisionEntity
    {

        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            // For table type 25 the object data is rebuilt. The bytes from 16 + objectData[3]
            // onward move to offset 2 of a new array whose first two bytes stay zero, so an
            // original offset o lands at o - 14 - objectData[3]. Example: 100 bytes with
            // objectData[3] = 4 give an 82-byte array holding bytes 20 through 99 from offset 2.
            if (objectTable[2] == 25)
            {
                byte[] newObjectData;
                int index = objectData[Convert.ToInt32(3)];
                newObjectData = new byte[objectData.Length - 12 - 2 - index];
                Array.Copy(objectData, 16 + index, newObjectData, 2, newObjectData.Length - 2);
                objectData = newObjectData;
            }
            this.redraw(objectTable, objectData, p_Bitmap);
        }


        /// <summary>
        /// redraw the current object - used when screen or element was changed
        /// </summary>
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            // The colors, size and position come from the object table. The value at offset 58 is
            // read unsigned for DW operands and signed otherwise, and is held in a long so both
            // ranges fit.
            int foreColor = objectTable[48];
            int touchColor = objectTable[70];
            int touchColorText = objectTable[74];
            byte dataType = objectTable[54];
            int indirect1 = BitConverter.ToInt16(objectTable, 16);
            long value;
            switch ((Utils.en_OperandTypes)dataType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    value = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    value = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            int txtForeColor = -1;
            int type = objectTable[4];
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int address = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState colorLineState = (DrawingUtils.en_ButtonState)objectTable[51];
            int x, y;
            DrawingUtils.GetPositionFromDisplayAddress(address, out x, out y, this.ParentPageEntity.Width);
            // A touch on a type 8 element stores TouchColor as the element's state, unless the
            // element is hidden.
            if ((this.TouchStatus == 1) && (type == 8)
                    && (this.ActiveElementOperands != en_ActiveElementOperands.Hide))
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // A state color overrides both the rectangle color and the text color. Hide blanks the
            // area with the page background and ends the draw.
            switch (ActiveElementOperands)
            {
                default: break;
                case en_ActiveElementOperands.Disable: foreColor = ParentPageEntity.DisableModeColorAsIndex; txtForeColor = ParentPageEntity.DisableModeTextColorAsIndex; break;
                case en_ActiveElementOperands.Marking: foreColor = ParentPageEntity.MarkingViewColorAsIndex; txtForeColor = ParentPageEntity.MarkingViewTextColorAsIndex; break;
                case en_ActiveElementOperands.Focus: foreColor = ParentPageEntity.FocusColorAsIndex; txtForeColor = ParentPageEntity.FocusTextColorAsIndex; break;
                case en_ActiveElementOperands.TouchColor: foreColor = touchColor; txtForeColor = touchColorText; break;
                case en_ActiveElementOperands.Hide: DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap); return;
            }
            if (appearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)foreColor, colorLineState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(x, y, width, height, foreColor, bitmap);
            }
            // These are the format fields of the object data. decimals is passed to the font
            // drawer and may be changed by the storage text parser. width1 is the number of
            // integer digits, decimalDigits is the number of digits after the point, and radix
            // selects hex (1), binary (2) or decimal.
            int decimals = objectData[2];
            bool indirectPlace = objectData[10] == 1;
            bool hide = objectData[5] == 1;
            int unitPlace = objectData[66];
            string unit = "";
            int width1 = objectData[12];
            int decimalDigits = objectData[13];
            ByteBits appearance2 = new ByteBits(objectData[14]);				// base 16 - 10 . base 2
            int radix = objectData[16];
            string numString = "";
            bool forceHide = false;
            // Without a state override, the text color comes from object data byte 4.
            if (txtForeColor == -1)
            {
                txtForeColor = objectData[4];
            }
            // The text has its own display address at offset 6. It replaces the rectangle's
            // position for every text draw that follows.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 6), out x, out y, this.ParentPageEntity.Width);
            long factorA = 0;
            long factorB = 0;
            long refValue1 = 0;
            long refValue2 = 0;
            // When byte 10 is 1, the four linearization operands are read from consecutive 8-byte
            // operand structs at 34, 42, 50 and 58. Each is resolved through the PLC and reduced
            // to its first value.
            if (indirectPlace == true)
            {
                byte[] ByteArray = new Byte[8];
                Array.Copy(objectData, 34, ByteArray, 0, ByteArray.Length);
                factorA = System.Convert.ToInt64(Utils.GetOperandStructValue(ByteArray, ParentPageEntity.Plc).Values[0]);
                Array.Copy(objectData, 42, ByteArray, 0, ByteArray.Length);
                factorB = System.Convert.ToInt64(Utils.GetOperandStructValue(ByteArray, ParentPageEntity.Plc).Values[0]);
                Array.Copy(objectData, 50, ByteArray, 0, ByteArray.Length);
                refValue1 = System.Convert.ToInt64(Utils.GetOperandStructValue(ByteArray, ParentPageEntity.Plc).Values[0]);
                Array.Copy(objectData, 58, ByteArray, 0, ByteArray.Length);
                refValue2 = System.Convert.ToInt64(Utils.GetOperandStructValue(ByteArray, ParentPageEntity.Plc).Values[0]);
            }
            bool appearance1 = false;
            // A non-zero byte 66 gives the size of the unit data, and byte 69 chooses whether the
            // unit is fixed text or a storage entry.
            if (unitPlace > 0)
            {
                int size = unitPlace;
                DrawingUtils.en_TextType unitType = DrawingUtils.en_TextType.FixedText;
                unitType = (DrawingUtils.en_TextType)objectData[69]; // multilanguage option
                int plsOsVersion = this.ParentPageEntity.GetPlsOsVersion(); // PLS version -  or os - versioning - multilanguage option - added on os version 2.00.200
                switch (unitType)
                {
                    // A fixed unit is read as size bytes of text starting at offset 67.
                    default:
                        byte[] unit1 = new byte[size];
                        Array.Copy(objectData, 67, unit1, 0, unit1.Length);
                        unit = Utils.GetTextFromByteArray(unit1);
                        appearance1 = false;
                        break;
                    // A direct storage unit is selected by the element's own value. The copy is
                    // limited to the bytes actually present after offset 70, and any remainder of
                    // the buffer stays zero.
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                        byte[] ByteArray = new Byte[size];
                        int count = Math.Min(ByteArray.Length, objectData.Length - 70);
                        Array.Copy(objectData, 70, ByteArray, 0, count);
                        int startVisibleItem = 0;
                        string[] texts;
                        int[] xPositionsStorage;
                        int[] yPositionsStorage;
                        FontDrawer.en_TextAlignment alignmentStorage;
                        Utils.GetStorageTextStructParameters(ByteArray, ref decimals, ref startVisibleItem, out xPositionsStorage, out yPositionsStorage, out texts, out alignmentStorage, false, (int)value, this.ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                        unit = texts[0];
                        appearance1 = true;
                        break;
                    // An indirect storage unit is selected by an operand stored in the first 8
                    // bytes at 70, or by 0 when that operand's first byte is zero. The remaining
                    // size - 8 bytes hold the storage struct.
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        Byte[] _factor = new Byte[8];
                        Array.Copy(objectData, 70, _factor, 0, 8);
                        long indirect2 = 0;
                        if (_factor[0] != 0)
                        {
                            indirect2 = System.Convert.ToInt64(Utils.GetOperandStructValue(_factor, ParentPageEntity.Plc).Values[0]);
                        }

                        Byte[] unit2 = new Byte[size - 8];
                        int count1 = Math.Min(unit2.Length, objectData.Length - (70 + 8));
                        Array.Copy(objectData, 70 + 8, unit2, 0, count1);
                        int startVisibleItem1 = 0;
                        string[] texts1;
                        int[] xPositionsStorage1;
                        int[] yPositionsStorage1;
                        FontDrawer.en_TextAlignment alignmentStorage1;
                        Utils.GetStorageTextStructParameters(unit2, ref decimals, ref startVisibleItem1, out xPositionsStorage1, out yPositionsStorage1, out texts1, out alignmentStorage1, true, (int)indirect2, this.ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                        unit = texts1[0];
                        appearance1 = true;
                        break;
                }
            }

            // With appearance2[3] set, only the unit is shown. A storage unit, or a non-empty
            // fixed unit, is drawn as is; an empty fixed unit becomes width1 asterisks.
            if (appearance2[3] == 1)
            {
                if (unit.Length == 0 && !appearance1)
                {
                    numString = new string('*', width1);
                }
                else
                {
                    numString = unit;
                }
                this.ParentPageEntity.FontDrawer.DrawText(x, y, numString, bitmap, decimals, txtForeColor, foreColor, FontDrawer.en_TextAlignment.None, -1, false);
                return;
            }
            if (indirectPlace == true)
            {
                // Linearization depends on the operand type. Int results are cut to 16 bits by the
                // short cast, Long results stay 32-bit, DW uses the unsigned variant, and every
                // other type keeps the raw value.
                switch ((Utils.en_OperandTypes)dataType)
                {
                    case Utils.en_OperandTypes.MemoryInt:
                    case Utils.en_OperandTypes.SystemInt:
                    case Utils.en_OperandTypes.FastInt:
                        value = Utils.GetLinearizedValue((int)value, (int)factorA, (int)factorB, (int)refValue1, (int)refValue2);
                        value = (short)value;
                        break;
                    case Utils.en_OperandTypes.MemoryLong:
                    case Utils.en_OperandTypes.SystemLong:
                    case Utils.en_OperandTypes.FastLong:
                        value = Utils.GetLinearizedValue((int)value, (int)factorA, (int)factorB, (int)refValue1, (int)refValue2);
                        break;
                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        value = Utils.GetLinearizedValueUnsigned((uint)value, (uint)factorA, (uint)factorB, (uint)refValue1, (uint)refValue2);
                        break;
                }
            }
            // Hex and binary strings longer than width1 are replaced by width1 asterisks.
            if (radix == 1)
            {
                numString = Utils.ConvertNumericToHex(value, (Utils.en_OperandTypes)dataType);
                if (numString.Length > width1) numString = new string('*', width1);
            }
            else if (radix == 2)
            {
                numString = Utils.ConvertNumericToBinary(value, (Utils.en_OperandTypes)dataType);
                if (numString.Length > width1) numString = new string('*', width1);
            }
            else if ((Utils.en_OperandTypes)dataType == Utils.en_OperandTypes.MemoryFloat)
            {
                numString = Utils.ConvertNumericToFloat(value);
            }
            else
            {
                // For decimal output, the sign is split off and only the magnitude is formatted. n
                // is the full field width, including the sign and the point, and is used only for
                // the asterisk fill when the digits exceed width1 + decimalDigits.
                bool neg = false;
                if (value < 0)
                {
                    neg = true;
                }
                value = Math.Abs(value);
                numString = value.ToString();
                int n = width1 + decimalDigits;
                if (neg)
                {
                    n++;
                }
                if (decimalDigits > 0)
                {
                    n++;
                }
                if (numString.Length > width1 + decimalDigits)
                {
                    numString = new string('*', n);
                }
                else
                {
                    int w = width1 + decimalDigits;
                    // Padding to decimalDigits guarantees enough digits to split off the fraction,
                    // and an empty integer part becomes 0. Example: value 5 with decimalDigits 2
                    // becomes 05 and then 0.05, and w grows by one for the point.
                    numString = numString.PadLeft(decimalDigits, '0');
                    string after = "";
                    string before = "";
                    if (decimalDigits > 0)
                    {
                        after = numString.Substring(numString.Length - decimalDigits, decimalDigits);
                        before = numString.Substring(0, numString.Length - decimalDigits);
                        if (before == "")
                        {
                            before = "0";
                        }
                        numString = before + "." + after;
                        w = w + 1;
                    }
                    // appearance2[0] pads with zeros to w before the sign is added. With width1 3
                    // and decimalDigits 1, the value -5 becomes 0.5, then 000.5, then -000.5.
                    if (appearance2[0] == 1)
                    {
                        numString = numString.PadLeft(w, '0');
                        if (neg)
                        {
                            numString = "-" + numString;
                        }
                        else if (appearance2[4] == 0)
                        {
                            // A positive value with appearance2[4] clear later gets a leading
                            // character 1, in the slot a minus sign would take.
                            forceHide = true;
                        }
                    }

                    else if (appearance2[6] == 1)
                    {
                        // appearance2[6] pads on the left with character 1 up to w. Here w is
                        // raised first for a negative value, so the pad width counts the sign.
                        if (neg)
                        {
                            numString = "-" + numString;
                            w = w + 1;
                        }
                        else if (appearance2[4] == 0)
                        {
                            forceHide = true;
                        }
                        // character 1 is all spaces 
                        numString = numString.PadLeft(w, '\u0001');
                    }
                    else
                    {
                        // With neither padding flag set, only the sign is added and the width is
                        // left as formatted.
                        if (neg)
                        {
                            numString = "-" + numString;
                            w = w + 1;
                        }
                        else if (appearance2[4] == 0)
                        {
                            forceHide = true;
                        }
                    }
                }
            }
            // The unit is appended after a space before the masking below, so hide turns the unit
            // into asterisks too.
            if (unit.Length > 0)
            {
                numString = numString + " " + unit;
            }
            // Byte 5 set to 1 replaces every character with an asterisk while keeping the length.
            if (hide == true)
            {
                numString = new string('*', numString.Length);
            }
            // The leading blank is added after masking, so it stays a blank even when the digits
            // are hidden.
            if (forceHide)
            {
                numString = (char)1 + numString;
            }
            this.ParentPageEntity.FontDrawer.DrawText(x, y, numString, bitmap, decimals, txtForeColor, foreColor, FontDrawer.en_TextAlignment.None, -1, false);
            return;
        }
    }
}
