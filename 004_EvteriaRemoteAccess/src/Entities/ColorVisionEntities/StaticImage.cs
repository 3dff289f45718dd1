/*
 * Draws a static image element. It reads size, position and background colour from the 90-byte
 * object table and hands a 14-byte image description from the element data to the page's image
 * drawer. A background colour byte of 255 means no background rectangle, and then the disable,
 * marking and focus states leave the colour unchanged. A hidden element is replaced by a rectangle
 * in the page background colour, and nothing else is drawn.
 */
using System;
using System.Drawing;
using Evteria.RemoteAccess.Controls.Images;


namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    class StaticImage : ColorVisionEntity
    {
        public override void Draw(Bitmap bitmap)
        {
            // Bytes before offset 90 are the object table and the rest the element data; fewer
            // than 90 bytes makes the second allocation size negative and throw.
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);

            this.redraw(objectTable, objectData, bitmap);
        }

        void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            //object colors
            int objectColor = objectTable[48];
            // 255 becomes -1, the value checked below to mean no background; DrawImage then also
            // receives -1.
            if (objectColor == byte.MaxValue)
                objectColor = -1;

            int objectColorStruct = objectTable[54];
            //end: object colors

            Int16 refreshRate = BitConverter.ToInt16(objectTable, Utils.V2_REFRESH_RATE);

            Utils.en_OperandTypes operandType = (Utils.en_OperandTypes)objectColorStruct;

            switch (operandType)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    UInt32 linkOperandValueInt = BitConverter.ToUInt32(objectTable, 58);
                    break;
                default:
                    Int32 linkOperandValueSigned = BitConverter.ToInt32(objectTable, 58);
                    break;
            }

            //other properties of the image
            int width = BitConverter.ToUInt16(objectTable, Utils.WIDTH);
            int height = BitConverter.ToUInt16(objectTable, Utils.HEIGHT);
            Int32 displayAddress = BitConverter.ToInt32(objectTable, Utils.DISPLAY_ADDRESS);

            //get the sign position out of the display address
            Int32 surfaceLeft;
            Int32 surfaceTop;
            // Converts the linear display address into left and top pixel coordinates using the
            // page width.
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out surfaceLeft, out surfaceTop, ParentPageEntity.Width);

            // Only elements with a background get state colours, so an image without one stays
            // without one in every state; touch and other states fall to default and keep the
            // table colour.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    if (objectColor > -1)
                        objectColor = ParentPageEntity.DisableModeColorAsIndex;//disable mode color                
                    break;
                case en_ActiveElementOperands.Marking:
                    if (objectColor > -1)
                        objectColor = ParentPageEntity.MarkingViewColorAsIndex;//marking view color        
                    break;
                case en_ActiveElementOperands.Focus:
                    if (objectColor > -1)
                        objectColor = ParentPageEntity.FocusColorAsIndex;//focus mode color     
                    break;
                // Unlike the other element types, the hide rectangle is drawn here without
                // checking any hide flag.
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(surfaceLeft, surfaceTop, (Int32)width, (Int32)height, ParentPageEntity.BackColor, bitmap);
                    return;
                default:
                    break;
            }

            if (objectColor > -1)
                DrawingUtils.DrawFlatRectangle(surfaceLeft, surfaceTop, (Int32)width, (Int32)height, objectColor, bitmap);//draw background rectangle   

            byte[] imageScalableMetadata = new byte[14];
            // The image description is 14 bytes starting at byte 2 of the data, so the data must
            // be at least 16 bytes long or Array.Copy throws.
            Array.Copy(objectData, 2, imageScalableMetadata, 0, imageScalableMetadata.Length);

            ParentPageEntity.ImageDrawer.DrawImage(imageScalableMetadata, bitmap, objectColor, width, height);
        }
    }
}
