/*
 * Draws the details screen for one alarm from a Utils.AlarmDetails record, in one of two layouts.
 * Each method reads its captions from the PLC by string ID. Most of those IDs are held in
 * m_AlarmsDluStruct.tADS, and Utils.ReadStorageStringParamsFromPlc returns both the text and the
 * font index to draw it with. Entities are then handed to this.Drawer one after another, each
 * frame or image before the text placed on it. The first method builds a 320x240 panel centred on
 * the display from gradient and flat rectangles, and centres its text with
 * m_FontDrawer.CalculateTextPosition. The V2 method lays system images from m_ImageDrawer as a
 * background and places its text at fixed pixel positions. Both split byDateTime into time and
 * date bytes and format them with convertDateByteArrayToString and convertTimeByteArrayToString.
 */
using System;
using System.Data;
using System.Drawing;

using Evteria.ComDriver;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.Entities;

namespace Evteria.RemoteOperator.Presenters
{
    internal partial class GraphicColorVisionPresenter : Presenter
    {
        /// <summary>
        /// Every coordinate is built from the panel origin x0 = (DisplayWidth - 320) / 2 and y0 =
        /// (DisplayHeight - 240) / 2. On an 800x480 display that gives x0 = 240 and y0 = 120.
        /// Integer division rounds down, and a display smaller than 320x240 gives a negative
        /// origin. The panel has a header strip, then five rows (group, ID, date, count, active),
        /// each with a caption cell at x0 and value boxes starting near x0 + 60.
        /// </summary>
        private void drawAlarmDetailsDisplayElement(Utils.AlarmDetails dataToDisplay)
        {
            int fontIndex;
            string sRectText;

            System.Drawing.Rectangle tRectangle;
            System.Drawing.Rectangle tTextRectangle;
            // byTime and byDate each receive four bytes of dataToDisplay.byDateTime further down,
            // so their length must stay 4 to match those copies.
            byte[] byTime = new byte[4];
            byte[] byDate = new byte[4];

            FlatRectangleEntity tFlatRectangleEntity;
            GradientRectangleEntity tGradientRectangleEntity;
            SimpleTextEntity tSimpleTextEntity;

            // Holds the priority caption ID first and later the yes/no active caption ID. A value
            // of -1 from the priority switch means no priority text is drawn.
            int iStringResourceID = 0;

            #region Top Rectangle
            // Header strip covering the full 320 px width and 38 px height at the panel's top-left
            // corner. Every other header element is drawn over it afterwards.
            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2,
                Width = 320,
                Height = 38,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // Pressed-looking box spanning x0+59..x0+103 that holds the priority word. The same
            // 44x30 rectangle is rebuilt below so the text can be centred in it.
            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2 + 59,
                Top = (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                Width = 44,
                Height = 30,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // Maps the raw priority byte to the matching priority string ID. Any byte that is not
            // one of the four named en_Priority values falls to default and sets -1. That
            // suppresses the priority text, while the empty box above is still drawn.
            switch ((en_Priority)dataToDisplay.byPriority)
            {
                case en_Priority.Low:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                    break;
                case en_Priority.Medium:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                    break;
                case en_Priority.High:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                    break;
                case en_Priority.Emergency:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                    break;
                default:
                    iStringResourceID = -1;
                    break;
            }

            if (iStringResourceID != -1)
            {
                tRectangle = new System.Drawing.Rectangle
                                (
                                    (this.RemotePLC.DisplayWidth - 320) / 2 + 59,
                                    (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                                    44,
                                    30
                                );

                sRectText = "";
                // Each call fetches a string and its font index from the PLC, keyed by string ID.
                // The returned fontIndex is fed straight into CalculateTextPosition, so the text
                // is measured and drawn with the same font.
                Utils.ReadStorageStringParamsFromPlc(iStringResourceID, out sRectText, out fontIndex, this.Plc);
                // Returns the position where the text must start to sit centred in tRectangle.
                // Only its Left and Top are used to build the entity.
                tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

                // In this method captions pass 6, 104 and values pass 6, 103 as the arguments
                // after the font index. Keep that pairing when adding rows so they match the
                // existing ones.
                tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 104, -1, false);
                this.Drawer.Draw(tSimpleTextEntity);
            }

            // Caption cell to the left of the priority box. Here x0 + 320 / 64 evaluates to x0 + 5
            // in integer arithmetic, so the caption is centred within x0+5..x0+65 and y0..y0+33.
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 320 / 64,
                                (this.RemotePLC.DisplayHeight - 240) / 2,
                                60,
                                33
                            );
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 104, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            // Alarm-title area spanning x0+105..x0+250. It is filled flat with colour index 0
            // before the title text is centred on it.
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 105,
                                (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                                145,
                                30
                            );

            tFlatRectangleEntity = new FlatRectangleEntity
            {
                Left = tRectangle.Left,
                Top = tRectangle.Top,
                Width = tRectangle.Width,
                Height = tRectangle.Height,
                FlatColorIndex = 0
            };
            this.Drawer.Draw(tFlatRectangleEntity);

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAlarm, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            // The title text passes 0 where the other captions pass 104.
            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            // ESC area spanning x0+254..x0+316, drawn as an unpressed yellow gradient. Its caption
            // from iSSEsc is then centred on it with 0, 99 instead of the usual 6, 104.
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 254,
                                (this.RemotePLC.DisplayHeight - 240) / 2 + 4,
                                62,
                                30
                            );

            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = tRectangle.Left,
                Top = tRectangle.Top,
                Width = tRectangle.Width,
                Height = tRectangle.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSEsc, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 0, 99, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);
            #endregion

            #region Groups Details Rectangles
            // rowHeight drives every row below. Each text box is rowHeight + 1 = 25 px tall, and
            // each row starts rowHeight + 5 = 29 px below the previous one, so rows begin at
            // y0+40, y0+69, y0+98, y0+127 and y0+156.
            int rowHeight = 24;

            int top = (this.RemotePLC.DisplayHeight - 240) / 2 + 40;
            // Pressed frame for the group number, 41 px wide at x0+60. It is drawn before the
            // number that is centred on it.
            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2 + 60,
                Top = top,
                Width = 41,
                Height = rowHeight,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // Caption cell spanning x0..x0+61 with height rowHeight + 1, the same height used for
            // the value boxes. This keeps captions and values centred on the same line.
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2,
                                top,
                                61,
                                rowHeight + 1
                            );
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 104, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 60,
                                top,
                                41,
                                rowHeight + 1
                            );

            // Group ID shown with at least two digits: 7 becomes "07". A value of 100 or more
            // keeps all its digits, because PadLeft never truncates.
            sRectText = dataToDisplay.byGroupID.ToString().PadLeft(2, '0');
            // Numeric values use a fixed font index 1 instead of one read from the PLC.
            fontIndex = 1;
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            // Group name frame. Its width, 224 - 1 - 15 - 2, evaluates to 206, the same as the
            // alarm name frame in the next row.
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 105,
                                top,
                                224 - 1 - 15 - 2,
                                rowHeight + 1
                            );

            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = tRectangle.Left,
                Top = tRectangle.Top,
                Width = tRectangle.Width,
                Height = tRectangle.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGroupStrID, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);
            // After centring, X is overwritten with x0 + 111. The name is therefore left-aligned 6
            // px inside the frame that starts at x0 + 105, while keeping the vertically centred
            // Top.
            tTextRectangle.X = (this.RemotePLC.DisplayWidth - 320) / 2 + 111;

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);
            #endregion

            #region ID Details Rectangles
            // Moves to the ID row: y0+40 + 29 = y0+69.
            top += rowHeight + 5;

            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 60,
                                top,
                                41,
                                rowHeight + 1
                            );

            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = tRectangle.Left,
                Top = tRectangle.Top,
                Width = tRectangle.Width,
                Height = tRectangle.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // Alarm ID padded to at least three digits, e.g. 5 gives "005" and 1234 stays "1234".
            sRectText = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0');
            fontIndex = 1;
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2,
                                top,
                                61,
                                rowHeight + 1
                            );

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 104, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            // Alarm name frame at x0+105, 206 px wide, matching the group name frame above it.
            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2 + 105,
                Top = top,
                Width = 206,
                Height = rowHeight + 1,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // The text box for the alarm name (x0+100, 211 wide) is wider than its frame. Only its
            // vertical centring matters, because X is replaced with x0 + 111 just below.
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 100,
                                top,
                                211,
                                rowHeight + 1
                            );
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmStrID, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tTextRectangle.X = (this.RemotePLC.DisplayWidth - 320) / 2 + 111;

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            // Date row at y0+98. Its value frame spans x0+60..x0+311, because date and time share
            // one box.
            top += rowHeight + 5;
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2,
                                top,
                                61,
                                rowHeight + 1
                            );
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 104, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);


            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 60,
                                top,
                                251,
                                rowHeight + 1
                            );

            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = tRectangle.Left,
                Top = tRectangle.Top,
                Width = tRectangle.Width,
                Height = tRectangle.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // byDateTime is split by position: bytes 0-3 go to byTime and bytes 4-7 to byDate. It
            // must hold at least eight bytes; otherwise Array.Copy throws ArgumentException and
            // nothing after this point is drawn.
            Array.Copy(dataToDisplay.byDateTime, 0, byTime, 0, byTime.Length);
            Array.Copy(dataToDisplay.byDateTime, 4, byDate, 0, byDate.Length);
            // Shows the date, two spaces, then the time in hours and minutes only. The date layout
            // follows the PLC's tAGP.byDateFormat cast to en_DateFormat.
            sRectText = convertDateByteArrayToString(byDate, (en_DateFormat)m_AlarmsDluStruct.tAGP.byDateFormat)
                                + "  " + convertTimeByteArrayToString(byTime, en_TimeFormat.HH_MM);
            fontIndex = 1;

            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            // Count row at y0+127. The count box itself is standard height, but the info frame to
            // its right spans three rows.
            top += rowHeight + 5;
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2,
                                top,
                                61,
                                rowHeight + 1
                            );
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayCount, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 104, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 60,
                                top,
                                41,
                                rowHeight + 1
                            );

            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = tRectangle.Left,
                Top = tRectangle.Top,
                Width = tRectangle.Width,
                Height = tRectangle.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // The count is printed without padding, unlike the group and alarm IDs.
            sRectText = dataToDisplay.iCount.ToString();
            fontIndex = 1;
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            // Info frame spanning x0+104..x0+311, rowHeight * 3 - 1 = 71 px tall. It runs from
            // y0+127 to y0+198, beside the active row that starts at y0+156.
            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 104,
                                top,
                                207,
                                rowHeight * 3 - 1
                            );

            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = tRectangle.Left,
                Top = tRectangle.Top,
                Width = tRectangle.Width,
                Height = tRectangle.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);
            // A negative iInfoStrID means there is no info string and the frame stays empty.
            // Otherwise tRectangle is shrunk by 4 px on each side to 199x63, and the text is laid
            // out from its top-left (LeftUp) instead of centred.
            if (dataToDisplay.iInfoStrID > -1)
            {
                tRectangle = new System.Drawing.Rectangle
                                (
                                    tRectangle.Left + 4,
                                    tRectangle.Top + 4,
                                    tRectangle.Width - 8,
                                    tRectangle.Height - 8
                                );
                sRectText = "";
                Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iInfoStrID, out sRectText, out fontIndex, this.Plc);
                tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.LeftUp, sRectText, fontIndex);

                tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top,
                                    sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
                this.Drawer.Draw(tSimpleTextEntity);
            }

            // The note icon is drawn when entry 0 of the ByteBits view over byBitmap is non-zero.
            // Its position comes from tRectangle, which at this point is either the full info
            // frame or the inset one, depending on whether info text was drawn.
            ByteBits bitmaps = new ByteBits(dataToDisplay.byBitmap);
            if (bitmaps[0] != 0)
            {
                Bitmap imageNote = m_ImageDrawer.GetSystemImage(1517961004);
                if (imageNote != null)
                {
                    // Left is tRectangle.Right - 33. With the inset box, Right is x0 + 307, giving
                    // x0 + 274; with the full frame, Right is x0 + 311, giving x0 + 278. Top is
                    // likewise y0+131 or y0+127.
                    ImageEntity imageEntity = new ImageEntity
                    {
                        Left = tRectangle.Right - 33,
                        Top = tRectangle.Top,
                        Width = imageNote.Width,
                        Height = imageNote.Height,
                        ImageBitmap = imageNote,
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                    };

                    this.Drawer.Draw(imageEntity);
                    // The entity is disposed only after Draw has used it.
                    imageEntity.Dispose();
                }
            }

            // Active row at y0+156.
            top += rowHeight + 5;

            tRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2,
                                top,
                                61,
                                rowHeight + 1
                            );
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayActive, out sRectText, out fontIndex, this.Plc);
            tTextRectangle = m_FontDrawer.CalculateTextPosition(tRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tTextRectangle.Left, tTextRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 104, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);

            tGradientRectangleEntity = new GradientRectangleEntity
            {
                Left = (this.RemotePLC.DisplayWidth - 320) / 2 + 60,
                Top = top,
                Width = 41,
                Height = rowHeight + 1,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            this.Drawer.Draw(tGradientRectangleEntity);

            // Only a byActive of exactly 0 selects the "no" string; any other value selects "yes".
            if (dataToDisplay.byActive == 0)
            {
                iStringResourceID = m_AlarmsDluStruct.tADS.iAckNoStrID;
            }
            else
            {
                iStringResourceID = m_AlarmsDluStruct.tADS.iAckYesStrID;
            }

            // The rectangle roles are swapped here. tTextRectangle holds the cell, and tRectangle
            // receives the calculated text position, which the entity below reads.
            tTextRectangle = new System.Drawing.Rectangle
                            (
                                (this.RemotePLC.DisplayWidth - 320) / 2 + 60,
                                top,
                                41,
                                rowHeight + 1
                            );
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(iStringResourceID, out sRectText, out fontIndex, this.Plc);
            tRectangle = m_FontDrawer.CalculateTextPosition(tTextRectangle, FontDrawer.en_TextAlignment.MiddleCenter, sRectText, fontIndex);

            tSimpleTextEntity = new SimpleTextEntity(tRectangle.Left, tRectangle.Top, sRectText, m_FontDrawer, fontIndex, 6, 103, -1, false);
            this.Drawer.Draw(tSimpleTextEntity);
            #endregion
        }

        /// <summary>
        /// Full-screen layout at absolute pixel positions instead of a centred panel. Every y value
        /// has two settings: one for a DisplayHeight of exactly 480, and a larger default for any
        /// other height. The x values are the same on all displays, so moving an element means
        /// editing both y settings together. Text entities here pass true as their last argument,
        /// where the first method passes false.
        /// </summary>
        private void drawAlarmDetailsDisplayElementV2(Utils.AlarmDetails dataToDisplay)
        {
            int fontIndex;
            string sRectText;

            byte[] byTime = new byte[4];
            byte[] byDate = new byte[4];
            SimpleTextEntity tSimpleTextEntity;

            int iStringResourceID = 0;
            // The background is the AlarmDetailsBackground system image drawn at (0,0) in its own
            // size. When that image is unavailable, a display-sized bitmap is generated instead,
            // so later elements still have something beneath them.
            Bitmap imageEntity = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmDetailsBackground);
            if (imageEntity != null)
            {
                ImageEntity tImageEntity = new ImageEntity
                {
                    Left = 0,
                    Top = 0,
                    ImageBitmap = imageEntity,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Width = imageEntity.Width,
                    Height = imageEntity.Height
                };
                this.Drawer.Draw(tImageEntity);

                tImageEntity.Dispose();
            }
            else
            {
                // The fallback buffer is 14 bytes, zero except bytes 10-13, which receive the four
                // bytes BitConverter produces for -1. m_ImageDrawer.DrawImage renders that buffer
                // into newImage at the display's width and height.
                byte[] color = BitConverter.GetBytes(-1);
                byte[] image = new byte[14];
                Array.Copy(color, 0, image, 10, 4);

                Bitmap newImage = new Bitmap(this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);

                m_ImageDrawer.DrawImage(image, newImage, -1, this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);

                var tImageEntity = new ImageEntity
                {
                    ImageBitmap = newImage,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Left = 0,
                    Top = 0,
                    Width = this.RemotePLC.DisplayWidth,
                    Height = this.RemotePLC.DisplayHeight
                };

                this.Drawer.Draw(tImageEntity);
            }

            // The yellow bar at x 230 and the ESC button at (680, 5) are each drawn only if their
            // system image exists. Their positions do not change with display size.
            imageEntity = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmYellowBar);
            if (imageEntity != null)
            {
                ImageEntity tImageEntity = new ImageEntity
                {
                    Left = 230,
                    Top = 0,
                    ImageBitmap = imageEntity,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = imageEntity.Height,
                    Width = imageEntity.Width,
                };
                this.Drawer.Draw(tImageEntity);

                tImageEntity.Dispose();
            }
            imageEntity = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmEscButton);
            if (imageEntity != null)
            {
                ImageEntity tImageEntity = new ImageEntity
                {
                    Left = 680,
                    Top = 5,
                    ImageBitmap = imageEntity,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = imageEntity.Height,
                    Width = imageEntity.Width,
                };
                this.Drawer.Draw(tImageEntity);

                tImageEntity.Dispose();
            }

            // Same priority mapping as the first method. A -1 for an unknown priority skips only
            // the priority value text; the caption is still drawn.
            switch ((en_Priority)dataToDisplay.byPriority)
            {
                case en_Priority.Low:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                    break;
                case en_Priority.Medium:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                    break;
                case en_Priority.High:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                    break;
                case en_Priority.Emergency:
                    iStringResourceID = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                    break;
                default:
                    iStringResourceID = -1;
                    break;
            }

            // Priority row y is 165 by default and 100 on a 480-tall display. The priority value
            // sits at x 480 and its caption at x 410.
            var top = 165;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 100;
            }

            if (iStringResourceID != -1)
            {
                sRectText = "";
                Utils.ReadStorageStringParamsFromPlc(iStringResourceID, out sRectText, out fontIndex, this.Plc);
                tSimpleTextEntity = new SimpleTextEntity(480, top, sRectText, m_FontDrawer, fontIndex, 6, 96, -1, true);
                this.Drawer.Draw(tSimpleTextEntity);
            }

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(410, top, sRectText, m_FontDrawer, fontIndex, 7, 96, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAlarm, out sRectText, out fontIndex, this.Plc);
            // The title and the ESC caption sit at y 15 for every display height, within the top
            // strip.
            tSimpleTextEntity = new SimpleTextEntity(350, 15, sRectText, m_FontDrawer, fontIndex, 7, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSEsc, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(720, 15, sRectText, m_FontDrawer, fontIndex, 6, 96, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            #region Groups Details Rectangles
            sRectText = "";
            // Group row y is 198 by default and 133 on a 480-tall display, 33 px below the
            // priority row in both cases. The caption is at x 250, the number at x 340 and the
            // name at x 380.
            top = 198;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 133;
            }
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayGroupID, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(250, top, sRectText, m_FontDrawer, fontIndex, 6, 96, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            sRectText = dataToDisplay.byGroupID.ToString().PadLeft(2, '0');
            fontIndex = 1;
            tSimpleTextEntity = new SimpleTextEntity(340, top, sRectText, m_FontDrawer, fontIndex, 6, 96, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGroupStrID, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(380, top, sRectText, m_FontDrawer, fontIndex, 6, 96, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);
            #endregion

            #region ID Details Rectangles
            // The ID shares the priority row's y (165 or 100). Its caption is at x 320 and the
            // padded number at x 365, left of the priority caption at x 410.
            top = 165;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 100;
            }

            sRectText = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0');
            fontIndex = 1;
            tSimpleTextEntity = new SimpleTextEntity(365, top, sRectText, m_FontDrawer, fontIndex, 6, 96, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(320, top, sRectText, m_FontDrawer, fontIndex, 7, 96, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);


            // The alarm name sits above the priority row, at y 142 or 80. It passes 96, 0 after
            // the font index, where the other texts pass 6 or 7 first.
            top = 142;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 80;
            }
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmStrID, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(370, top, sRectText, m_FontDrawer, fontIndex, 96, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            
            // The date, time-on and count captions share one row at y 225 or 165. Their values go
            // in the row below, at y 260 or 200.
            top = 225;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 165;
            }
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(250, top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);


            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn, out sRectText, out fontIndex, this.Plc);
            // Removes every case-sensitive " On" (with its leading space) from the time caption,
            // e.g. "Time On" becomes "Time". Text without that sequence is unchanged.
            sRectText = sRectText.Replace(" On", "");
            tSimpleTextEntity = new SimpleTextEntity(350, top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            // Same byDateTime split as the first method, so at least eight bytes are required here
            // too.
            Array.Copy(dataToDisplay.byDateTime, 0, byTime, 0, byTime.Length);
            Array.Copy(dataToDisplay.byDateTime, 4, byDate, 0, byDate.Length);

            
            top = 260;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 200;
            }
            sRectText = convertDateByteArrayToString(byDate, (en_DateFormat)m_AlarmsDluStruct.tAGP.byDateFormat);
            fontIndex = 1;
            tSimpleTextEntity = new SimpleTextEntity(250, top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            // This layout shows seconds (HH_MM_SS) and draws the date and time as separate texts
            // at x 250 and x 350. The first method instead joins them into one string with hours
            // and minutes only.
            sRectText = convertTimeByteArrayToString(byTime, en_TimeFormat.HH_MM_SS);
            tSimpleTextEntity = new SimpleTextEntity(350, top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            top = 225;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 165;
            }
            sRectText = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayCount, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(500, top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            
            top = 260;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 200;
            }
            // Count value at x 515 under its caption at x 500, again without padding.
            sRectText = dataToDisplay.iCount.ToString();
            fontIndex = 1;
            tSimpleTextEntity = new SimpleTextEntity(515, top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            // Details heading row at y 290 or 230, using the details caption from
            // iSSAlarmFirstDisplayDetails.
            top = 290;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 230;
            }

            
            iStringResourceID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayDetails;
            sRectText = "";
            fontIndex = 0;
            Utils.ReadStorageStringParamsFromPlc(iStringResourceID, out sRectText, out fontIndex, this.Plc);
            tSimpleTextEntity = new SimpleTextEntity(290, top, sRectText, m_FontDrawer, fontIndex, 3, 0, -1, true);
            this.Drawer.Draw(tSimpleTextEntity);

            // Info text starts at x 330 and y 380 or 320, and is drawn only for a non-negative
            // iInfoStrID. byBitmap is not consulted in this layout.
            top = 380;
            if (this.RemotePLC.DisplayHeight == 480)
            {
                top = 320;
            }

            if (dataToDisplay.iInfoStrID > -1)
            {
                sRectText = "";
                Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iInfoStrID, out sRectText, out fontIndex, this.Plc);
                tSimpleTextEntity = new SimpleTextEntity(330, top, sRectText, m_FontDrawer, fontIndex, 7, 0, -1, true);
                this.Drawer.Draw(tSimpleTextEntity);
            }

            // When byActive is 0, only the AlarmInactiveBig image is shown. Any other value shows
            // AlarmActiveBig plus a caption below it. Both images sit at x 125 and half the
            // display height, e.g. y 240 on a 480-tall display.
            if (dataToDisplay.byActive == 0)
            {
                imageEntity = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmInactiveBig);
                if (imageEntity != null)
                {
                    ImageEntity tImageEntity = new ImageEntity
                    {
                        Left = 125,
                        Top = this.RemotePLC.DisplayHeight / 2,
                        Width = imageEntity.Width,
                        Height = imageEntity.Height,
                        ImageBitmap = imageEntity,
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                    };
                    this.Drawer.Draw(tImageEntity);
                    tImageEntity.Dispose();
                }
            }
            else
            {
                sRectText = "";
                // The label is read before the image so that sRectText and fontIndex still hold it
                // when it is drawn after the image. Reusing those variables in between would break
                // this.
                Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayActive, out sRectText, out fontIndex, this.Plc);
                imageEntity = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmActiveBig);
                if (imageEntity != null)
                {
                    ImageEntity tImageEntity = new ImageEntity
                    {
                        Left = 125,
                        Top = this.RemotePLC.DisplayHeight / 2,
                        Width = imageEntity.Width,
                        Height = imageEntity.Height,
                        ImageBitmap = imageEntity,
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                    };
                    this.Drawer.Draw(tImageEntity);
                    tImageEntity.Dispose();
                }

                // The active caption goes at y 400 or 340. It is drawn even when the
                // AlarmActiveBig image is unavailable.
                top = 400;
                if (this.RemotePLC.DisplayHeight == 480)
                {
                    top = 340;
                }
                tSimpleTextEntity = new SimpleTextEntity(150, top, sRectText, m_FontDrawer, fontIndex, 6, 0, -1, true);
                this.Drawer.Draw(tSimpleTextEntity);
            }

            #endregion
        }
    }
}
