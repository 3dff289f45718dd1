/*
 * Shows one of two images, chosen by a linked operand that is 0 or 1. Draw splits the element blob
 * into a 90-byte table and its data. redraw resolves background, position and state, picks a
 * 14-byte image descriptor from the data by the operand value, fills the background and draws the
 * image through the page's image drawer. A descriptor marked as empty leaves only a fill of the
 * element's area.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class BinaryImage : ColorVisionEntity
    {
        public override void Draw(System.Drawing.Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, p_Bitmap);
        }

        #region Redraw
        /// <summary>
        /// Draws the image of the element.
        /// </summary>
        /// <param name="objectTable">The data table.</param>
        /// <param name="objectData">The data.</param>
        /// <param name="bitmap">The bitmap.</param>
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            #region vars

            // A table value of 255 marks a transparent background; it is kept as -1 so the state
            // overrides and fills below skip it.
            int background = objectTable[48];

            //fix the background
            if (background == 255) background = -1;

            byte dataType = objectTable[54];
            short storageId = BitConverter.ToInt16(objectTable, 16);

            long linkOperand;
            Utils.en_OperandTypes dataTypeEnum = (Utils.en_OperandTypes)dataType;
            switch (dataTypeEnum)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                linkOperand = BitConverter.ToUInt32(objectTable, 58);
                break;
                default:
                linkOperand = BitConverter.ToInt32(objectTable, 58);
                break;
            }

            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);

            int LeftPost, TopPost;
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectTable, 44), out LeftPost, out TopPost, ParentPageEntity.Width);

            #endregion

            // States only recolor an opaque background; a transparent element keeps -1. There is
            // no TouchColor case here, so touches do not change the look.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    {
                        if (background > -1)
                            background = ParentPageEntity.DisableModeColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Marking:
                    {
                        if (background > -1)
                            background = ParentPageEntity.MarkingViewColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Focus:
                    {
                        if (background > -1)
                            background = ParentPageEntity.FocusColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Hide:
                    {
                        DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, width, height, ParentPageEntity.BackColor, bitmap);
                        return;
                    }
            }

            byte[] ImageAsByte = new byte[14];
            // Value 0 selects the descriptor at data offset 2 and value 1 the one at offset 16;
            // any other value returns without drawing anything, leaving the bitmap as it was.
            switch (linkOperand)
            {
                case 0:
                    Array.Copy(objectData, 2, ImageAsByte, 0, ImageAsByte.Length);
                    break;
                case 1:
                    Array.Copy(objectData, 16, ImageAsByte, 0, ImageAsByte.Length);
                    break;
                default:
                    return;
            }

            if (background > -1)
                DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, width, height, background, bitmap);

            // An int of -1 at descriptor offset 10 marks an empty image; otherwise the image is
            // drawn over the background and the method ends.
            if (BitConverter.ToInt32(ImageAsByte, 10) != -1)
            {
                ParentPageEntity.ImageDrawer.DrawImage(ImageAsByte, bitmap, background, width, height);
                return;
            }

            // With no image, a transparent element is filled with the page back color and an
            // opaque one with its background.
            if (background == -1)
                DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, width, height, ParentPageEntity.BackColor, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, width, height, background, bitmap);
        }
        #endregion
    }
}
