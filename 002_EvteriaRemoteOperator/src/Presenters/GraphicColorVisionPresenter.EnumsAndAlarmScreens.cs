/*
 * Declares the screen states, image identifiers and formats used by the presenter, and the
 * handlers that load and draw the alarm details and alarm history screens. Each handler fills a
 * byte buffer through readAlarmsDisplayData, reads an AlarmDataHeader from the start of it and
 * checks its type. It then reads one record right after the header, converts that record's time
 * bytes with convertHexTimeBytesToDec, and passes the record and the header's byScreenData to the
 * drawing methods. The V1 handlers first draw a centred 320x240 background, while the V2 handlers
 * draw no background and call the V2 drawing methods.
 */
using System;
using Evteria.RemoteOperator.Entities;
using static Evteria.RemoteOperator.Utils;

namespace Evteria.RemoteOperator.Presenters
{
    partial class GraphicColorVisionPresenter : Presenter
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so AlarmDetails is 13 and
        /// AlarmsHistory is 14, the literals the handlers compare header.byType against; inserting
        /// or reordering members shifts these numbers.
        /// </summary>
        private enum en_ScreenStatus
        {
            Unknown = 0,
            Info,
            DosScreen,
            VirtualKeypad,
            AccessToFlash,
            Calibration,
            HMIDisplay,
            DayOfWeek,
            DayOfMonth,
            Month,
            VirtualAlphanumericKeypad,
            AlarmGroupList,
            AlarmsList,
            AlarmDetails,
            AlarmsHistory,
            SdBrowserMain,

        };

        /// <summary>
        /// Each value is assigned explicitly and the list is not in numeric order, so a name is
        /// bound to its number rather than to its position.
        /// </summary>
        public enum SystemImages
        {
            SimpleNumericDel = 25,
            SimpleNumericBack = 28,
            ComplexNumeric = 27,
            ComplexNumericHex = 26,
            AlarmsDetailsBlue = 15,
            AlarmsDetailsRed = 16,
            AlarmRefreshButtonOld = 17,
            AlarmPauseButton = 20,
            AlarmAckButtonBigNoV = 29,
            AlarmAckButtonBigWithV = 30,
            AlarmAckButtonSmallWithV = 32,
            AlarmDetailsBackground = 33,
            AlarmHistoryBackground = 34,
            AlarmInGroupBackground = 35,
            AlarmDownButton = 36,
            AlarmEscButton = 37,
            AlarmEmptyButton = 38,
            AlarmRefreshButtonNew = 39,
            AlarmActiveBig = 40,
            AlarmUpButton = 41,
            AlarmActiveSmall = 42,
            AlarmInactiveSmall = 43,
            AlarmInactiveBig = 44,
            AlarmResetButton = 47,
            AlarmDetailsButton = 48,
            AlarmYellowBar = 49
        }

        /// <summary>
        /// Values rise from 0 for Low to 3 for Emergency, so priorities can be compared
        /// numerically.
        /// </summary>
        enum en_Priority
        {
            Low    = 0,
            Medium = 1,
            High   = 2,
            Emergency = 3
        }

        /// <summary>
        /// Implicit values 0 to 5; the trailing comments show how each format renders the same
        /// sample time.
        /// </summary>
        private enum en_TimeFormat
        {
            HH_MM = 0,          //  14:50
            HH_MM_SS,           //  14:50:40
            DDD,                //  138
            DDDDDDDDD,          //  109203913
            HH_MM_AM_PM,        //  02:50 PM
            HH_MM_SS_AM_PM      //  02:50:40 PM
        };

        /// <summary>
        /// Starts at 4, so its values 4 to 7 share numbers with HH_MM_AM_PM and HH_MM_SS_AM_PM; a
        /// raw number alone does not tell which enum it belongs to.
        /// </summary>
        enum en_DateFormat
        {
            DD_MM     = 4,    //  25/10 
            MM_DD     = 5,    //  10/25
            DD_MM_YY  = 6,    //  11/12/17
            MM_DD_YY  = 7,     //  01/31/17
        }

        enum en_VirtualKeypadFormat
        {
            Decimal = 0,
            Hex,
            Password
        }

        /// <summary>
        /// Centres the panel on the display and pushes it 4 pixels down; on a 480x272 display Left
        /// = (480-320)/2 = 80 and Top = (272-240)/2 + 4 = 20.
        /// </summary>
        void handleAlarmDetailsDisplay()
        {            
            FlatRectangleEntity backGround = new FlatRectangleEntity { Left = (RemotePLC.DisplayWidth - 320) / 2, Top = ((RemotePLC.DisplayHeight - 240) / 2) + 4, Width = 320, Height = 240, FlatColorIndex = 104 };
            Drawer.Draw(backGround);

            // Starts empty; readAlarmsDisplayData replaces the array through ref.
            byte[] data = new byte[0];
            readAlarmsDisplayData(en_ScreenStatus.AlarmDetails, ref data);

            int index = 0;

            // A reply shorter than the header means there is nothing to show, so only the cleared
            // background stays on screen.
            if (data.Length < AlarmDataHeader.GetSize())
                return;

            // The header occupies the first GetSize() bytes, and index then moves past it so the
            // record is read from the byte right after the header.
            byte[] first = new byte[AlarmDataHeader.GetSize()];
            Array.Copy(data, index, first, 0, first.Length);

            AlarmDataHeader header = new AlarmDataHeader(first);
            index += first.Length;            

            // 13 equals (int)en_ScreenStatus.AlarmDetails; a reply for any other screen leaves
            // only the background drawn.
            if (header.byType != 13) //  == AlarmDetails
                return;

            // If the reply holds fewer than header plus record bytes, Array.Copy throws
            // ArgumentException, which is not caught here.
            byte[] buf = new byte[AlarmDetails.GetSize()];
            Array.Copy(data, index, buf, 0, buf.Length);
            AlarmDetails ad = new AlarmDetails(buf);

            // The converted bytes are written back into the record before drawing, so the drawer
            // receives the converted time.
            buf = convertHexTimeBytesToDec(ad.byDateTime);
            ad.byDateTime = buf;

            drawAlarmDetailsDisplayElement(ad);
            // Screen-specific elements are drawn after the details so they appear on top of them.
            drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmDetails);
        }

        /// <summary>
        /// Parses the reply the same way as handleAlarmDetailsDisplay but draws no background
        /// first.
        /// </summary>
        void handleAlarmDetailsDisplayV2()
        {
            byte[] data = new byte[0];
            readAlarmsDisplayData(en_ScreenStatus.AlarmDetails, ref data);

            if (data.Length < AlarmDataHeader.GetSize())
                return;

            int index = 0;

            byte[] first = new byte[AlarmDataHeader.GetSize()];
            Array.Copy(data, index, first, 0, first.Length);

            AlarmDataHeader header = new AlarmDataHeader(first);
            index += first.Length;

            if (header.byType != 13) //  == AlarmDetails
                return;

            byte[] buf = new byte[AlarmDetails.GetSize()];
            Array.Copy(data, index, buf, 0, buf.Length);
            AlarmDetails ad = new AlarmDetails(buf);

            buf = convertHexTimeBytesToDec(ad.byDateTime);
            ad.byDateTime = buf;

            drawAlarmDetailsDisplayElementV2(ad);
            drawConditionalAlarmScreenElementsV2(header.byScreenData, en_ScreenStatus.AlarmDetails);
        }

        /// <summary>
        /// History counterpart of handleAlarmDetailsDisplay, with the same centred background and
        /// header parsing.
        /// </summary>
        void handleAlarmsHistoryDisplay()
        {
            FlatRectangleEntity backGround = new FlatRectangleEntity { Left = (RemotePLC.DisplayWidth - 320) / 2, Top = ((RemotePLC.DisplayHeight - 240) / 2) + 4, Width = 320, Height = 240, FlatColorIndex = 104 };
            Drawer.Draw(backGround);

            byte[] data = new byte[0];
            readAlarmsDisplayData(en_ScreenStatus.AlarmsHistory, ref data);

            // Only an empty reply returns early in this handler.
            if (data.Length == 0)
                return;

            int index = 0;

            byte[] first = new byte[AlarmDataHeader.GetSize()];
            Array.Copy(data, index, first, 0, first.Length);

            AlarmDataHeader header = new AlarmDataHeader(first);
            index += first.Length;

            // 14 equals (int)en_ScreenStatus.AlarmsHistory.
            if (header.byType != 14) //  == AlarmHistory
                return;

            byte[] buf = new byte[AlarmHistoryRecord.GetSize()];
            Array.Copy(data, index, buf, 0, buf.Length);
            AlarmHistoryRecord ahr = new AlarmHistoryRecord(buf);

            index += buf.Length;

            //  Convert times from HEX to DEC

            buf = convertHexTimeBytesToDec(ahr.byDateTimeACK);
            ahr.byDateTimeACK = buf;

            buf = convertHexTimeBytesToDec(ahr.byDateTimeOFF);
            ahr.byDateTimeOFF = buf;

            buf = convertHexTimeBytesToDec(ahr.byDateTimeON);
            ahr.byDateTimeON = buf;

            buf = convertHexTimeBytesToDec(ahr.byDateTimeRST);
            ahr.byDateTimeRST = buf;

            // All four timestamps are converted before the record is drawn.
            drawAlarmHistoryDisplay(ahr);
            drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmsHistory);
        }

        /// <summary>
        /// Same parsing as handleAlarmsHistoryDisplay without drawing the background.
        /// </summary>
        void handleAlarmsHistoryDisplayV2()
        {
            byte[] data = new byte[0];
            readAlarmsDisplayData(en_ScreenStatus.AlarmsHistory, ref data);

            if (data.Length == 0)
                return;

            int index = 0;

            byte[] first = new byte[AlarmDataHeader.GetSize()];
            Array.Copy(data, index, first, 0, first.Length);

            AlarmDataHeader header = new AlarmDataHeader(first);
            index += first.Length;

            if (header.byType != 14) //  == AlarmHistory
                return;

            byte[] buf = new byte[AlarmHistoryRecord.GetSize()];
            Array.Copy(data, index, buf, 0, buf.Length);
            AlarmHistoryRecord ahr = new AlarmHistoryRecord(buf);

            index += buf.Length;

            //  Convert times from HEX to DEC

            buf = convertHexTimeBytesToDec(ahr.byDateTimeACK);
            ahr.byDateTimeACK = buf;

            buf = convertHexTimeBytesToDec(ahr.byDateTimeOFF);
            ahr.byDateTimeOFF = buf;

            buf = convertHexTimeBytesToDec(ahr.byDateTimeON);
            ahr.byDateTimeON = buf;

            buf = convertHexTimeBytesToDec(ahr.byDateTimeRST);
            ahr.byDateTimeRST = buf;

            drawAlarmHistoryDisplayV2(ahr);
            drawConditionalAlarmScreenElementsV2(header.byScreenData, en_ScreenStatus.AlarmsHistory);
        }

        /// <summary>
        /// Static, so one object is shared by every presenter instance, and internal, so any code
        /// in the assembly can lock on it to serialise zip extraction.
        /// </summary>
        internal static object zipFileExtractLock = new object();
    }
}
