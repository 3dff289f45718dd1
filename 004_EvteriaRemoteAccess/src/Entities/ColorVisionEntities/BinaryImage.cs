/*
 * Draws an image element from its raw record, where the first 90 bytes are a header table and the
 * rest holds image records. The header gives the colour, size, screen address and a fill value
 * that picks one of two 14-byte records. The page's mode colours can replace the colour. The
 * chosen record goes to the page's ImageDrawer unless it is marked as empty, in which case a plain
 * rectangle is drawn.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    internal class BinaryImage : ColorVisionEntity
    {
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] sTable = new byte[90];
            // A record shorter than 90 bytes makes this array size negative, so the allocation
            // throws.
            byte[] sData = new byte[base.HmiElementBinaryData.Length - 90];

            Array.Copy(base.HmiElementBinaryData, 0, sTable, 0, sTable.Length);
            Array.Copy(base.HmiElementBinaryData, 90, sData, 0, sData.Length);

            redraw(sTable, sData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int Colour = (int)objectTable[48];
            // Byte value 255 becomes -1, which acts below as "no colour": mode colours are not
            // applied and no background rectangle is drawn.
            if (Colour == 255)
            {
                Colour = -1;
            }

            int iFillIndex = (int)(objectTable[54]);

            Int16 Logic = BitConverter.ToInt16(objectTable, 16);

            Utils.en_OperandTypes FillOperand = (Utils.en_OperandTypes)iFillIndex;

            long FillAddress; // Double word

            switch (FillOperand)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    // Read as unsigned for the double-word operand types; below, only the values 0
                    // and 1 lead to drawing.
                    FillAddress = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    FillAddress = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            int Y, X;
            int dwWidth = BitConverter.ToUInt16(objectTable, 40);
            int dwHeight = BitConverter.ToUInt16(objectTable, 42);
            int dwAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.GetPositionFromDisplayAddress(dwAddress, out X, out Y, base.ParentPageEntity.Width);

            // Mode colours replace Colour only when it is a real index, so a colourless image
            // stays colourless; Hide paints the page background and stops.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    if (Colour > -1)
                    {
                        Colour = ParentPageEntity.DisableModeColorAsIndex;
                    }
                    break;
                case en_ActiveElementOperands.Marking:
                    if (Colour > -1)
                    {
                        Colour = ParentPageEntity.MarkingViewColorAsIndex;
                    }
                    break;
                case en_ActiveElementOperands.Focus:
                    if (Colour > -1)
                    {
                        Colour = ParentPageEntity.FocusColorAsIndex;
                    }
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(X, Y, dwWidth, dwHeight, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            byte[] MilterRecord = new byte[14];

            // Fill value 0 takes data bytes 2–15 and value 1 takes bytes 16–29; any other value
            // ends drawing here.
            switch (FillAddress)
            {
                case 0:
                    {
                        Array.Copy(objectData, 2, MilterRecord, 0, MilterRecord.Length);
                        break;
                    }
                case 1:
                    {
                        Array.Copy(objectData, 16, MilterRecord, 0, MilterRecord.Length);
                        break;
                    }
                default:
                    {
                        return;
                    }
            }

            // A coloured element gets its background rectangle first, so the image is drawn over
            // it.
            if (Colour > -1)
            {
                DrawingUtils.DrawFlatRectangle(X, Y, dwWidth, dwHeight, Colour, bitmap);
            }

            int test = BitConverter.ToInt32(MilterRecord, 10);
            // -1 at offset 10 of the record marks it as holding no image; then only a rectangle is
            // drawn, in the page background when Colour is -1.
            if (test != -1)
            {
                ParentPageEntity.ImageDrawer.DrawImage(MilterRecord, bitmap, Colour, dwWidth, dwHeight);
            }
            else
            {
                if (Colour == -1)
                {
                    DrawingUtils.DrawFlatRectangle(X, Y, dwWidth, dwHeight, ParentPageEntity.BackColor, bitmap);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(X, Y, dwWidth, dwHeight, Colour, bitmap);
                }
            }
        }
    }
}
