/*
 * Draws the V2 alarm history detail screen and the alarm group and alarm list screens, in both the
 * original and the V2 layouts, on the remote PLC display. Label text and its font come from the
 * PLC by string ID through Utils.ReadStorageStringParamsFromPlc. Every item is placed at fixed
 * coordinates, with a second Y value used when the display is 480 pixels high, and is drawn
 * through Drawer. Timestamps are 8-byte arrays: bytes 0–3 hold seconds, minutes, hours and
 * weekday, and bytes 4–6 hold day, month and year. The private helpers format these arrays and
 * subtract one from another. The list screens fetch a byte buffer with readAlarmsDisplayData,
 * parse a header followed by fixed-size records, and pass each record to a per-record drawer that
 * moves a shared top coordinate down by ref.
 */
using System;
using System.Data;
using System.Drawing;
using Evteria.RemoteOperator.ImageHandler;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;
using global::System.Runtime.InteropServices.ComTypes;
using global::System.Runtime.CompilerServices;


namespace Evteria.RemoteOperator.Presenters
{
    #region "DISPLAY-V2"
    //-------------------------------------------------------------------------
    internal partial class GraphicColorVisionPresenter : Presenter
    {
        //-------------------------------------------------------------------------
        private void drawAlarmHistoryDisplayV2(Utils.AlarmHistoryRecord dataToDisplay)
        {
            // Draws one alarm history record over the whole screen. It first draws the background,
            // title bar and ESC button, then the priority, alarm ID, alarm name and group lines.
            // After that come four rows: rise, fall, acknowledge and reset. Each row shows a date
            // and a time, and shows the elapsed time since the rise when its stamp is set. Labels
            // and their font index are read from the PLC, but many calls then set fontIndex to 1,
            // so the values that follow use that fixed font.
            int fontIndex;
            string drawableString;

            // These two buffers are reused for every timestamp on the screen. They receive the
            // time half (bytes 0–3) and the date half (bytes 4–7) of each 8-byte stamp in turn.
            byte[] dateAsBytes = new byte[4];
            byte[] timeAsBytes = new byte[4];

            SimpleTextEntity textEntity;

            int TlrmStrID = 0;
            // Receives the result of calcTimeDiff. The initial array is replaced on every call.
            byte[] convertedDateTimeBytes = new byte[8];

            #region "Draw Background"

            Bitmap bitmapObj;

            //Draw the alarm History screen image
            bitmapObj = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmHistoryBackground);
            // A missing background image does not stop the screen from drawing. The else branch
            // renders a bitmap the size of the display through m_ImageDrawer and draws that
            // instead.
            if (bitmapObj != null)
            {
                ImageEntity imageEntity = new ImageEntity()
                {
                    Left = 0,
                    Top = 0,
                    ImageBitmap = bitmapObj,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = bitmapObj.Height,
                    Width = bitmapObj.Width
                };

                this.Drawer.Draw(imageEntity);
                imageEntity.Dispose();
            }
            else
            {
                // Builds a 14-byte descriptor with the Int32 -1 at bytes 10–13 and zeros
                // everywhere else. DrawImage then paints it into a fresh bitmap that matches the
                // display's width and height.
                byte[] dummyBytes = BitConverter.GetBytes(-1);
                byte[] updatedImageDetails = new byte[14];

                Array.Copy(dummyBytes, 0, updatedImageDetails, 10, 4);
                Bitmap bitmap = new Bitmap(this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);
                m_ImageDrawer.DrawImage(updatedImageDetails, bitmap, -1, this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);

                ImageEntity bottomBarImage = new ImageEntity()
                {
                    ImageBitmap = bitmap,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Left = 0,
                    Top = 0,
                    Width = this.RemotePLC.DisplayWidth,
                    Height = this.RemotePLC.DisplayHeight
                };
                this.Drawer.Draw(bottomBarImage);

            }


            //Draw Title Bar Frame 
            bitmapObj = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmYellowBar);
            // The yellow title bar and the ESC button are optional. Each is drawn at its fixed
            // position only when GetImageByIndex returns an image.
            if (bitmapObj != null)
            {
                ImageEntity imageEntity = new ImageEntity()
                {
                    Left = 230,
                    Top = 0,
                    ImageBitmap = bitmapObj,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = bitmapObj.Height,
                    Width = bitmapObj.Width
                };
                this.Drawer.Draw(imageEntity);
                imageEntity.Dispose();
            }

            //Draw the ESC button image 
            bitmapObj = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmEscButton);
            if (bitmapObj != null)
            {
                ImageEntity imageEntity = new ImageEntity()
                {
                    Left = 680,
                    Top = 5,
                    ImageBitmap = bitmapObj,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = bitmapObj.Height,
                    Width = bitmapObj.Width
                };
                this.Drawer.Draw(imageEntity);
                imageEntity.Dispose();
            }
            #endregion

            #region "Write Title bar"
            // byPriority selects which PLC string ID labels the title bar. A value outside the
            // four known priorities gives -1, and the priority text is then skipped.
            switch ((en_Priority)dataToDisplay.byPriority)
            {
                case en_Priority.Low:
                    {
                        TlrmStrID = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                        break;
                    }
                case en_Priority.Medium:
                    {
                        TlrmStrID = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                        break;
                    }
                case en_Priority.High:
                    {
                        TlrmStrID = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                        break;
                    }
                case en_Priority.Emergency:
                    {
                        TlrmStrID = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                        break;
                    }
                default:
                    {
                        TlrmStrID = -1;
                        break;
                    }
            }

            // On a display 480 pixels high every row moves up. The title bar moves by 65 pixels
            // (165 to 100) and the content rows below move by 60.
            int TitlebarYPosition = 165;
            if (this.RemotePLC.DisplayHeight == 480)
                TitlebarYPosition = 100;

            // Only the default case of the switch above sets -1, so that is the only way the
            // priority text can be skipped.
            if (TlrmStrID != -1)
            {
                drawableString = "";
                // The read returns both the text and the font index for the string ID, and the
                // returned font index is passed straight into the text entity.
                Utils.ReadStorageStringParamsFromPlc(TlrmStrID, out drawableString, out fontIndex, Plc);
                textEntity = new SimpleTextEntity(480, TitlebarYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
                this.Drawer.Draw(textEntity);
            }

            drawableString = "";
            // This label is drawn at x=410, 70 pixels left of the priority text, and on the same
            // title-bar Y.
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(410, TitlebarYPosition, drawableString, this.m_FontDrawer, fontIndex, 7, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTitleStrID, out drawableString, out fontIndex, Plc);
            // The page title and the ESC caption sit at a fixed Y of 15 and do not change with
            // display height.
            textEntity = new SimpleTextEntity(350, 15, drawableString, this.m_FontDrawer, fontIndex, 7, 0x00, -1, true);   //Alarm And History Page
            this.Drawer.Draw(textEntity);

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSEsc, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(720, 15, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true); //Esc
            this.Drawer.Draw(textEntity);

            #endregion


            //Write Content
            int ItemYPosition = 198;
            // Group row: a label at x=260, the two-digit group number at x=340, and the group name
            // at x=380.
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 138;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(260, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // The group number is zero-padded to two digits, so 5 becomes "05". A value of 100 or
            // more prints all of its digits.
            drawableString = dataToDisplay.byGroupID.ToString().PadLeft(2, '0');
            fontIndex = 1;
            textEntity = new SimpleTextEntity(340, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            drawableString = "";
            // The group name is read with the record's own iGrpNameStrID rather than with a fixed
            // screen string ID.
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGrpNameStrID, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(380, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);


            // The alarm ID row is placed above the group row (165 versus 198, or 105 versus 138 on
            // a 480-high display).
            ItemYPosition = 165;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 105;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(320, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 7, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // The alarm ID is zero-padded to three digits, so 7 becomes "007".
            drawableString = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0');
            fontIndex = 1;
            textEntity = new SimpleTextEntity(365, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // The alarm name sits highest of the content lines. It is read with the record's
            // iAlarmNameStrID.
            ItemYPosition = 142;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 82;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmNameStrID, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(370, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 0, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // Column header row. The date label goes at x=250, the literal "Event" at x=150 and
            // the time label at x=350. The duration header is drawn at x=600 later, on this same
            // Y.
            ItemYPosition = 225;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 165;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(250, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // "Event" is a literal rather than a PLC string. It reuses the font index returned for
            // the date label just above.
            textEntity = new SimpleTextEntity(150, ItemYPosition, "Event", this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn, out drawableString, out fontIndex, Plc);
            // The "time on" label is reused as the plain time column header by removing " On" from
            // its text.
            drawableString = drawableString.Replace(" On", "");
            textEntity = new SimpleTextEntity(350, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // Rise row: a label, then the date and time from byDateTimeON. No duration is shown
            // because the rise is the reference point.
            ItemYPosition = 270;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 210;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTrgRiseStrID, out drawableString, out fontIndex, Plc);
            // Any " Time" in the row label is removed, so the label ends up as a single word next
            // to its values. Setting fontIndex to 1 afterwards overrides the font the PLC
            // returned.
            drawableString = drawableString.Replace(" Time", "");
            fontIndex = 1;
            textEntity = new SimpleTextEntity(130, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 3, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // Splits the ON stamp into its two halves. Bytes 0–3 (seconds, minutes, hours,
            // weekday) go to timeAsBytes and bytes 4–7 (day, month, year, ...) go to dateAsBytes.
            // This matches the index order the two formatters read.
            Array.Copy(dataToDisplay.byDateTimeON, 0, timeAsBytes, 0, timeAsBytes.Length);
            Array.Copy(dataToDisplay.byDateTimeON, 4, dateAsBytes, 0, dateAsBytes.Length);

            drawableString = convertDateByteArrayToString(dateAsBytes, en_DateFormat.DD_MM_YY);
            fontIndex = 1;
            textEntity = new SimpleTextEntity(250, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            drawableString = convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
            textEntity = new SimpleTextEntity(350, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // The duration column header is drawn on the header row's Y at x=600, above the
            // duration values.
            ItemYPosition = 225;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 165;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispDurationStrID, out drawableString, out fontIndex, Plc);
            textEntity = new SimpleTextEntity(600, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            ItemYPosition = 325;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 265;

            // Fall row: a label, then the date and time from byDateTimeOFF, then the duration
            // since the rise if OFF is set.
            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTrgFallStrID, out drawableString, out fontIndex, Plc);
            drawableString = drawableString.Replace(" Time", "");
            fontIndex = 1;
            textEntity = new SimpleTextEntity(130, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 3, 0x00, -1, true);
            this.Drawer.Draw(textEntity);


            // The OFF date and time are formatted before calcTimeDiff runs. calcTimeDiff changes
            // the array passed as its end argument in place, and this order keeps the drawn OFF
            // stamp equal to the stored bytes.
            Array.Copy(dataToDisplay.byDateTimeOFF, 0, timeAsBytes, 0, timeAsBytes.Length);
            Array.Copy(dataToDisplay.byDateTimeOFF, 4, dateAsBytes, 0, dateAsBytes.Length);

            drawableString = convertDateByteArrayToString(dateAsBytes, en_DateFormat.DD_MM_YY);
            fontIndex = 1;
            textEntity = new SimpleTextEntity(250, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            drawableString = convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
            fontIndex = 1;
            textEntity = new SimpleTextEntity(350, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // Reads bytes 0–1 (seconds and minutes) as one Int16. When both are zero the OFF stamp
            // counts as unset and no duration is drawn. A real stamp whose minutes and seconds are
            // exactly 00:00 also takes this path.
            if (BitConverter.ToInt16(dataToDisplay.byDateTimeOFF, 0) != 0x0000)
            {
                // Duration is OFF minus ON. calcTimeDiff returns all zeros when OFF is earlier
                // than ON, and that draws as "00:00:00".
                convertedDateTimeBytes = calcTimeDiff(dataToDisplay.byDateTimeOFF, dataToDisplay.byDateTimeON);
                Array.Copy(convertedDateTimeBytes, 0, timeAsBytes, 0, timeAsBytes.Length);
                Array.Copy(convertedDateTimeBytes, 4, dateAsBytes, 0, dateAsBytes.Length);

                // Bytes 4 and 5 of the difference are whole days and whole months. When both are
                // zero only hh:mm:ss is shown. Otherwise the day, month and year counts go through
                // the date formatter first, so 2 days and 3 hours prints as "02/00/00  03:00:00".
                if (convertedDateTimeBytes[4] == 0 && convertedDateTimeBytes[5] == 0)
                {
                    Array.Copy(convertedDateTimeBytes, 0, timeAsBytes, 0, timeAsBytes.Length);
                    drawableString = convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
                    textEntity = new SimpleTextEntity(600, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
                    this.Drawer.Draw(textEntity);
                }
                else
                {
                    drawableString = convertDateByteArrayToString(dateAsBytes, en_DateFormat.DD_MM_YY) + "  " +
                                     convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
                    fontIndex = 1;
                    textEntity = new SimpleTextEntity(600, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
                    this.Drawer.Draw(textEntity);

                }
            }

            // Acknowledge row: a label, then the date and time from byDateTimeACK.
            ItemYPosition = 380;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 320;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispAckTimeStrID, out drawableString, out fontIndex, Plc);
            drawableString = drawableString.Replace(" Time", "");
            fontIndex = 1;
            textEntity = new SimpleTextEntity(130, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 3, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            Array.Copy(dataToDisplay.byDateTimeACK, 0, timeAsBytes, 0, timeAsBytes.Length);
            Array.Copy(dataToDisplay.byDateTimeACK, 4, dateAsBytes, 0, dateAsBytes.Length);

            drawableString = convertDateByteArrayToString(dateAsBytes, en_DateFormat.DD_MM_YY);
            textEntity = new SimpleTextEntity(250, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            drawableString = convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
            textEntity = new SimpleTextEntity(350, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // Uses the same unset test and duration rule as the fall row, measured from ON to
            // acknowledgement. The combined string is built first and then replaced with time only
            // when the days and months are both zero.
            if (BitConverter.ToInt16(dataToDisplay.byDateTimeACK, 0) != 0x0000)
            {
                convertedDateTimeBytes = calcTimeDiff(dataToDisplay.byDateTimeACK, dataToDisplay.byDateTimeON);
                Array.Copy(convertedDateTimeBytes, 0, timeAsBytes, 0, timeAsBytes.Length);
                Array.Copy(convertedDateTimeBytes, 4, dateAsBytes, 0, dateAsBytes.Length);

                drawableString = convertDateByteArrayToString(dateAsBytes, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);

                if (convertedDateTimeBytes[4] == 0 && convertedDateTimeBytes[5] == 0)
                {
                    Array.Copy(convertedDateTimeBytes, 0, timeAsBytes, 0, timeAsBytes.Length);
                    drawableString = convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
                }

                fontIndex = 1;
                textEntity = new SimpleTextEntity(600, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
                this.Drawer.Draw(textEntity);

            }

            // Reset row: a label, then the date and time from byDateTimeRST.
            ItemYPosition = 435;
            if (this.RemotePLC.DisplayHeight == 480)
                ItemYPosition = 375;

            drawableString = "";
            Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispRstTimeStrID, out drawableString, out fontIndex, Plc);
            drawableString = drawableString.Replace(" Time", "");
            fontIndex = 1;
            textEntity = new SimpleTextEntity(130, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 3, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            Array.Copy(dataToDisplay.byDateTimeRST, 0, timeAsBytes, 0, timeAsBytes.Length);
            Array.Copy(dataToDisplay.byDateTimeRST, 4, dateAsBytes, 0, dateAsBytes.Length);

            drawableString = convertDateByteArrayToString(dateAsBytes, en_DateFormat.DD_MM_YY);
            fontIndex = 1;
            textEntity = new SimpleTextEntity(250, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            drawableString = convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
            textEntity = new SimpleTextEntity(350, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
            this.Drawer.Draw(textEntity);

            // Uses the same unset test and duration rule, measured from ON to reset. The in-place
            // change to byDateTimeRST happens only after its date and time have been drawn.
            if (BitConverter.ToInt16(dataToDisplay.byDateTimeRST, 0) != 0x0000)
            {
                convertedDateTimeBytes = calcTimeDiff(dataToDisplay.byDateTimeRST, dataToDisplay.byDateTimeON);
                Array.Copy(convertedDateTimeBytes, 0, timeAsBytes, 0, timeAsBytes.Length);
                Array.Copy(convertedDateTimeBytes, 4, dateAsBytes, 0, dateAsBytes.Length);

                drawableString = convertDateByteArrayToString(dateAsBytes, en_DateFormat.DD_MM_YY) + "  " +
                                 convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);

                if (convertedDateTimeBytes[4] == 0 && convertedDateTimeBytes[5] == 0)
                {
                    Array.Copy(convertedDateTimeBytes, 0, timeAsBytes, 0, timeAsBytes.Length);
                    drawableString = convertTimeByteArrayToString(timeAsBytes, en_TimeFormat.HH_MM_SS);
                }

                textEntity = new SimpleTextEntity(600, ItemYPosition, drawableString, this.m_FontDrawer, fontIndex, 6, 0x00, -1, true);
                this.Drawer.Draw(textEntity);
            }

        }

        //-------------------------------------------------------------------------
        private byte[] calcTimeDiff(byte[] endTime, byte[] startTime)
        {
            // Subtracts startTime from endTime field by field, using the stamp layout: 0 seconds,
            // 1 minutes, 2 hours, 4 day, 5 month, 6 year, with byte 3 ignored. It returns a new
            // 8-byte array in the same layout that holds the elapsed amount.
            byte[] diffTime = new byte[8];

            // Compares the two stamps from year down to seconds, and any end earlier than the
            // start returns the zero array. Equal stamps fall through and yield zero in every
            // field.
            if (endTime[6] < startTime[6])//year
                return diffTime;
            else if (endTime[6] == startTime[6])
            {
                if (endTime[5] < startTime[5]) //month
                    return diffTime;
                else if (endTime[5] == startTime[5])
                {
                    if (endTime[4] < startTime[4])//date
                        return diffTime;
                    else if (endTime[4] == startTime[4])
                    {
                        if (endTime[2] < startTime[2]) //hours
                            return diffTime;
                        else if (endTime[2] == startTime[2])
                        {
                            if (endTime[1] < startTime[1]) //minutes
                                return diffTime;
                            else if (endTime[1] == startTime[1])
                                if (endTime[0] < startTime[0]) //seconds
                                    return diffTime;
                        }
                    }
                }
            }

            // When a day must be borrowed, the length of the start month is added. For example,
            // February of year 24 gives 29.
            int numOfDays = getDaysInMonth(startTime[5], startTime[6]);

            //Seconds
            if (startTime[0] > endTime[0])
            {
                // Borrowing for seconds adds 60 to the seconds and takes one minute from endTime
                // itself, so the caller's array changes. If the minutes were 0, that byte wraps to
                // 255.
                endTime[0] += 60;
                endTime[1] -= 1;
            }

            // Example: start 50 s and end 5 s. The end seconds become 65, so the difference is 15.
            diffTime[0] = (byte)(endTime[0] - startTime[0]);

            //Minutes (a borrowed unit may have wrapped below zero)
            if (startTime[1] > (sbyte)endTime[1])
            {
                // The sbyte cast on the comparison above makes a minute byte that wrapped to 255
                // read as -1, which forces a borrow. Adding 60 to 255 then wraps the byte to 59.
                // Example: ON 10:59:50 and OFF 11:00:05 on the same day give seconds 15, end
                // minutes 59, end hours 10, and a result of 00:00:15.
                endTime[1] += 60;
                endTime[2] -= 1;
            }

            diffTime[1] = (byte)(endTime[1] - startTime[1]);

            //Hours (a borrowed unit may have wrapped below zero)
            if (startTime[2] > (sbyte)endTime[2])
            {
                // The hours borrow works the same way with 24, and it takes one from the end day
                // byte.
                endTime[2] += 24;
                endTime[4] -= 1;
            }

            diffTime[2] = (byte)(endTime[2] - startTime[2]);

            //Day
            if (startTime[4] > endTime[4])
            {
                // The day borrow adds numOfDays and takes one month. Example: start 30 Jan and end
                // 2 Feb at the same time of day give end day 2+31=33 and a difference of 3 days.
                // The end month becomes 1, so the month difference is 0.
                endTime[4] += (byte)numOfDays;
                endTime[5] -= 1;
            }

            diffTime[4] = (byte)(endTime[4] - startTime[4]);

            //Month
            if (startTime[5] > endTime[5])
            {
                // The month borrow adds 12 and takes one year. The year difference is then a plain
                // subtraction.
                endTime[5] += 12;
                endTime[6] -= 1;
            }

            diffTime[5] = (byte)(endTime[5] - startTime[5]);

            //year
            diffTime[6] = (byte)(endTime[6] - startTime[6]);

            return diffTime;

        }

        //-------------------------------------------------------------------------
        private int getDaysInMonth(int month, int year)
        {

            // Expects months numbered 1–12. April, June, September and November return 30.
            // February returns 29 or 28 by the Gregorian leap rule applied to the year value as
            // given, so year 24 is a leap year and year 0 counts as one through the %400 test.
            // Every other value returns 31, including an out-of-range month.
            if (month == 4 || month == 6 || month == 9 || month == 11) //Checking if month equals 30 days
                return 30;
            else if (month == 2)//Checking for a leap year
            {
                if ((year % 4 == 0 && year % 100 != 0) || (year % 400 == 0))    //If leap year
                    return 29;
                else                                                            //else
                    return 28;
            }
            else //Month has 31 days
                return 31;
        }


        //-------------------------------------------------------------------------
        private string convertDateByteArrayToString(byte[] binTime, en_DateFormat dateFormat)
        {
            // Reads day, month and year from indexes 0, 1 and 2 and zero-pads each to two digits.
            // For example, {5, 3, 24} with DD_MM_YY gives "05/03/24". A format missing from the
            // switch returns "".
            string returnDateString = "";
            string day, month, year;

            day = binTime[0].ToString().PadLeft(2, '0');
            month = binTime[1].ToString().PadLeft(2, '0');
            year = binTime[2].ToString().PadLeft(2, '0');

            switch (dateFormat)
            {
                case en_DateFormat.DD_MM:
                    returnDateString = day + "/" + month;
                    break;
                case en_DateFormat.MM_DD:
                    returnDateString = month + "/" + day;
                    break;
                case en_DateFormat.DD_MM_YY:
                    returnDateString = day + "/" + month + "/" + year;
                    break;
                case en_DateFormat.MM_DD_YY:
                    returnDateString = month + "/" + day + "/" + year;
                    break;
            }

            return returnDateString;
        }

        //-------------------------------------------------------------------------
        private string convertTimeByteArrayToString(byte[] binTime, en_TimeFormat timeFormat)
        {
            // Reads seconds, minutes and hours from indexes 0–2 and the weekday from index 3, and
            // zero-pads each number to two digits. A format missing from the switch returns "".
            string convertedTimeString = "";
            string seconds, minutes, hours;
            string meredian = "";

            seconds = binTime[0].ToString().PadLeft(2, '0');
            minutes = binTime[1].ToString().PadLeft(2, '0');
            hours = binTime[2].ToString().PadLeft(2, '0');

            switch (timeFormat)
            {
                case en_TimeFormat.HH_MM:
                    convertedTimeString = hours + ":" + minutes;
                    break;
                case en_TimeFormat.HH_MM_SS:
                    convertedTimeString = hours + ":" + minutes + ":" + seconds;
                    break;
                case en_TimeFormat.DDD:
                    // Weekday 1 is Sunday through 7 for Saturday. Any other value leaves the
                    // result as "".
                    switch (binTime[3])
                    {
                        case 1:
                            convertedTimeString = "Sun";
                            break;
                        case 2:
                            convertedTimeString = "Mon";
                            break;
                        case 3:
                            convertedTimeString = "Tue";
                            break;
                        case 4:
                            convertedTimeString = "Wed";
                            break;
                        case 5:
                            convertedTimeString = "Thu";
                            break;
                        case 6:
                            convertedTimeString = "Fri";
                            break;
                        case 7:
                            convertedTimeString = "Sat";
                            break;
                    }

                    break;
                case en_TimeFormat.DDDDDDDDD:
                    switch (binTime[3])
                    {
                        case 1:
                            convertedTimeString = "Sunday";
                            break;
                        case 2:
                            convertedTimeString = "Monday";
                            break;
                        case 3:
                            convertedTimeString = "Tuesday";
                            break;
                        case 4:
                            convertedTimeString = "Wednesday";
                            break;
                        case 5:
                            convertedTimeString = "Thursday";
                            break;
                        case 6:
                            convertedTimeString = "Friday";
                            break;
                        case 7:
                            convertedTimeString = "Saturday";
                            break;
                    }

                    break;
                case en_TimeFormat.HH_MM_AM_PM:
                case en_TimeFormat.HH_MM_SS_AM_PM:

                    // 12-hour conversion. Hour 13 gives "01 PM", hour 12 stays "12 PM" and hour 0
                    // gives "00 AM". Only hours above 12 are recomputed and padded again.
                    if (binTime[2] >= 12)
                    {
                        if (binTime[2] > 12)
                        {
                            hours = (binTime[2] - 12).ToString().PadLeft(2, '0');
                        }

                        meredian = "PM";
                    }
                    else
                    {
                        meredian = "AM";
                    }

                    convertedTimeString = hours + ":" + minutes + " " + meredian;

                    // The seconds variant rebuilds the whole string, replacing the hh:mm form
                    // built just above.
                    if (timeFormat == en_TimeFormat.HH_MM_SS_AM_PM)
                    {
                        convertedTimeString = hours + ":" + minutes + ":" + seconds + " " + meredian;
                    }

                    break;
            }

            return convertedTimeString;
        }

        //-------------------------------------------------------------------------
        private byte[] convertHexTimeBytesToDec(byte[] hexTime)
        {
            // Reads each byte's hex digits as a decimal number: 0x23 becomes "23" and then 23, and
            // 0x05 becomes "5" and then 5. A byte with a letter digit, such as 0x1A, makes
            // Convert.ToByte throw. The catch then leaves that position at 0. The output always
            // has the input's length.
            byte[] convertedBytes = new byte[hexTime.Length];

            for (int i = 0; i < hexTime.Length; i++)
            {
                try
                {
                    convertedBytes[i] = Convert.ToByte(hexTime[i].ToString("X"));
                }
                catch
                {

                }

            }

            return convertedBytes;

        }

        //-------------------------------------------------------------------------
        private void handleAlarmGroupsListDisplay()
        {
            // Full redraw of the group list: a fill over the whole display, the static frame, then
            // one row per group record.
            byte[] data;

            //Clear all background with white
            FlatRectangleEntity fillBackground = new FlatRectangleEntity()
            {
                Left = 0,
                Top = 0,
                Width = this.RemotePLC.DisplayWidth,
                Height = this.RemotePLC.DisplayHeight,
                FlatColorIndex = 7
            };

            this.Drawer.Draw(fillBackground);

            drawGroupsListDisplayStaticElements();

            data = new byte[0];
            readAlarmsDisplayData(en_ScreenStatus.AlarmGroupList, ref data);

            //If no data - nothing to display
            if (data.Length == 0)
                return;

            // The first row's Y centres a 240-pixel-high layout, so a 272-high display gives 84
            // and a 480-high display gives 188. drawSingleGroupRecord moves top down by ref after
            // each row.
            int top = ((RemotePLC.DisplayHeight - 240) / 2) + 68;
            int curPos = 0;

            //Header
            byte[] curBytes = new byte[Utils.AlarmDataHeader.GetSize()];
            // The buffer holds one AlarmDataHeader followed by byNumOfItems AlarmGroupRecords of
            // fixed size, and curPos tracks the read offset. A buffer shorter than that makes
            // Array.Copy throw.
            Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
            var header = new Utils.AlarmDataHeader(curBytes);
            curPos += curBytes.Length;

            // A buffer whose header names another screen type is ignored, and only the frame drawn
            // so far stays on screen.
            if (header.byType != (byte)en_ScreenStatus.AlarmGroupList)
                return;

            //Items
            for (int recordIndex = 0; recordIndex < header.byNumOfItems; recordIndex++)
            {
                curBytes = new byte[Utils.AlarmGroupRecord.GetSize()];
                Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
                var record = new Utils.AlarmGroupRecord(curBytes);
                curPos += curBytes.Length;

                drawSingleGroupRecord(ref top, record);
            }

            // The header's byScreenData decides which extra screen elements are drawn after the
            // rows.
            drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmGroupList);
        }

        /// <summary>
        /// V2 layout of the group list. It parses the buffer exactly as
        /// handleAlarmGroupsListDisplay does, but uses the V2 static elements, the V2 record drawer
        /// and the V2 conditional elements. Its rows start at a fixed Y of 88 whatever the display
        /// height.
        /// </summary>
        private void handleAlarmGroupsListDisplayV2()
        {
            byte[] data;

            //Clear all background with white
            FlatRectangleEntity fillBackground = new FlatRectangleEntity()
            {
                Left = 0,
                Top = 0,
                Width = this.RemotePLC.DisplayWidth,
                Height = this.RemotePLC.DisplayHeight,
                FlatColorIndex = 7
            };

            this.Drawer.Draw(fillBackground);

            drawGroupsListDisplayStaticElementsV2();

            data = new byte[0];
            readAlarmsDisplayData(en_ScreenStatus.AlarmGroupList, ref data);

            //If no data - nothing to display
            if (data.Length == 0)
                return;

            int top = 88;
            int curPos = 0;

            //Header
            byte[] curBytes = new byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
            var header = new Utils.AlarmDataHeader(curBytes);
            curPos += curBytes.Length;

            if (header.byType != (byte)en_ScreenStatus.AlarmGroupList)
                return;

            //Items
            for (int recordIndex = 0; recordIndex < header.byNumOfItems; recordIndex++)
            {
                curBytes = new byte[Utils.AlarmGroupRecord.GetSize()];
                Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
                var record = new Utils.AlarmGroupRecord(curBytes);
                curPos += curBytes.Length;

                drawSingleGroupRecordV2(ref top, record);
            }

            drawConditionalAlarmScreenElementsV2(header.byScreenData, en_ScreenStatus.AlarmGroupList);
        }

        //-------------------------------------------------------------------------
        private void handleAlarmAlarmsListDisplay()
        {
            // Parses the buffer as one AlarmDataHeader followed by byNumOfItems AlarmRecords of
            // fixed size. A short buffer makes Array.Copy throw.
            byte[] data = new byte[0];
            // The data is read before the background is cleared. An empty read leaves only the
            // static elements on screen.
            readAlarmsDisplayData(en_ScreenStatus.AlarmsList, ref data);

            // The first row uses the same centring as the group list, so a 480-high display gives
            // 188.
            int top = ((RemotePLC.DisplayHeight - 240) / 2) + 68;
            int curPos = 0;

            //Clear all background with white
            FlatRectangleEntity fillBackground = new FlatRectangleEntity()
            {
                Left = 0,
                Top = 0,
                Width = this.RemotePLC.DisplayWidth,
                Height = this.RemotePLC.DisplayHeight,
                FlatColorIndex = 7
            };

            this.Drawer.Draw(fillBackground);

            drawAlarmsListDisplayStaticElements();

            //If no data - nothing to display
            if (data.Length == 0)
                return;

            //Header
            byte[] curBytes = new byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
            var header = new Utils.AlarmDataHeader(curBytes);
            curPos += curBytes.Length;

            // A buffer for a different screen type stops drawing after the static elements.
            if (header.byType != (byte)en_ScreenStatus.AlarmsList)
                return;

            // Only the first record's group ID is drawn, in the title area. Later records' group
            // IDs are not read for display.
            string recordHeader = "";
            //Items
            for (int recordIndex = 1; recordIndex <= header.byNumOfItems; recordIndex++)
            {
                curBytes = new byte[Utils.AlarmRecord.GetSize()];
                Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
                Utils.AlarmRecord record = new Utils.AlarmRecord(curBytes);
                curPos += curBytes.Length;

                if (recordHeader == "")
                {
                    recordHeader = record.byGroupID.ToString().PadLeft(2, '0');

                    // The box centres a 320×240 layout: on an 800×480 display it sits at X=320 and
                    // Y=124. CalculateTextPosition then centres the text inside the 34×28 box.
                    Rectangle drawBox = new Rectangle()
                    {
                        X = ((RemotePLC.DisplayWidth - 320) / 2) + 80,
                        Y = ((RemotePLC.DisplayHeight - 240) / 2) + 4,
                        Width = 34,
                        Height = 28
                    };

                    Rectangle actualPosition = this.m_FontDrawer.CalculateTextPosition(drawBox, FontDrawer.en_TextAlignment.MiddleCenter, recordHeader, 1);

                    SimpleTextEntity textEntity = new SimpleTextEntity(actualPosition.X, actualPosition.Y, recordHeader, this.m_FontDrawer, 1, 6, 0x67, -1, false);
                    this.Drawer.Draw(textEntity);
                }

                // byTimeOn is converted from its hex-digit form to decimal values and written back
                // into this record before drawSingleAlarmRecord formats it.
                byte[] hhmmOn = convertHexTimeBytesToDec(record.byTimeOn);
                record.byTimeOn = hhmmOn;
                drawSingleAlarmRecord(ref top, record);
            }

            // The header's byScreenData selects the extra elements drawn after the alarm rows.
            drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmsList);

        }

        /// <summary>
        /// V2 alarm list. It reads the data and draws the V2 static elements with no full-display
        /// fill in this method. It then draws the first record's group ID at the fixed point (520,
        /// 15) and the rows from Y 88.
        /// </summary>
        private void handleAlarmAlarmsListDisplayV2()
        {
            byte[] data = new byte[0];
            readAlarmsDisplayData(en_ScreenStatus.AlarmsList, ref data);

            int top = 88;
            int curPos = 0;

            drawAlarmsListDisplayStaticElementsV2();

            //If no data - nothing to display
            if (data.Length == 0)
                return;

            //Header

            byte[] curBytes = new byte[Utils.AlarmDataHeader.GetSize()];
            Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
            var header = new Utils.AlarmDataHeader(curBytes);
            curPos += curBytes.Length;

            if (header.byType != (byte)en_ScreenStatus.AlarmsList)
                return;

            string recordHeader = "";
            //Items
            for (int recordIndex = 1; recordIndex <= header.byNumOfItems; recordIndex++)
            {
                curBytes = new byte[Utils.AlarmRecord.GetSize()];
                Array.Copy(data, curPos, curBytes, 0, curBytes.Length);
                Utils.AlarmRecord record = new Utils.AlarmRecord(curBytes);
                curPos += curBytes.Length;

                if (recordHeader == "")
                {
                    recordHeader = record.byGroupID.ToString().PadLeft(2, '0');

                    SimpleTextEntity textEntity = new SimpleTextEntity(520, 15, recordHeader, this.m_FontDrawer, 1, 6, 0x67, -1, true);
                    this.Drawer.Draw(textEntity);
                }

                // Uses the same hex-digit to decimal conversion of byTimeOn as the original
                // layout, applied before the V2 record drawer runs.
                byte[] hhmmOn = convertHexTimeBytesToDec(record.byTimeOn);
                record.byTimeOn = hhmmOn;
                drawSingleAlarmRecordV2(ref top, record);
            }

            // The V2 conditional elements are driven by the same header byScreenData as in the
            // original layout.
            drawConditionalAlarmScreenElementsV2(header.byScreenData, en_ScreenStatus.AlarmsList);

        }
        #endregion
    }
}
