/*
 * Shows one image from a list, using the linked operand value directly as the list index. Data
 * offset 2 holds the image count, and each image is a 14-byte structure starting at data offset 4.
 * A table background color of 255 means no background: no rectangle is drawn, state colors are not
 * applied, and -1 is passed on to the image drawer. Values outside the list draw nothing beyond
 * the background.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    internal class ListOfImagesByPointer : ColorVisionEntity
    {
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
            // 255 becomes -1, the marker that every later check treats as no background fill.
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

            // Here, states replace the background only when it is opaque, and there is no
            // touch-color handling. Hide clears the area and returns.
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

            // The value must lie in 0..count-1. With three images, the value 2 reads the structure
            // at 4 + 2*14 = 32..45, while 3 or -1 draw nothing. A negative count stored in the
            // Int16 also draws nothing.
            if (linkOperandValue > -1 && linkOperandValue < imageNumOfImages)
            {
                byte[] bitmapStrcut = new byte[14];
                // The cast to int cannot overflow, because the check above keeps the value below
                // an Int16 count.
                Array.Copy(objectData, (int)(4 + linkOperandValue * 14), bitmapStrcut, 0, bitmapStrcut.Length);
                ParentPageEntity.ImageDrawer.DrawImage(bitmapStrcut, bitmap, backColor, width, height);
            }
        }
    }
}
