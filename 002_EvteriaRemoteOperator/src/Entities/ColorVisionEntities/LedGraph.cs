/*
 * Renders a LED bar graph: a background rectangle, a frame rectangle, then a row of cells whose
 * colors depend on the linked operand value. The 90-byte object table gives the element's
 * geometry, colors and operand value, and the element data gives the frame and a list of 14-byte
 * cell records. The entity state overrides the background color, a touch on a Constant-method
 * element switches the state to TouchColor, and Hide clears the area and stops. Each cell is
 * compared against its own threshold, read with the same signedness as the operand.
 */
using System;
using System.Drawing;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    internal class LedGraph : ColorVisionEntity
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
            int highlightColor = objectTable[70];
            int highlightTextColor = objectTable[74];
            Utils.en_OperandTypes linkOperandType = (Utils.en_OperandTypes)objectTable[54];
            short linkOperandIndex = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    // The DW family is read unsigned, so FF FF FF FF is 4294967295 rather than -1;
                    // cell thresholds below use the same rule, which keeps the comparisons
                    // consistent.
                    linkOperandValue = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    linkOperandValue = BitConverter.ToInt32(objectTable, 58);
                    break;
            }
            int method = objectTable[4];

            int x, y;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int displayAddress = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out x, out y, ParentPageEntity.Width);

            if (this.TouchStatus == 1 && method == (int)Method.Constant && this.ActiveElementOperands != en_ActiveElementOperands.Hide)
            {
                // The state is changed on the entity, so it persists past this draw.
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    backColor = ParentPageEntity.DisableModeColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    backColor = ParentPageEntity.MarkingViewColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    backColor = ParentPageEntity.FocusColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    backColor = highlightColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    // Hide repaints the area with the page background and returns, so neither
                    // frame nor cells are drawn.
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)backColor, buttonState, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(x, y, width, height, backColor, bitmap);

            //Border
            int borderColor = objectData[2];
            switch (linkOperandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    UInt32 from = BitConverter.ToUInt32(objectData, 4);
                    UInt32 to = BitConverter.ToUInt32(objectData, 8);
                    break;
                default:
                    int from2 = BitConverter.ToInt32(objectData, 4);
                    int to2 = BitConverter.ToInt32(objectData, 8);
                    break;
            }
            // The frame has its own display address at data offset 12 and its size at 16 and 18.
            // The color index it uses comes from byte 20, stored in the variable named alignment.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 12), out x, out y, ParentPageEntity.Width);
            width = BitConverter.ToUInt16(objectData, 16);
            height = BitConverter.ToUInt16(objectData, 18);
            int alignment = objectData[20];
            DrawingUtils.DrawFlatRectangle(x, y, width, height, alignment, bitmap);

            //Bits
            int count = objectData[22];
            for (int i = 0; i < count; i++)
            {
                long value;
                switch (linkOperandType)
                {
                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        value = BitConverter.ToUInt32(objectData, 24 + i * 14);
                        break;
                    default:
                        value = BitConverter.ToInt32(objectData, 24 + i * 14);
                        break;
                }
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 28 + i * 14), out x, out y, ParentPageEntity.Width);
                width = BitConverter.ToUInt16(objectData, 32 + i * 14);
                height = BitConverter.ToUInt16(objectData, 34 + i * 14);
                // A strictly smaller operand picks the first color. With a threshold of 50, the
                // value 49 picks byte 36+i*14, while 50 and above pick byte 37+i*14.
                if (linkOperandValue < value)
                    alignment = objectData[36 + i * 14];
                else
                    alignment = objectData[37 + i * 14];
                DrawingUtils.DrawFlatRectangle(x, y, width, height, alignment, bitmap);
            }
        }
    }
}
