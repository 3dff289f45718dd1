/*
 * Draws a chart element onto a page bitmap, using both its stored binary definition and sample
 * data read from the PLC. Draw splits the element bytes into a 90-byte object table and the
 * remaining object data, and Redraw reads colors, sizes and positions from fixed offsets in both.
 * Redraw draws the frame, axes, buttons, time stamps, min/max labels and title. It also asks the
 * PLC for the trend's live status and reads new samples from the trend or history buffers into a
 * TrendHmiData, which the parent page keeps per trend and keys by this element's GUID. That object
 * holds state between calls (FifoOutIndex and the previous-cycle stop and history flags), so a
 * call can read only the samples added since the last one. drawCurves then plots the stored
 * samples, and grid lines are drawn over them last.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Evteria.RemoteAccess.Fonts;
using Evteria.RemoteAccess.Trends;
using System.Drawing;
using Evteria.ComDriver.Messages.DataRequest;

namespace Evteria.RemoteAccess.Entities.ColorVisionEntities
{
    /// <summary>
    /// Holds no fields of its own; everything it draws comes from HmiElementBinaryData,
    /// ParentPageEntity and the PLC, and the per-element sample state lives in
    /// ParentPageEntity.TrendsData rather than in this class.
    /// </summary>
    class Trend : ColorVisionEntity
    {
        /// <summary>
        /// Entry point for rendering; the element data must be at least 90 bytes long, otherwise
        /// the size of the second array is negative and the allocation throws.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] _objectTable = new byte[90];
            // Every objectData offset used in Redraw is counted from byte 90 of
            // HmiElementBinaryData; for example, objectData[220] is element byte 310.
            byte[] _objectData = new byte[HmiElementBinaryData.Length - _objectTable.Length];

            Array.Copy(HmiElementBinaryData, 0, _objectTable, 0, _objectTable.Length);
            Array.Copy(HmiElementBinaryData, _objectTable.Length, _objectData, 0, _objectData.Length);

            // Redraw does all the work, including PLC reads, so one Draw call costs several round
            // trips to the PLC.
            Redraw(_objectTable, _objectData, p_Bitmap);
        }

        /// <summary>
        /// Runs in a fixed order: frame, status request, axes, arrow buttons or Run/Stop text,
        /// right and left time stamps, M and G buttons, maximum and minimum labels, title, sample
        /// fetch, curves, then grid lines. Later steps reuse left, top, width, height and
        /// borderColor, so reordering steps changes what they hold.
        /// </summary>
        private void Redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            // fontColor starts as table byte 48 and may be replaced by the state switch; the same
            // index then fills the frame and colors the time stamps, Run/Stop text and min/max
            // labels.
            int fontColor = objectTable[48];
            int disFontColor = objectTable[70];
            Utils.en_OperandTypes SammpleRateOperandTypes = (Utils.en_OperandTypes)objectTable[54];
            // DW, SystemDW and FastDW addresses are read unsigned so large values stay positive in
            // the long; the value's only use is its low byte, compared with each curve record's
            // byte at offset 222.
            long SammpleRateOperandAddresses = SammpleRateOperandTypes == Utils.en_OperandTypes.DW || SammpleRateOperandTypes == Utils.en_OperandTypes.SystemDW ||
                                               SammpleRateOperandTypes == Utils.en_OperandTypes.FastDW
                                                ? (long)BitConverter.ToUInt32(objectTable, 58)
                                                : BitConverter.ToInt32(objectTable, 58);
            int touchOperandType = objectTable[4];
            // Frame size comes from table offsets 40 and 42, its appearance from byte 50 and its
            // button state from byte 51.
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            DrawingUtils.en_RectAppearance rectAppearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            DrawingUtils.en_ButtonState rectState = (DrawingUtils.en_ButtonState)objectTable[51];

            int left, top, displayAddress = BitConverter.ToInt32(objectTable, 44);
            // This first position is the frame's top-left; left and top are reused and recomputed
            // from a new display address for every item drawn later.
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);

            // TouchStatus 1 with touch operand type 8 forces TouchColor, which in the switch below
            // fills the frame with the page background and returns before the PLC request or any
            // other drawing.
            if (TouchStatus == 1 && touchOperandType == 8)
            {
                ActiveElementOperands = en_ActiveElementOperands.TouchColor;
            }

            // States not listed keep the table color from byte 48; Unpressed takes byte 70, while
            // Disable, MarkingView and Focused take page-wide color indexes.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.TouchColor:
                    DrawingUtils.DrawFlatRectangle(left, top, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
                case en_ActiveElementOperands.Disable:
                    fontColor = ParentPageEntity.DisableModeColorAsIndex;
                    break;
                case en_ActiveElementOperands.MarkingView:
                    fontColor = ParentPageEntity.MarkingViewColorAsIndex;
                    break;
                case en_ActiveElementOperands.Unpressed:
                    fontColor = disFontColor;
                    break;
                case en_ActiveElementOperands.Focused:
                    fontColor = ParentPageEntity.FocusColorAsIndex;
                    break;
            }

            // For a gradient frame the color index is cast to a gradient pivot color and the state
            // from byte 51 shades it; any other appearance is filled flat with the same index.
            if (rectAppearance == DrawingUtils.en_RectAppearance.Gradient)
            {
                DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                    (DrawingUtils.en_GradientPivotColors)fontColor, rectState, bitmap);
            }
            else
            {
                DrawingUtils.DrawFlatRectangle(left, top, width, height, fontColor, bitmap);
            }

            bool showGridLines = false;
            bool showToggleButton = false;
            bool dataSourceStop = false;
            bool drawLinesBetweenPoints = false;
            int highlightTrendIndex = 0;
            string dateAndTimeString = "";
            byte[] addressTypeAndAddressBuffer = new byte[8];

            // Sends one request with command code 29 and the element GUID bytes as payload; the
            // reply in IncomingBuffer is parsed at fixed offsets: 2 grid lines, 3 toggle buttons,
            // 4 run flag, 5 trigger bits, 6 and 8 two 16-bit counters, 10 a 32-bit seconds count,
            // and from 14 a 4-byte maximum/minimum pair per curve.
            byte[] Guidbuf = BitConverter.GetBytes(HmiElementGuid);
            BinaryRequest m_GuidRequest = new BinaryRequest { CommandCode = 29, OutgoingBuffer = Guidbuf };
            ReadWriteRequest[] TrendRequests = new[] { (ReadWriteRequest)m_GuidRequest };
            ParentPageEntity.Plc.ReadWrite(ref TrendRequests);

            //GetParamsFromBuffer
            if (m_GuidRequest.IncomingBuffer[2] != 0)
            {
                showGridLines = true;
            }

            if (m_GuidRequest.IncomingBuffer[3] != 0)
            {
                showToggleButton = true;
            }

            // A zero run byte marks the source as stopped; this is narrowed further once the
            // trend's settings are known.
            if (m_GuidRequest.IncomingBuffer[4] == 0)
            {
                dataSourceStop = true;
            }

            ByteBits triggerBits = new ByteBits(m_GuidRequest.IncomingBuffer[5]);
            ushort activationTrendIndex = BitConverter.ToUInt16(m_GuidRequest.IncomingBuffer, 6);
            ushort numOfNewSamples = BitConverter.ToUInt16(m_GuidRequest.IncomingBuffer, 8);
            // Read as unsigned and kept in a long, so a count above int.MaxValue stays positive
            // when the time stamps are converted below.
            long lastSampleDateTime = BitConverter.ToUInt32(m_GuidRequest.IncomingBuffer, 10);

            // Curve records are 54 bytes each, starting at offset 222; for example, curve 2's
            // color byte is at 232 + 2 * 54 = 340.
            int numOfCurves = objectData[220];
            short[] maximum = new short[numOfCurves];
            short[] minimum = new short[numOfCurves];

            //set the minimum and the maximum values form the curves data on the plc (updated by  the system every cycle)
            for (int ci = 0; ci < numOfCurves; ci++)
            {
                // Curve ci's maximum sits at reply offset 14 + 4ci and its minimum 2 bytes after
                // it, so curve 1 reads offsets 18 and 20.
                maximum[ci] = BitConverter.ToInt16(m_GuidRequest.IncomingBuffer, 14 + ci * 4);
                minimum[ci] = BitConverter.ToInt16(m_GuidRequest.IncomingBuffer, 16 + ci * 4);
            }

            // objectData[22] is mapped through the page to an index into TrendsData, which
            // supplies the sampling interval, stop-operand flag, buffer addresses and per-element
            // state used below.
            int trendIndex = ParentPageEntity.GetTrendIndexByTrendNumber(objectData[22]);

            if (objectData[23] != 0)
            {
                drawLinesBetweenPoints = true;
            }

            int samplingRateBase = ParentPageEntity.TrendsData[trendIndex].SamplingInterval;

            // Stop is shown only when the PLC reports a stop and the trend also has a stop/run
            // operand; otherwise Run is shown.
            dataSourceStop = dataSourceStop && ParentPageEntity.TrendsData[trendIndex].StopRunOperandExists;
            displayAddress = BitConverter.ToInt32(objectData, 24);
            // This second display address is the graph origin at its bottom-left: the x axis runs
            // right from it and the y axis upward, since it is drawn to subject.Y minus height.
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            Point subject = new Point(left, top);

            width = BitConverter.ToUInt16(objectData, 28);
            height = BitConverter.ToUInt16(objectData, 30);
            int graphWidth = width;
            int graphHeight = height;
            // Keeps the graph width after width is reused for the buttons, so Memory and Operand
            // titles can be centered over the graph.
            int gridBackDifferent = width;

            ushort numOfGridLinesInX = BitConverter.ToUInt16(objectData, 34);
            ushort numOfGridLinesInY = BitConverter.ToUInt16(objectData, 36);
            int gridTextSize;

            int borderColor = objectData[38];

            // The bottom axis uses objectData[38] as color; the integer step needs a non-zero grid
            // count, and with width 200 and 5 lines the 4-pixel ticks fall at 40, 80, 120, 160 and
            // 200.
            DrawingUtils.DrawLine(subject.X, subject.Y, subject.X + width, subject.Y, borderColor, 1, bitmap);
            int gridStep = width / numOfGridLinesInX;

            for (int i = 1; i <= numOfGridLinesInX; i++)
            {
                DrawingUtils.DrawLine(subject.X + i * gridStep, subject.Y, subject.X + i * gridStep, subject.Y + 4, borderColor, 1, bitmap);
            }

            int index = 0;

            // Every curve is checked and the last match wins; when none matches,
            // highlightTrendIndex stays 0 and borderColor stays byte 38. The chosen color draws
            // the left axis and its ticks.
            while (index < numOfCurves)
            {
                if (objectData[222 + index * 54] == (byte)SammpleRateOperandAddresses)
                {
                    borderColor = objectData[232 + index * 54];
                    highlightTrendIndex = index;
                }
                index++;
            }

            // draw line from left of the graph
            DrawingUtils.DrawLine(subject.X, subject.Y, subject.X, subject.Y - height, borderColor, 1, bitmap);
            // Y ticks are drawn 4 pixels to the left; with height 100 and 4 lines they fall 25,
            // 50, 75 and 100 pixels above the origin.
            gridStep = height / numOfGridLinesInY;

            for (int i = 1; i <= numOfGridLinesInY; i++)
            {
                DrawingUtils.DrawLine(subject.X, subject.Y - i * gridStep, subject.X - 4, subject.Y - i * gridStep, borderColor, 1, bitmap);
            }

            // objectData[195] is the pixel spacing passed later to drawCurves as
            // distanceBetweenPoints, so with width 200 and spacing 4 a page holds 50 samples; the
            // spacing must be non-zero.
            int sampleNumberInPage = width / objectData[195];

            // Save this value, for use when you only want to refresh a bit of the page without reading all the pages
            int totalSampleNumberInPage = sampleNumberInPage;

            int buttonColor;
            int fontIndex;

            // With toggle buttons the two arrow buttons are drawn and the data comes from the
            // history area; without them a Run/Stop text takes the place of the second button's
            // label.
            if (showToggleButton)
            {
                // The first button's size, position, color, label size and label position come
                // from offsets 62 to 82; Disable state greys it.
                width = BitConverter.ToUInt16(objectData, 62);
                height = BitConverter.ToUInt16(objectData, 64);
                displayAddress = BitConverter.ToInt32(objectData, 66);
                DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
                buttonColor = objectData[70];

                if (ActiveElementOperands == en_ActiveElementOperands.Disable)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                }
                // Do not show forward button if we are at the end of the buffer.
                if (numOfNewSamples >= activationTrendIndex)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                }

                DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                    (DrawingUtils.en_GradientPivotColors)buttonColor, DrawingUtils.en_ButtonState.Unpressed, bitmap);

                fontIndex = BitConverter.ToUInt16(objectData, 74);
                gridTextSize = objectData[76];
                displayAddress = BitConverter.ToInt32(objectData, 80);
                DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
                ParentPageEntity.FontDrawer.DrawText(left, top, ">>", bitmap, 0, gridTextSize, buttonColor,
                    FontDrawer.en_TextAlignment.None, -1, false);

                // The second button uses the same layout shifted to offsets 90 to 110.
                width = BitConverter.ToUInt16(objectData, 90);
                height = BitConverter.ToUInt16(objectData, 92);
                displayAddress = BitConverter.ToInt32(objectData, 94);
                DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
                buttonColor = objectData[98];

                if (ActiveElementOperands == en_ActiveElementOperands.Disable)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                }

                // When the new-sample count does not exceed one page, this button is greyed and
                // the page is shortened to that count; for example, 30 new samples against a
                // 50-sample page gives 30, which the left time stamp and the history read both
                // use.
                if (numOfNewSamples - sampleNumberInPage <= 0)
                {
                    buttonColor = ParentPageEntity.DisableModeColorAsIndex;
                    sampleNumberInPage = numOfNewSamples;
                }

                DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                    (DrawingUtils.en_GradientPivotColors)buttonColor, DrawingUtils.en_ButtonState.Unpressed, bitmap);

                fontIndex = BitConverter.ToUInt16(objectData, 102);
                gridTextSize = objectData[104];
                displayAddress = BitConverter.ToInt32(objectData, 108);
                DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
                ParentPageEntity.FontDrawer.DrawText(left, top, "<<", bitmap, fontIndex, gridTextSize, buttonColor,
                    FontDrawer.en_TextAlignment.None, -1, false);
            }
            else
            {
                // Uses the second button's label position (offset 108) and size (offset 104), with
                // font 0 and the frame text color.
                displayAddress = BitConverter.ToInt32(objectData, 108);
                DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
                gridTextSize = objectData[104];

                if (dataSourceStop)
                {
                    ParentPageEntity.FontDrawer.DrawText(left, top, "Stop", bitmap, 0, gridTextSize, fontColor,
                        FontDrawer.en_TextAlignment.None, -1, false);
                }
                else
                {
                    ParentPageEntity.FontDrawer.DrawText(left, top, "Run", bitmap, 0, gridTextSize, fontColor,
                        FontDrawer.en_TextAlignment.None, -1, false);
                }
            }

            // The right-hand stamp is the last sample's time; counts below the fixed floor are
            // raised to it before conversion.
            long dateTimeRight = lastSampleDateTime;
            displayAddress = BitConverter.ToInt32(objectData, 186);
            gridTextSize = objectData[38];
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);

            if (dateTimeRight < 3281904000)
            {
                dateTimeRight = 3281904000;
            }

            DateTime dateTimeBase = new DateTime(1900, 1, 1);

            // Seconds are added in chunks of at most int.MaxValue because this TimeSpan
            // constructor takes int seconds; 3000000000 is added as 2147483647 and then 852516353.
            while (dateTimeRight > 0)
            {
                int tempSeconds = (int)Math.Min(2147483647, dateTimeRight);
                dateTimeRight -= tempSeconds;
                dateTimeBase += new TimeSpan(0, 0, tempSeconds);
            }

            // The year is padded to four digits and cut to its last two; month, day, hour, minute
            // and second are padded to two digits.
            string dateAndTimeLine1 = dateTimeBase.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            string dateAndTimeLine2 = dateTimeBase.Month.ToString().PadLeft(2, '0');
            string dateAndTimeLine3 = dateTimeBase.Day.ToString().PadLeft(2, '0');
            string dateAndTimeLine5 = dateTimeBase.Hour.ToString().PadLeft(2, '0');
            string dateAndTimeLine6 = dateTimeBase.Minute.ToString().PadLeft(2, '0');
            string dateAndTimeLine7 = dateTimeBase.Second.ToString().PadLeft(2, '0');
            // Byte 194 picks the layout: 0x06 gives day/month/year and 0x07 gives month/day/year,
            // each followed by CRLF and hh:mm:ss; any other value builds no new text and the
            // previous string is drawn.
            int dateFormat = objectData[194];

            switch (dateFormat)
            {
                case 0x06:
                    dateAndTimeString = dateAndTimeLine3 + "/" + dateAndTimeLine2 + "/" + dateAndTimeLine1 + "\r\n" + dateAndTimeLine5 + ":" + dateAndTimeLine6 + ":" + dateAndTimeLine7;
                    break;
                case 0x07:
                    dateAndTimeString = dateAndTimeLine2 + "/" + dateAndTimeLine3 + "/" + dateAndTimeLine1 + "\r\n" + dateAndTimeLine5 + ":" + dateAndTimeLine6 + ":" + dateAndTimeLine7;
                    break;
            }

            ParentPageEntity.FontDrawer.DrawText(left, top, dateAndTimeString, bitmap, 0, gridTextSize, fontColor, FontDrawer.en_TextAlignment.None, -1, false);

            // Get the DateTime of the sample on the very left.
            displayAddress = BitConverter.ToInt32(objectData, 174);
            gridTextSize = objectData[38];
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            dateTimeRight = 0;

            // The left stamp is the last sample time minus (count - 1) sample intervals, the
            // interval scaled by 0.1; interval 10 with a 50-sample page gives 10 * 0.1 * 49 = 49
            // seconds earlier. If the new-sample count is below a page but above
            // activationTrendIndex, neither branch runs and the floor below applies.
            if (numOfNewSamples < sampleNumberInPage)
            {
                if (numOfNewSamples < activationTrendIndex)
                {
                    dateTimeRight = lastSampleDateTime - (long)Math.Round((float)samplingRateBase * 0.1D * (sampleNumberInPage - 1));
                }
                else if (numOfNewSamples <= (ushort)activationTrendIndex)
                {
                    dateTimeRight = lastSampleDateTime - (long)Math.Round((float)samplingRateBase * 0.1D * (activationTrendIndex - 1));
                }
            }
            else
            {
                dateTimeRight = lastSampleDateTime - (long)Math.Round((float)samplingRateBase * 0.1D * (sampleNumberInPage - 1));
            }

            // The same floor and conversion as the right stamp, so both stamps read identically
            // when no time is known.
            if (dateTimeRight < 3281904000)
            {
                dateTimeRight = 3281904000;
            }

            dateTimeBase = new DateTime(1900, 1, 1);

            while (dateTimeRight > 0)
            {
                int tempSeconds = (int)Math.Min(2147483647, dateTimeRight);
                dateTimeRight -= tempSeconds;
                dateTimeBase += new TimeSpan(0, 0, tempSeconds);
            }

            dateAndTimeLine1 = dateTimeBase.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            dateAndTimeLine2 = dateTimeBase.Month.ToString().PadLeft(2, '0');
            dateAndTimeLine3 = dateTimeBase.Day.ToString().PadLeft(2, '0');
            dateAndTimeLine5 = dateTimeBase.Hour.ToString().PadLeft(2, '0');
            dateAndTimeLine6 = dateTimeBase.Minute.ToString().PadLeft(2, '0');
            dateAndTimeLine7 = dateTimeBase.Second.ToString().PadLeft(2, '0');

            switch (dateFormat)
            {
                case 0x06:
                    dateAndTimeString = dateAndTimeLine3 + "/" + dateAndTimeLine2 + "/" + dateAndTimeLine1 + "\r\n" + dateAndTimeLine5 + ":" + dateAndTimeLine6 + ":" + dateAndTimeLine7;
                    break;
                case 0x07:
                    dateAndTimeString = dateAndTimeLine2 + "/" + dateAndTimeLine3 + "/" + dateAndTimeLine1 + "\r\n" + dateAndTimeLine5 + ":" + dateAndTimeLine6 + ":" + dateAndTimeLine7;
                    break;
            }

            ParentPageEntity.FontDrawer.DrawText(left, top, dateAndTimeString, bitmap, 0, gridTextSize, fontColor,
                FontDrawer.en_TextAlignment.None, -1, false);

            // The M button (offsets 118 to 138) is always drawn and is greyed only in Disable
            // state.
            width = BitConverter.ToUInt16(objectData, 118);
            height = BitConverter.ToUInt16(objectData, 120);
            displayAddress = BitConverter.ToInt32(objectData, 122);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            buttonColor = objectData[126];

            if (ActiveElementOperands == en_ActiveElementOperands.Disable)
            {
                buttonColor = ParentPageEntity.DisableModeColorAsIndex;
            }

            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                (DrawingUtils.en_GradientPivotColors)buttonColor, DrawingUtils.en_ButtonState.Unpressed, bitmap);

            fontIndex = BitConverter.ToUInt16(objectData, 130);
            gridTextSize = objectData[132];
            displayAddress = BitConverter.ToInt32(objectData, 136);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            ParentPageEntity.FontDrawer.DrawText(left, top, "M", bitmap, fontIndex, gridTextSize, buttonColor,
                FontDrawer.en_TextAlignment.None, -1, false);

            // The G button follows the same layout at offsets 144 to 164.
            width = BitConverter.ToUInt16(objectData, 144);
            height = BitConverter.ToUInt16(objectData, 146);
            displayAddress = BitConverter.ToInt32(objectData, 148);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            buttonColor = objectData[152];

            if (ActiveElementOperands == en_ActiveElementOperands.Disable)
            {
                buttonColor = ParentPageEntity.DisableModeColorAsIndex;
            }

            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                (DrawingUtils.en_GradientPivotColors)buttonColor, DrawingUtils.en_ButtonState.Unpressed, bitmap);

            fontIndex = BitConverter.ToUInt16(objectData, 156);
            gridTextSize = objectData[158];
            displayAddress = BitConverter.ToInt32(objectData, 162);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            ParentPageEntity.FontDrawer.DrawText(left, top, "G", bitmap, fontIndex, gridTextSize, buttonColor,
                FontDrawer.en_TextAlignment.None, -1, false);

            // Draw the most Maximum Trend value.
            int numberOfDigitsAfterTheDecimalPoint = objectData[223 + highlightTrendIndex * 54];
            borderColor = objectData[232 + highlightTrendIndex * 54];
            displayAddress = BitConverter.ToInt32(objectData, 200);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            Array.Copy(objectData, 234 + highlightTrendIndex * 54, addressTypeAndAddressBuffer, 0, addressTypeAndAddressBuffer.Length);
            short maximumValue;

            // Operand type byte 37 means the value is read live from the PLC and its first value
            // converted to short; any other type uses the value from the status reply.
            if (addressTypeAndAddressBuffer[0] == 37)
            {
                OperandRequest maximumValueOperand = Utils.GetOperandStructValue(addressTypeAndAddressBuffer, ParentPageEntity.Plc);
                maximumValue = Convert.ToInt16(maximumValueOperand.Values[0]);
            }
            else
            {
                maximumValue = maximum[highlightTrendIndex];
            }

            string trendValueString = Math.Abs((int)maximumValue).ToString().PadLeft(numberOfDigitsAfterTheDecimalPoint + 1, '0');
            // Inserts the decimal point counted from the right. For example, 1234 with 2 digits
            // becomes "12.34", and with 0 digits it stays "1234". The digits are zero-padded to
            // one more than the digit count first, so 5 with 2 digits becomes "0.05".
            trendValueString = trendValueString.Substring(0, trendValueString.Length - numberOfDigitsAfterTheDecimalPoint)
                               + (numberOfDigitsAfterTheDecimalPoint > 0 ? "." : "")
                               + trendValueString.Substring(trendValueString.Length - numberOfDigitsAfterTheDecimalPoint, numberOfDigitsAfterTheDecimalPoint);
            trendValueString = maximumValue >= 0 ? ("+" + trendValueString) : ("-" + trendValueString);
            trendValueString = trendValueString.PadLeft(5, '\u0001');
            ParentPageEntity.FontDrawer.DrawText(left, top, trendValueString, bitmap, 0, borderColor, fontColor, FontDrawer.en_TextAlignment.None, -1, false);

            // Draw the most minimum Trend value.
            displayAddress = BitConverter.ToInt32(objectData, 212);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            // The minimum uses the same record's operand at offset 244 and the same formatting as
            // the maximum.
            Array.Copy(objectData, 244 + highlightTrendIndex * 54, addressTypeAndAddressBuffer, 0, addressTypeAndAddressBuffer.Length);

            short minimumValue;
            if (addressTypeAndAddressBuffer[0] == 37)
            {
                OperandRequest minimumValueOperand = Utils.GetOperandStructValue(addressTypeAndAddressBuffer, ParentPageEntity.Plc);
                minimumValue = Convert.ToInt16(minimumValueOperand.Values[0]);
            }
            else
            {
                minimumValue = minimum[highlightTrendIndex];
            }

            trendValueString = Math.Abs((int)minimumValue).ToString().PadLeft(numberOfDigitsAfterTheDecimalPoint + 1, '0');
            trendValueString = trendValueString.Substring(0,
                trendValueString.Length - numberOfDigitsAfterTheDecimalPoint) +
                               (numberOfDigitsAfterTheDecimalPoint > 0 ? "." : "") +
                               trendValueString.Substring(trendValueString.Length - numberOfDigitsAfterTheDecimalPoint, numberOfDigitsAfterTheDecimalPoint);
            trendValueString = minimumValue >= 0 ? ("+" + trendValueString) : ("-" + trendValueString);
            trendValueString = trendValueString.PadLeft(5, '\u0001');
            ParentPageEntity.FontDrawer.DrawText(left, top, trendValueString, bitmap, 0, borderColor, fontColor, FontDrawer.en_TextAlignment.None, -1, false);

            // Show Grid Title.
            displayAddress = BitConverter.ToInt32(objectData, 54);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out left, out top, ParentPageEntity.Width);
            // The title's x position is shifted by the record's byte 275, and byte 254 chooses
            // where its text comes from.
            left = left + objectData[275 + highlightTrendIndex * 54];
            switch (objectData[254 + highlightTrendIndex * 54])
            {
                case 0x00: // Ascii
                    byte[] annotationBytes = new byte[18];
                    // Takes 18 bytes from offset 256, decodes them with the UTF-7 encoding and
                    // cuts at the first NUL; this text is not centered.
                    Array.Copy(objectData, 256 + highlightTrendIndex * 54, annotationBytes, 0, annotationBytes.Length);
                    string annotationString = Encoding.UTF7.GetString(annotationBytes);
                    int terminatorIndex = annotationString.IndexOf('\0');
                    if (terminatorIndex >= 0)
                    {
                        annotationString = annotationString.Substring(0, terminatorIndex);
                    }

                    ParentPageEntity.FontDrawer.DrawText(left, top, annotationString, bitmap, 0, borderColor, fontColor,
                        FontDrawer.en_TextAlignment.None, -1, false);
                    break;

                case 0x01: // Memory
                    // A 16-bit storage address at offset 256 is resolved through the PLC to a text
                    // and its font, then centered over the graph: width 200 with an 80-pixel text
                    // gives a 60-pixel offset.
                    int storageAddress = BitConverter.ToUInt16(objectData, 256 + highlightTrendIndex * 54);
                    Utils.ReadStorageStringParamsFromPlc(storageAddress, out annotationString, out fontIndex, ParentPageEntity.Plc);
                    int fromLeftSpace = (gridBackDifferent - ParentPageEntity.FontDrawer.CalculateLineLength(annotationString, fontIndex)) / 2;
                    ParentPageEntity.FontDrawer.DrawText(left + fromLeftSpace, top, annotationString, bitmap, fontIndex, borderColor, fontColor,
                        FontDrawer.en_TextAlignment.None, -1, false);
                    break;

                case 0x02: // Operand
                    // Reads an 8-byte operand at offset 258 from the PLC and uses its value,
                    // converted to short, as the storage address of the text.
                    Array.Copy(objectData, 258 + highlightTrendIndex * 54, addressTypeAndAddressBuffer, 0,
                        addressTypeAndAddressBuffer.Length);
                    OperandRequest val = Utils.GetOperandStructValue(addressTypeAndAddressBuffer, ParentPageEntity.Plc);
                    int tempAddress = Convert.ToInt16(val.Values[0]);
                    Utils.ReadStorageStringParamsFromPlc(tempAddress, out annotationString, out fontIndex, ParentPageEntity.Plc);
                    fromLeftSpace = (gridBackDifferent - ParentPageEntity.FontDrawer.CalculateLineLength(annotationString, fontIndex)) / 2;
                    ParentPageEntity.FontDrawer.DrawText(left + fromLeftSpace, top, annotationString, bitmap, fontIndex, borderColor, fontColor,
                        FontDrawer.en_TextAlignment.None, -1, false);
                    break;
            }

            // The state object is created once per element GUID with FifoOutIndex -1, which makes
            // the first fetch load a full page; it persists on the page across calls, and
            // drawCurves relies on it existing.
            if (!ParentPageEntity.TrendsData[trendIndex].TrendHmiDataList.ContainsKey(HmiElementGuid))
            {
                TrendHmiData trendHmiData = new TrendHmiData { FifoOutIndex = -1, Guid = HmiElementGuid };

                trendHmiData.ResetCurveData(numOfCurves, sampleNumberInPage);
                ParentPageEntity.TrendsData[trendIndex].TrendHmiDataList.Add(HmiElementGuid, trendHmiData);
            }

            TrendHmiData crntTrendHmiData = ParentPageEntity.TrendsData[trendIndex].TrendHmiDataList[HmiElementGuid];

            // Color and scale are refreshed for every curve on each call, taking the minimum from
            // offset 244 and the maximum from offset 234, read live only for operand type 37.
            for (int curveIndex = 0; curveIndex < numOfCurves; curveIndex++)
            {
                crntTrendHmiData.SetColor(curveIndex, objectData[232 + curveIndex * 54]);

                Array.Copy(objectData, 244 + curveIndex * 54, addressTypeAndAddressBuffer, 0,
                    addressTypeAndAddressBuffer.Length);

                short minVal;
                if (addressTypeAndAddressBuffer[0] == 37)
                {
                    OperandRequest minOprVal = Utils.GetOperandStructValue(addressTypeAndAddressBuffer, ParentPageEntity.Plc);
                    minVal = Convert.ToInt16(minOprVal.Values[0]);
                }
                else
                {
                    Utils.GetOperandStructValue(addressTypeAndAddressBuffer, ParentPageEntity.Plc);
                    minVal = minimum[curveIndex];
                }

                crntTrendHmiData.SetMinimum(curveIndex, minVal);

                Array.Copy(objectData, 234 + curveIndex * 54, addressTypeAndAddressBuffer, 0,
                    addressTypeAndAddressBuffer.Length);

                short maxVal;
                if (addressTypeAndAddressBuffer[0] == 37)
                {
                    OperandRequest maxOprVal = Utils.GetOperandStructValue(addressTypeAndAddressBuffer, ParentPageEntity.Plc);
                    maxVal = Convert.ToInt16(maxOprVal.Values[0]);
                }
                else
                {
                    Utils.GetOperandStructValue(addressTypeAndAddressBuffer, ParentPageEntity.Plc);
                    maxVal = maximum[curveIndex];
                }

                crntTrendHmiData.SetMaximum(curveIndex, maxVal);
            }

            // triggerIndex is 1-based into the reply's trigger byte; a curve is drawn when its
            // byte 224 is zero or its trigger bit is zero, and hidden curves still have their data
            // stored.
            for (int curveIndex = 0; curveIndex < numOfCurves; curveIndex++)
            {
                int triggerIndex = objectData[222 + curveIndex * 54];
                if (objectData[224 + curveIndex * 54] == 0x00 || triggerBits[triggerIndex - 1] == 0)
                {
                    crntTrendHmiData.SetDraw(curveIndex, true);
                }
                else
                {
                    crntTrendHmiData.SetDraw(curveIndex, false);
                }
            }

            // In live mode, running again after a stop on the previous call soft-resets the stored
            // curves to full page length.
            if (!dataSourceStop && crntTrendHmiData.StopOnPreviousCycle && !showToggleButton)
            {
                crntTrendHmiData.SoftResetCurvesData(totalSampleNumberInPage);
            }

            // Each entry is a PLC address plus a byte length; samples are 2 bytes each, so sample
            // n of a curve sits at its buffer address plus 2n.
            List<Utils.MultiReadStruct> remarksDictionary = new List<Utils.MultiReadStruct>();

            // Live mode reads the trend buffers at BufferAddresses; the else branch reads the
            // history area. Both finish by storing numOfNewSamples in FifoOutIndex.
            if (!showToggleButton)
            {
                // Three cases: fewer new samples than a page and below activationTrendIndex;
                // exactly equal to activationTrendIndex; or at least a full page.
                if (numOfNewSamples < sampleNumberInPage)
                {
                    if (numOfNewSamples < activationTrendIndex)
                    {
                        // Coming back from history mode drops the stored data and forces a full
                        // reload.
                        if (crntTrendHmiData.HistoryOnPreviousCycle)
                        {
                            crntTrendHmiData.FifoOutIndex = -1;
                            crntTrendHmiData.SoftResetCurvesData(totalSampleNumberInPage);
                            crntTrendHmiData.HistoryOnPreviousCycle = false;
                        }

                        // Counts the samples added since the last call: FifoOutIndex 30 and 35 new
                        // gives 5, capped at a page. A negative result means the counter fell
                        // below the stored index, and zero means nothing is read.
                        int tempSampleNumberInPage = numOfNewSamples - crntTrendHmiData.FifoOutIndex;

                        if (tempSampleNumberInPage > sampleNumberInPage)
                        {
                            tempSampleNumberInPage = sampleNumberInPage;
                        }

                        if (crntTrendHmiData.FifoOutIndex == -1)
                        {
                            sampleNumberInPage = totalSampleNumberInPage;
                            tempSampleNumberInPage = sampleNumberInPage;
                        }

                        if (tempSampleNumberInPage > 0)
                        {
                            // Incremental read: one block per curve, starting at the first unseen
                            // sample.
                            if (crntTrendHmiData.FifoOutIndex > -1)
                            {
                                remarksDictionary.Clear();
                                for (int i2 = 0; i2 < numOfCurves; i2++)
                                {
                                    Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                                  {
                                                                                      Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i2] + ((numOfNewSamples - tempSampleNumberInPage) * 2),
                                                                                      Length = (ushort)(tempSampleNumberInPage * 2)
                                                                                  };
                                    remarksDictionary.Add(monitorBufferRead);
                                }
                            }
                            else
                            {
                                // Full reload with fewer new samples than a page reads two blocks
                                // per curve, the end of the buffer and then its start; with 100
                                // history samples, a 50-sample page and 20 new, that is 60 bytes
                                // at byte offset 140, then 40 bytes at offset 0, oldest first.
                                remarksDictionary.Clear();
                                for (int i2 = 0; i2 < numOfCurves; i2++)
                                {
                                    Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                                  {
                                                                                      Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i2] + ((ParentPageEntity.TrendsData[trendIndex].NumberOfHistorySamples - (tempSampleNumberInPage - numOfNewSamples)) * 2),
                                                                                      Length = (ushort)((tempSampleNumberInPage - numOfNewSamples) * 2)
                                                                                  };
                                    remarksDictionary.Add(monitorBufferRead);

                                    monitorBufferRead = new Utils.MultiReadStruct
                                                            {
                                                                Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i2],
                                                                Length = (ushort)(numOfNewSamples * 2),
                                                            };
                                    remarksDictionary.Add(monitorBufferRead);
                                }
                            }

                            // Fills each entry's ResultBuffer from the PLC, given the page's
                            // PlcBufferSize.
                            Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                            // Results are joined in request order, curve 0's bytes first, so
                            // SetCurveData receives one block per curve holding the stated number
                            // of samples.
                            List<byte> tempArray = new List<byte>();
                            for (int i2 = 0; i2 < remarksDictionary.Count; i2++)
                            {
                                tempArray.AddRange(remarksDictionary[i2].ResultBuffer);
                            }

                            // The final argument is true only when the page was shortened below
                            // totalSampleNumberInPage.
                            if (sampleNumberInPage < totalSampleNumberInPage)
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, true);
                            }
                            else
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, false);
                            }
                        }
                        else if (tempSampleNumberInPage < 0)
                        {
                            // A counter that went backwards reloads the whole page as an
                            // end-then-start pair, like the full reload above.
                            remarksDictionary.Clear();
                            for (int i2 = 0; i2 < numOfCurves; i2++)
                            {
                                Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                              {
                                                                                  Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i2] +
                                                                                            ((ParentPageEntity.TrendsData[trendIndex].NumberOfHistorySamples - (sampleNumberInPage - numOfNewSamples)) * 2),
                                                                                  Length = (ushort)((sampleNumberInPage - numOfNewSamples) * 2)
                                                                              };
                                remarksDictionary.Add(monitorBufferRead);

                                monitorBufferRead = new Utils.MultiReadStruct
                                                        {
                                                            Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i2],
                                                            Length = (ushort)(numOfNewSamples * 2),
                                                        };
                                remarksDictionary.Add(monitorBufferRead);
                            }

                            Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                            List<byte> tempArray = new List<byte>();
                            for (int i2 = 0; i2 < remarksDictionary.Count; i2++)
                            {
                                tempArray.AddRange(remarksDictionary[i2].ResultBuffer);
                            }

                            if (sampleNumberInPage < totalSampleNumberInPage)
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, true);
                            }
                            else
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, false);
                            }
                        }
                    }
                    else if (numOfNewSamples <= (ushort)activationTrendIndex)
                    {
                        // At exactly activationTrendIndex the page is limited to the new samples,
                        // which all lie from the start of the buffer, so every read here is a
                        // single block.
                        sampleNumberInPage = numOfNewSamples;

                        if (crntTrendHmiData.HistoryOnPreviousCycle)
                        {
                            crntTrendHmiData.FifoOutIndex = -1;
                            crntTrendHmiData.SoftResetCurvesData(totalSampleNumberInPage);
                            crntTrendHmiData.HistoryOnPreviousCycle = false;
                        }

                        int tempSampleNumberInPage = numOfNewSamples - crntTrendHmiData.FifoOutIndex;

                        if (tempSampleNumberInPage > sampleNumberInPage)
                        {
                            tempSampleNumberInPage = sampleNumberInPage;
                        }

                        if (crntTrendHmiData.FifoOutIndex == -1)
                        {
                            tempSampleNumberInPage = sampleNumberInPage;
                        }

                        if (tempSampleNumberInPage > 0)
                        {
                            remarksDictionary.Clear();
                            for (int i1 = 0; i1 < numOfCurves; i1++)
                            {
                                Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                              {
                                                                                  Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i1] +
                                                                                            ((numOfNewSamples - tempSampleNumberInPage) * 2),
                                                                                  Length = (ushort)(tempSampleNumberInPage * 2)
                                                                              };
                                remarksDictionary.Add(monitorBufferRead);
                            }

                            Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                            List<byte> tempArray = new List<byte>();
                            for (int i1 = 0; i1 < remarksDictionary.Count; i1++)
                            {
                                tempArray.AddRange(remarksDictionary[i1].ResultBuffer);
                            }

                            // The flag is set only when the page is both shortened and below
                            // activationTrendIndex.
                            if (sampleNumberInPage < totalSampleNumberInPage && sampleNumberInPage < activationTrendIndex)
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, true);
                            }
                            else
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, false);
                            }
                        }
                        else if (tempSampleNumberInPage < 0)
                        {
                            remarksDictionary.Clear();
                            for (int i1 = 0; i1 < numOfCurves; i1++)
                            {
                                Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                              {
                                                                                  Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i1] +
                                                                                            ((numOfNewSamples - sampleNumberInPage) * 2),
                                                                                  Length = (ushort)(sampleNumberInPage * 2)
                                                                              };
                                remarksDictionary.Add(monitorBufferRead);
                            }

                            Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                            List<byte> tempArray = new List<byte>();
                            for (int i1 = 0; i1 < remarksDictionary.Count; i1++)
                            {
                                tempArray.AddRange(remarksDictionary[i1].ResultBuffer);
                            }

                            if (sampleNumberInPage < totalSampleNumberInPage && sampleNumberInPage < activationTrendIndex)
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, true);
                            }
                            else
                            {
                                crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, false);
                            }
                        }
                    }
                }
                else
                {
                    // With at least a page of new samples, each curve is one contiguous block
                    // ending at numOfNewSamples; a full reload reads totalSampleNumberInPage
                    // samples.
                    if (crntTrendHmiData.HistoryOnPreviousCycle)
                    {
                        crntTrendHmiData.FifoOutIndex = -1;
                        crntTrendHmiData.SoftResetCurvesData(totalSampleNumberInPage);
                        crntTrendHmiData.HistoryOnPreviousCycle = false;
                    }

                    int tempSampleNumberInPage = numOfNewSamples - crntTrendHmiData.FifoOutIndex;

                    if (tempSampleNumberInPage > sampleNumberInPage)
                    {
                        tempSampleNumberInPage = sampleNumberInPage;
                    }

                    if (crntTrendHmiData.FifoOutIndex == -1)
                    {
                        tempSampleNumberInPage = totalSampleNumberInPage;
                    }

                    if (tempSampleNumberInPage > 0)
                    {
                        remarksDictionary.Clear();
                        for (int i1 = 0; i1 < numOfCurves; i1++)
                        {
                            Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                          {
                                                                              Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i1] +
                                                                                        ((numOfNewSamples - tempSampleNumberInPage) * 2),
                                                                              Length = (ushort)(tempSampleNumberInPage * 2)
                                                                          };
                            remarksDictionary.Add(monitorBufferRead);
                        }

                        Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                        List<byte> tempArray = new List<byte>();
                        for (int i1 = 0; i1 < remarksDictionary.Count; i1++)
                        {
                            tempArray.AddRange(remarksDictionary[i1].ResultBuffer);
                        }

                        if (sampleNumberInPage < totalSampleNumberInPage)
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, true);
                        }
                        else
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, false);
                        }
                    }
                    else if (tempSampleNumberInPage < 0)
                    {
                        remarksDictionary.Clear();
                        for (int i1 = 0; i1 < numOfCurves; i1++)
                        {
                            Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                          {
                                                                              Address = ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i1] +
                                                                                        ((numOfNewSamples - sampleNumberInPage) * 2),
                                                                              Length = (ushort)(sampleNumberInPage * 2),
                                                                          };
                            remarksDictionary.Add(monitorBufferRead);
                        }

                        Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                        List<byte> tempArray = new List<byte>();
                        for (int i1 = 0; i1 < remarksDictionary.Count; i1++)
                        {
                            tempArray.AddRange(remarksDictionary[i1].ResultBuffer);
                        }

                        if (sampleNumberInPage < totalSampleNumberInPage)
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, true);
                        }
                        else
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, false);
                        }
                    }
                }

                // Stored so the next call reads only the samples added after this one.
                crntTrendHmiData.FifoOutIndex = numOfNewSamples;
            }
            else
            {
                // Entering history mode drops the live data and forces a full reload; the flag
                // lets the live branches detect the switch back.
                if (!crntTrendHmiData.HistoryOnPreviousCycle)
                {
                    crntTrendHmiData.FifoOutIndex = -1;
                    crntTrendHmiData.SoftResetCurvesData(totalSampleNumberInPage);
                    crntTrendHmiData.HistoryOnPreviousCycle = true;
                }

                // The toggle block above either shortens the page to numOfNewSamples or leaves it
                // smaller, so in history mode this test always holds.
                if (numOfNewSamples >= sampleNumberInPage)
                {
                    // With FifoOutIndex -1 the count is numOfNewSamples + 1, which the cap lowers
                    // to one page, so a reload reads a full page.
                    int tempSampleNumberInPage = numOfNewSamples - crntTrendHmiData.FifoOutIndex;

                    if (tempSampleNumberInPage > sampleNumberInPage)
                    {
                        tempSampleNumberInPage = sampleNumberInPage;
                    }

                    if (tempSampleNumberInPage > 0)
                    {
                        remarksDictionary.Clear();
                        for (int i1 = 0; i1 < numOfCurves; i1++)
                        {
                            Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                          {
                                                                              Address = ParentPageEntity.TrendsHistoryAddress + ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i1] +
                                                                                        ((numOfNewSamples - tempSampleNumberInPage) * 2) - ParentPageEntity.TrendsBufferAddress,
                                                                              Length = (ushort)(tempSampleNumberInPage * 2)
                                                                          };
                            remarksDictionary.Add(monitorBufferRead);
                        }

                        Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                        List<byte> tempArray = new List<byte>();
                        for (int i1 = 0; i1 < remarksDictionary.Count; i1++)
                        {
                            tempArray.AddRange(remarksDictionary[i1].ResultBuffer);
                        }

                        if (sampleNumberInPage < totalSampleNumberInPage)
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, true);
                        }
                        else
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), tempSampleNumberInPage, false);
                        }
                    }
                    else if (tempSampleNumberInPage < 0)
                    {
                        remarksDictionary.Clear();
                        for (int i1 = 0; i1 < numOfCurves; i1++)
                        {
                            Utils.MultiReadStruct monitorBufferRead = new Utils.MultiReadStruct
                                                                          {
                                                                              Address = ParentPageEntity.TrendsHistoryAddress + ParentPageEntity.TrendsData[trendIndex].BufferAddresses[i1] +
                                                                                        ((numOfNewSamples - sampleNumberInPage) * 2) - ParentPageEntity.TrendsBufferAddress,
                                                                              Length = (ushort)(sampleNumberInPage * 2)
                                                                          };
                            remarksDictionary.Add(monitorBufferRead);
                        }

                        Utils.MultiMemoryRead(ref remarksDictionary, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);

                        List<byte> tempArray = new List<byte>();
                        for (int i1 = 0; i1 < remarksDictionary.Count; i1++)
                        {
                            tempArray.AddRange(remarksDictionary[i1].ResultBuffer);
                        }

                        if (sampleNumberInPage < totalSampleNumberInPage)
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, true);
                        }
                        else
                        {
                            crntTrendHmiData.SetCurveData(tempArray.ToArray(), sampleNumberInPage, false);
                        }
                    }
                }

                crntTrendHmiData.FifoOutIndex = numOfNewSamples;
            }

            // Passes the graph's top-left (origin minus graph height), its size and the pixel
            // spacing from byte 195.
            drawCurves(trendIndex, subject.X, subject.Y - graphHeight, graphWidth, graphHeight,
                drawLinesBetweenPoints, objectData[195], bitmap);

            // Saved for the restart check on the next call.
            crntTrendHmiData.StopOnPreviousCycle = dataSourceStop;

            borderColor = objectData[48];

            // Drawn after the curves, so these lines overlay them in objectData[48]'s color;
            // starting from 0 puts the first line on the x axis, and with height 100 and 4 lines
            // they sit 0, 25, 50 and 75 pixels up.
            if (showGridLines)
            {
                gridStep = graphHeight / numOfGridLinesInY;

                for (int i1 = 0; i1 < numOfGridLinesInY; i1++)
                {
                    DrawingUtils.DrawLine(subject.X, subject.Y - i1 * gridStep, subject.X + graphWidth, subject.Y - i1 * gridStep, borderColor, 1, bitmap);
                }
            }
        }

        /// <summary>
        /// Plots every visible curve into a scratch bitmap the size of the graph, so points outside
        /// the graph are clipped, then copies it onto the page bitmap at left and top.
        /// </summary>
        private void drawCurves(int trendIndex, int left, int top, int width, int height, bool drawLinesBetweenPoints,
                                int distanceBetweenPoints, Bitmap bitmap)
        {
            Bitmap tempBitmap;
            tempBitmap = new Bitmap(width, height);

            TrendHmiData crntTrendHmiData = ParentPageEntity.TrendsData[trendIndex].TrendHmiDataList[HmiElementGuid];

            int lastX = 0;
            int lastY = 0;
            int lastVal = 0;

            // Each curve starts with its own previous-point state, so lines never join one curve
            // to another.
            for (int j1 = 0; j1 < crntTrendHmiData.GetNumOfCurves(); j1++)
            {
                if (!crntTrendHmiData.GetDraw(j1)) continue;

                int color = crntTrendHmiData.GetColor(j1);
                lastX = 0;
                // Int16.MinValue marks that there is no previous point, so the first sample is not
                // joined to the graph's corner.
                lastY = Int16.MinValue;
                lastVal = Int16.MinValue;

                short minimum = crntTrendHmiData.GetMinimum(j1);
                short maximum = crntTrendHmiData.GetMaximum(j1);

                for (int i1 = 0; i1 < crntTrendHmiData.GetNumOfSamplesInCurve(j1); i1++)
                {
                    int value = crntTrendHmiData.GetCurveData(j1, i1);

                    if (!drawLinesBetweenPoints)
                    {
                        if (maximum != minimum)
                        {
                            // Maps the value linearly into the height: height 100, minimum 0,
                            // maximum 1000 and value 250 give 100 - 25 - 1 = 74, and the minimum
                            // lands on row 99. Integer division truncates, and a flat range draws
                            // nothing instead of dividing by zero.
                            DrawingUtils.DrawPixel(new Point(distanceBetweenPoints * i1, (height - (height * (value - minimum) / (maximum - minimum))) - 1), color, tempBitmap);
                        }
                    }
                    else
                    {
                        Point p1 = new Point();
                        Point p2 = new Point();

                        p1.X = lastX;
                        p1.Y = lastY;
                        p2.X = distanceBetweenPoints * i1;

                        if (maximum != minimum)
                        {
                            p2.Y = (height - (height * (value - minimum) / (maximum - minimum))) - 1;
                        }
                        else
                        {
                            // With a flat range the sample is marked invalid, so no line is drawn
                            // to it or from it; p2.Y then stays 0.
                            value = Int16.MinValue;
                        }

                        lastX = p2.X;
                        lastY = p2.Y;

                        // A segment needs both the previous and the current sample to be valid.
                        if (lastVal != Int16.MinValue && value != Int16.MinValue)
                        {
                            DrawingUtils.DrawLine(p1, p2, color, 1, tempBitmap);
                        }

                        lastVal = value;
                    }
                }
            }

            // The page bitmap's Graphics is released by the using block, and the scratch bitmap is
            // disposed right after.
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.DrawImage(tempBitmap, left, top);
            }

            tempBitmap.Dispose();
        }
    }
}
