/*
 * Base drawing for HMI elements decoded from a raw byte record; rectangle-like elements use it as
 * is, while image and line elements override it. Draw reads size, screen address, colour,
 * appearance and button state from fixed offsets. The element's active mode or a touch can replace
 * the colour. It then paints either a gradient-edged or a flat rectangle, or for Hide paints the
 * page background instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Evteria.RemoteAccess;

namespace Evteria.RemoteAccess.Entities
{
    internal class ColorVisionEntity : DisplayEntity
    {
        /// <summary>
        /// Drawing mode set on the element; None keeps the colour stored in the record.
        /// </summary>
        internal enum en_ActiveElementOperands
        {
            None = 0,
            Hide = 1,
            Disable = 2,
            Marking = 3,
            TouchColor = 4,
            Focus = 5
        }

        public int HmiElementGuid { get; set; }
        public int Address { get; set; }
        public int Length { get; set; }
        /// <summary>
        /// Raw element record; every offset that Draw reads indexes into it, so it must hold at
        /// least 75 bytes.
        /// </summary>
        public byte[] HmiElementBinaryData { get; set; }
        public en_ActiveElementOperands ActiveElementOperands { get; set; }
        /// <summary>
        /// Supplies the page width for address conversion and the background and mode colours.
        /// </summary>
        public PageEntity ParentPageEntity { get; set; }
        public int TouchStatus { get; set; }

        public override void Draw(Bitmap bitmap)
        {
            int LineColor = (int)(HmiElementBinaryData[48]);
            int TouchColor = (int)(HmiElementBinaryData[70]);
            int TouchWidth = (int)(HmiElementBinaryData[74]);

            int iFillIndex = (int)(HmiElementBinaryData[54]);

            short Logic = BitConverter.ToInt16(HmiElementBinaryData, 16);

            Utils.en_OperandTypes FillOperand = (Utils.en_OperandTypes)iFillIndex;

            switch (FillOperand)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    UInt32 FillAddress = BitConverter.ToUInt32(HmiElementBinaryData, 58);
                    break;
                default:
                    Int32 nFillAddress = BitConverter.ToInt32(HmiElementBinaryData, 58);
                    break;
            }

            int nType = (int)(HmiElementBinaryData[4]);
            UInt16 nWidth = BitConverter.ToUInt16(HmiElementBinaryData, 40);
            UInt16 nHeight = BitConverter.ToUInt16(HmiElementBinaryData, 42);
            Int32 nAddress = BitConverter.ToInt32(HmiElementBinaryData, 44);
            DrawingUtils.en_RectAppearance nAppearance = (DrawingUtils.en_RectAppearance)HmiElementBinaryData[50];
            DrawingUtils.en_ButtonState nState = (DrawingUtils.en_ButtonState)HmiElementBinaryData[51];

            int Y, X;
            DrawingUtils.GetPositionFromDisplayAddress(nAddress, out X, out Y, ParentPageEntity.Width);

            // A touched element of type 8 switches to TouchColor; the value is stored in the
            // property, so it stays after TouchStatus changes until something else sets the mode.
            if ((TouchStatus == 1) && (nType == 8))
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // Disable, Marking and Focus take the page's mode colour, and TouchColor takes the
            // record's touch colour from offset 70; Hide clears the area and returns.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    LineColor = ParentPageEntity.DisableModeColorAsIndex;
                    int DisableModeTextColorAsIndex = ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    LineColor = ParentPageEntity.MarkingViewColorAsIndex;
                    int MarkingModeTextColorAsIndex = ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    LineColor = ParentPageEntity.FocusColorAsIndex;
                    int FocusModeTextColorAsIndex = ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    LineColor = TouchColor;
                    break;
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(X, Y, nWidth, nHeight, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            // For the gradient appearance, the colour index is reinterpreted as a gradient pivot
            // value.
            if (nAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(X, Y, nWidth, nHeight, (DrawingUtils.en_GradientPivotColors)LineColor, nState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(X, Y, nWidth, nHeight, LineColor, bitmap);
            }
        }
    }
}
