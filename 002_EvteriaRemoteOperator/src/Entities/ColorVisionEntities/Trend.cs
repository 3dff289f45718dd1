/*
 * Draws one trend-chart element of a ColorVision page into a bitmap and keeps its curve samples
 * current by reading them from the PLC. Draw splits the element's binary description into a
 * 90-byte object table and the object data that follows, and passes both to redraw. redraw draws
 * the frame, axes, buttons, timestamps, scale labels and caption, then fetches new samples into a
 * TrendHmiData entry stored on the parent page under this element's GUID. That entry persists
 * between draws and remembers how far the PLC buffer has already been read. drawCurves then plots
 * the stored samples, so it depends on redraw having created that entry first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Evteria.ComDriver.Messages;
using DataRequest = Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.Trends;

namespace Evteria.RemoteOperator.Entities.ColorVisionEntities
{
    /// <summary>
    /// Chart element whose layout comes entirely from fixed byte offsets in HmiElementBinaryData
    /// and whose state lives in ParentPageEntity.TrendsData.
    /// </summary>
    internal class Trend : ColorVisionEntity
    {
        /// <summary>
        /// The first 90 bytes hold the frame, style and read-address fields; everything after them
        /// is the chart description. A buffer shorter than 90 bytes gives a negative array size,
        /// and the allocation throws.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            byte[] objectTable = new byte[90];
            byte[] objectData = new byte[HmiElementBinaryData.Length - 90];
            Array.Copy(HmiElementBinaryData, 0, objectTable, 0, objectTable.Length);
            Array.Copy(HmiElementBinaryData, 90, objectData, 0, objectData.Length);
            redraw(objectTable, objectData, p_Bitmap);
        }

        /// <summary>
        /// Order matters here: styles and visibility are settled first, then one status request to
        /// the PLC supplies the flags used by every later drawing step, and the sample fetch must
        /// finish before drawCurves runs.
        /// </summary>
        private void redraw(byte[] objectTable, byte[] objectData, Bitmap bitmap)
        {
            // Byte 48 holds the normal style and byte 70 the style used in the touch-color state.
            // Byte 54 decides how the read address at offset 58 is decoded.
            int styleIndex = objectTable[48];
            int styleIndexOnMarking = objectTable[70];
            byte readAddressType = objectTable[54];

            long readAddress;
            // For the three DW operand types the address is decoded as unsigned, otherwise as
            // signed, and held in a long so either range fits. Later code compares only its low
            // byte, through the (byte) cast in the curve-selection loop.
            if ((Utils.en_OperandTypes)readAddressType == Utils.en_OperandTypes.FastDW ||
                (Utils.en_OperandTypes)readAddressType == Utils.en_OperandTypes.DW ||
                (Utils.en_OperandTypes)readAddressType == Utils.en_OperandTypes.SystemDW)
                readAddress = BitConverter.ToUInt32(objectTable, 58);
            else
                readAddress = BitConverter.ToInt32(objectTable, 58);

            int elementType = objectTable[4];
            int left, top;
            int width = BitConverter.ToUInt16(objectTable, 40);
            int height = BitConverter.ToUInt16(objectTable, 42);
            Int32 address = BitConverter.ToInt32(objectTable, 44);
            var appearance = (DrawingUtils.en_RectAppearance)objectTable[50];
            var buttonState = (DrawingUtils.en_ButtonState)objectTable[51];
            // Turns the packed display address at offset 44 into pixel coordinates, using the page
            // width as the row length.
            DrawingUtils.GetPositionFromDisplayAddress(address, out left, out top, ParentPageEntity.Width);

            // A touched element of type 8 is switched to TouchColor unless it is hidden. The
            // property itself is changed, not a local copy, so the new state outlives this call.
            if (TouchStatus == 1 && elementType == 8 && ActiveElementOperands != en_ActiveElementOperands.Hide) ActiveElementOperands = en_ActiveElementOperands.TouchColor;

            // Each state except Hide only replaces the style index, and any other state keeps the
            // object-table style. Hide paints the frame area in the page background color and
            // returns before the PLC is queried or anything else is drawn.
            switch (ActiveElementOperands)
            {
                case en_ActiveElementOperands.Disable:
                    styleIndex = ParentPageEntity.DisableModeColorAsIndex;
                    break;

                case en_ActiveElementOperands.Marking:
                    styleIndex = ParentPageEntity.MarkingViewColorAsIndex;
                    break;

                case en_ActiveElementOperands.Focus:
                    styleIndex = ParentPageEntity.FocusColorAsIndex;
                    break;

                case en_ActiveElementOperands.TouchColor:
                    styleIndex = styleIndexOnMarking;
                    break;

                case en_ActiveElementOperands.Hide:
                    DrawingUtils.DrawFlatRectangle(left, top, width, height, ParentPageEntity.BackColor, bitmap);
                    return;
            }

            // Gradient appearance treats the style index as a gradient pivot color and honors the
            // button state; any other appearance fills a flat rectangle in that color.
            if (appearance == DrawingUtils.en_RectAppearance.Gradient)
                DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                    (DrawingUtils.en_GradientPivotColors)styleIndex, buttonState, bitmap);
            else
                DrawingUtils.DrawFlatRectangle(left, top, width, height, styleIndex, bitmap);

            bool remakePlcProgramButtonExists = false;
            bool historyButtonExists = false;
            bool stopRunButtonExists = false;
            bool drawLinesBetweenPoints = false;

            int selectedCurveIndex = 0;
            string str = "";
            // Eight-byte scratch buffer that is refilled for each operand structure copied from
            // objectData before it is evaluated against the PLC.
            byte[] readAddressStructure = new byte[8];
            var hmiAddress = BitConverter.GetBytes(HmiElementGuid);
            // One binary request, command 0x1D, sends the element GUID bytes. ReadWrite takes the
            // array by ref, and the reply is read afterwards from IncomingBuffer.
            var hmiRequest = new DataRequest.BinaryRequest
            {
                CommandCode = 0x1D,
                OutgoingBuffer = hmiAddress
            };
            DataRequest.ReadWriteRequest[] drs = { hmiRequest };
            ParentPageEntity.Plc.ReadWrite(ref drs);

            // Reply layout as used here: byte 2 nonzero enables the full-width grid lines at the
            // end, byte 3 nonzero selects history mode, and byte 4 equal to zero marks the
            // stop/run state.
            if (hmiRequest.IncomingBuffer[2] != 0) remakePlcProgramButtonExists = true;
            if (hmiRequest.IncomingBuffer[3] != 0) historyButtonExists = true;
            if (hmiRequest.IncomingBuffer[4] == 0) stopRunButtonExists = true;
            // Byte 5 is a per-operand bit mask. A zero bit lets the matching curve be drawn.
            var bits = new ByteBits(hmiRequest.IncomingBuffer[5]);
            // Bytes 6-7 give the total sample count, bytes 8-9 the current write index, and bytes
            // 10-13 the newest timestamp in seconds, widened to Int64 so the unsigned value stays
            // positive.
            int totalNumberOfSamples = BitConverter.ToUInt16(hmiRequest.IncomingBuffer, 6);
            int currentIndexInResultsBuffer = BitConverter.ToUInt16(hmiRequest.IncomingBuffer, 8);
            Int64 timeStampInSec = BitConverter.ToUInt32(hmiRequest.IncomingBuffer, 10);

            // objectData[220] is the operand count. Each operand has a 54-byte record starting at
            // 222, so operand 1's record starts at 276 and its color byte, at record offset 10, is
            // at 286.
            int numOfOperands = objectData[220];
            Int16[] maximumValues = new short[numOfOperands];
            Int16[] minimumValues = new short[numOfOperands];
            for (var index = 0; index < numOfOperands; index++)
            {
                // Each operand takes four reply bytes starting at 14, maximum first: operand 0
                // reads 14 and 16, operand 1 reads 18 and 20.
                maximumValues[index] = BitConverter.ToInt16(hmiRequest.IncomingBuffer, 14 + 4 * index);
                minimumValues[index] = BitConverter.ToInt16(hmiRequest.IncomingBuffer, 16 + 4 * index);
            }

            // objectData[22] is the trend number and is mapped to a TrendsData index. Byte 23
            // nonzero selects connected lines instead of single pixels.
            int tableIndex = ParentPageEntity.GetTrendIndexByTrendNumber(objectData[22]);
            if (objectData[23] != 0) drawLinesBetweenPoints = true;
            int samplingIntervalInTenthOfSec = ParentPageEntity.TrendsData[tableIndex].SamplingInterval;
            // The stop/run state from the reply counts only when the trend table also reports a
            // stop/run operand.
            stopRunButtonExists = stopRunButtonExists && ParentPageEntity.TrendsData[tableIndex].StopRunOperandExists;

            // The chart origin is its bottom-left corner: the X axis runs right along Y, and the Y
            // axis runs up to Y minus height.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 24), out left, out top, ParentPageEntity.Width);
            Point chartOrigin = new Point(left, top);
            width = BitConverter.ToUInt16(objectData, 28);
            height = BitConverter.ToUInt16(objectData, 30);

            // width and height are reused later for button sizes, so the chart size is saved here
            // for drawCurves and the final grid lines.
            int backgroundWidth = width;
            int backgroundHeight = height;

            // Used only to center PLC-stored captions across the chart.
            int chartWidth = width;

            int numVerticalMajorGridLines = BitConverter.ToUInt16(objectData, 34);
            int numHorizontalMajorGridLines = BitConverter.ToUInt16(objectData, 36);
            int option = objectData[38];

            // The X axis gets a 4-pixel tick below it at each major grid division. For example,
            // width 200 with 4 divisions gives distance 50 and ticks at X+50, X+100, X+150 and
            // X+200.
            DrawingUtils.DrawLine(chartOrigin.X, chartOrigin.Y, chartOrigin.X + width, chartOrigin.Y, option, 1, bitmap);
            double distance = width / (double)numVerticalMajorGridLines;
            for (var index = 1; index <= numVerticalMajorGridLines; index++)
            {
                DrawingUtils.DrawLine((int)Math.Round(chartOrigin.X + index * distance), chartOrigin.Y,
                    (int)Math.Round(chartOrigin.X + index * distance), chartOrigin.Y + 4, option, 1, bitmap);
            }

            // The selected curve is the last operand whose address byte equals the low byte of
            // readAddress. If none matches, it stays 0 and the axis keeps the color from byte 38.
            // A match also sets the Y axis color to that curve's color.
            for (var sampleIndex = 0; sampleIndex < numOfOperands; sampleIndex++)
            {
                if (objectData[222 + sampleIndex * 54] == (byte)readAddress)
                {
                    option = objectData[232 + sampleIndex * 54];
                    selectedCurveIndex = sampleIndex;
                }
            }
            // The Y axis is drawn upward from the origin, with 4-pixel ticks pointing left.
            DrawingUtils.DrawLine(chartOrigin.X, chartOrigin.Y, chartOrigin.X, chartOrigin.Y - height, option, 1, bitmap);
            distance = height / (double)numHorizontalMajorGridLines;
            for (int index = 1; index <= numHorizontalMajorGridLines; index++)
            {
                DrawingUtils.DrawLine(chartOrigin.X, (int)Math.Round(chartOrigin.Y - index * distance),
                    chartOrigin.X - 4, (int)Math.Round(chartOrigin.Y - index * distance), option, 1, bitmap);
            }
            // objectData[195] is the pixel spacing between samples, and integer division gives how
            // many samples fit across the chart. For example, width 200 and spacing 2 give 100
            // samples. chartWidthInSamples keeps this full-window count because stepSize may be
            // lowered later.
            int stepSize = width / objectData[195];
            int chartWidthInSamples = stepSize;
            int index2;
            int textIndex;
            // History mode draws two buttons: ">>" from offsets 62-82 and "<<" from offsets
            // 90-110. ">>" takes the disable color once the current index reaches the total sample
            // count.
            if (historyButtonExists)
            {
                width = BitConverter.ToUInt16(objectData, 62);
                height = BitConverter.ToUInt16(objectData, 64);
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 66), out left, out top, ParentPageEntity.Width);
                index2 = objectData[70];
                if (ActiveElementOperands == en_ActiveElementOperands.Disable) index2 = ParentPageEntity.DisableModeColorAsIndex;
                if (currentIndexInResultsBuffer >= totalNumberOfSamples) index2 = ParentPageEntity.DisableModeColorAsIndex;

                DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, (DrawingUtils.en_GradientPivotColors)index2,
                    DrawingUtils.en_ButtonState.Unpressed, bitmap);
                textIndex = BitConverter.ToUInt16(objectData, 74);
                option = objectData[76];
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 80), out left, out top, ParentPageEntity.Width);
                ParentPageEntity.FontDrawer.DrawText(left, top, ">>", bitmap, 0, option, index2,
                    FontDrawer.en_TextAlignment.None, -1, false);

                width = BitConverter.ToUInt16(objectData, 90);
                height = BitConverter.ToUInt16(objectData, 92);
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 94), out left, out top, ParentPageEntity.Width);
                index2 = objectData[98];
                if (ActiveElementOperands == en_ActiveElementOperands.Disable) index2 = ParentPageEntity.DisableModeColorAsIndex;
                // When there is no full window before the current index, "<<" is greyed and
                // stepSize drops to the current index. This keeps the history read start (current
                // index minus at most stepSize) at zero or above.
                if ((currentIndexInResultsBuffer - stepSize) <= 0)
                {
                    index2 = ParentPageEntity.DisableModeColorAsIndex;
                    stepSize = currentIndexInResultsBuffer;
                }

                DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, (DrawingUtils.en_GradientPivotColors)index2,
                    DrawingUtils.en_ButtonState.Unpressed, bitmap);
                textIndex = BitConverter.ToUInt16(objectData, 102);
                option = objectData[104];
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 108), out left, out top, ParentPageEntity.Width);
                ParentPageEntity.FontDrawer.DrawText(left, top, "<<", bitmap, textIndex, option,
                    index2, FontDrawer.en_TextAlignment.None, -1, false);
            }
            else
            {
                // Without history mode the stop/run label takes the "<<" label's position and font
                // option bytes (108 and 104). It shows "Stop" when the stop/run state holds and
                // "Run" otherwise.
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 108), out left, out top, ParentPageEntity.Width);
                option = objectData[104];
                ParentPageEntity.FontDrawer.DrawText(left, top, stopRunButtonExists ? "Stop" : "Run", bitmap, 0,
                    option, styleIndex, FontDrawer.en_TextAlignment.None, -1, false);
            }

            // The newest-sample timestamp goes at the display position stored at offset 186.
            long timeStampToDisplay = timeStampInSec;
            int timeStampDisplayRow = BitConverter.ToInt32(objectData, 186);
            option = objectData[38];
            DrawingUtils.GetPositionFromDisplayAddress(timeStampDisplayRow, out left, out top, ParentPageEntity.Width);

            // Timestamps below this floor are raised to it before conversion, so the date shown
            // never falls under it.
            if (timeStampToDisplay < 3281904000)
                timeStampToDisplay = 3281904000;

            // Seconds are counted forward from 1900-01-01. TimeSpan(0,0,s) takes an int, so the
            // total is added in chunks of at most Int32.MaxValue: 3281904000 is added as
            // 2147483647 and then 1134420353.
            var date = new DateTime(1900, 1, 1);
            while (timeStampToDisplay > 0)
            {
                int secToAdd = (int)Math.Min(Int32.MaxValue, timeStampToDisplay);
                timeStampToDisplay -= secToAdd;
                date = date + new TimeSpan(0, 0, secToAdd);
            }
            // Padding the year to four digits and taking characters 2-3 gives two digits, so 2015
            // becomes "15". The other fields are padded to two digits.
            string timeYear = date.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            string timeMonth = date.Month.ToString().PadLeft(2, '0');
            string timeDay = date.Day.ToString().PadLeft(2, '0');
            string timeHours = date.Hour.ToString().PadLeft(2, '0');
            string timeMinutes = date.Minute.ToString().PadLeft(2, '0');
            string timeSeconds = date.Second.ToString().PadLeft(2, '0');
            // Format byte 194: 6 gives day/month/year and 7 gives month/day/year, each with the
            // time on a second line. Any other value leaves str as the empty string it started
            // with, and that empty string is passed to DrawText.
            Int32 timeStampCvDimension = objectData[194];
            switch (timeStampCvDimension)
            {
                case 6:
                    str = timeDay + "/" + timeMonth + "/" + timeYear + "\r\n" +
                        timeHours + ":" + timeMinutes + ":" + timeSeconds;
                    break;
                case 7:
                    str = timeMonth + "/" + timeDay + "/" + timeYear + "\r\n" +
                        timeHours + ":" + timeMinutes + ":" + timeSeconds;
                    break;
            }
            ParentPageEntity.FontDrawer.DrawText(left, top, str, bitmap, 0, option,
                styleIndex, FontDrawer.en_TextAlignment.None, -1, false);

            // The start timestamp is the newest time minus (samples - 1) sampling intervals. For
            // example, an interval of 10 tenths and stepSize 100 give 99 seconds earlier.
            int startTimeStampDisplayRow = BitConverter.ToInt32(objectData, 174);
            option = objectData[38];
            DrawingUtils.GetPositionFromDisplayAddress(startTimeStampDisplayRow, out left, out top, ParentPageEntity.Width);
            Int64 cycleBeginTimeStampInSec = 0;
            // Below a full window there are two sub-cases: fewer than total samples uses stepSize,
            // and an index equal to the total uses total - 1. An index above the total leaves 0,
            // which the floor below then raises.
            if (currentIndexInResultsBuffer < stepSize)
            {
                if (currentIndexInResultsBuffer < totalNumberOfSamples)
                    cycleBeginTimeStampInSec = timeStampInSec -
                        (long)Math.Round((float)samplingIntervalInTenthOfSec * 0.1 * (float)(stepSize - 1));
                else if (currentIndexInResultsBuffer <= totalNumberOfSamples)
                    cycleBeginTimeStampInSec = timeStampInSec -
                        (long)Math.Round((float)samplingIntervalInTenthOfSec * 0.1 * (float)(totalNumberOfSamples - 1));
            }
            else
                cycleBeginTimeStampInSec = timeStampInSec -
                    (long)Math.Round((float)samplingIntervalInTenthOfSec * 0.1 * (float)(stepSize - 1));

            // Same floor and conversion as the newest timestamp, applied to the window start.
            if (cycleBeginTimeStampInSec < 3281904000)
                cycleBeginTimeStampInSec = 3281904000;

            date = new DateTime(1900, 1, 1);
            while (cycleBeginTimeStampInSec > 0)
            {
                int secToAdd = (int)Math.Min(Int32.MaxValue, cycleBeginTimeStampInSec);
                cycleBeginTimeStampInSec -= secToAdd;
                date = date + new TimeSpan(0, 0, secToAdd);
            }
            timeYear = date.Year.ToString().PadLeft(4, '0').Substring(2, 2);
            timeMonth = date.Month.ToString().PadLeft(2, '0');
            timeDay = date.Day.ToString().PadLeft(2, '0');
            timeHours = date.Hour.ToString().PadLeft(2, '0');
            timeMinutes = date.Minute.ToString().PadLeft(2, '0');
            timeSeconds = date.Second.ToString().PadLeft(2, '0');

            switch (timeStampCvDimension)
            {
                case 6:
                    str = timeDay + "/" + timeMonth + "/" + timeYear + "\r\n" +
                        timeHours + ":" + timeMinutes + ":" + timeSeconds;
                    break;
                case 7:
                    str = timeMonth + "/" + timeDay + "/" + timeYear + "\r\n" +
                        timeHours + ":" + timeMinutes + ":" + timeSeconds;
                    break;
            }
            ParentPageEntity.FontDrawer.DrawText(left, top, str, bitmap, 0, option, styleIndex,
                FontDrawer.en_TextAlignment.None, -1, false);

            // Two more buttons, "M" from offsets 118-140 and "G" from offsets 144-166, use their
            // own gradient color and take the disable color only when the element is disabled.
            width = BitConverter.ToUInt16(objectData, 118);
            height = BitConverter.ToUInt16(objectData, 120);
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 122), out left, out top, ParentPageEntity.Width);
            index2 = objectData[126];
            if (ActiveElementOperands == en_ActiveElementOperands.Disable) index2 = ParentPageEntity.DisableModeColorAsIndex;

            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                (DrawingUtils.en_GradientPivotColors)index2, DrawingUtils.en_ButtonState.Unpressed, bitmap);
            textIndex = BitConverter.ToUInt16(objectData, 130);
            option = objectData[132];
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 136), out left, out top, ParentPageEntity.Width);
            ParentPageEntity.FontDrawer.DrawText(left, top, "M", bitmap, textIndex, option, index2,
                FontDrawer.en_TextAlignment.None, -1, false);

            width = BitConverter.ToUInt16(objectData, 144);
            height = BitConverter.ToUInt16(objectData, 146);
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 148), out left, out top, ParentPageEntity.Width);
            index2 = objectData[152];
            if (ActiveElementOperands == en_ActiveElementOperands.Disable) index2 = ParentPageEntity.DisableModeColorAsIndex;

            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                (DrawingUtils.en_GradientPivotColors)index2, DrawingUtils.en_ButtonState.Unpressed, bitmap);
            textIndex = BitConverter.ToUInt16(objectData, 156);
            option = objectData[158];
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 162), out left, out top, ParentPageEntity.Width);
            ParentPageEntity.FontDrawer.DrawText(left, top, "G", bitmap, textIndex, option, index2,
                FontDrawer.en_TextAlignment.None, -1, false);

            // Scale labels use the selected curve's decimal count (record offset 1) and color
            // (record offset 10). The maximum goes at the position from offset 200 and the minimum
            // at the position from offset 212.
            int operandLength = objectData[223 + selectedCurveIndex * 54];
            option = objectData[232 + selectedCurveIndex * 54];
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 200), out left, out top, ParentPageEntity.Width);
            Array.Copy(objectData, 234 + selectedCurveIndex * 54, readAddressStructure, 0, readAddressStructure.Length);
            Int16 resultA;
            // When the copied operand structure's first byte is 37, the maximum is read live
            // through GetOperandStructValue; otherwise the maximum from the status reply is used.
            if (readAddressStructure[0] == 37)
                resultA = Convert.ToInt16(Utils.GetOperandStructValue(readAddressStructure, ParentPageEntity.Plc).Values[0]);
            else
                resultA = maximumValues[selectedCurveIndex];
            str = Math.Abs((int)resultA).ToString();
            // The value is shown as fixed point with operandLength decimals. For example, 1234
            // with 2 decimals becomes "12.34". The value 5 with 2 decimals is padded to "05", has
            // an empty integer part, and becomes "0.05". The sign is added after.
            str = str.PadLeft(operandLength, '0');
            string leftTruncatedString = str.Substring(0, str.Length - operandLength);
            if (leftTruncatedString == "")
                leftTruncatedString = "0";
            if (operandLength > 0)
                leftTruncatedString += ".";
            leftTruncatedString += str.Substring(str.Length - operandLength, operandLength);
            str = leftTruncatedString;
            if (resultA >= 0)
                str = "+" + str;
            else
                str = "-" + str;
            str = str.PadLeft(5, '\u0001');
            ParentPageEntity.FontDrawer.DrawText(left, top, str, bitmap, 0, option, styleIndex,
                FontDrawer.en_TextAlignment.None, -1, false);

            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 212), out left, out top, ParentPageEntity.Width);
            Array.Copy(objectData, 244 + selectedCurveIndex * 54, readAddressStructure, 0, readAddressStructure.Length);
            short resultB;
            // Same rule as the maximum label, with the structure at record offset 22 and the reply
            // minimum as fallback.
            if (readAddressStructure[0] == 37)
                resultB = Convert.ToInt16(Utils.GetOperandStructValue(readAddressStructure, ParentPageEntity.Plc).Values[0]);
            else
                resultB = minimumValues[selectedCurveIndex];
            // Formatted with the same fixed-point, sign and padding steps as the maximum above.
            str = Math.Abs((int)resultB).ToString();
            str = str.PadLeft(operandLength, '0');
            leftTruncatedString = str.Substring(0, str.Length - operandLength);
            if (leftTruncatedString == "")
                leftTruncatedString = "0";
            if (operandLength > 0)
                leftTruncatedString += ".";
            leftTruncatedString += str.Substring(str.Length - operandLength, operandLength);
            str = leftTruncatedString;
            if (resultB >= 0)
                str = "+" + str;
            else
                str = "-" + str;
            str = str.PadLeft(5, '\u0001');
            ParentPageEntity.FontDrawer.DrawText(left, top, str, bitmap, 0, option, styleIndex,
                FontDrawer.en_TextAlignment.None, -1, false);

            // The caption position comes from offset 54, shifted right by the selected curve's
            // byte at record offset 53. Record offset 32 chooses the caption source.
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(objectData, 54), out left, out top, ParentPageEntity.Width);
            left += objectData[275 + selectedCurveIndex * 54];
            Int32 textDimention = objectData[254 + selectedCurveIndex * 54];

            int textOffset;
            switch (textDimention)
            {
                // Source 0: 18 inline bytes from record offset 34, cut at the first NUL and drawn
                // with font 0, without centering.
                case 0:
                    byte[] textBytes = new byte[18];
                    Array.Copy(objectData, 256 + selectedCurveIndex * 54, textBytes, 0, textBytes.Length);
                    str = FontDrawer.GetStringFromBytes(textBytes);
                    if (str.IndexOf('\0') >= 0) str = str.Substring(0, str.IndexOf('\0'));
                    ParentPageEntity.FontDrawer.DrawText(left, top, str, bitmap, 0, option,
                        styleIndex, FontDrawer.en_TextAlignment.None, -1, false);
                    break;
                case 1:
                    // Source 1: record offsets 34-35 hold a storage-string index that is read from
                    // the PLC. The text is cut to 18 characters and centered over the chart: width
                    // 200 and text length 80 give an offset of 60.
                    Utils.ReadStorageStringParamsFromPlc(
                        BitConverter.ToUInt16(objectData, 256 + selectedCurveIndex * 54),
                        out str, out textIndex, ParentPageEntity.Plc);
                    if (str.Length > 18) str = str.Substring(0, 18);
                    textOffset = (chartWidth - ParentPageEntity.FontDrawer.CalculateLineLength(str, textIndex)) / 2;
                    ParentPageEntity.FontDrawer.DrawText(left + textOffset, top, str, bitmap,
                        textIndex, option, styleIndex, FontDrawer.en_TextAlignment.None, -1, false);
                    break;
                case 2:
                    // Source 2: the storage-string index is read from the PLC through the operand
                    // structure at record offset 36, then treated as in source 1. Any other source
                    // value draws no caption.
                    Array.Copy(objectData, 258 + selectedCurveIndex * 54, readAddressStructure, 0, readAddressStructure.Length);
                    Utils.ReadStorageStringParamsFromPlc(
                        Convert.ToInt16(Utils.GetOperandStructValue(readAddressStructure, ParentPageEntity.Plc).Values[0]),
                        out str, out textIndex, ParentPageEntity.Plc);
                    if (str.Length > 18) str = str.Substring(0, 18);
                    textOffset = (chartWidth - ParentPageEntity.FontDrawer.CalculateLineLength(str, textIndex)) / 2;
                    ParentPageEntity.FontDrawer.DrawText(left + textOffset, top, str, bitmap,
                        textIndex, option, styleIndex, FontDrawer.en_TextAlignment.None, -1, false);
                    break;
            }

            // Curve state is created once per element GUID inside the trend's table, with
            // FifoOutIndex -1 meaning nothing has been read yet. Later draws reuse the same entry,
            // which is how sample history survives between calls.
            if (!ParentPageEntity.TrendsData[tableIndex].TrendHmiDataList.ContainsKey(HmiElementGuid))
            {
                var trendHmiData = new TrendHmiData { FifoOutIndex = -1, Guid = HmiElementGuid };
                trendHmiData.ResetCurveData(numOfOperands, stepSize);
                ParentPageEntity.TrendsData[tableIndex].TrendHmiDataList.Add(HmiElementGuid, trendHmiData);
            }
            var data = ParentPageEntity.TrendsData[tableIndex].TrendHmiDataList[HmiElementGuid];

            // Colors and scale limits are refreshed on every draw. The minimum comes from record
            // offset 22 and the maximum from offset 12, read live when the structure's first byte
            // is 37 and otherwise taken from the status reply.
            for (var index = 0; index < numOfOperands; index++)
            {
                data.SetColor(index, objectData[232 + index * 54]);
                Int16 value;
                Array.Copy(objectData, 244 + index * 54, readAddressStructure, 0, readAddressStructure.Length);
                if (readAddressStructure[0] == 37)
                    value = Convert.ToInt16(Utils.GetOperandStructValue(readAddressStructure, ParentPageEntity.Plc).Values[0]);
                else
                {
                    Utils.GetOperandStructValue(readAddressStructure, ParentPageEntity.Plc);
                    value = minimumValues[index];
                }
                data.SetMinimum(index, value);

                Array.Copy(objectData, 234 + index * 54, readAddressStructure, 0, readAddressStructure.Length);
                if (readAddressStructure[0] == 37)
                    value = Convert.ToInt16(Utils.GetOperandStructValue(readAddressStructure, ParentPageEntity.Plc).Values[0]);
                else
                {
                    Utils.GetOperandStructValue(readAddressStructure, ParentPageEntity.Plc);
                    value = maximumValues[index];
                }
                data.SetMaximum(index, value);
            }

            // A curve is drawn when its record flag at offset 2 is zero, or when reply bit
            // (address byte - 1) is zero.
            for (var index = 0; index < numOfOperands; index++)
            {
                int address1 = objectData[222 + index * 54];
                if (objectData[224 + index * 54] == 0 ||
                    bits[address1 - 1] == 0)
                    data.SetDraw(index, true);
                else data.SetDraw(index, false);
            }

            // When the stop/run state was on in the previous draw and is off now, outside history
            // mode, the stored curves are soft-reset to the full window.
            if (!stopRunButtonExists && data.StopOnPreviousCycle && !historyButtonExists)
                data.SoftResetCurvesData(chartWidthInSamples);

            // Live mode reads from each operand's ring buffer at BufferAddresses, two bytes per
            // Int16 sample. There are three cases: the index is below a full window and below the
            // total, the index is below a full window and equals the total, or the index is at
            // least a full window.
            var operandsToRead = new List<Utils.MultiReadStruct>();
            if (!historyButtonExists)
            {
                if (currentIndexInResultsBuffer < stepSize)
                {
                    if (currentIndexInResultsBuffer < totalNumberOfSamples)
                    {
                        // Coming back from history mode discards the history samples and restarts
                        // as a first fill.
                        if (data.HistoryOnPreviousCycle)
                        {
                            data.FifoOutIndex = -1;
                            data.SoftResetCurvesData(chartWidthInSamples);
                            data.HistoryOnPreviousCycle = false;
                        }
                        // Only samples written since the last draw are fetched: FifoOutIndex 40
                        // and current index 45 give 5. The count is capped at stepSize, and a
                        // first fill takes the whole window.
                        int samplesToRead = currentIndexInResultsBuffer - data.FifoOutIndex;
                        if (samplesToRead > stepSize) samplesToRead = stepSize;
                        if (data.FifoOutIndex == -1) samplesToRead = chartWidthInSamples;

                        if (samplesToRead > 0)
                        {
                            // After the first fill, new samples lie just before the current index
                            // and are read in one contiguous block.
                            if (data.FifoOutIndex > -1)
                            {
                                operandsToRead.Clear();
                                for (var index = 0; index < numOfOperands; index++)
                                {
                                    var operand = new Utils.MultiReadStruct();
                                    operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                                     (currentIndexInResultsBuffer - samplesToRead) * 2;
                                    operand.Length = (UInt16)(samplesToRead * 2);
                                    operandsToRead.Add(operand);
                                }
                            }
                            else
                            {
                                // A first fill with the index below the window wraps around the
                                // buffer end. The tail is read first, then the head. With 500
                                // history samples, current index 30 and 100 to read, it reads
                                // samples 430-499 (140 bytes) and then 0-29.
                                operandsToRead.Clear();
                                for (var index = 0; index < numOfOperands; index++)
                                {
                                    var operand = new Utils.MultiReadStruct();
                                    operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                                     (ParentPageEntity.TrendsData[tableIndex].NumberOfHistorySamples -
                                                         (samplesToRead - currentIndexInResultsBuffer)) * 2;
                                    operand.Length = (UInt16)((samplesToRead - currentIndexInResultsBuffer) * 2);
                                    operandsToRead.Add(operand);
                                    operand = new Utils.MultiReadStruct();
                                    operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index];
                                    operand.Length = (UInt16)(currentIndexInResultsBuffer * 2);
                                    operandsToRead.Add(operand);
                                }
                            }
                            // Results are concatenated in list order, so for a wrapped read the
                            // older tail samples come before the head samples, and the operands
                            // stay in order.
                            Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            var singleSamplesBuffer = new List<byte>();
                            foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                                singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);
                            if (stepSize < chartWidthInSamples)
                                data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, true);
                            else
                                data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, false);
                        }
                        else if (samplesToRead < 0)
                        {
                            // A negative count means the index is now behind FifoOutIndex, so the
                            // whole window is reread across the wrap. stepSize 100 and current
                            // index 20 read from sample 420 for 80 samples, then 20 from 0. A
                            // count of zero reads nothing and keeps the stored curve.
                            operandsToRead.Clear();
                            for (var index = 0; index < numOfOperands; index++)
                            {
                                var operand = new Utils.MultiReadStruct();
                                operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                                 (ParentPageEntity.TrendsData[tableIndex].NumberOfHistorySamples -
                                                     (stepSize - currentIndexInResultsBuffer)) * 2;
                                operand.Length = (UInt16)((stepSize - currentIndexInResultsBuffer) * 2);
                                operandsToRead.Add(operand);
                                operand = new Utils.MultiReadStruct();
                                operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index];
                                operand.Length = (UInt16)(currentIndexInResultsBuffer * 2);
                                operandsToRead.Add(operand);
                            }
                            Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            var singleSamplesBuffer = new List<byte>();
                            foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                                singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);
                            if (stepSize < chartWidthInSamples)
                                data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, true);
                            else
                                data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, false);
                        }
                    }
                    else if (currentIndexInResultsBuffer <= totalNumberOfSamples)
                    {
                        // Here the index equals the total and is below a full window. The window
                        // shrinks to the samples written so far, for example 60 instead of 100, so
                        // every read starts at zero or above.
                        stepSize = currentIndexInResultsBuffer;
                        if (data.HistoryOnPreviousCycle)
                        {
                            data.FifoOutIndex = -1;
                            data.SoftResetCurvesData(chartWidthInSamples);
                            data.HistoryOnPreviousCycle = false;
                        }
                        int samplesToRead = currentIndexInResultsBuffer - data.FifoOutIndex;
                        if (samplesToRead > stepSize) samplesToRead = stepSize;
                        if (data.FifoOutIndex == -1) samplesToRead = stepSize;

                        if (samplesToRead > 0)
                        {
                            operandsToRead.Clear();
                            for (var index = 0; index < numOfOperands; index++)
                            {
                                var operand = new Utils.MultiReadStruct();
                                operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                                 (currentIndexInResultsBuffer - samplesToRead) * 2;
                                operand.Length = (UInt16)(samplesToRead * 2);
                                operandsToRead.Add(operand);
                            }
                            Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            var singleSamplesBuffer = new List<byte>();
                            foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                                singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);
                            if (stepSize < chartWidthInSamples && stepSize < totalNumberOfSamples)
                                data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, true);
                            else
                                data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, false);
                        }
                        else if (samplesToRead < 0)
                        {
                            operandsToRead.Clear();
                            for (var index = 0; index < numOfOperands; index++)
                            {
                                var operand = new Utils.MultiReadStruct();
                                // A backward move of the index rereads the shrunken window from
                                // its start, which is sample 0 because stepSize now equals the
                                // index.
                                operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                                 (currentIndexInResultsBuffer - stepSize) * 2;
                                operand.Length = (UInt16)(stepSize * 2);
                                operandsToRead.Add(operand);
                            }
                            Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                            var singleSamplesBuffer = new List<byte>();
                            foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                                singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);
                            if (stepSize < chartWidthInSamples && stepSize < totalNumberOfSamples)
                                data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, true);
                            else
                                data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, false);
                        }
                    }
                }
                else
                {
                    // At least a full window precedes the current index, so every read in this
                    // branch is contiguous and ends at the index.
                    if (data.HistoryOnPreviousCycle)
                    {
                        data.FifoOutIndex = -1;
                        data.SoftResetCurvesData(chartWidthInSamples);
                        data.HistoryOnPreviousCycle = false;
                    }
                    int samplesToRead = currentIndexInResultsBuffer - data.FifoOutIndex;
                    if (samplesToRead > stepSize) samplesToRead = stepSize;
                    if (data.FifoOutIndex == -1) samplesToRead = chartWidthInSamples;

                    if (samplesToRead > 0)
                    {
                        operandsToRead.Clear();
                        for (var index = 0; index < numOfOperands; index++)
                        {
                            var operand = new Utils.MultiReadStruct();
                            operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                             (currentIndexInResultsBuffer - samplesToRead) * 2;
                            operand.Length = (UInt16)(samplesToRead * 2);
                            operandsToRead.Add(operand);
                        }
                        Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var singleSamplesBuffer = new List<byte>();
                        foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                            singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);
                        if (stepSize < chartWidthInSamples)
                            data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, true);
                        else
                            data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, false);
                    }
                    else if (samplesToRead < 0)
                    {
                        operandsToRead.Clear();
                        for (var index = 0; index < numOfOperands; index++)
                        {
                            var operand = new Utils.MultiReadStruct();
                            operand.Address = ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                             (currentIndexInResultsBuffer - stepSize) * 2;
                            operand.Length = (UInt16)(stepSize * 2);
                            operandsToRead.Add(operand);
                        }
                        Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var singleSamplesBuffer = new List<byte>();
                        foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                            singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);
                        if (stepSize < chartWidthInSamples)
                            data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, true);
                        else
                            data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, false);
                    }
                }
                // Recording the index just consumed makes the next draw fetch only samples written
                // after it.
                data.FifoOutIndex = currentIndexInResultsBuffer;
            }
            else
            {
                // Entering history mode clears the live curves once. The flag then blocks repeated
                // resets until live mode returns.
                if (!data.HistoryOnPreviousCycle)
                {
                    data.FifoOutIndex = -1;
                    data.SoftResetCurvesData(chartWidthInSamples);
                    data.HistoryOnPreviousCycle = true;
                }
                // Nothing is read while fewer than stepSize samples precede the index, but
                // FifoOutIndex is still updated below.
                if (currentIndexInResultsBuffer >= stepSize)
                {
                    int samplesToRead = currentIndexInResultsBuffer - data.FifoOutIndex;
                    if (samplesToRead > stepSize) samplesToRead = stepSize;

                    if (samplesToRead > 0)
                    {
                        operandsToRead.Clear();
                        for (var index = 0; index < numOfOperands; index++)
                        {
                            var operand = new Utils.MultiReadStruct();
                            // Each operand's offset inside the trend buffer area (BufferAddresses
                            // minus TrendsBufferAddress) is rebased onto TrendsHistoryAddress. For
                            // example, a buffer at 1200, a buffer area at 1000 and a history area
                            // at 5000 give 5200 plus the sample offset.
                            operand.Address = ParentPageEntity.TrendsHistoryAddress + ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                             (currentIndexInResultsBuffer - samplesToRead) * 2 - ParentPageEntity.TrendsBufferAddress;
                            operand.Length = (UInt16)(samplesToRead * 2);
                            operandsToRead.Add(operand);
                        }

                        Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var singleSamplesBuffer = new List<byte>();

                        foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                            singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);

                        if (stepSize < chartWidthInSamples)
                            data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, true);
                        else
                            data.SetCurveData(singleSamplesBuffer.ToArray(), samplesToRead, false);
                    }
                    else if (samplesToRead < 0)
                    {
                        operandsToRead.Clear();
                        for (var index = 0; index < numOfOperands; index++)
                        {
                            var operand = new Utils.MultiReadStruct();
                            operand.Address = ParentPageEntity.TrendsHistoryAddress + ParentPageEntity.TrendsData[tableIndex].BufferAddresses[index] +
                                             (currentIndexInResultsBuffer - stepSize) * 2 - ParentPageEntity.TrendsBufferAddress;
                            operand.Length = (UInt16)(stepSize * 2);
                            operandsToRead.Add(operand);
                        }

                        Utils.MultiMemoryRead(ref operandsToRead, ParentPageEntity.PlcBufferSize, ParentPageEntity.Plc);
                        var singleSamplesBuffer = new List<byte>();

                        foreach (Utils.MultiReadStruct dataReceived in operandsToRead)
                            singleSamplesBuffer.AddRange(dataReceived.ResultBuffer);

                        if (stepSize < chartWidthInSamples)
                            data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, true);
                        else
                            data.SetCurveData(singleSamplesBuffer.ToArray(), stepSize, false);
                    }
                }
                data.FifoOutIndex = currentIndexInResultsBuffer;
            }

            //Draw curves
            drawCurves(tableIndex, chartOrigin.X, chartOrigin.Y - backgroundHeight, backgroundWidth, backgroundHeight, drawLinesBetweenPoints,
                objectData[195], bitmap);
            // Saved after the fetch so the next draw can detect the stop-to-run change checked
            // before the reads.
            data.StopOnPreviousCycle = stopRunButtonExists;

            // Horizontal lines use the color byte at offset 48 and are drawn after the curves, so
            // they lie on top of them.
            option = objectData[48];
            if (remakePlcProgramButtonExists)
            {
                //Draw horizontal grid lines
                distance = backgroundHeight / (double)numHorizontalMajorGridLines;
                // The loop runs from 0 through the count inclusive, so it also draws the baseline
                // and the top edge. Height 100 with 4 divisions gives lines at Y, Y-25, Y-50, Y-75
                // and Y-100.
                for (var index = 0; index <= numHorizontalMajorGridLines; index++)
                {
                    DrawingUtils.DrawLine(chartOrigin.X, (int)Math.Round(chartOrigin.Y - index * distance), chartOrigin.X + backgroundWidth,
                        (int)Math.Round(chartOrigin.Y - index * distance), option, 1, bitmap);
                }
            }
        }

        /// <summary>
        /// Plots every visible curve onto a separate width-by-height bitmap and copies it onto the
        /// target at (left, top). The caller passes the chart's top-left corner. The stored entry
        /// must already exist under this GUID, or the dictionary lookup throws.
        /// </summary>
        private void drawCurves(int trendIndex, int left, int top, int width, int height, bool drawLinesBetweenPoints, int distanceBetweenPoints, Bitmap bitmap)
        {
            var curvesBitmap = new Bitmap(width, height);

            TrendHmiData dataForHmi = ParentPageEntity.TrendsData[trendIndex].TrendHmiDataList[HmiElementGuid];

            // -32768 marks "no previous point": prevY is reset to it for each curve, so the first
            // sample never draws a connecting line.
            int prevX = 0, prevY = 0, prevC = 0;
            for (var operandIndex = 0; operandIndex < dataForHmi.GetNumOfCurves(); operandIndex++)
            {
                if (dataForHmi.GetDraw(operandIndex))
                {
                    int curveColor = dataForHmi.GetColor(operandIndex);
                    prevX = 0;
                    prevY = -32768;
                    short minimum = dataForHmi.GetMinimum(operandIndex);
                    short maximum = dataForHmi.GetMaximum(operandIndex);

                    for (var sampleIndex = 0; sampleIndex < dataForHmi.GetNumOfSamplesInCurve(operandIndex); sampleIndex++)
                    {
                        int currentC = dataForHmi.GetCurveData(operandIndex, sampleIndex);
                        if (!drawLinesBetweenPoints)
                        {
                            // Pixel mode skips the sample when maximum equals minimum, since the
                            // scale would divide by zero.
                            if (maximum == minimum)
                                continue;
                            Point pixelToDraw = default(Point);
                            pixelToDraw.X = distanceBetweenPoints * sampleIndex;
                            // Multiplying before dividing keeps integer precision. With height
                            // 100, minimum 0 and maximum 1000, a value of 250 maps to row 74 and
                            // the minimum maps to row 99, the bottom row.
                            pixelToDraw.Y = height - height * (currentC - minimum) / (maximum - minimum) - 1;
                            // Column 0 is moved to column 1, which keeps the first sample off the
                            // bitmap's left edge.
                            if (pixelToDraw.X == 0) pixelToDraw.X = 1;
                            DrawingUtils.DrawPixel(pixelToDraw, curveColor, curvesBitmap);
                        }
                        else
                        {
                            Point pointA = default(Point);
                            Point pointB = default(Point);
                            pointA.X = prevX; pointA.Y = prevY;
                            pointB.X = distanceBetweenPoints * sampleIndex;
                            // With a zero range, the sample is marked -32768, so no line touches
                            // it; pointB.Y then stays 0. A real sample value of -32768 also
                            // produces a gap.
                            if (maximum != minimum)
                                pointB.Y = height - height * (currentC - minimum) / (maximum - minimum) - 1;
                            else
                                currentC = -32768;
                            if (pointB.X == 0) pointB.X = 1;
                            prevX = pointB.X;
                            prevY = pointB.Y;
                            // A segment is drawn only when both the previous and current samples
                            // are valid and a previous point exists in this curve.
                            if (prevC != -32768 && currentC != -32768 && pointA.Y != -32768)
                                DrawingUtils.DrawLine(pointA, pointB, curveColor, 1, curvesBitmap);
                            prevC = currentC;
                        }
                    }
                }
            }

            // The curves bitmap is drawn onto the target at the chart's top-left corner, and both
            // the Graphics object and the temporary bitmap are disposed afterwards.
            Graphics g = Graphics.FromImage(bitmap);
            g.DrawImage(curvesBitmap, left, top);
            curvesBitmap.Dispose();
            g.Dispose();
        }
    }
}
