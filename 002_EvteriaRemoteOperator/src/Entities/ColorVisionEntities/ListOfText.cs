/*
 * Draws one list-of-text element onto the page bitmap from its raw record. Draw splits the record
 * into a 90-byte object table and the object data that follows, and redraw decodes both. The
 * current value read from the table picks one entry of the list, and that entry supplies the
 * background color and the text to render. The element's active state (disabled, marked, focused,
 * touched or hidden) then overrides the colors. A flat or gradient rectangle is filled, and the
 * entry's text is drawn over it with the page's font drawer.
 */
using System;
using System.Drawing;
using Evteria.RemoteOperator.Fonts;
using Evteria.ComDriver;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    class ListOfText : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {

            // The record must hold at least 90 bytes. Everything past the table is handed on as
            // object data, so the objectData offsets in redraw count from byte 90 of the record.
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            this.redraw(objectTable, objectData, bitmap);
        }

        /// <summary>
        /// redraw the current object - used when screen or element was changed
        /// </summary>
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            int foreColor = objectTable[48];
            int touchColor = objectTable[70];
            int touchColorText = objectTable[74];
            byte dataType = objectTable[54];
            short indirect1 = BitConverter.ToInt16(objectTable, 16);
            bool hide = false;
            // Byte 6 of the table set to 1 suppresses the rectangle fill, and the flag is also
            // passed to every text draw below.
            if (objectTable[6] == 1)
            {
                hide = true;
            }
            // The value is kept in a long so that DW operands, read as unsigned 32-bit, and all
            // other types, read as signed 32-bit, both fit without wrapping. For example, the
            // bytes FF FF FF FF give 4294967295 for DW and -1 otherwise.
            long value;
            switch ((Utils.en_OperandTypes)dataType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    value = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    value = BitConverter.ToInt32(objectTable, 58);
                    break;
            }
            int txtForeColor = -1;
            int type = objectTable[4];
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            int address = BitConverter.ToInt32(objectTable, 44);
            DrawingUtils.en_RectAppearance appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState colorLineState = (DrawingUtils.en_ButtonState)objectTable[51];
            int x, y;
            DrawingUtils.GetPositionFromDisplayAddress(address, out x, out y, this.ParentPageEntity.Width);

            // A touch on a type 8 element switches the element's own state to TouchColor. The
            // change is stored on the entity rather than used only for this draw, and a hidden
            // element stays hidden.
            if ((this.TouchStatus == 1) && (type == 8)
                &&   (this.ActiveElementOperands != en_ActiveElementOperands.Hide))
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            int startVisibleItem = 0;
            DrawingUtils.en_TextType write = (DrawingUtils.en_TextType)objectData[2];
            int[] xPositionsStorage = null;
            int[] yPositionsStorage = null;
            int ypos = BitConverter.ToUInt16(objectData, 4); // max length
            string[] texts = new string[0];
            bool indirectH = false;
            FontDrawer.en_TextAlignment alignmentStorage = FontDrawer.en_TextAlignment.None;
            int plsOsVersion = this.ParentPageEntity.GetPlsOsVersion(); // PLS version -  or os - versioning - multilanguage option - added on os version 2.00.200
            // The word at offset 4 bounds the list: only values from 0 up to one below it select
            // an entry. Any other value reads no entry, so only the rectangle in the table's
            // foreColor is drawn and no text follows.
            if ((value > -1) && (value < ypos))
            {
                // Each entry has a 2-byte offset slot at 6 + 2*value, and the stored offset counts
                // from that slot. Example: value 2 reads the slot at 10; if it holds 20, the entry
                // starts at 30, its color byte is at 38, and its text struct is copied from 42 to
                // the end.
                int index = BitConverter.ToUInt16(objectData, ((int)((2 * value) + 6)));
                index = index + 6 + (int)(2 * value);
                index = index + 8;
                foreColor = objectData[(int)index];
                index = index + 4;
                byte[] newObjectData = new byte[objectData.Length - index];
                Array.Copy(objectData, index, newObjectData, 0, newObjectData.Length);
                // Marks that an entry was found, so its text is drawn after the rectangle.
                indirectH = true;
                switch (write)
                {
                    case DrawingUtils.en_TextType.False:
                    case DrawingUtils.en_TextType.FixedText:
                        Utils.GetTextStructParameters(newObjectData, ref startVisibleItem, ref txtForeColor, out xPositionsStorage, out yPositionsStorage, out texts, this.ParentPageEntity.Width);
                        break;
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                        Utils.GetStorageTextStructParameters(newObjectData, ref startVisibleItem, ref txtForeColor, out xPositionsStorage, out yPositionsStorage, out texts, out alignmentStorage, false, (int)value, this.ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                        break;
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        Utils.GetStorageTextStructParameters(newObjectData, ref startVisibleItem, ref txtForeColor, out xPositionsStorage, out yPositionsStorage, out texts, out alignmentStorage, true, (int)value, this.ParentPageEntity.Width, plsOsVersion, ParentPageEntity.Plc);
                        // For indirect storage text, the first text position is replaced by the
                        // display address stored at offset 6 of the entry's text struct.
                        DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(newObjectData, 6), out xPositionsStorage[0], out yPositionsStorage[0], this.ParentPageEntity.Width);
                        break;
                }
            }
            // State colors replace both the entry color and the text color. Hide blanks the area
            // with the page background and returns before any text is drawn; when the table's hide
            // flag is also set, nothing is drawn at all.
            switch (ActiveElementOperands)
            {
                default: break;
                case en_ActiveElementOperands.Disable: foreColor = ParentPageEntity.DisableModeColorAsIndex; txtForeColor = ParentPageEntity.DisableModeTextColorAsIndex; break;
                case en_ActiveElementOperands.Marking: foreColor = ParentPageEntity.MarkingViewColorAsIndex; txtForeColor = ParentPageEntity.MarkingViewTextColorAsIndex; break;
                case en_ActiveElementOperands.Focus: foreColor = ParentPageEntity.FocusColorAsIndex; txtForeColor = ParentPageEntity.FocusTextColorAsIndex; break;
                case en_ActiveElementOperands.TouchColor: foreColor = touchColor; txtForeColor = touchColorText; break;
                case en_ActiveElementOperands.Hide: if (!hide) DrawingUtils.DrawFlatRectangle(x, y, width, height, ParentPageEntity.BackColor, bitmap); return;
            }

            if (!hide)
            {
                // The gradient style reuses the color index as a gradient pivot color and takes
                // its edge look from table byte 51.
                if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                {
                    DrawingUtils.DrawRectangleWithGradientEdges(x, y, width, height, (DrawingUtils.en_GradientPivotColors)foreColor, colorLineState, bitmap);
                }
                else
                {
                    DrawingUtils.DrawFlatRectangle(x, y, width, height, foreColor, bitmap);
                }
            }

            if (indirectH == true)
            {

                switch (write)
                {
                    // Fixed text draws every text the struct yields, each at its own position,
                    // while storage text draws only the first one.
                    case DrawingUtils.en_TextType.FixedText:
                    case DrawingUtils.en_TextType.False:
                        for (int i = 0; i < texts.Length; i++)
                        {

                            this.ParentPageEntity.FontDrawer.DrawText(xPositionsStorage[i], yPositionsStorage[i], texts[i], bitmap, startVisibleItem, txtForeColor, foreColor, FontDrawer.en_TextAlignment.None, -1, hide);
                        }
                        break;
                    case DrawingUtils.en_TextType.StorageIdToTextDirect:
                    case DrawingUtils.en_TextType.StorageIdToTextIndirect:
                        // Below OS version 200200 the stored alignment is ignored and None is used
                        // instead.
                        if (plsOsVersion < 200200)
                        {
                            this.ParentPageEntity.FontDrawer.DrawText(xPositionsStorage[0], yPositionsStorage[0], texts[0], bitmap, startVisibleItem, txtForeColor, foreColor, FontDrawer.en_TextAlignment.None, -1, hide); // PLS version -  or os - versioning - multilanguage option - added on os version 2.00.200
                        }
                        else
                        {
                            this.ParentPageEntity.FontDrawer.DrawText(xPositionsStorage[0], yPositionsStorage[0], texts[0], bitmap, startVisibleItem, txtForeColor, foreColor, alignmentStorage, -1, hide); // PLS version -  or os - versioning - multilanguage option - added on os version 2.00.200
                        }

                        break;
                }
            }
            return;
        }


    }
}
