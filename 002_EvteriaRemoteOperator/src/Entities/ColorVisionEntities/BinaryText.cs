/*
 * Renders a text element whose text is either fixed strings or text picked by a linked operand
 * through a storage id. Draw splits the blob into a 90-byte table and its data. redraw reads the
 * linked value, uses it to find where the text structure begins inside the data, and parses that
 * structure with the helper matching the text type. It then applies state colors, paints the
 * rectangle and draws the text. The PLC OS version decides whether storage texts honor their
 * alignment, and a touch can switch ActiveElementOperands to TouchColor, which stays on the
 * entity.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class BinaryText : ColorVisionEntity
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
            short storageId = BitConverter.ToInt16(objectTable, 16);

            bool isDraw = false;
            // Table byte 6 equal to 1 suppresses every rectangle fill, including the Hide clear,
            // and is passed on to DrawText.
            if (objectTable[6] == 1)
                isDraw = true;

            // Read signed or unsigned according to the type byte at 54; this value both picks the
            // data block below and is the index handed to the storage-text parser.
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
            // A touch turns the element to TouchColor only when table byte 4 equals 8 and it is
            // not hidden.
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
            // Data byte 2 selects how the text structure is parsed and drawn; other values parse
            // nothing and draw only the rectangle.
            DrawingUtils.en_TextType textType = (DrawingUtils.en_TextType)objectData[2];

            #region Other var
            int textLength;
            // The linked value picks which length field sets the offset: 0 uses the 16-bit length
            // at data 4 plus 4, anything else uses the one at data 6 plus 6. Example: value 0 and
            // a length of 20 give 24, so the background comes from byte 32 and the text structure
            // starts at byte 36.
            textLength = linkOperand == 0 ? (BitConverter.ToUInt16(objectData, 4) + 4) : (BitConverter.ToUInt16(objectData, 6) + 6);


            // This data byte replaces the table background read above.
            background = objectData[textLength + 8];
            textLength = textLength + 12;

            // The text structure runs from its start to the end of the data.
            byte[] tmpGlobalStringPtr = new byte[objectData.Length - textLength];
            Array.Copy(objectData, textLength, tmpGlobalStringPtr, 0, tmpGlobalStringPtr.Length);
            #endregion
            int[] leftPosArr = null;
            int[] topPosArr = null;
            string[] txtArr = null;
            FontDrawer.en_TextAlignment txtAlignment = FontDrawer.en_TextAlignment.None;



            #region parc data

            //Prevision Ctrl
            int versionOS = ParentPageEntity.GetPlsOsVersion();

            // Fixed texts are parsed from the structure alone; storage texts also need the linked
            // value, the OS version and the PLC to resolve the string.
            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                // Fixed texts can yield several strings, each with its own position.
                Utils.GetTextStructParameters(tmpGlobalStringPtr, ref fontType, ref textColor, out leftPosArr, out topPosArr, out txtArr, ParentPageEntity.Width);
                break;

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                Utils.GetStorageTextStructParameters(tmpGlobalStringPtr, ref fontType, ref textColor, out leftPosArr, out topPosArr, out txtArr, out txtAlignment, false, (int)linkOperand, ParentPageEntity.Width, versionOS, ParentPageEntity.Plc);
                break;

                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                // The indirect form resolves the text through the linked value, then takes the
                // first position from the display address at structure offset 6, replacing the one
                // the parser returned.
                Utils.GetStorageTextStructParameters(tmpGlobalStringPtr, ref fontType, ref textColor, out leftPosArr, out topPosArr, out txtArr, out txtAlignment, true, (int)linkOperand, ParentPageEntity.Width, versionOS, ParentPageEntity.Plc);
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(tmpGlobalStringPtr, 6), out leftPosArr[0], out topPosArr[0], ParentPageEntity.Width);
                break;

                default:
                break;
            }
            #endregion
            // States override the parsed text color and the data background; only Disable also
            // forces an unpressed look. Hide clears the area unless drawing is suppressed, and
            // returns before any text.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    {
                        background = ParentPageEntity.DisableModeColorAsIndex;
                        textColor = ParentPageEntity.DisableModeTextColorAsIndex;
                        btnState = DrawingUtils.en_ButtonState.Unpressed;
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
                        {
                            DrawingUtils.DrawFlatRectangle(LeftPost, TopPost, width, height, ParentPageEntity.BackColor, bitmap);
                        }
                        return;
                    }
            }

            #region Drawing



            // Gradient mode passes the background index as the gradient pivot color.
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


            switch (textType)
            {
                case DrawingUtils.en_TextType.False:
                case DrawingUtils.en_TextType.FixedText:
                // Every parsed string is drawn at its own position with no alignment.
                for (int i = 0; i < txtArr.Length; i++)
                {
                    ParentPageEntity.FontDrawer.DrawText(leftPosArr[i], topPosArr[i], txtArr[i], bitmap, fontType, textColor, background, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, isDraw);
                }

                break;

                case DrawingUtils.en_TextType.StorageIdToTextDirect:
                case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                // Storage texts draw only their first entry; below version 200200 the parsed
                // alignment is ignored.
                if (versionOS < 200200)
                    ParentPageEntity.FontDrawer.DrawText(leftPosArr[0], topPosArr[0], txtArr[0], bitmap, fontType, textColor, background, Evteria.RemoteOperator.Fonts.FontDrawer.en_TextAlignment.None, -1, isDraw);
                else
                    ParentPageEntity.FontDrawer.DrawText(leftPosArr[0], topPosArr[0], txtArr[0], bitmap, fontType, textColor, background, txtAlignment, -1, isDraw);
                break;
            }
            #endregion
        }
    }
}
