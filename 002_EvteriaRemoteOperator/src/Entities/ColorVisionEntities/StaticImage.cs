/*
 * Draws a fixed image element from its binary record. Draw splits off the 90-byte object table.
 * redraw reads the size and position from it, optionally fills a background rectangle, and then
 * passes the 14-byte image struct starting at data byte 2 to the page's image drawer.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class StaticImage : ColorVisionEntity
    {
        /// <summary>
        /// The record must be at least 90 bytes long; otherwise the data array size is negative and
        /// the allocation throws.
        /// </summary>
        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            this.redraw(objectTable, objectData, bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            // A fill byte of 255 becomes -1, which means no background fill. It also blocks the
            // state colors below, so a state never adds a fill the record lacks, and -1 is the
            // color DrawImage receives.
            int foreColor = objectTable[48];
            if (foreColor == 255)
                foreColor = -1;
            byte operandType = objectTable[54];
            int pageNumber = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;
            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    {
                        linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                        break;
                    }
                 default:
                    {
                        linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                        break;
                    }
            }
            int left, top;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectTable, 44), out left, out top, ParentPageEntity.Width);
            // Disable, Marking and Focus only swap the fill color. Hide erases the whole area with
            // the page background and returns before the image is drawn; unlike the text elements,
            // it does not check byte 6.
            switch (this.ActiveElementOperands)
            {
                case ColorVisionEntity.en_ActiveElementOperands.Disable:
                    if (foreColor > -1)
                        foreColor = ParentPageEntity.DisableModeColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Marking:
                    if (foreColor > -1)
                        foreColor = ParentPageEntity.MarkingViewColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Focus:
                    if (foreColor > -1)
                        foreColor = ParentPageEntity.FocusColorAsIndex;
                    break;
                case ColorVisionEntity.en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(left, top, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }
            if (foreColor > -1)
                DrawingUtils.DrawFlatRectangle(left, top, width, height, foreColor, bitmap);
            byte[] imageStruct = new byte[14];
            Array.Copy(objectData, 2, imageStruct, 0, imageStruct.Length);
            ParentPageEntity.ImageDrawer.DrawImage(imageStruct, bitmap, foreColor, width, height);
        }
    }
}
