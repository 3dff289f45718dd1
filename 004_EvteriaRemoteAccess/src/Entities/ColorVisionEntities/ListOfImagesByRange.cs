/*
 * Draws one element that chooses an image by which configured value range contains a linked
 * operand value. Draw splits the element's raw bytes into a fixed 90-byte object table and a
 * variable object data block, then hands both to redraw. redraw reads geometry, background colour
 * and the operand value from the table, and applies the element's active state. It then fills the
 * background, decodes each 30-byte range row, and draws the image descriptor of the first row
 * whose inclusive range holds the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    internal class ListOfImagesByRange : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            // final size of ObjectTable is (88 + 2 = 90) bytes
            int topPartLength = 90;
            byte[] topPart = new byte[topPartLength];

            byte[] bottomPart = new byte[this.HmiElementBinaryData.Length - topPartLength];

            // The first 90 bytes become the object table and all remaining bytes become the row
            // data, so the element data must be at least 90 bytes long.
            Array.Copy(this.HmiElementBinaryData, 0, topPart, 0, topPart.Length);
            Array.Copy(this.HmiElementBinaryData, topPart.Length, bottomPart, 0, bottomPart.Length);

            redraw(topPart, bottomPart, p_Bitmap);
        }

        /// <summary>
        /// An inclusive lower and upper bound decoded from one row of the object data.
        /// </summary>
        private struct Range
        {
            public int FromValue;
            public int ToValue;
        }

        private void redraw(byte[] objectTable,
                            byte[] objectData,
                            Bitmap bitmap
                            )
        {
            int backColorAsIndex = (int)objectTable[48];
            // A stored index of 0xFF means no background; -1 marks that case for the checks below.
            if (backColorAsIndex == 0xFF)
                backColorAsIndex = -1;

            int operandType = (int)objectTable[54];//Types: DW,FDW,VFDW
            short linkOperandIndex = BitConverter.ToInt16(objectTable, 16);
            Utils.en_OperandTypes opType = (Utils.en_OperandTypes)operandType;
            // DW, SystemDW and FastDW values are read as unsigned 32-bit, and every other type as
            // signed, so the same four bytes compare differently against the ranges.
            long linkOperandValue = (opType == Utils.en_OperandTypes.DW || opType == Utils.en_OperandTypes.SystemDW || opType == Utils.en_OperandTypes.FastDW) ?
                BitConverter.ToUInt32(objectTable, 58)
                : BitConverter.ToInt32(objectTable, 58);


            int width = BitConverter.ToUInt16(objectTable, 40);//2 bytes
            int height = BitConverter.ToUInt16(objectTable, 42);//2 bytes

            int displayAddress = BitConverter.ToInt32(objectTable, 44);//4 byte

            // The row count sits at offset 2 of the object data, and rows start at offset 4.
            int rowsCount = (short)BitConverter.ToInt16(objectData, 2);
            int x, y;
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, this.ParentPageEntity.Width);

            // Disable, Marking and Focus swap in the page's colour for that state, but only when
            // the element has a background at all. Hide paints the element's rectangle with the
            // page colour and returns before anything else is drawn.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    if (backColorAsIndex > -1)
                        backColorAsIndex = this.ParentPageEntity.DisableModeColorAsIndex;
                    break;

                case en_ActiveElementOperands.Marking:
                    if (backColorAsIndex > -1)
                        backColorAsIndex = this.ParentPageEntity.MarkingViewColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    if (backColorAsIndex > -1)
                        backColorAsIndex = this.ParentPageEntity.FocusColorAsIndex;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, this.ParentPageEntity.BackColor, bitmap);
                    return;
                default:
                    break;
            }

            if (backColorAsIndex > -1)
                DrawingUtils.DrawFlatRectangle(x, y, width, height, backColorAsIndex, bitmap);


            List<Range> points = new List<Range>();
            byte[] filedValue = new byte[8];
            OperandRequest op;
            // Each row is 30 bytes: an 8-byte from-value, an 8-byte to-value and a 14-byte image
            // descriptor. For row i = 2 the from-value is at 64, the to-value at 72 and the image
            // at 80.
            for (int i = 0; i < rowsCount; i++)
            {
                Range range = new Range();
                Array.Copy(objectData, 4 + i * 30, filedValue, 0, filedValue.Length);
                op = Utils.GetOperandStructValue(filedValue, (ushort)1, ParentPageEntity.Plc);
                range.FromValue = int.Parse(op.Values[0].ToString());
                Array.Copy(objectData, 4 + 8 + i * 30, filedValue, 0, filedValue.Length);
                op = Utils.GetOperandStructValue(filedValue, (ushort)1, ParentPageEntity.Plc);
                range.ToValue = int.Parse(op.Values[0].ToString());
                points.Add(range);
            }

            // Both bounds are inclusive. If several rows match, the first in row order wins. If
            // none match, only the background is left.
            var rangeByValue = from range in points where (linkOperandValue >= range.FromValue && linkOperandValue <= range.ToValue) select range;
            if (rangeByValue.Count() > 0)
            {
                filedValue = new byte[14];
                Array.Copy(objectData, 4 + 8 * 2 + 30 * points.IndexOf(rangeByValue.ToArray()[0]), filedValue, 0, filedValue.Length);
                ParentPageEntity.ImageDrawer.DrawImage(filedValue, bitmap, backColorAsIndex, width, height);
            }
        }



    }
}
