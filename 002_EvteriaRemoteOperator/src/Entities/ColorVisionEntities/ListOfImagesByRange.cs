/*
 * Shows the image whose value range contains the linked operand value. Data offset 2 holds the
 * entry count. Each entry is a 30-byte record starting at data offset 4: an 8-byte operand
 * structure for the lower bound, one for the upper bound, then a 14-byte image structure. Both
 * bounds are resolved through Utils.GetOperandStructValue against the page's Plc before matching.
 * Background color 255 means no fill, and the state colors then leave it untouched. Hide clears
 * the area and returns.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    internal class ListOfImagesByRange : ColorVisionEntity
    {
        /// <summary>
        /// Both bounds are inclusive when matched.
        /// </summary>
        private struct Range
        {
            public int FromValue, ToValue;
        }

        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, p_Bitmap);
        }
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            //Data
            int backColor = objectTable[48];
            if (backColor == 255)
                backColor = -1;

            Utils.en_OperandTypes linkOperandType = (Utils.en_OperandTypes)objectTable[54];
            short linkOperandIndex = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            int x, y;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            var imageNumOfImages = BitConverter.ToInt16(objectData, 2);

            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, ParentPageEntity.Width);

            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    if (backColor > -1)
                        backColor = ParentPageEntity.DisableModeColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    if (backColor > -1)
                        backColor = ParentPageEntity.MarkingViewColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    if (backColor > -1)
                        backColor = ParentPageEntity.FocusColorAsIndex;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            if (backColor > -1)
            {
                DrawingUtils.DrawFlatRectangle(x, y, width, height, backColor, bitmap);
            }

            // Create a list of structs.
            var lstRangeBitmaps = new List<Range>();
            // This one buffer is reused for every bound; each copy overwrites all 8 bytes, so
            // nothing carries over between entries.
            byte[] rangeOperand = new byte[8];

            for (int i = 0; i < imageNumOfImages; i++)
            {
                var range = new Range();

                Array.Copy(objectData, 4 + i * 30, rangeOperand, 0, rangeOperand.Length);
                // Each bound is resolved as a DW operand, and its first value is parsed as an int
                // through its string form. A result outside the int range makes int.Parse throw.
                var osrFrom = Utils.GetOperandStructValue(rangeOperand,
                    (ushort)Utils.en_OperandTypes.DW, ParentPageEntity.Plc);
                range.FromValue = int.Parse(osrFrom.Values[0].ToString());

                Array.Copy(objectData, 12 + i * 30, rangeOperand, 0, rangeOperand.Length);
                var osrTo = Utils.GetOperandStructValue(rangeOperand,
                    (ushort)Utils.en_OperandTypes.DW, ParentPageEntity.Plc);
                range.ToValue = int.Parse(osrTo.Values[0].ToString());

                lstRangeBitmaps.Add(range);
            }

            // Get the relevant image to the value in LinkOperand parameter.
            Range[] foundRange = lstRangeBitmaps.Where(range => range.FromValue <= linkOperandValue && linkOperandValue <= range.ToValue).ToArray();

            if (foundRange.Count() > 0)
            {
                // Get the relevant string image structure
                var twoBitmapsToDraw = new byte[14];
                // The image structure sits at 20 + 30*index. For the second entry that is 50..63.
                // IndexOf finds the first entry equal to the match; identical ranges resolve to
                // the same first entry that foundRange[0] already is.
                Array.Copy(objectData, 20 + 30 * lstRangeBitmaps.IndexOf(foundRange[0]), twoBitmapsToDraw, 0, twoBitmapsToDraw.Length);

                // Draw the image.
                ParentPageEntity.ImageDrawer.DrawImage(twoBitmapsToDraw, bitmap, backColor, width, height);
            }
        }
    }
}
