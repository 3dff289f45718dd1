/*
 * Renders a button made of a background rectangle, an optional image and a label. Draw splits the
 * blob into a 90-byte table and its data. redraw resolves colors and position, parses the label
 * from the text structure at data offset 20 with the helper matching the text type, and applies
 * state colors. It then draws the rectangle, then the image when the data enables one, then the
 * text. The PLC OS version decides whether storage labels honor their alignment, and a touch can
 * switch ActiveElementOperands to TouchColor, which stays on the entity.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class Button : ColorVisionEntity
    {
        public override void Draw(System.Drawing.Bitmap bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];

            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            redraw(objectTable, objectData, bitmap);
        }

        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            #region Common data
            int background = objectTable[48];
            int pressColor = objectTable[70];
            int pressFntColor = objectTable[74];


            byte dataType = objectTable[54];
            short storageId1 = BitConverter.ToInt16(objectTable, 16);

            // Table byte 6 equal to 1 suppresses the rectangle fill and the Hide clear.
            bool isDraw = false;
            if (objectTable[6] == 1)
                isDraw = true;

            // Read signed or unsigned according to the type byte at 54; it is only used as the
            // index for storage-text labels.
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
            int textColor = -1;
            int directionFlage = objectTable[4];
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);

            int displayAdd = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance rectApp = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState btnState = (DrawingUtils.en_ButtonState)objectTable[51];


            #endregion

            int LeftPost = 0;
            int TopPost = 0;
            DrawingUtils.GetPositionFromDisplayAddress(displayAdd, out LeftPost, out TopPost, ParentPageEntity.Width);
            // A touch switches to TouchColor only when table byte 4 equals 8 and the button is not
            // hidden.
            if ((TouchStatus == 1)
#region added for operand.
            && (directionFlage == 8)
            && (ActiveElementOperands != en_ActiveElementOperands.Hide)
#endregion
                )
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            int fontType = 0;

            #region Other var

            // The text type sits at data byte 18 and the text structure runs from byte 20 to the
            // end of the data; data shorter than 20 bytes makes the allocation below throw.
            DrawingUtils.en_TextType textType = (DrawingUtils.en_TextType)objectData[18];
            byte[] tmpGlobalStringPtr = new byte[objectData.Length - 20];
            Array.Copy(objectData, 20, tmpGlobalStringPtr, 0, tmpGlobalStringPtr.Length);
            int[] leftPosArr = null;
            int[] topPosArr = null;
            string[] txtArr = null;
            FontDrawer.en_TextAlignment txtAlignment = FontDrawer.en_TextAlignment.None;
            byte[] ImageAsByte;

            #endregion




            #region parc data

            //Prevision Ctrl
            int versionOS = ParentPageEntity.GetPlsOsVersion();

            // Fixed labels are parsed from the structure alone; storage labels also need the
            // linked value, the OS version and the PLC to resolve the string.
            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                // The parsers fill textColor and the states override it.
                Utils.GetTextStructParameters(tmpGlobalStringPtr, ref fontType, ref textColor, out leftPosArr, out topPosArr, out txtArr, ParentPageEntity.Width);
                break;

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    Utils.GetStorageTextStructParameters(tmpGlobalStringPtr, ref fontType, ref textColor, out leftPosArr, out topPosArr, out txtArr, out txtAlignment, false, (int)linkOperand, ParentPageEntity.Width, versionOS, ParentPageEntity.Plc);
                break;

                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                    // The indirect form resolves the label through the linked value, then replaces
                    // the first position with the display address at structure offset 6.
                    Utils.GetStorageTextStructParameters(tmpGlobalStringPtr, ref fontType, ref textColor, out leftPosArr, out topPosArr, out txtArr, out txtAlignment, true, (int)linkOperand, ParentPageEntity.Width, versionOS, ParentPageEntity.Plc);
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(tmpGlobalStringPtr, 6), out leftPosArr[0], out topPosArr[0], ParentPageEntity.Width);
                break;

                default:
                break;
            }
            #endregion
            // Every state but Hide replaces the background and the text color, while the button
            // state from the table is left as it is. Hide clears the area unless drawing is
            // suppressed, then returns before the image and the text.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    {
                        background = ParentPageEntity.DisableModeColorAsIndex;
                        textColor = ParentPageEntity.DisableModeTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Marking:
                    {
                        background = ParentPageEntity.MarkingViewColorAsIndex;
                        textColor = ParentPageEntity.MarkingViewTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.Focus:
                    {
                        background = ParentPageEntity.FocusColorAsIndex;
                        textColor = ParentPageEntity.FocusTextColorAsIndex;
                        break;
                    }
                case en_ActiveElementOperands.TouchColor:
                    {
                        background = pressColor;
                        textColor = pressFntColor;
                        break;
                    }
                case en_ActiveElementOperands.Hide:
                    {
                        if (!isDraw)
                            DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, width, height, ParentPageEntity.BackColor, bitmap);
                        return;
                    }
            }

            #region compute Image
           
            // The rectangle is drawn first so the image and the text land on top of it.
            if (!isDraw)
            {
                if (rectApp == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(LeftPost, TopPost, width, height, (DrawingUtils.en_GradientPivotColors)background, btnState, bitmap);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, width, height, background, bitmap);
                }
            }


            #region Image drawing

            bool _IncludeImage = false;
         
            // Data byte 2 equal to 1 enables an image described by the 14 bytes at data offset 4.
            if (objectData[2] == 0x01)
            {
                _IncludeImage = true;
                ImageAsByte = new byte[14];
                Array.Copy(objectData, 4, ImageAsByte, 0, ImageAsByte.Length);
                // With gradient edges the image is given 8 fewer pixels of width and height; the
                // changed values are used only for this image.
                if (rectApp == DrawingUtils.en_RectAppearance.Gradient)
                {
                    width -= 8;
                    height -= 8;
                }
                ParentPageEntity.ImageDrawer.DrawImage(ImageAsByte, bitmap, background, width, height);
            }

            #endregion

            // The last DrawText argument here is whether an image was drawn, not the table's
            // drawing flag.
            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                // Each fixed string is drawn at its own parsed position without alignment.
                for (int i = 0; i < txtArr.Length; i++)
                {
                    ParentPageEntity.FontDrawer.DrawText(leftPosArr[i], topPosArr[i], txtArr[i], bitmap, fontType, textColor, background, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, _IncludeImage);
                }

                break;

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                // Storage labels draw only their first entry; below version 200200 the parsed
                // alignment is ignored.
                if (versionOS < 200200)
                    ParentPageEntity.FontDrawer.DrawText(leftPosArr[0], topPosArr[0], txtArr[0], bitmap, fontType, textColor, background, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, _IncludeImage);
                else
                    ParentPageEntity.FontDrawer.DrawText(leftPosArr[0], topPosArr[0], txtArr[0], bitmap, fontType, textColor, background, txtAlignment, -1, _IncludeImage);
                break;
            }
            #endregion
        }
    }
}
