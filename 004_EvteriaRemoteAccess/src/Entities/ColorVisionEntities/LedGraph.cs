/*
 * Draws a LED graph element. First it draws a frame rectangle from the 90-byte object table. Then
 * it draws a strip rectangle and a row of LED cells from the data that follows. Each cell's color
 * depends on how the linked operand value, stored in the table at offset 58, compares with that
 * cell's threshold. The element's active state replaces the frame color, and the hide state erases
 * the frame area and stops. The operand type decides whether the 32-bit fields are read as
 * unsigned or signed.
 */
using System;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    class LedGraph : ColorVisionEntity
    {
        public override void Draw(System.Drawing.Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[this.HmiElementBinaryData.Length - 90];

            // The first 90 bytes are the object table and the rest is element-specific data, so
            // input must be at least 90 bytes long.
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, p_Bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, System.Drawing.Bitmap bitmap)
        {
            int color = objectTable[48];
            int touchColor = objectTable[70];
            int touchTextColor = objectTable[74];
            int operandType = objectTable[54];

            short OperandAddRessHigh16Bits = BitConverter.ToInt16(objectTable, 16);
            long linkOperandValue;

            // DW, SystemDW and FastDW values are read unsigned so large values stay positive in
            // the long. For example, bytes FF FF FF FF give 4294967295 for DW but -1 for other
            // types.
            switch ((Utils.en_OperandTypes)operandType)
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

            int eventType = objectTable[4];
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);

            int textPositionInDisplayMemory = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance Rect3D = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState ButtonState = (DrawingUtils.en_ButtonState)objectTable[51];
            int x;
            int y;
            // Table offset 44 holds a display memory address, which is turned into x,y pixel
            // coordinates using the page width.
            DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out x, out y, this.ParentPageEntity.Width);

            // A touch status of 1 on an element with event type 8 switches the stored active state
            // to TouchColor. That state persists on the entity after this draw.
            if ((this.TouchStatus == 1) && (eventType == 8))
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    color = this.ParentPageEntity.DisableModeColorAsIndex;
                    int textColor = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    color = this.ParentPageEntity.MarkingViewColorAsIndex;
                    textColor = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    color = this.ParentPageEntity.FocusColorAsIndex;
                    textColor = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    {
                        color = touchColor;
                        break;
                    }
                // Hide paints the frame area with the page background and returns before the strip
                // or any cell is drawn.
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, this.ParentPageEntity.BackColor, bitmap);
                    return;
                default:
                    break;
            }
            // In gradient mode the color index is reinterpreted as a gradient pivot color; every
            // other appearance is drawn flat.
            if (Rect3D == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)color, ButtonState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(x, y, width, height, color, bitmap);
            }

            int CurrentStageData = objectData[2];

            switch ((Utils.en_OperandTypes)operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    UInt32 _1stThreshold = BitConverter.ToUInt32(objectData, 4);
                    UInt32 _2ndThreshold = BitConverter.ToUInt32(objectData, 8);
                    break;
                default:
                    int _1stThreshold_ = BitConverter.ToInt32(objectData, 4);
                    int _2ndThreshold_ = BitConverter.ToInt32(objectData, 8);
                    break;
            }

            // The strip's display address sits at data offset 12, its width and height at 16 and
            // 18, and its color at byte 20.
            textPositionInDisplayMemory = BitConverter.ToInt32(objectData, 12);
            DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out x, out y, this.ParentPageEntity.Width);

            width = BitConverter.ToUInt16(objectData, 16);
            height = BitConverter.ToUInt16(objectData, 18);
            int color1;
            color1 = objectData[20];
            DrawingUtils.DrawFlatRectangle(x, y, width, height, color1, bitmap);

            // Byte 22 is the cell count. Each 14-byte cell record starts at 24 + 14·n and holds a
            // threshold at +0, a display address at +4, width at +8, height at +10, a
            // below-threshold color at +12 and an at-or-above color at +13.
            int bytes = objectData[22];

            // Cell n ends at byte 37 + 14·n, so the loop also stops once a record would run past
            // the data. For example, the third cell (n = 2) needs at least 66 bytes of data.
            for (int Counter = 0; (Counter < bytes) && (38 + Counter * 14 <= objectData.Length); Counter++)
            {
                long thLimit;
                switch ((Utils.en_OperandTypes)operandType)
                {
                    case Utils.en_OperandTypes.DW:
                    case Utils.en_OperandTypes.SystemDW:
                    case Utils.en_OperandTypes.FastDW:
                        thLimit = BitConverter.ToUInt32(objectData, 24 + Counter * 14);
                        break;
                    default:
                        thLimit = BitConverter.ToInt32(objectData, 24 + Counter * 14);
                        break;
                }

                textPositionInDisplayMemory = BitConverter.ToInt32(objectData, 28 + Counter * 14);
                DrawingUtils.GetPositionFromDisplayAddress(textPositionInDisplayMemory, out x, out y, this.ParentPageEntity.Width);
                width = BitConverter.ToUInt16(objectData, 32 + Counter * 14);
                height = BitConverter.ToUInt16(objectData, 34 + Counter * 14);

                // The comparison is strict, so with a threshold of 50, a value of 49 takes the
                // byte at +12 and a value of 50 takes the byte at +13.
                if (linkOperandValue < thLimit)
                {
                    color1 = objectData[36 + Counter * 14];
                }
                else
                {
                    color1 = objectData[37 + Counter * 14];
                }
                DrawingUtils.DrawFlatRectangle(x, y, width, height, color1, bitmap);
            }

        }
    }
}
