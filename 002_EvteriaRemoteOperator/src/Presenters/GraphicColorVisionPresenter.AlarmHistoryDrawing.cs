/*
 * Paints the alarm history detail panel for one record on the remote display. The panel is 320
 * pixels wide, placed at the offsets (DisplayWidth-320)/2 and (DisplayHeight-240)/2, and built
 * from the top down as a header strip, a group strip, an alarm strip and a block of timestamp
 * rows. Each label string and its font index are read from the PLC through
 * Utils.ReadStorageStringParamsFromPlc, using string IDs held in m_AlarmsDluStruct.tADS. Numbers,
 * names and timestamps come from the AlarmHistoryRecord passed in. Each element is laid out as a
 * rectangle and handed to Drawer as a box, and its text is centred in that rectangle by
 * m_FontDrawer, then drawn as a SimpleTextEntity. Timestamps are 8-byte arrays split into a 4-byte
 * time half and a 4-byte date half, and durations are taken from calcTimeDiff against the ON
 * stamp.
 */
using System;
using System.Drawing;
using System.Threading;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Presenters
{
	partial class GraphicColorVisionPresenter : Presenter
	{
		/// <summary>
		/// Draws one AlarmHistoryRecord in a single pass and recomputes every position from
		/// RemotePLC.DisplayWidth and DisplayHeight on each call, so the panel follows the current
		/// display size. The record's byDateTimeON, OFF, ACK and RST arrays must each hold at least
		/// 8 bytes: Array.Copy of 4 bytes from offset 4 and BitConverter.ToInt64 at offset 0 both
		/// throw on shorter arrays.
		/// </summary>
		void drawAlarmHistoryDisplay(Utils.AlarmHistoryRecord dataToDisplay)
		{
			// Base text row height in pixels. Text rectangles are 23 + 1 = 24 high, and it also
			// sets the vertical step between history rows.
			int TEXT_PIXEL_HEIGHT = 23;
			// _width is set once in the group strip (320) and reused unchanged later as the width
			// of the history block's background.
			int _left, _top, _width, _height, fontIndex;
			string _text;
			Rectangle ALARM_HISTORY_DETAILS_RECTANGLE;
			Rectangle TEXT_RECTANGLE;
			// Scratch buffers reused for every timestamp. convIME_ar receives bytes 0-3 (the time
			// half) and convDATE_ar receives bytes 4-7 (the date half). Each conversion reads them
			// right after they are filled, before the next copy overwrites them.
			byte[]    convIME_ar   = new byte[4];
			byte[]    convDATE_ar  = new byte[4];
			FlatRectangleEntity flatRectangle;
			GradientRectangleEntity gradientRect;
			SimpleTextEntity simpleText;

			#region Set Panel location in middle of the screen
			// Only the 38-pixel-high header strip uses this rectangle; later strips recompute the
			// same origin inline. Example: on an 800x480 display the origin is ((800-320)/2,
			// (480-240)/2) = (240, 120).
			ALARM_HISTORY_DETAILS_RECTANGLE  = new Rectangle((RemotePLC.DisplayWidth - 320) / 2,     (RemotePLC.DisplayHeight - 240) / 2,  320, 38);
			#endregion Set Panel location in middle of the screen

			#region Draw Alarm History Details Panel
			// Background of the header strip: an unpressed skin-frame gradient 320 wide and 38
			// high. It is sent to Drawer before every other header element, which are then placed
			// over it.
			gradientRect                      = new GradientRectangleEntity();
			gradientRect.Left                 = ALARM_HISTORY_DETAILS_RECTANGLE.Left;
			gradientRect.Top                  = ALARM_HISTORY_DETAILS_RECTANGLE.Top;
			gradientRect.Width                = ALARM_HISTORY_DETAILS_RECTANGLE.Width;
			gradientRect.Height               = ALARM_HISTORY_DETAILS_RECTANGLE.Height;
			gradientRect.ButtonState          = DrawingUtils.en_ButtonState.Unpressed;
			gradientRect.GradientPivotColors  = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			#endregion Draw Alarm History Details Panel

			#region Draw Alarm History Header bar and Close Button
			//--Header Bar--//
			gradientRect                      = new GradientRectangleEntity();
			// Pressed box framing the priority text. The priority text is later centred in a
			// rectangle at the same corner that is 41 wide instead of 46, so the text sits
			// slightly left of this box's centre.
			gradientRect.Left                 = ALARM_HISTORY_DETAILS_RECTANGLE.Left + 55;
			gradientRect.Top                  = ALARM_HISTORY_DETAILS_RECTANGLE.Top  + 4;
			gradientRect.Width                = 46;
			gradientRect.Height               = 30;
			gradientRect.ButtonState          = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors  = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			#region Draw alarm priority group
			int priorityStrID;
			// Maps the record's priority byte to the PLC string ID of its label. Any byte outside
			// the four enum cases yields -1.
			switch ((en_Priority)dataToDisplay.byPriority)
			{
				case en_Priority.Low   : priorityStrID = m_AlarmsDluStruct.tADS.iPriorityLowStrID;   break;
				case en_Priority.Medium: priorityStrID = m_AlarmsDluStruct.tADS.iPriorityMedStrID;   break;
				case en_Priority.High  : priorityStrID = m_AlarmsDluStruct.tADS.iPriorityHiStrID;    break;
				case en_Priority.Emergency :  priorityStrID = m_AlarmsDluStruct.tADS.iPriorityCriStrID; break;
				default: priorityStrID = -1; break;
			}
			// With the -1 sentinel the priority text is skipped, but the empty pressed box above
			// has already been drawn.
			if (priorityStrID != -1)
			{
				// Same origin as ALARM_HISTORY_DETAILS_RECTANGLE, written out again from the
				// display size.
				TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 55, (RemotePLC.DisplayHeight - 240) / 2 + 4, 41, 30);
				// The out parameters overwrite both _text and fontIndex, so the preceding ""
				// assignment has no effect on what is drawn.
				_text = ""; Utils.ReadStorageStringParamsFromPlc(priorityStrID, out _text, out fontIndex, Plc);
				// The returned rectangle's X and Y are used as the drawing origin that centres
				// _text, in the given font, inside TEXT_RECTANGLE.
				Rectangle textPos = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
				simpleText = new SimpleTextEntity(textPos.X, textPos.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
				Drawer.Draw(simpleText);
			}
			#endregion Draw alarm priority group

			#region Draw SS alarm third display priority
			// Label rectangle at +5,+0 spanning the full 38-pixel header height, to the left of
			// the priority box that begins at +55.
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 5, (RemotePLC.DisplayHeight - 240) / 2 + 0, 51, 38);
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out _text, out fontIndex, Plc);
			Rectangle textPos1 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos1.X, textPos1.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			#endregion Draw SS alarm third display priority

			#region Draw alarm history details title
			// Title area between the priority box (ending at +101) and the ESC button (starting at
			// +254). A flat box with colour index 0 is drawn first, then the title text is centred
			// on it.
			TEXT_RECTANGLE    = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 105, (RemotePLC.DisplayHeight - 240) / 2 + 4, 145, 30);
			flatRectangle     = new FlatRectangleEntity();
			flatRectangle.Left           = TEXT_RECTANGLE.Left;
			flatRectangle.Top            = TEXT_RECTANGLE.Top;
			flatRectangle.Width          = TEXT_RECTANGLE.Width;
			flatRectangle.Height         = TEXT_RECTANGLE.Height;
			flatRectangle.FlatColorIndex = 0;
			Drawer.Draw(flatRectangle);
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTitleStrID, out _text, out fontIndex, Plc);
			Rectangle textPos2 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			// The title text passes 0 as the seventh constructor argument where the other texts
			// pass 103.
			simpleText = new SimpleTextEntity(textPos2.X, textPos2.Y, _text, m_FontDrawer, fontIndex, 6, 0, -1, false);
			Drawer.Draw(simpleText);
			#endregion Draw alarm history details title

			#region Draw Close ("ESC") button
			// Yellow unpressed box from +254 to +316 holding the iSSEsc string. Its text passes 0
			// and 99 where the other texts pass 6 and 103.
			TEXT_RECTANGLE                              = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 254, (RemotePLC.DisplayHeight - 240) / 2 + 4, 62, 30);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Unpressed;
			Drawer.Draw(gradientRect);
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSEsc, out _text, out fontIndex, Plc);
			Rectangle textPos3 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos3.X, textPos3.Y, _text, m_FontDrawer, fontIndex, 0, 99, -1, false);
			Drawer.Draw(simpleText);
			#endregion Draw Close ("ESC") button
			//--/Header Bar--//
			#endregion Draw Alarm History Header bar and Close Button

			//--Alarm Monitor Group Name--//
			_left   = (RemotePLC.DisplayWidth  - 320) / 2;
			// Group strip, starting 40 below the panel origin, which is 2 pixels under the 38-high
			// header. Its height is (origin+72) - (origin+40) + 1 = 33.
			_top    = (RemotePLC.DisplayHeight - 240) / 2 + 40;
			_width  = 320;
			_height = ((RemotePLC.DisplayHeight - 240) / 2 + 72) - _top + 1;
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = _left;
			gradientRect.Top                 = _top;
			gradientRect.Width               = _width;
			gradientRect.Height              = _height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Unpressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// Three-column layout shared by the group and alarm strips: a label at +2 (47 wide), a
			// pressed number box at +50 (33 wide), and a pressed name box at +88 (227 wide, ending
			// at +315). All three are 24 high and start 4 below the strip top.
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 2,  _top + 4, 47, TEXT_PIXEL_HEIGHT + 1);
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup, out _text, out fontIndex, Plc);
			Rectangle textPos4 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos4.X, textPos4.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			// Keeps Top and Height from the label rectangle so the three columns line up on one
			// row.
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 50, TEXT_RECTANGLE.Top, 33, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// Group number zero-padded to two digits, for example 7 gives "07". Font index 1 is
			// fixed here instead of being read from the PLC.
			_text = dataToDisplay.byGroupID.ToString().PadLeft(2, '0'); fontIndex = 1;
			Rectangle textPos5 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos5.X, textPos5.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, TEXT_RECTANGLE.Top, 227, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// The group name uses the record's own string ID rather than a tADS field, so it
			// changes with each record. Its font also comes from the PLC.
			Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGrpNameStrID, out _text, out fontIndex, Plc);
			Rectangle textPos6 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos6.X, textPos6.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			//--/Alarm Monitor Group Name--//

			//--Alarm Group Name--//
			_top    = TEXT_RECTANGLE.Bottom + 5;
			_height = TEXT_PIXEL_HEIGHT + 8 + 1;
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = (RemotePLC.DisplayWidth - 320) / 2;
			gradientRect.Top                 = _top;
			gradientRect.Width               = 320;
			gradientRect.Height              = _height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Unpressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 2, _top + 4, 47, TEXT_PIXEL_HEIGHT + 1);
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out _text, out fontIndex, Plc);
			Rectangle textPos7 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			// Overrides the centred X so the label is left-aligned at +5, while the vertically
			// centred Y is kept.
			textPos7.X = (RemotePLC.DisplayWidth - 320) / 2 + 5;
			simpleText = new SimpleTextEntity(textPos7.X, textPos7.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 50, TEXT_RECTANGLE.Top, 33, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// Alarm ID zero-padded to three digits, for example 42 gives "042", drawn with the
			// fixed font index 1.
			_text = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0'); fontIndex = 1;
			Rectangle textPos8 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos8.X, textPos8.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, TEXT_RECTANGLE.Top, 227, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// Alarm name read through the record's iAlarmNameStrID, centred in the 227-wide name
			// box.
			Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmNameStrID, out _text, out fontIndex, Plc);
			Rectangle textPos9 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos9.X, textPos9.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			//--/Alarm Group Name--//

			//--Alarm History Rows--//
			_top    = TEXT_RECTANGLE.Bottom + 7;
			_height = ((RemotePLC.DisplayHeight - 240) / 2 + 208) - _top + 1;
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = (RemotePLC.DisplayWidth  - 320) / 2;
			gradientRect.Top                 = _top;
			// _width still holds 320 from the group strip.
			gradientRect.Width               = _width;
			gradientRect.Height              = _height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Unpressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// First row. The label column is 85 wide at the panel's left edge, the value box is at
			// +88 (119 wide) and the duration column is at +208 (107 wide). In this row the third
			// column holds only the duration heading, with no box.
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2,      _top + 4, 85, TEXT_PIXEL_HEIGHT + 1);
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTrgRiseStrID, out _text, out fontIndex, Plc);
			Rectangle textPos10 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			// Left-aligns the row label at +4 while keeping the centred Y. The same override is
			// applied to each row label below.
			textPos10.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
			simpleText = new SimpleTextEntity(textPos10.X, textPos10.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, TEXT_RECTANGLE.Y, 119, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// Splits the ON stamp into bytes 0-3 as the time and bytes 4-7 as the date. The text
			// is the DD_MM_YY date, two spaces, then the HH_MM time.
			Array.Copy(dataToDisplay.byDateTimeON, 0, convIME_ar, 0, convIME_ar.Length);
			Array.Copy(dataToDisplay.byDateTimeON, 4, convDATE_ar, 0, convDATE_ar.Length);
			_text = convertDateByteArrayToString(convDATE_ar, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM); 
			// fontIndex still holds the value returned for this row's label, so the timestamp is
			// drawn in the label's font. The same holds for the OFF, ACK and RST rows.
			Rectangle textPos11 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText                       = new SimpleTextEntity(textPos11.X, textPos11.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, TEXT_RECTANGLE.Y, 107, TEXT_RECTANGLE.Height);
			// Duration column heading. No box is drawn behind it, and no duration is shown for the
			// ON row.
			Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispDurationStrID, out _text, out fontIndex, Plc);
			Rectangle textPos12 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText = new SimpleTextEntity(textPos12.X, textPos12.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			// Moves _top down by 23+3 = 26, and this row's rectangles start 2 below _top instead
			// of 4. The first row's text sits at origin+112 and this one at origin+108+26+2 =
			// origin+136, directly under the first row's 24-pixel rectangle.
			_top += TEXT_PIXEL_HEIGHT + 3;
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2,      _top + 2, 85, TEXT_PIXEL_HEIGHT + 1);
			// Second row: the fall label, the OFF stamp in the value box, and the time from ON to
			// OFF in the duration box.
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTrgFallStrID, out _text, out fontIndex, Plc);
			Rectangle textPos13 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			textPos13.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
			simpleText = new SimpleTextEntity(textPos13.X, textPos13.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, TEXT_RECTANGLE.Y, 119, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// The OFF stamp reuses the scratch buffers; the ON values they held were already
			// converted into the first row's text.
			Array.Copy(dataToDisplay.byDateTimeOFF, 0, convIME_ar, 0, convIME_ar.Length);
			Array.Copy(dataToDisplay.byDateTimeOFF, 4, convDATE_ar, 0, convDATE_ar.Length);
			_text = convertDateByteArrayToString(convDATE_ar, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM);
			Rectangle textPos14 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText                       = new SimpleTextEntity(textPos14.X, textPos14.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, TEXT_RECTANGLE.Y, 107, TEXT_RECTANGLE.Height);
			// Pressed duration box, drawn whether or not a duration is later written into it.
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// An OFF stamp whose 8 bytes are all zero (Int64 value 0) leaves the duration box
			// empty. Otherwise calcTimeDiff(OFF, ON) returns an 8-byte difference, which is split
			// into time and date halves like a stamp.
			if (BitConverter.ToInt64(dataToDisplay.byDateTimeOFF, 0) != 0)
			{
				byte[] dateTimeDiff     = new byte[8];
				dateTimeDiff = calcTimeDiff(dataToDisplay.byDateTimeOFF, dataToDisplay.byDateTimeON);
				Array.Copy(dateTimeDiff, 0, convIME_ar, 0, convIME_ar.Length);
				Array.Copy(dateTimeDiff, 4, convDATE_ar, 0, convDATE_ar.Length);
				_text = convertDateByteArrayToString(convDATE_ar, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM);
				// When the first two bytes of the difference's date half are both zero, the date
				// is dropped and only the time half is shown in HH_MM_SS, so short durations
				// include seconds.
				if (dateTimeDiff[4] == 0 && dateTimeDiff[5] == 0)
				{
					Array.Copy(dateTimeDiff, 0, convIME_ar, 0, convIME_ar.Length);
					_text = convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM_SS);
				}
				Rectangle textPos15 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
				simpleText = new SimpleTextEntity(textPos15.X, textPos15.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
				Drawer.Draw(simpleText);
			}
			// The third and fourth rows step by 23 only, without the extra 3, and each again
			// starts 2 below _top.
			_top += TEXT_PIXEL_HEIGHT;
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2,      _top + 2, 85, TEXT_PIXEL_HEIGHT + 1);
			// Acknowledge row: the ACK stamp goes in the value box and the ACK minus ON difference
			// in the duration box.
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispAckTimeStrID, out _text, out fontIndex, Plc);
			Rectangle textPos16 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			textPos16.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
			simpleText = new SimpleTextEntity(textPos16.X, textPos16.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, TEXT_RECTANGLE.Y, 119, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// The ACK stamp is formatted and drawn even when it is zero; only the duration depends
			// on the zero check below.
			Array.Copy(dataToDisplay.byDateTimeACK, 0, convIME_ar, 0, convIME_ar.Length);
			Array.Copy(dataToDisplay.byDateTimeACK, 4, convDATE_ar, 0, convDATE_ar.Length);
			_text = convertDateByteArrayToString(convDATE_ar, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM);
			Rectangle textPos17 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText                       = new SimpleTextEntity(textPos17.X, textPos17.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, TEXT_RECTANGLE.Y, 107, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// A zero ACK stamp leaves the duration box empty. Otherwise the shortening rule is the
			// same as in the OFF row.
			if (BitConverter.ToInt64(dataToDisplay.byDateTimeACK, 0) != 0)
			{
				byte[] dateTimeDiff     = new byte[8];
				dateTimeDiff = calcTimeDiff(dataToDisplay.byDateTimeACK, dataToDisplay.byDateTimeON);
				Array.Copy(dateTimeDiff, 0, convIME_ar, 0, convIME_ar.Length);
				Array.Copy(dateTimeDiff, 4, convDATE_ar, 0, convDATE_ar.Length);
				_text = convertDateByteArrayToString(convDATE_ar, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM);
				if (dateTimeDiff[4] == 0 && dateTimeDiff[5] == 0)
				{
					Array.Copy(dateTimeDiff, 0, convIME_ar, 0, convIME_ar.Length);
					_text = convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM_SS);
				}
				Rectangle textPos18 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
				simpleText = new SimpleTextEntity(textPos18.X, textPos18.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
				Drawer.Draw(simpleText);
			}
			// Reset row, laid out like the acknowledge row with RST in place of ACK.
			_top += TEXT_PIXEL_HEIGHT;
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2,      _top + 2, 85, TEXT_PIXEL_HEIGHT + 1);
			_text = ""; Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispRstTimeStrID, out _text, out fontIndex, Plc);
			Rectangle textPos19 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			textPos19.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
			simpleText = new SimpleTextEntity(textPos19.X, textPos19.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 88, TEXT_RECTANGLE.Y, 119, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// The RST stamp is split into the same time and date halves and shown in DD_MM_YY and
			// HH_MM, even when zero.
			Array.Copy(dataToDisplay.byDateTimeRST, 0, convIME_ar, 0, convIME_ar.Length);
			Array.Copy(dataToDisplay.byDateTimeRST, 4, convDATE_ar, 0, convDATE_ar.Length);
			_text = convertDateByteArrayToString(convDATE_ar, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM);
			Rectangle textPos20 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
			simpleText                       = new SimpleTextEntity(textPos20.X, textPos20.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(simpleText);
			TEXT_RECTANGLE = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 208, TEXT_RECTANGLE.Y, 107, TEXT_RECTANGLE.Height);
			gradientRect                     = new GradientRectangleEntity();
			gradientRect.Left                = TEXT_RECTANGLE.Left;
			gradientRect.Top                 = TEXT_RECTANGLE.Top;
			gradientRect.Width               = TEXT_RECTANGLE.Width;
			gradientRect.Height              = TEXT_RECTANGLE.Height;
			gradientRect.ButtonState         = DrawingUtils.en_ButtonState.Pressed;
			gradientRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			Drawer.Draw(gradientRect);
			// Duration from ON to RST, shown only when the RST stamp is not all zero. The split
			// and the HH_MM_SS shortening match the OFF and ACK rows.
			if (BitConverter.ToInt64(dataToDisplay.byDateTimeRST, 0) != 0)
			{
				byte[] dateTimeDiff     = new byte[8];
				dateTimeDiff = calcTimeDiff(dataToDisplay.byDateTimeRST, dataToDisplay.byDateTimeON);
				Array.Copy(dateTimeDiff, 0, convIME_ar, 0, convIME_ar.Length);
				Array.Copy(dateTimeDiff, 4, convDATE_ar, 0, convDATE_ar.Length);
				_text = convertDateByteArrayToString(convDATE_ar, en_DateFormat.DD_MM_YY) + "  " + convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM);
				if (dateTimeDiff[4] == 0 && dateTimeDiff[5] == 0)
				{
					Array.Copy(dateTimeDiff, 0, convIME_ar, 0, convIME_ar.Length);
					_text = convertTimeByteArrayToString(convIME_ar, en_TimeFormat.HH_MM_SS);
				}
				Rectangle textPos21 = m_FontDrawer.CalculateTextPosition(TEXT_RECTANGLE, FontDrawer.en_TextAlignment.MiddleCenter, _text, fontIndex);
				simpleText = new SimpleTextEntity(textPos21.X, textPos21.Y, _text, m_FontDrawer, fontIndex, 6, 103, -1, false);
				Drawer.Draw(simpleText);
			}
			//--/Alarm History Rows--//
		}
	}
}
