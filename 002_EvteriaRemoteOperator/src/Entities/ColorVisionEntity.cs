/*
 * Holds one HMI element's raw image as read from PLC memory and turns selected bytes of it into a
 * drawn rectangle. PageEntity first reads the element with the ranges from
 * GetFirstTimeGetMultiReadRequests and builds HmiElementBinaryData from them. Later refreshes use
 * GetMultiReadRequests, and SetMultiReadResponses copies their smaller set of state bytes back
 * into the same buffer. Offsets inside the buffer are relative to Address, while every request
 * carries an absolute PLC address. Draw reads size, position, palette index and button state from
 * the buffer. ActiveElementOperands, set by PageEntity, can replace the color or hide the element.
 */
using System.Collections.Generic;
using System.Drawing;
using Evteria.RemoteOperator.Trends;
using static Evteria.RemoteOperator.DrawingUtils;

namespace Evteria.RemoteOperator.Entities
{
    internal class ColorVisionEntity : DisplayEntity
    {
        #region  Properties

        public int HmiElementGuid { get; set; }
        /// <summary>
        /// Absolute PLC address of byte 0 of HmiElementBinaryData; a request address minus this
        /// value gives the offset in the buffer.
        /// </summary>
        public int Address { get; set; }
        /// <summary>
        /// Byte length of the element image as reported for its guid; the last first-time range
        /// runs up to this length.
        /// </summary>
        public int Length { get; set; }
        public byte[] HmiElementBinaryData { get; set; }
        /// <summary>
        /// PageEntity sets this from the state bytes, and Draw can switch it to TouchColor.
        /// TouchColor then stays until PageEntity sets the property again.
        /// </summary>
        public en_ActiveElementOperands ActiveElementOperands { get; set; }
        public PageEntity ParentPageEntity { get; set; }
        /// <summary>
        /// Touch flag taken from byte 29, 81 or 58 of the image, depending on element type and
        /// method byte; Draw treats 1 as touched.
        /// </summary>
        public int TouchStatus { get; set; }

        #endregion

        #region  Enums

        /// <summary>
        /// Overrides of normal drawing. PageEntity picks at most one, checking Hide first, then
        /// Disable, Marking and Focus.
        /// </summary>
        internal enum en_ActiveElementOperands
        {
            None,
            Hide,
            Disable,
            Marking,
            TouchColor,
            Focus
        }

        /// <summary>
        /// Touch method byte (offset 4 of the element image).
        /// </summary>
        internal enum Method
        {
            Constant = 8
        }

        /// <summary>
        /// Byte values of the element image: object type (offset 2), touch image source
        /// (offset 4), and the display format of a timer.
        /// </summary>
        internal static class Format
        {
            internal enum en_ObjectType
            {
                StructInArray = 27,
                Timer = 29
            }

            internal enum en_ImageSource
            {
                AdditionalTouchImages = 8
            }

            internal enum en_Timers
            {
                Seconds,
                Minutes,
                SecondsMilis,
                MinutesSeconds,
                HoursMinutes,
                MinutesSecondsMilis,
                HoursMinutesSeconds,
                HoursMinutesSecondsMilis,
                MiliSeconds
            }
        }

        #endregion

        public override void Draw(Bitmap bitmap)
        {
            // The default fill is the palette index in byte 48; byte 70 holds the index used when
            // the element is touched.
            int paletteColorIndex = HmiElementBinaryData[48];
            int touchColorPalletIndex = HmiElementBinaryData[70];
            int disableModePalletIndex = HmiElementBinaryData[74];

            byte controllingOperandType = HmiElementBinaryData[54];
            short disableOperandAddress = System.BitConverter.ToInt16(HmiElementBinaryData, 16);
            Utils.en_OperandTypes controllingOperandTypeAsEnum =
                (Utils.en_OperandTypes)controllingOperandType;
            switch (controllingOperandTypeAsEnum)
            {
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastDW:
                    uint controllingEventMask = System.BitConverter.ToUInt32(HmiElementBinaryData, 58);
                    break;
                default:
                    int controllingEdgeMask = System.BitConverter.ToInt32(HmiElementBinaryData, 58);
                    break;
            }

            int hmiElementOrAsciiControl = HmiElementBinaryData[4];

            int left;
            int top;
            // Size comes from the 16-bit fields at offsets 40 and 42. The 32-bit display address
            // at 44 is turned into left and top using the parent page's width.
            int width = System.BitConverter.ToUInt16(HmiElementBinaryData, 40);
            int heigth = System.BitConverter.ToUInt16(HmiElementBinaryData, 42);
            int displayAddress = System.BitConverter.ToInt32(HmiElementBinaryData, 44);
            // Bytes 50 and 51 choose gradient or flat fill and the pressed look. PageEntity may
            // already have inverted byte 51 while TouchStatus is 1.
            en_RectAppearance rectAppearance = (en_RectAppearance)HmiElementBinaryData[50];
            en_ButtonState buttonState = (en_ButtonState)HmiElementBinaryData[51];

            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            // A touched element whose byte 4 equals 8 switches to its touch color unless it is
            // hidden. Because the property is assigned, later draws keep TouchColor until
            // PageEntity re-derives it.
            if (this.TouchStatus == 1 &&
                hmiElementOrAsciiControl == 8 &&
                this.ActiveElementOperands != en_ActiveElementOperands.Hide)
            {
                this.ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // Disable, Marking and Focus take the page-wide palette indexes and TouchColor takes
            // byte 70, while None keeps byte 48.
            switch (this.ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    paletteColorIndex = this.ParentPageEntity.DisableModeColorAsIndex;
                    // ReSharper disable once UnusedVariable
                    int textColorIndex = this.ParentPageEntity.DisableModeTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Marking:
                    paletteColorIndex = this.ParentPageEntity.MarkingViewColorAsIndex;
                    // ReSharper disable once UnusedVariable
                    textColorIndex = this.ParentPageEntity.MarkingViewTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.Focus:
                    paletteColorIndex = this.ParentPageEntity.FocusColorAsIndex;
                    // ReSharper disable once UnusedVariable
                    textColorIndex = this.ParentPageEntity.FocusTextColorAsIndex;
                    break;
                case en_ActiveElementOperands.TouchColor:
                    paletteColorIndex = touchColorPalletIndex;
                    break;
                // A hidden element is painted over with the page background across its rectangle,
                // and nothing else is drawn.
                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(left, top, width, heigth, this.ParentPageEntity.BackColor, bitmap);
                    return;
            }

            // For a gradient, the chosen palette index is cast directly to en_GradientPivotColors
            // together with the button state from byte 51.
            if (rectAppearance == en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(
                    left, top, width, heigth, (DrawingUtils.en_GradientPivotColors)
                    paletteColorIndex, buttonState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(left, top, width, heigth, paletteColorIndex, bitmap);
            }
        }

        /// <summary>
        /// Ranges for the first full read of an element at absolute address 'address' whose image
        /// is 'length' bytes long. Ten reads cover bytes 2–7, 14–21, 28–31, 40–51, 54–55, 58–61,
        /// 70–71, 74–75, 80–81 and 90 to the end, and the bytes between them are not requested.
        /// Example: address 1000 and length 120 give a last read at 1090 of 30 bytes.
        /// </summary>
        public static IEnumerable<Utils.MultiReadStruct> GetFirstTimeGetMultiReadRequests(int address, int length)
        {
            // activation And state Operand
            yield return new Utils.MultiReadStruct { Address = address + 2, Length = 6 };

            yield return new Utils.MultiReadStruct { Address = address + 14, Length = 8 };

            yield return new Utils.MultiReadStruct { Address = address + 28, Length = 4 };

            yield return new Utils.MultiReadStruct { Address = address + 40, Length = 12 };

            yield return new Utils.MultiReadStruct { Address = address + 54, Length = 2 };

            yield return new Utils.MultiReadStruct { Address = address + 58, Length = 4 };

            yield return new Utils.MultiReadStruct { Address = address + 70, Length = 2 };

            yield return new Utils.MultiReadStruct { Address = address + 74, Length = 2 };

            yield return new Utils.MultiReadStruct { Address = address + 80, Length = 2 };

            yield return new Utils.MultiReadStruct
            {
                Address = address + 90,
                Length = (ushort)(length - 90)
            };
        }

        /// <summary>
        /// Builds the refresh ranges, all relative to Address: up to three operand state pairs,
        /// then a set chosen by element type and byte 4 or 6. It yields nothing while the buffer is
        /// missing or shorter than 90 bytes.
        /// </summary>
        public IEnumerable<Utils.MultiReadStruct> GetMultiReadRequests()
        {
            if (HmiElementBinaryData == null || HmiElementBinaryData.Length < 90)
            {
                yield break;
            }

            // An operand pair of 255,255 is taken as unassigned, and its state bytes are then
            // skipped. The check uses ||, so both bytes must be 255 to skip the read.
            if (HmiElementBinaryData[12] != 255 || HmiElementBinaryData[13] != 255)
            {
                // A non-255 pair at 12–13 brings in bytes 14–15, and byte 14 decides Hide. Pair
                // 16–17 guards bytes 18–19 (Disable), and pair 20–21 guards bytes 22–23 (Marking).
                yield return new Utils.MultiReadStruct { Address = Address + 14, Length = 2 };
            }

            if (HmiElementBinaryData[16] != 255 || HmiElementBinaryData[17] != 255)
            {
                yield return new Utils.MultiReadStruct { Address = Address + 18, Length = 2 };
            }

            if (HmiElementBinaryData[20] != 255 || HmiElementBinaryData[21] != 255)
            {
                yield return new Utils.MultiReadStruct { Address = Address + 22, Length = 2 };
            }

            // Types 21 and 24 (Button and StaticText in PageEntity's table) with byte 4 equal to 8
            // refresh bytes 30–31, 58–61, 80–81 and 50–51. Byte 81 in that set is read by
            // PageEntity as the touch flag for these types.
            int hmiElementType = HmiElementBinaryData[2];
            if (hmiElementType == 21 || hmiElementType == 24)
            {
                if (HmiElementBinaryData[4] == 8)
                {
                    yield return new Utils.MultiReadStruct { Address = Address + 30, Length = 2 };
                    yield return new Utils.MultiReadStruct { Address = Address + 58, Length = 4 };
                    yield return new Utils.MultiReadStruct { Address = Address + 80, Length = 2 };
                    yield return new Utils.MultiReadStruct { Address = Address + 50, Length = 2 };
                    yield break;
                }
            }

            // Types 1 and 3 whose byte 6 equals 8 refresh the same set as above, but without bytes
            // 80–81.
            if (hmiElementType == 1 || hmiElementType == 3)
            {
                if (HmiElementBinaryData[6] == 8)
                {
                    yield return new Utils.MultiReadStruct { Address = Address + 30, Length = 2 };
                    yield return new Utils.MultiReadStruct { Address = Address + 58, Length = 4 };
                    yield return new Utils.MultiReadStruct { Address = Address + 50, Length = 2 };
                    yield break;
                }
            }

            // All other cases refresh bytes 28–31, which hold the touch flag at 29 and focus at
            // 30. They also refresh 58–61 and the appearance and button bytes at 50–51.
            yield return new Utils.MultiReadStruct { Address = Address + 28, Length = 4 };
            yield return new Utils.MultiReadStruct { Address = Address + 58, Length = 4 };

            yield return new Utils.MultiReadStruct { Address = Address + 50, Length = 2 };
        }

        /// <summary>
        /// Copies each response's ResultBuffer into the image at its offset from Address. For
        /// example, with Address 1000, a response at 1050 of length 2 overwrites bytes 50–51. A
        /// null or too-short ResultBuffer makes Buffer.BlockCopy throw.
        /// </summary>
        public void SetMultiReadResponses(IEnumerable<Utils.MultiReadStruct> responses)
        {
            foreach (var response in responses)
            {
                System.Buffer.BlockCopy(
                    response.ResultBuffer,
                    0,
                    this.HmiElementBinaryData,
                    response.Address - Address,
                    response.Length);
            }
        }
    }
}
