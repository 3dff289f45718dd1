/*
 * Draws a meter gauge for a color HMI element. Draw splits the element bytes into a 90-byte object
 * table and the data after it. redraw uses the value stored at table offset 58 as an index to pick
 * one meter state and fetches that state's link operand through the page's Plc. drawSingleMeter
 * then paints the background and image, and draws a needle whose angle scales the link value
 * between the state's min and max across its arc.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Entities.ColorVisionEntities;
using static Evteria.RemoteOperator.DrawingUtils;
using static Evteria.RemoteOperator.Fonts.FontDrawer;
using static Evteria.RemoteOperator.Utils;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class ListOfMeters : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            // The first 90 bytes are the object table and the rest, from offset 90, is object
            // data; HmiElementBinaryData must hold at least 90 bytes or the second array size goes
            // negative.
            var objectTable = new byte[90];
            var objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, bitmap);
        }

        void redraw(byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            // Object data layout: state count at offset 2, size of each state at offset 4, states
            // packed from offset 6.
            int multistatesNum = BitConverter.ToUInt16(objectData, 2);
            int oneStateSize = BitConverter.ToUInt16(objectData, 4);

            // DW, FastDW and SystemDW read the 32-bit value at offset 58 as unsigned and the
            // others as signed, so large DW values stay positive in the long.
            var operand_type = (Utils.en_OperandTypes)objectTable[54];
            BitConverter.ToInt16(objectTable, 16);
            long operand_address;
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

            // The value selects which state to show; anything outside 0 to multistatesNum - 1
            // draws nothing, not even the background.
            if (operand_address > -1 && operand_address < multistatesNum)
            {

                byte[] tempData = new byte[oneStateSize - 6];
                byte[] link_operand = new byte[8];

                // Each state starts with an 8-byte link operand descriptor; with oneStateSize 40
                // and index 2 it sits at bytes 86 to 93.
                Array.Copy(objectData, 6 + oneStateSize * operand_address, link_operand, 0, link_operand.Length);


                // One value of the operand the descriptor names is requested; its first value,
                // converted through its string form to long, drives the needle, and the returned
                // OperandType decides how min and max are read.
                OperandRequest link_operand_struct_value = GetOperandStructValue(link_operand, 1, ParentPageEntity.Plc);

                var link_operand_value = long.Parse(link_operand_struct_value.Values[0].ToString());

                // The rest of the state (oneStateSize - 8 bytes) lands in tempData from index 2,
                // so meterData offsets are state offsets minus 6; with oneStateSize 40, 32 bytes
                // from 94 fill tempData[2..33].
                Array.Copy(objectData, 6 + oneStateSize * operand_address + 8, tempData, 2, tempData.Length - 2);

                drawSingleMeter(objectTable, tempData, link_operand_value, link_operand_struct_value.OperandType, bitmap);
            }
        }

        void drawSingleMeter(byte[] objectTable, byte[] meterData, long linkOperandValue, Utils.en_OperandTypes operandType, System.Drawing.Bitmap bitmap)
        {
            // Color index 255 means no background: it becomes -1, which skips the fill and is
            // passed on to DrawImage.
            int backgroundColorAsIndex = objectTable[48];

            if (backgroundColorAsIndex == 255)
                backgroundColorAsIndex = -1;

            int x, y;

            var w = BitConverter.ToUInt16(objectTable, 40);
            var h = BitConverter.ToUInt16(objectTable, 42);
            var pos = BitConverter.ToInt32(objectTable, 44);

            DrawingUtils.GetPositionFromDisplayAddress(pos, out x, out y, ParentPageEntity.Width);

            // A hidden element is erased with the page back color and nothing else is drawn.
            if (ActiveElementOperands == en_ActiveElementOperands.Hide)
            {
                DrawingUtils.DrawFlatRectangle(x, y, w, h, ParentPageEntity.BackColor, bitmap);
                return;
            }

            if (backgroundColorAsIndex > -1)
                DrawingUtils.DrawFlatRectangle(x, y, w, h, backgroundColorAsIndex, bitmap);

            byte[] bitmap_data = new byte[14];

            Array.Copy(meterData, 2, bitmap_data, 0, bitmap_data.Length);

            ParentPageEntity.ImageDrawer.DrawImage(bitmap_data, bitmap, backgroundColorAsIndex, w, h);

            int needleColorAsIndex = meterData[16];
            int needleLength = meterData[17];
            int needleThickness = meterData[18];

            int arcStyle = meterData[19];
            // x and y are reused as the needle pivot, read from the meter data rather than the
            // element's display address.
            x = BitConverter.ToUInt16(meterData, 20);
            y = BitConverter.ToUInt16(meterData, 22);
            int arcMinStartAngle = BitConverter.ToUInt16(meterData, 24);
            int arcMaxEndAngle = BitConverter.ToUInt16(meterData, 26);
            long operandMinValue;
            long operandMaxValue;


            switch (operandType)
            {
                case en_OperandTypes.DW:
                case en_OperandTypes.FastDW:
                case en_OperandTypes.SystemDW:
                    operandMinValue = BitConverter.ToUInt32(meterData, 28);
                    operandMaxValue = BitConverter.ToUInt32(meterData, 32);
                    break;
                default:
                    operandMinValue = BitConverter.ToInt32(meterData, 28);
                    operandMaxValue = BitConverter.ToInt32(meterData, 32);
                    break;
            }

            // Style 0 sweeps toward smaller angles and any other style toward larger ones, so the
            // end or start moves by 360 to keep that direction; style 0 with start 0 and end 90
            // gives end -270.
            if (arcStyle == 0)
            {
                if (arcMaxEndAngle >= arcMinStartAngle)
                    arcMaxEndAngle -= 360;
            }
            else
            {
                if (arcMinStartAngle >= arcMaxEndAngle)
                    arcMinStartAngle -= 360;
            }

            double needlePercent;

            // Equal min and max would divide by zero, so the needle rests at the start angle.
            if (operandMaxValue == operandMinValue)
                needlePercent = 0;
            else
                needlePercent = (linkOperandValue - operandMinValue) / (double)(operandMaxValue - operandMinValue);


            if (needlePercent > 1)
                needlePercent = 1;

            else if (needlePercent < 0)
                needlePercent = 0;

            if (arcStyle == 0)
                needlePercent = arcMinStartAngle + needlePercent * (arcMaxEndAngle - arcMinStartAngle);
            else
                needlePercent = arcMinStartAngle + needlePercent * (arcMaxEndAngle - arcMinStartAngle);


            // The angle runs counterclockwise from the positive x axis; turning it into a bearing
            // from straight up lets sin give the x offset and cos the upward offset. Example: min
            // 0, max 100, value 50, style 1, start 0, end 180 gives 90, bearing 0, so the needle
            // ends at (x, y - needleLength).
            needlePercent = 90 - needlePercent;

            needlePercent = Math.Round(needlePercent, 0);

            DrawingUtils.DrawLine(x, y,
                                  x + (int)(needleLength * Math.Sin(needlePercent * Math.PI / 180)),
                                  y - (int)(needleLength * Math.Cos(needlePercent * Math.PI / 180)),
                                  needleColorAsIndex,
                                  needleThickness,
                                  bitmap);
        }
    }
}
