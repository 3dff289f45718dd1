/*
 * Renders the alarm-group screens of the remote PLC display by building rectangle, text and bitmap
 * entities and passing each one to Drawer.Draw in turn. There are two layouts. The first places
 * everything inside a 320×240 panel centred on RemotePLC.DisplayWidth and DisplayHeight. The V2
 * methods use fixed pixel coordinates and skin bitmaps from m_ImageDrawer. Every caption is looked
 * up by a storage-string ID from m_AlarmsDluStruct.tADS through
 * Utils.ReadStorageStringParamsFromPlc, which returns both the text and the font index used to
 * measure and draw it. The row methods take recordStart by ref and advance it, so successive calls
 * stack group rows downward, and drawConditionalAlarmScreenElements fills the bottom button bar
 * from a PLC flag byte.
 */
using System;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;

namespace Evteria.RemoteOperator.Presenters
{
	internal partial class GraphicColorVisionPresenter : Presenter
	{
        #region private

        #region drawing
        
        #region alarm group screen drawing
        /// <summary>
        /// Creates all necessary PlcEntities for displaying Alarm List Screen and loads
        /// it into cache
        /// </summary>
        private void drawGroupsListDisplayStaticElements()
		{
			// The panel origin is ((DisplayWidth-320)/2, (DisplayHeight-240)/2), and every element
			// of the first layout adds a fixed offset to it. For example, an 800×480 display gives
			// an origin of (240, 120), so this background covers x 240..559 and y 120..359.
			FlatRectangleEntity FlatRect = new FlatRectangleEntity();
			FlatRect.Left = (RemotePLC.DisplayWidth - 320) / 2;
			FlatRect.Top = (RemotePLC.DisplayHeight - 240) / 2;
			FlatRect.Width = 320;
			FlatRect.Height = 240;
			FlatRect.FlatColorIndex = 104;
			Drawer.Draw(FlatRect);
			// The header strip is 38 pixels high across the top of the panel. The column-title row
			// below starts at offset +38, so this height and that offset have to change together.
			GradientRectangleEntity GradRect = new GradientRectangleEntity();
			GradRect.Left = (RemotePLC.DisplayWidth - 320) / 2;
			GradRect.Top = (RemotePLC.DisplayHeight - 240) / 2;
			GradRect.Width = 320;
			GradRect.Height = 38;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
			Drawer.Draw(GradRect);
			//screen title
			FlatRect = new FlatRectangleEntity();
			// The title box starts 4 pixels in and is 246 wide, so it ends at +250. That leaves
			// +254..+315 for the ESC button drawn next, with the same 4-pixel margin on the right.
			FlatRect.Left = (RemotePLC.DisplayWidth - 320) / 2 + 4;
			FlatRect.Top = (RemotePLC.DisplayHeight - 240) / 2 + 4;
			FlatRect.Width = 246;
			FlatRect.Height = 30;
			FlatRect.FlatColorIndex = 0;
			Drawer.Draw(FlatRect);
			// This copies the title box geometry so that CalculateTextPosition can centre the
			// caption inside it. It must stay equal to FlatRect above, or the text drifts off its
			// background.
			System.Drawing.Rectangle RectEntRect = new System.Drawing.Rectangle();
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 4;
			RectEntRect.Y = (RemotePLC.DisplayHeight - 240) / 2 + 4;
			RectEntRect.Width = 246;
			RectEntRect.Height = 30;
			// DisplayText and fontIndex are out parameters, so ReadStorageStringParamsFromPlc
			// always overwrites these initial values. The font index it returns is what the
			// measurement and the text entity both use.
			short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayTitle;
			string DisplayText = "";
			int fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			// Only X and Y of the returned rectangle are used. They place the text's top-left
			// corner so that the string appears centred in RectEntRect.
			System.Drawing.Rectangle txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			DisplayEntity TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 0, -1, false);
			Drawer.Draw(TextEnt);
			//ESC
			GradRect = new GradientRectangleEntity();
			// The ESC button starts at +254 and is 62 wide, so its right edge is at +315. That
			// keeps a 4-pixel gap to the panel edge at +320.
			GradRect.Left = (RemotePLC.DisplayWidth - 320) / 2 + 254;
			GradRect.Top = (RemotePLC.DisplayHeight - 240) / 2 + 4;
			GradRect.Width = 62;
			GradRect.Height = 30;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
			Drawer.Draw(GradRect);
			RectEntRect = new System.Drawing.Rectangle();
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 254;
			RectEntRect.Y = (RemotePLC.DisplayHeight - 240) / 2 + 4;
			RectEntRect.Width = 62;
			RectEntRect.Height = 30;
			StrTextID = m_AlarmsDluStruct.tADS.iSSEsc;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			// The ESC caption is centred in the same box as the yellow gradient above. Its colour
			// arguments differ from the title's.
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 0, 99, -1, false);
			Drawer.Draw(TextEnt);
			//titles background
			GradRect = new GradientRectangleEntity();
			// The column-title strip spans the full panel width from +38 to +67. It sits directly
			// under the 38-pixel header.
			GradRect.Left = (RemotePLC.DisplayWidth - 320) / 2;
			GradRect.Top = (RemotePLC.DisplayHeight - 240) / 2 + 38;
			GradRect.Width = 320;
			GradRect.Height = 30;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
			Drawer.Draw(GradRect);
			//titles texts
			//ID
			RectEntRect = new System.Drawing.Rectangle();
			// This one 320-wide box is shared by the ID, Res and Count captions. Each is centred
			// in it to get a Y value, and its X is then replaced by a fixed column start.
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2;
			RectEntRect.Y = (RemotePLC.DisplayHeight - 240) / 2 + 38;
			RectEntRect.Width = 320;
			RectEntRect.Height = 30;
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayID;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			// This overrides the centred X with the ID column start at +15. Only the vertical
			// centring from CalculateTextPosition survives.
			txtRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 15;
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			//Res
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRes;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			txtRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 45;
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			//count
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayCount;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			txtRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 82;
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			//group name
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayGroupName;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			// The group-name caption gets its own box from +120 to +280 and 34 pixels high. It is
			// centred both horizontally and vertically over the name column rather than pinned to
			// a left edge.
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 120;
			RectEntRect.Y = (RemotePLC.DisplayHeight - 240) / 2 + 38;
			RectEntRect.Width = 161;
			RectEntRect.Height = 34;
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			//details
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayDetails;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			txtRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 266;
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			//refresh button
			GradRect = new GradientRectangleEntity();
			// The refresh button sits at the bottom-left of the panel. Its top at +209 plus a
			// height of 31 reaches +240, the panel's bottom edge, and it spans +0..+75.
			GradRect.Left = (RemotePLC.DisplayWidth - 320) / 2;
			GradRect.Top = (RemotePLC.DisplayHeight - 240) / 2 + 209;
			GradRect.Width = 76;
			GradRect.Height = 31;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
			Drawer.Draw(GradRect);
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			// The text box is reset to match the refresh button exactly, so the caption is centred
			// over the button before the shift below.
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2;
			RectEntRect.Y = (RemotePLC.DisplayHeight - 240) / 2 + 209;
			RectEntRect.Width = 76;
			RectEntRect.Height = 31;
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			// Shifting the centred text 15 pixels right leaves room for the icon drawn at +3 on
			// the left of the same button.
			txtRect.X += 15;
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			// The icon is fetched by a numeric system-image ID. When it comes back null, the
			// button keeps only its caption.
			System.Drawing.Bitmap FinalImageBitmap = m_ImageDrawer.GetSystemImage(1141083806);
			if (FinalImageBitmap != null)
			{
				// The entity takes its size from the bitmap itself, so the icon is drawn unscaled
				// at (+3, +214).
				ImageEntity ImageEnt = new ImageEntity();
				ImageEnt.Left = (RemotePLC.DisplayWidth - 320) / 2 + 3;
				ImageEnt.Top = (RemotePLC.DisplayHeight - 240) / 2 + 214;
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Height = FinalImageBitmap.Height;
				ImageEnt.Width = FinalImageBitmap.Width;
				Drawer.Draw(ImageEnt);
				ImageEnt.Dispose();
			}
		}
		/// <summary>
		/// Creates all necessary PlcEntities for displaying Alarm List Screen and loads
		/// it into cache
		/// </summary>
		private void drawGroupsListDisplayStaticElementsV2()
		{
			//try to load background image
			System.Drawing.Bitmap FinalImageBitmap = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmInGroupBackground);
			// These are assigned before every use further down, either by direct assignment or as
			// out arguments.
			string DisplayText;
			int fontIndex;
			SimpleTextEntity TextEnt;
			// A skin background image, when present, is drawn at the screen origin at its own
			// size. Otherwise a display-sized bitmap is generated in code.
			if (FinalImageBitmap != null)
			{
               
				ImageEntity ImageEnt = new ImageEntity();
				ImageEnt.Left = 0;
				ImageEnt.Top = 0;
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Height = FinalImageBitmap.Height;
				ImageEnt.Width = FinalImageBitmap.Width;
				Drawer.Draw(ImageEnt);
				ImageEnt.Dispose();
			}
			else
			{//fallback to in code
                // The parameter block is 14 bytes (4*3+2) and all zero except bytes 10..13. Those
                // hold -1 in host byte order, copied from BitConverter. DrawImage renders into a
                // new bitmap that is the size of the display.
                byte[] initializer = BitConverter.GetBytes(-1);
				byte[] NeededParams = new byte[4 * 3 + 2];
				Array.Copy(initializer, 0, NeededParams, 10, 4);
				FinalImageBitmap = new System.Drawing.Bitmap(RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
				m_ImageDrawer.DrawImage(NeededParams, FinalImageBitmap, -1, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
				// In this branch the entity is sized to the display rather than read from the
				// bitmap, which is the same size here.
				ImageEntity ImageEnt = new ImageEntity();
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Left = 0;
				ImageEnt.Top = 0;
				ImageEnt.Width = RemotePLC.DisplayWidth;
				ImageEnt.Height = RemotePLC.DisplayHeight;
				Drawer.Draw(ImageEnt);
			}

			//ESC button
			FinalImageBitmap = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmEscButton);
			if (FinalImageBitmap != null)
			{

				ImageEntity ImageEnt = new ImageEntity();
				ImageEnt.Left = 680;
				ImageEnt.Top = 5;
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Height = FinalImageBitmap.Height;
				ImageEnt.Width = FinalImageBitmap.Width;
				Drawer.Draw(ImageEnt);
				ImageEnt.Dispose();
			}
			//border
			FinalImageBitmap = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmYellowBar);
			if (FinalImageBitmap != null)
			{
				ImageEntity ImageEnt = new ImageEntity();
				ImageEnt.Left = 230;
				ImageEnt.Top = 0;
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Height = FinalImageBitmap.Height;
				ImageEnt.Width = FinalImageBitmap.Width;
				Drawer.Draw(ImageEnt);
				ImageEnt.Dispose();
			}
			//headers
			//title
			short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayTitle;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			TextEnt = new SimpleTextEntity(300, 15, DisplayText, m_FontDrawer, fontIndex, 255, 0, -1, true);
			Drawer.Draw(TextEnt);
			//esc
			StrTextID = m_AlarmsDluStruct.tADS.iSSEsc;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			// The ESC caption at (720, 15) is meant to fall inside the ESC button image drawn at
			// (680, 5).
			TextEnt = new SimpleTextEntity(720, 15, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);			
			//ID
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayID;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			TextEnt = new SimpleTextEntity(50, 60, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);
			//count
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayCount;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			TextEnt = new SimpleTextEntity(500, 60, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);
			//group name
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayGroupName;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			TextEnt = new SimpleTextEntity(200, 60, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);
			//details
			StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayDetails;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			TextEnt = new SimpleTextEntity(580, 60, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);			
		}
		/// <summary>
		/// Draws a single row with alarm group info
		/// </summary>
		/// <param name="recordStart">Starting point for drawing current group record</param>
		/// <param name="groupRecord">Alarm group info</param>
		private void drawSingleGroupRecord(ref int recordStart, Utils.AlarmGroupRecord groupRecord)
		{
			// Each row is 35 pixels tall, with 24-pixel bars inset 5 pixels from its top.
			// recordStart advances by exactly recordHeight at the end of the method.
			int recordHeight = 35;//height of whole record area
			int buttonHeight = 24;//button height inside that area
			System.Drawing.Rectangle RectEntRect;
			string DisplayText = "";
			int fontIndex = 0;
			//record background
			GradientRectangleEntity GradRect = new GradientRectangleEntity();
			// The row background is drawn one pixel taller than recordHeight. Because the next row
			// starts recordHeight lower, adjacent backgrounds share one line.
			GradRect.Left = (RemotePLC.DisplayWidth - 320) / 2;
			GradRect.Top = recordStart;
			GradRect.Width = 320;
			GradRect.Height = recordHeight + 1;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
			Drawer.Draw(GradRect);
			//ID bar
			GradRect = new GradientRectangleEntity();
			// The ID bar covers +5..+38 of the panel, and its rectangle is reused below to centre
			// the ID number.
			GradRect.Left = (RemotePLC.DisplayWidth - 320) / 2 + 5;
			GradRect.Top = recordStart + 5;
			GradRect.Width = 34;
			GradRect.Height = buttonHeight;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Pressed;
			Drawer.Draw(GradRect);

			// The ID text is centred in the ID bar itself; fontIndex is still 0 here because no
			// storage string has been read yet in this method.
			RectEntRect = new System.Drawing.Rectangle();
			RectEntRect.X = GradRect.Left;
			RectEntRect.Y = GradRect.Top;
			RectEntRect.Width=GradRect.Width;
			RectEntRect.Height=GradRect.Height;
			// byID is shown with at least two digits: 7 becomes "07", while 123 stays "123".
			DisplayText = groupRecord.byID.ToString().PadLeft(2,'0');
			System.Drawing.Rectangle txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			SimpleTextEntity TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			//reset bar
			RectEntRect = new System.Drawing.Rectangle();
			// The reset bar covers +40..+78. It is drawn pressed whenever byRstBtn is non-zero and
			// unpressed when it is zero.
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 40;
			RectEntRect.Y = recordStart + 5;
			RectEntRect.Width = 39;
			RectEntRect.Height = buttonHeight;
			GradRect = new GradientRectangleEntity();
			GradRect.Left = RectEntRect.Left;
			GradRect.Top = RectEntRect.Top;
			GradRect.Width = RectEntRect.Width;
			GradRect.Height = RectEntRect.Height;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton;
			if (groupRecord.byRstBtn != 0)
				GradRect.ButtonState = DrawingUtils.en_ButtonState.Pressed;
			else
				GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
			Drawer.Draw(GradRect);
			// The reset caption is the same storage string for every row. It is read again on each
			// call, and the font index it returns replaces fontIndex.
			short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 104, -1, false);
			Drawer.Draw(TextEnt);
			//Times bar
			RectEntRect = new System.Drawing.Rectangle();
			// The count bar covers +80..+120 and is always drawn pressed, like the ID bar.
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 80;
			RectEntRect.Y = recordStart + 5;
			RectEntRect.Width = 41;
			RectEntRect.Height = buttonHeight;
			GradRect = new GradientRectangleEntity();
			GradRect.Left = RectEntRect.Left;
			GradRect.Top = RectEntRect.Top;
			GradRect.Width = RectEntRect.Width;
			GradRect.Height = RectEntRect.Height;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Pressed;
			Drawer.Draw(GradRect);
			
			// The count reuses fontIndex from the reset label lookup above, so it is measured
			// and drawn in that label's font group.
			DisplayText = groupRecord.iCount.ToString();
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			//gr name bar
			RectEntRect = new System.Drawing.Rectangle();
			// The name bar covers +120..+278. The state icon is placed right after it at +282.
			RectEntRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 120;
			RectEntRect.Y = recordStart + 5;
			RectEntRect.Width = 159;
			RectEntRect.Height = buttonHeight;
			GradRect = new GradientRectangleEntity();
			GradRect.Left = RectEntRect.Left;
			GradRect.Top = RectEntRect.Top;
			GradRect.Width = RectEntRect.Width;
			GradRect.Height = RectEntRect.Height;
			GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame;
			GradRect.ButtonState = DrawingUtils.en_ButtonState.Pressed;
			Drawer.Draw(GradRect);
			// Unlike the fixed captions, the group name comes from the row's own storage-string
			// ID, iStrID, so each group can carry its own text and font.
			StrTextID = groupRecord.iStrID;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect, FontDrawer.en_TextAlignment.MiddleCenter, DisplayText, fontIndex);
			// The centred X is replaced with +126, so names are left-aligned 6 pixels inside the
			// bar while the centred Y is kept.
			txtRect.X = (RemotePLC.DisplayWidth - 320) / 2 + 126;
			TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 103, -1, false);
			Drawer.Draw(TextEnt);
			System.Drawing.Bitmap FinalImageBitmap;
			// The icon is chosen only by whether byIsCritic is non-zero, between two fixed
			// system-image IDs. A null result leaves the space empty.
			if (groupRecord.byIsCritic != 0)
				FinalImageBitmap = m_ImageDrawer.GetSystemImage(-314660852);
			else
				FinalImageBitmap = m_ImageDrawer.GetSystemImage(1517961004);
			if (FinalImageBitmap != null)
			{
				ImageEntity ImageEnt = new ImageEntity();
				ImageEnt.Left = (RemotePLC.DisplayWidth - 320) / 2 + 282;
				ImageEnt.Top = recordStart + 5;
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Height = FinalImageBitmap.Height;
				ImageEnt.Width = FinalImageBitmap.Width;
				Drawer.Draw(ImageEnt);
				ImageEnt.Dispose();
			}
			// This moves the cursor to the next row. For example, a row drawn at recordStart 150
			// leaves it at 185 for the next call.
			recordStart = recordStart + recordHeight;
		}
		/// <summary>
		/// Draws a single row with alarm group info
		/// </summary>
		/// <param name="recordStart">Starting point for drawing current group record</param>
		/// <param name="groupRecord">Alarm group info</param>
		private void drawSingleGroupRecordV2(ref int recordStart, Utils.AlarmGroupRecord groupRecord)
		{
			// V2 rows are spaced 32 pixels apart. Captions are drawn at recordStart, while button
			// images start 5 pixels higher so that the captions sit inside them.
			int recordHeight = 32;//height of whole record area
			string DisplayText = "";
			int fontIndex = 0;
			//ID
			DisplayText = groupRecord.byID.ToString().PadLeft(2, '0');
			SimpleTextEntity TextEnt = new SimpleTextEntity(60, recordStart, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);
			//reset button
			System.Drawing.Bitmap FinalImageBitmap = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmResetButton);
			if (FinalImageBitmap != null)
			{
				ImageEntity ImageEnt = new ImageEntity();
				// The reset button image is placed at x 680, and its caption follows at x 710 so
				// that it lands on the image.
				ImageEnt.Left = 680;
				ImageEnt.Top = recordStart - 5;
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Height = FinalImageBitmap.Height;
				ImageEnt.Width = FinalImageBitmap.Width;
				Drawer.Draw(ImageEnt);
				ImageEnt.Dispose();
			}
			// The reset caption's font index stays in fontIndex after this call and is reused for
			// the count below.
			short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			TextEnt = new SimpleTextEntity(710, recordStart, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);
			//times
			DisplayText = groupRecord.iCount.ToString();
			// fontIndex is left from the reset label, so the count is drawn in that font.
			TextEnt = new SimpleTextEntity(520, recordStart, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);
			//group name
			StrTextID = groupRecord.iStrID;
			DisplayText = "";
			fontIndex = 0;
			Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
			TextEnt = new SimpleTextEntity(150, recordStart, DisplayText, m_FontDrawer, fontIndex, 6, 96, -1, true);
			Drawer.Draw(TextEnt);
			//details button
			FinalImageBitmap = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmDetailsButton);
			if (FinalImageBitmap != null)
			{
				ImageEntity ImageEnt = new ImageEntity();
				ImageEnt.Left = 580;
				ImageEnt.Top = recordStart - 5;
				ImageEnt.ImageBitmap = FinalImageBitmap;
				ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
				ImageEnt.Height = FinalImageBitmap.Height;
				ImageEnt.Width = FinalImageBitmap.Width;
				Drawer.Draw(ImageEnt);
				ImageEnt.Dispose();
			}
			// This advances the cursor by one row, so a row drawn at 90 leaves recordStart at 122.
			recordStart = recordStart +recordHeight;
		}
		/// <summary>
		/// Draws all conditional screen elements which appear based on data in the dlu
		/// </summary>
		/// <param name="screenData">array containing visibility flags, received from PLC</param>
		/// <param name="screenStatus">A value that identified in advance, which screen is drawn</param>
		private void drawConditionalAlarmScreenElements(byte screenData, en_ScreenStatus screenStatus)
		{
			//convert flags to bool
			//Start=0
			//CurAlmGr=1
			//HisAlmGr=2
			//RefreshBtn=3
			//EscBtn=4
            //SharedEscBtn=5

            ByteBits bits = new ByteBits(screenData);
			bool bCurrentGroupHasAlarm = false;
			string DisplayText = "";
			int fontIndex = 0;
			if (bits[0] != 0)
				bCurrentGroupHasAlarm = true;
			// The middle strip of the bottom bar, +76..+244, gets a button background only when at
			// least one of bits 0–2 is set. With all three clear, nothing is drawn over that area.
			if (bCurrentGroupHasAlarm||(bits[1]!=0)|| (bits[2] != 0))
            {
				GradientRectangleEntity GradRect = new GradientRectangleEntity();
				GradRect.Left = (RemotePLC.DisplayWidth - 320) / 2 + 76;
				GradRect.Top = (RemotePLC.DisplayHeight - 240) / 2 + 209;
				GradRect.Width = 169;
				GradRect.Height = 31;
				GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton;
				GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
				Drawer.Draw(GradRect);
            }
			//Current group shared button. Visible if records exist
			if (bCurrentGroupHasAlarm)
			{
				// The shared-group image is drawn at (+150, +213) with no explicit width or height
				// on the entity.
				System.Drawing.Bitmap FinalImageBitmap = m_ImageDrawer.GetSystemImage(378234250);
				if (FinalImageBitmap != null)
				{
					ImageEntity ImageEnt = new ImageEntity();
					ImageEnt.Left = (RemotePLC.DisplayWidth - 320) / 2 + 150;
					ImageEnt.Top = (RemotePLC.DisplayHeight - 240) / 2 + 213;//no specific size
					ImageEnt.ImageBitmap = FinalImageBitmap;
					ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
					Drawer.Draw(ImageEnt);
					ImageEnt.Dispose();
				}
			}
			//conditional show time travel buttons
			if (bits[1] != 0)//if HistAlmGr == true
			{
				// The rectangle starts with a placeholder width of 1, and the width is then
				// derived from an inclusive right edge. On AlarmsHistory that edge is +160, giving
				// a width of 160-84+1 = 77. On other screens it is +148, giving 65.
				System.Drawing.Rectangle RectEntRect = new System.Drawing.Rectangle(
					(RemotePLC.DisplayWidth - 320) / 2 + 84,
					(RemotePLC.DisplayHeight - 240) / 2 + 213,
					1, 23);
				if(screenStatus==en_ScreenStatus.AlarmsHistory)
                {
					RectEntRect.Width = ((RemotePLC.DisplayWidth - 320) / 2 + 160) - RectEntRect.Left+1;
				}
				else
                {
					RectEntRect.Width = ((RemotePLC.DisplayWidth - 320) / 2 + 148) - RectEntRect.Left+1;
				}
				GradientRectangleEntity GradRect = new GradientRectangleEntity();
				GradRect.Left = RectEntRect.Left;
				GradRect.Top = RectEntRect.Top;
				GradRect.Width = RectEntRect.Width;
				GradRect.Height = RectEntRect.Height;
				GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.GrayNormal;
				GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
				Drawer.Draw(GradRect);

				// fontIndex is an out argument here, so the value from any earlier lookup in this
				// method is replaced.
				short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayBackward;
				DisplayText = "";
				Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
				System.Drawing.Rectangle txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect,
																					  FontDrawer.en_TextAlignment.MiddleCenter,
																					 DisplayText, fontIndex);
				// This uses the shorter SimpleTextEntity overload with two trailing colour
				// arguments, unlike the nine-argument form used elsewhere in this file.
				SimpleTextEntity TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 104,101);
				Drawer.Draw(TextEnt);
			}
			if (bits[2] != 0)//if HistAlmGr == true
			{
				System.Drawing.Rectangle RectEntRect = new System.Drawing.Rectangle();
				// The forward button's left edge depends on the screen: +161 on AlarmsHistory,
				// +172 otherwise. With the inclusive right edge at +236, the width is 76 or 65.
				RectEntRect.X = screenStatus == en_ScreenStatus.AlarmsHistory ? 
								161 + (RemotePLC.DisplayWidth - 320) / 2 : 
								172 + (RemotePLC.DisplayWidth - 320) / 2;
				RectEntRect.Y =  (RemotePLC.DisplayHeight - 240) / 2 + 213;
				RectEntRect.Width = ((RemotePLC.DisplayWidth - 320) / 2 + 236) - RectEntRect.X+1;
				// Inclusive edges +213..+235 give a height of 23, the same as the backward button.
				RectEntRect.Height = ((RemotePLC.DisplayHeight - 240) / 2 + 235) - RectEntRect.Y+1;

				GradientRectangleEntity GradRect = new GradientRectangleEntity();
				GradRect.Left = RectEntRect.Left;
				GradRect.Top = RectEntRect.Top;
				GradRect.Width = RectEntRect.Width;
				GradRect.Height = RectEntRect.Height;
				GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.GrayNormal;
				GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
				Drawer.Draw(GradRect);

				short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayForeward;
				DisplayText = "";
				Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
				System.Drawing.Rectangle txtRect = m_FontDrawer.CalculateTextPosition(RectEntRect,
																					  FontDrawer.en_TextAlignment.MiddleCenter,
																					 DisplayText, fontIndex);
				SimpleTextEntity TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 104, 101);
				Drawer.Draw(TextEnt);
			}
			//end conditional time travel buttons
			System.Drawing.Rectangle Rect = new System.Drawing.Rectangle();
			// The bottom-left slot spans the inclusive corners (+0, +209) to (+75, +239), which
			// gives 76×31. That matches the refresh button in drawGroupsListDisplayStaticElements.
			Rect.X = (RemotePLC.DisplayWidth - 320) / 2;
			Rect.Y = (RemotePLC.DisplayHeight - 240) / 2 + 209;
			Rect.Width = ((RemotePLC.DisplayWidth - 320) / 2 + 75) - Rect.X+1;
			Rect.Height = ((RemotePLC.DisplayHeight - 240) / 2 + 239) - Rect.Y+1;
			// On the group-list and alarm-list screens this slot is a refresh button. On other
			// screens it becomes an acknowledge button, but only when bit 5 is set. Otherwise the
			// slot is left untouched.
			if (screenStatus == en_ScreenStatus.AlarmGroupList || screenStatus == en_ScreenStatus.AlarmsList)
			{
				GradientRectangleEntity GradRect = new GradientRectangleEntity();
				GradRect.Left = Rect.Left;
				GradRect.Top = Rect.Top;
				GradRect.Width = Rect.Width;
				GradRect.Height = Rect.Height;
				GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton;
				GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
				// The refresh button is drawn pressed when bit 3 is set and unpressed when it is
				// clear.
				if (bits[3] != 0)
					GradRect.ButtonState = DrawingUtils.en_ButtonState.Pressed;
				Drawer.Draw(GradRect);

				short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
				DisplayText = "";
				Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
				System.Drawing.Rectangle txtRect = m_FontDrawer.CalculateTextPosition(Rect,
																					  FontDrawer.en_TextAlignment.MiddleCenter,
																					 DisplayText, fontIndex);
				// The caption is moved 15 pixels right of centre to clear the refresh icon drawn
				// at +3, the same layout as the static refresh button.
				txtRect.X += 15;
				SimpleTextEntity TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 104, -1, false);
				Drawer.Draw(TextEnt);

				System.Drawing.Bitmap FinalImageBitmap = m_ImageDrawer.GetSystemImage(1141083806);
				if (FinalImageBitmap != null)
				{
					ImageEntity ImageEnt = new ImageEntity();
					ImageEnt.Left = (RemotePLC.DisplayWidth - 320) / 2 + 3;
					ImageEnt.Top = (RemotePLC.DisplayHeight - 240) / 2 + 214;
					ImageEnt.ImageBitmap = FinalImageBitmap;
					ImageEnt.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
					Drawer.Draw(ImageEnt);
					ImageEnt.Dispose();
				}
			}
			else if (bits[5] != 0)//if we are in current screen
			{
				GradientRectangleEntity GradRect = new GradientRectangleEntity();
				GradRect.Left = Rect.Left;
				GradRect.Top = Rect.Top;
				GradRect.Width = Rect.Width;
				GradRect.Height = Rect.Height;
				GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton;
				GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
				// Here the pressed look follows bit 0, the current-group flag, rather than a
				// dedicated bit.
				if (bCurrentGroupHasAlarm)
					GradRect.ButtonState = DrawingUtils.en_ButtonState.Pressed;
				Drawer.Draw(GradRect);

				// The acknowledge caption comes from iSSAlarmThirdDisplayAck rather than from the
				// first-display strings used for the other buttons.
				short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAck;
				DisplayText = "";
				Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
				System.Drawing.Rectangle txtRect = m_FontDrawer.CalculateTextPosition(Rect,
																					  FontDrawer.en_TextAlignment.MiddleCenter,
																					 DisplayText, fontIndex);
				SimpleTextEntity TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 104, -1, false);
				Drawer.Draw(TextEnt);
			}

			if (bits[4] != 0)//if EscBtn == true
			{
				Rect = new System.Drawing.Rectangle();
				// The bottom-right slot spans the inclusive corners (+244, +209) to (+319, +239),
				// so it is 76×31 and mirrors the bottom-left slot.
				Rect.X = (RemotePLC.DisplayWidth - 320) / 2 + 244;
				Rect.Y = (RemotePLC.DisplayHeight - 240) / 2 + 209;
				Rect.Width = ((RemotePLC.DisplayWidth - 320) / 2 + 319) - Rect.X+1;
				Rect.Height = ((RemotePLC.DisplayHeight - 240) / 2 + 239) - Rect.Y+1;

				// Even with bit 4 set, the button is drawn only on the alarm-details and
				// alarm-list screens. On any other screen this flag draws nothing.
				if (screenStatus == en_ScreenStatus.AlarmDetails||screenStatus== en_ScreenStatus.AlarmsList)
				{
					GradientRectangleEntity GradRect = new GradientRectangleEntity();
					GradRect.Left = Rect.Left;
					GradRect.Top = Rect.Top;
					GradRect.Width = Rect.Width;
					GradRect.Height = Rect.Height;
					GradRect.GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton;
					GradRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
					if (bCurrentGroupHasAlarm)
						GradRect.ButtonState =DrawingUtils.en_ButtonState.Unpressed;
					Drawer.Draw(GradRect);

					// The caption drawn in this slot is the reset storage string, the same one
					// used on each group row's reset button.
					short StrTextID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
					DisplayText = "";
					Utils.ReadStorageStringParamsFromPlc(StrTextID, out DisplayText, out fontIndex, Plc);
					System.Drawing.Rectangle txtRect = m_FontDrawer.CalculateTextPosition(Rect,
																						  FontDrawer.en_TextAlignment.MiddleCenter,
																						 DisplayText, fontIndex);
					SimpleTextEntity TextEnt = new SimpleTextEntity(txtRect.X, txtRect.Y, DisplayText, m_FontDrawer, fontIndex, 6, 104, -1, false);
					Drawer.Draw(TextEnt);
				}
				
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
