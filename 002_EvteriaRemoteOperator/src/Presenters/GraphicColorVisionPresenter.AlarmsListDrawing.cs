/*
 * Draws the alarm screens of the remote operator panel: static frames and column captions, one row
 * per alarm record, and buttons that depend on screen state flags. Two layouts exist side by side.
 * The original methods build a 320-by-240 panel centered on the display from gradient and flat
 * rectangles. The V2 methods place system bitmaps and text at fixed pixel coordinates across the
 * whole display. Each caption is fetched by string ID through
 * Utils.ReadStorageStringParamsFromPlc, wrapped in a text or image entity and passed to
 * Drawer.Draw. The row methods take the row's top coordinate by reference and advance it, so a
 * caller drawing a list reuses one variable for consecutive records.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Evteria.ComDriver;
using Evteria.ComDriver.Enums;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.ImageHandler;

namespace Evteria.RemoteOperator.Presenters
{
    partial class GraphicColorVisionPresenter : Presenter
    {
        /// <summary>
        /// Draws the V2 buttons that depend on the current screen. Bits of screenData decide
        /// whether the scroll arrows and the bottom-right button appear, and screenStatus chooses
        /// between the refresh button on list screens and an acknowledge button elsewhere. Nothing
        /// is cleared first, so these elements are painted over whatever was already drawn.
        /// </summary>
        private void drawConditionalAlarmScreenElementsV2(byte screenData, en_ScreenStatus screenStatus)
        {
            // ByteBits gives access to screenData one bit at a time; this method reads indices 1,
            // 2, 3 and 5 and treats any nonzero value as set.
            ByteBits bbScreenData = new ByteBits(screenData);
            // Reset before every PLC read below, so a caption from one branch never carries into
            // another.
            string sData = "";
            int fontIndex = 0; //не PLC стандарт, для совместимости со старыми DLU приборов когда во многих строках меняются стандарт и цвет шрифта

            ///Кнопка 'вверх' видна когда установлен бит ButtonsState[1]
            if (bbScreenData[1] != 0)
            {
                // GetImageByIndex can return null; in that case the button is skipped rather than
                // replaced with a substitute.
                System.Drawing.Bitmap imgUp = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmUpButton);
                if (imgUp != null)
                {
                    // Both arrows sit on the same strip 40 pixels above the bottom edge, up at x
                    // 350 and down at x 400, each sized to its own bitmap.
                    var ent = new ImageEntity()
                    {
                        Left = 350,
                        Top = RemotePLC.DisplayHeight - 40,
                        ImageBitmap = imgUp,
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                        Height = imgUp.Height,
                        Width = imgUp.Width
                    };
                    // A fresh entity is built and disposed for each button, so no entity outlives
                    // a single Draw call.
                    Drawer.Draw(ent);
                    ent.Dispose();
                }
            }

            ///Кнопка 'вниз' видна когда установлен бит ButtonsState[2]
            if (bbScreenData[2] != 0)
            {
                System.Drawing.Bitmap imgDown = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmDownButton);
                if (imgDown != null)
                {
                    // Same strip as the up arrow, 50 pixels further right.
                    var ent = new ImageEntity()
                    {
                        Left = 400,
                        Top = RemotePLC.DisplayHeight - 40,
                        ImageBitmap = imgDown,
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                        Height = imgDown.Height,
                        Width = imgDown.Width
                    };
                    Drawer.Draw(ent);
                    ent.Dispose();
                }
            }

            // The three list-type screens always get the refresh button at bottom left and never
            // look at bit 5, so the acknowledge button can only appear on other screens.
            if (screenStatus == en_ScreenStatus.AlarmGroupList || screenStatus == en_ScreenStatus.AlarmsList || screenStatus == en_ScreenStatus.AlarmsHistory)
            {
                ///Настраиваем Страницы в панели - 'очистить' названия Страниц
                var firstDisplayRefreshStrID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
                sData = "";
                // The font index that comes back from the PLC is discarded on the next line, and
                // the caption is always drawn with font 1. The override has to stay after the
                // call, because the out parameter would replace any value set earlier.
                Utils.ReadStorageStringParamsFromPlc(firstDisplayRefreshStrID, out sData, out fontIndex, Plc);
                fontIndex = 1;

                {
                    // The refresh image goes at x 10 and its caption at x 50, ten pixels lower, so
                    // the text sits to the right of the icon on the same bottom strip.
                    System.Drawing.Bitmap imgReset = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmRefreshButtonNew);
                    if (imgReset != null)
                    {
                        var ent = new ImageEntity()
                        {
                            Left = 10,
                            Top = RemotePLC.DisplayHeight - 40,
                            ImageBitmap = imgReset,
                            ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                        };
                        Drawer.Draw(ent);
                        ent.Dispose();
                    }
                }
                // The caption is placed at fixed coordinates, without CalculateTextPosition, so
                // its length does not shift where it starts.
                SimpleTextEntity simText = new SimpleTextEntity(50, RemotePLC.DisplayHeight - 30, sData, m_FontDrawer, fontIndex, 6, 0);
                Drawer.Draw(simText);
            }
            else
            {
                // On non-list screens a set bit 5 takes precedence: it shows the
                // AlarmAckButtonBigNoV image even when the screen is AlarmDetails.
                if (bbScreenData[5] != 0)
                {
                    ///Настраиваем Страницы в панели - 'Ack' название Страницы

                    var thirdDisplayAckStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAck;
                    sData = "";
                    Utils.ReadStorageStringParamsFromPlc(thirdDisplayAckStrID, out sData, out fontIndex, Plc);
                    fontIndex = 1;

                    {
                        System.Drawing.Bitmap imgReset = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmAckButtonBigNoV);
                        if (imgReset != null)
                        {
                            // The image top is half the display height plus 15, and the caption at
                            // x 620 is 95 pixels lower. For a 480-pixel-high display that gives an
                            // image top of 255 and a caption at y 350.
                            var ent = new ImageEntity()
                            {
                                Left = 565,
                                Top = RemotePLC.DisplayHeight / 2 + 15,
                                ImageBitmap = imgReset,
                                ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                            };
                            Drawer.Draw(ent);
                            ent.Dispose();
                        }
                    }
                    SimpleTextEntity simText = new SimpleTextEntity(620, RemotePLC.DisplayHeight / 2 + 110, sData, m_FontDrawer, fontIndex, 6, 0);
                    Drawer.Draw(simText);
                }
                else
                {
                    // Reached only when bit 5 is clear. It uses the same caption and positions as
                    // the branch above but shows the AlarmAckButtonBigWithV image; any other
                    // screen gets no acknowledge button.
                    if (screenStatus == en_ScreenStatus.AlarmDetails)
                    {
                        ///Настраиваем Страницы в панели - 'Ack' название Страницы

                        var thirdDisplayAckStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAck;
                        sData = "";
                        Utils.ReadStorageStringParamsFromPlc(thirdDisplayAckStrID, out sData, out fontIndex, Plc);
                        fontIndex = 1;
                        {
                            System.Drawing.Bitmap imgReset = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmAckButtonBigWithV);
                            if (imgReset != null)
                            {
                                var ent = new ImageEntity()
                                {
                                    Left = 565,
                                    Top = RemotePLC.DisplayHeight / 2 + 15,
                                    ImageBitmap = imgReset,
                                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                                };
                                Drawer.Draw(ent);
                                ent.Dispose();
                            }
                        }
                        SimpleTextEntity simText = new SimpleTextEntity(620, RemotePLC.DisplayHeight / 2 + 110, sData, m_FontDrawer, fontIndex, 6, 0);
                        Drawer.Draw(simText);
                    }
                }
            }

            // Bit 3 adds a bottom-right button, but only on the group-list and alarms-list
            // screens; on history or any other screen the bit has no effect.
            if (bbScreenData[3] != 0)
            {
                if (screenStatus == en_ScreenStatus.AlarmGroupList || screenStatus == en_ScreenStatus.AlarmsList)
                {
                    ///Настраиваем Страницы в панели - 'пустая' кнопка без названия Страницы
                    var firstDisplayRefreshStrID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
                    sData = "";
                    // This reuses the refresh caption rather than a separate string, so the
                    // bottom-right and bottom-left buttons show the same PLC text.
                    Utils.ReadStorageStringParamsFromPlc(firstDisplayRefreshStrID, out sData, out fontIndex, Plc);
                    fontIndex = 1;
                    {
                        System.Drawing.Bitmap imgReset = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmEmptyButton);
                        if (imgReset != null)
                        {
                            var ent = new ImageEntity()
                            {
                                Left = 680,
                                Top = RemotePLC.DisplayHeight - 40,
                                ImageBitmap = imgReset,
                                ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                            };
                            Drawer.Draw(ent);
                            ent.Dispose();
                        }
                    }
                    // The caption starts 40 pixels right of the image's left edge and 10 pixels
                    // below its top, the same offsets the refresh button uses at the left.
                    SimpleTextEntity simText = new SimpleTextEntity(720, RemotePLC.DisplayHeight - 30, sData, m_FontDrawer, fontIndex, 6, 0);
                    Drawer.Draw(simText);
                }
            }

        }


        /// <summary>
        /// Draws the fixed parts of the original alarms list screen: a 320-by-240 panel, a header
        /// with title, active-alarms field and yellow Esc button, and a second header row of column
        /// captions. Every coordinate is an offset from the panel's top-left corner at
        /// (DisplayWidth - 320) / 2 and (DisplayHeight - 240) / 2; for an 800-by-480 display that
        /// corner is (240, 120). Caption x offsets roughly line up with the field boxes drawn by
        /// drawSingleAlarmRecord.
        /// </summary>
        private void drawAlarmsListDisplayStaticElements()
        {
            // Unlike the V2 methods, this method keeps the font index returned with each PLC
            // string and uses it to both measure and draw that caption.
            int fontIndex = 0; //не PLC стандарт, для совместимости со старыми DLU приборов когда во многих строках меняются стандарт и цвет шрифта
            string sData = "";

            /*
             * Весь фон...
             * */
            FlatRectangleEntity ent = new FlatRectangleEntity()
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2,
                Width = 320,
                Height = 240,
                FlatColorIndex = 104
            };
            // The background is drawn first so that every later rectangle and caption is painted
            // on top of it.
            Drawer.Draw(ent);



            /*
             * Заголовок
             * */
            //панель 'кнопки'
            GradientRectangleEntity gradientRect = new GradientRectangleEntity()
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2,
                Width = 320,
                Height = 38,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            // The header band shares the panel's left and top and is 38 pixels tall; the second
            // header row below starts exactly at +38.
            Drawer.Draw(gradientRect);


            Rectangle rect;
            //название страницы

            rect = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 12, (RemotePLC.DisplayHeight - 240) / 2 + 4, 101, 30);

            // The title string is measured against a 101-by-30 box, 12 pixels into the header and
            // 4 pixels below its top.
            var secDisplayGroupIDStrId = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayGroupID;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayGroupIDStrId, out sData, out fontIndex, Plc);

            Rectangle textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter,
                sData, fontIndex);
            // Only the horizontal part of the centered position is replaced. The title keeps the
            // box's vertical centering but starts 10 pixels into the panel, two pixels left of the
            // box's own edge.
            textPosition.X = (RemotePLC.DisplayWidth - 320) / 2 + 10;
            SimpleTextEntity simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 6, 104, -1, false);
            Drawer.Draw(simText);



            //панель вспомогательной информации
            gradientRect = new GradientRectangleEntity()
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2 + 80,
                Top = (RemotePLC.DisplayHeight - 240) / 2 + 4,
                Width = 36,
                Height = 30,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Pressed
            };
            // This is a 36-pixel pressed frame at +80 inside the header; this method draws no text
            // of its own on it.
            Drawer.Draw(gradientRect);

            // The active-alarms box spans +120 to +250, four pixels short of the Esc button at
            // +254. Both boxes are 30 tall and start 4 pixels below the header top, which keeps
            // them inside the 38-pixel band.
            rect = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 120, (RemotePLC.DisplayHeight - 240) / 2 + 4, 130, 30);

            //панель 'кнопки'
            ent = new FlatRectangleEntity()
            {
                Left = rect.Left,
                Top = rect.Top,
                Height = rect.Height,
                Width = rect.Width,
                FlatColorIndex = 0
            };
            // The flat fill must be drawn before the caption, which is centered in the same box,
            // so that the text lands on top of it.
            Drawer.Draw(ent);
            //текст

            var secActiveAlarmsStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecActiveAlarms;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secActiveAlarmsStrID, out sData, out fontIndex, Plc);

            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 6, 0, -1, false);
            Drawer.Draw(simText);


            var secDisplayEscStrID = m_AlarmsDluStruct.tADS.iSSEsc;
            sData = "";
            // The Esc string is read before its box is built. sData and fontIndex must still hold
            // this string when CalculateTextPosition runs below, so no other read may be placed in
            // between.
            Utils.ReadStorageStringParamsFromPlc(secDisplayEscStrID, out sData, out fontIndex, Plc);

            rect = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 254, (RemotePLC.DisplayHeight - 240) / 2 + 4, 62, 30);

            //кнопка
            gradientRect = new GradientRectangleEntity()
            {
                Left = rect.Left,
                Top = rect.Top,
                Width = rect.Width,
                Height = rect.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(gradientRect);
            //текст кнопки

            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            // The Esc caption passes 0 and 99 for the two color-related arguments, while the other
            // header captions use 6 with 104 or 0.
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 0, 99, -1, false);
            Drawer.Draw(simText);



            var secDisplayIDStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayID;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayIDStrID, out sData, out fontIndex, Plc);

            // This is the second header row: full panel width, 30 tall, at +38. Four captions use
            // this rect only for vertical centering and then get fixed x offsets of 12, 39, 104
            // and 267.
            rect = new Rectangle((RemotePLC.DisplayWidth - 320) / 2, (RemotePLC.DisplayHeight - 240) / 2 + 38, 320, 30);


            //панель секундарного информационного заголовка
            gradientRect = new GradientRectangleEntity()
            {
                Left = rect.Left,
                Top = rect.Top,
                Width = rect.Width,
                Height = rect.Height,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed
            };
            Drawer.Draw(gradientRect);


            //'sequence'
            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            // An x of +12 places this caption over the order field, which drawSingleAlarmRecord
            // draws at +5 with a width of 36.
            textPosition.X = (RemotePLC.DisplayWidth - 320) / 2 + 12;
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 6, 103, -1, false);
            Drawer.Draw(simText);


            //'time on'
            var secDisplayTimeOnStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayTimeOnStrID, out sData, out fontIndex, Plc);

            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            // An x of +39 puts this caption just left of the time field, which the row method
            // starts at +43.
            textPosition.X = (RemotePLC.DisplayWidth - 320) / 2 + 39;
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 6, 103, -1, false);
            Drawer.Draw(simText);


            //'ack'
            var secDisplayAckStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAck;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayAckStrID, out sData, out fontIndex, Plc);

            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter,
                sData, fontIndex);
            // An x of +104 matches the ack field, which the row method draws at +105 with a width
            // of 23.
            textPosition.X = (RemotePLC.DisplayWidth - 320) / 2 + 104;
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 6, 103, -1, false);
            Drawer.Draw(simText);


            //'details'...
            var secDisplayDetailsStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayDetails;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayDetailsStrID, out sData, out fontIndex, Plc);

            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            // The details caption sits at +267, inside the span that the row method gives to the
            // alarm name field.
            textPosition.X = (RemotePLC.DisplayWidth - 320) / 2 + 267;
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 6, 103, -1, false);
            Drawer.Draw(simText);


            //'alarm name'
            var secDisplayAlarmNameStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAlarmName;

            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayAlarmNameStrID, out sData, out fontIndex, Plc);

            // The name caption is the only one centered in both directions, within a 151-wide box
            // at +130. That covers about the same span as the row's name field, which is 149 wide
            // at +130.
            rect = new Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 130, (RemotePLC.DisplayHeight - 240) / 2 + 38, 151, 30);

            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, 6, 103, -1, false);
            Drawer.Draw(simText);
        }




        /// <summary>
        /// Draws the fixed parts of the V2 alarms list: a full-screen background, an Esc button at
        /// the top right, a bottom-right button labelled with the reset string, a title at y 15 and
        /// column headings at y 60. Each heading's x sits at or near the matching field of
        /// drawSingleAlarmRecordV2. For example, the ID heading is at 55 and the order number at
        /// 60; the time heading and time value are both at 330.
        /// </summary>
        private void drawAlarmsListDisplayStaticElementsV2()
        {
            // All captions here keep the PLC font index, except the reset caption, which is forced
            // to font 1.
            int fontIndex = 0; //не PLC стандарт, для совместимости со старыми DLU приборов когда во многих строках меняются стандарт и цвет шрифта
            var sData = "";
            SimpleTextEntity simText;

            ///Весь фон...
            System.Drawing.Bitmap imgBack = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmInGroupBackground);
            // When the background image exists, it is drawn at its own size from the origin and is
            // not stretched to the display.
            if (imgBack != null)
            {
                var ent = new ImageEntity()
                {
                    Left = 0,
                    Top = 0,
                    ImageBitmap = imgBack,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = imgBack.Height,
                    Width = imgBack.Width
                };
                Drawer.Draw(ent);
                ent.Dispose();
            }
            else
            {
                //если нет фонового изображения, то делаем прямоугольник во весь экран с неким белым цветом
                //так как показыаем заготовку, то цвет будет неважен
                //но если заготовка не привезется, то пусть показывается всё-таки белым экран
                byte[] whiteColor = BitConverter.GetBytes(-1);
                // The four 0xFF bytes that BitConverter.GetBytes returns for -1 are copied into
                // offsets 10 to 13 of a 14-byte buffer; all other bytes stay zero. DrawImage then
                // fills a display-sized bitmap from that buffer.
                byte[] data = new byte[14];
                Array.Copy(whiteColor, 0, data, 10, 4);
                // The fallback bitmap is created anew at full display size on every call that
                // reaches this branch.
                Bitmap bmpToDraw = new Bitmap(RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
                m_ImageDrawer.DrawImage(data, bmpToDraw, -1, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);

                ImageEntity imgEnt = new ImageEntity() { ImageBitmap = bmpToDraw, ImageType = ImageEntity.en_ImageType.TrueImageBitmap, Left = 0, Top = 0, Width = RemotePLC.DisplayWidth, Height = RemotePLC.DisplayHeight };
                Drawer.Draw(imgEnt);
            }





            // The Esc button sits at (680, 5), and its caption is drawn 40 pixels to the right and
            // 10 pixels lower, at (720, 15).
            System.Drawing.Bitmap imgEscButton = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmEscButton);
            if (imgEscButton != null)
            {
                var ent = new ImageEntity()
                {
                    Left = 680,
                    Top = 5,
                    ImageBitmap = imgEscButton,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = imgEscButton.Height,
                    Width = imgEscButton.Width
                };
                Drawer.Draw(ent);
                ent.Dispose();
            }


            {
                // Here the empty button is always drawn at the bottom right. In
                // drawConditionalAlarmScreenElementsV2 the same image at the same place depends on
                // bit 3 and the screen status, and it is labelled with the refresh string instead
                // of the reset string.
                System.Drawing.Bitmap imgReset = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmEmptyButton);
                if (imgReset != null)
                {
                    var ent = new ImageEntity()
                    {
                        Left = 680,
                        Top = RemotePLC.DisplayHeight - 40,
                        ImageBitmap = imgReset,
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                        Height = imgReset.Height,
                        Width = imgReset.Width
                    };
                    Drawer.Draw(ent);
                    ent.Dispose();
                }
            }


            var firstDisplayResetStrID = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(firstDisplayResetStrID, out sData, out fontIndex, Plc);
            // The font is forced to 1 after the read, as with the conditional buttons, so the PLC
            // font is ignored for this caption.
            fontIndex = 1;
            simText = new SimpleTextEntity(720, RemotePLC.DisplayHeight - 30, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            var secActiveAlarmsStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecActiveAlarms;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secActiveAlarmsStrID, out sData, out fontIndex, Plc);

            // The title passes 255 where every other caption in this method passes 6 for the same
            // argument.
            simText = new SimpleTextEntity(300, 15, sData, m_FontDrawer, fontIndex, 255, 96);
            Drawer.Draw(simText);


            var secEscStrID = m_AlarmsDluStruct.tADS.iSSEsc;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secEscStrID, out sData, out fontIndex, Plc);

            simText = new SimpleTextEntity(720, 15, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            ///панель информации
            var secDisplayIDStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayID;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayIDStrID, out sData, out fontIndex, Plc);

            simText = new SimpleTextEntity(55, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            var secDisplayAlarmNameStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAlarmName;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayAlarmNameStrID, out sData, out fontIndex, Plc);

            simText = new SimpleTextEntity(180, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            var secDisplayTimeOnStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayTimeOnStrID, out sData, out fontIndex, Plc);

            // Every occurrence of " On", leading space included, is removed, so a caption such as
            // "Time On" becomes "Time". The match is ordinal and case-sensitive, so "Time ON" is
            // drawn unchanged.
            sData = sData.Replace(" On", "");

            simText = new SimpleTextEntity(330, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            // The date, active and priority headings take their strings from the iSSAlarmThird
            // IDs; the other headings use the second-display set. Their x positions of 400, 470
            // and 540 sit over the V2 row's date, indicator and priority fields at 400, 470 and
            // 550.
            var secDisplayDateStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayDateStrID, out sData, out fontIndex, Plc);

            simText = new SimpleTextEntity(400, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            var secDisplayActiveStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayActive;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayActiveStrID, out sData, out fontIndex, Plc);

            simText = new SimpleTextEntity(470, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            var secDisplayPriorityStrID = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayPriorityStrID, out sData, out fontIndex, Plc);

            simText = new SimpleTextEntity(540, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            var secDisplayDetailsStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayDetails;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayDetailsStrID, out sData, out fontIndex, Plc);

            simText = new SimpleTextEntity(630, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);


            var secDisplayAckStrID = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAck;
            sData = "";
            Utils.ReadStorageStringParamsFromPlc(secDisplayAckStrID, out sData, out fontIndex, Plc);

            // The ack heading at 730 sits over the small acknowledge image, which the V2 row draws
            // at x 715.
            simText = new SimpleTextEntity(730, 60, sData, m_FontDrawer, fontIndex, 6, 96);
            Drawer.Draw(simText);

        }

        /// <summary>
        /// Рисуем одну строку в возвращаемой группе аварий, параметры берём из входных данных
        /// </summary>
        /// <param name="recordStart"> вертикальная координата, откуда начинается группа </param>
        private void drawSingleAlarmRecord(ref int recordStart, Utils.AlarmRecord groupRecord)
        {
            // Each row is 35 pixels tall. Every field box starts 5 pixels below recordStart and is
            // 25 pixels tall (innerRowHeight + 1), which leaves 5 pixels below it. The full-width
            // background is drawn 36 tall, so it reaches one pixel into the next row.
            int fontIndex = 0; //не PLC стандарт, для совместимости со старыми DLU приборов когда во многих строках меняются стандарт и цвет шрифта
            int rowHeight = 35;
            int innerRowHeight = 24;
            System.Drawing.Rectangle rect;
            string sData;
            byte[] byTimeOn = new byte[4];
            SimpleTextEntity simText;
            GradientRectangleEntity gradientRect;
            int alarmMessageId = 0;

            /// Весь фон под строку
            gradientRect = new GradientRectangleEntity()
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = recordStart,
                Width = 320,
                Height = rowHeight + 1,
                ButtonState = DrawingUtils.en_ButtonState.Unpressed,
                GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
            };
            Drawer.Draw(gradientRect);

            /// Поле order
            rect = new System.Drawing.Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 5, 5 + recordStart, 36, innerRowHeight + 1);
            // The order field is a 36-pixel pressed box at +5. Its gradient comes from casting the
            // record's background color byte directly to en_GradientPivotColors, as in every field
            // box of this row.
            gradientRect = new GradientRectangleEntity()
            {
                Left = rect.Left,
                Top = rect.Top,
                Width = rect.Width,
                Height = rect.Height,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
            };
            Drawer.Draw(gradientRect);
            // The ID is zero-padded to at least three characters: 7 becomes "007" and 42 becomes
            // "042". IDs of four or more digits are shown in full, because PadLeft never
            // truncates.
            sData = groupRecord.iID.ToString().PadLeft(3, '0');
            // fontIndex is still 0 here because no PLC string has been read yet in this method, so
            // the order and time fields are always measured and drawn with font 0.
            Rectangle textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter,
                sData, fontIndex);
            // Row text takes both color arguments from the record itself, so each row is colored
            // by its own foreground and background bytes.
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, groupRecord.byColorFore, groupRecord.byColorBack, -1, false);
            Drawer.Draw(simText);



            /// Поле 'time on'
            rect = new System.Drawing.Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 43, 5 + recordStart, 60, innerRowHeight + 1);
            gradientRect = new GradientRectangleEntity()
            {
                Left = rect.Left,
                Top = rect.Top,
                Width = rect.Width,
                Height = rect.Height,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
            };
            Drawer.Draw(gradientRect);
            // Only the first four bytes of byTimeOn are copied and formatted as hours, minutes and
            // seconds; the record's array needs at least four bytes or Array.Copy throws.
            Array.Copy(groupRecord.byTimeOn, 0, byTimeOn, 0, byTimeOn.Length);
            sData = convertTimeByteArrayToString(byTimeOn, en_TimeFormat.HH_MM_SS);
            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, groupRecord.byColorFore, groupRecord.byColorBack, -1, false);
            Drawer.Draw(simText);



            /// Поле ack
            gradientRect = new GradientRectangleEntity()
            {
                Left = (RemotePLC.DisplayWidth - 320) / 2 + 105,
                Top = 5 + recordStart,
                Width = 23,
                Height = innerRowHeight + 1,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
            };
            Drawer.Draw(gradientRect);
            // Status 1 selects the ack-yes string and status 2 the ack-no string. Any other value
            // maps to the -1 sentinel, and the frame is left without text.
            switch (groupRecord.byAckStatus)
            {
                case 1:
                    alarmMessageId = m_AlarmsDluStruct.tADS.iAckYesStrID;
                    break;
                case 2:
                    alarmMessageId = m_AlarmsDluStruct.tADS.iAckNoStrID;
                    break;
                default:
                    alarmMessageId = -1;
                    break;
            }
            if (alarmMessageId != -1)
            {
                // The text box is one pixel right of the 23-wide frame and one pixel narrower, so
                // it spans the same columns to the frame's right edge.
                rect = new System.Drawing.Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 106, 5 + recordStart, 22, innerRowHeight + 1);
                sData = "";
                Utils.ReadStorageStringParamsFromPlc(alarmMessageId, out sData, out fontIndex, Plc);
                textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
                simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, groupRecord.byColorFore, groupRecord.byColorBack, -1, false);
                Drawer.Draw(simText);
            }



            /// Поле alarm name
            rect = new System.Drawing.Rectangle((RemotePLC.DisplayWidth - 320) / 2 + 130, 5 + recordStart, 149, innerRowHeight + 1);
            gradientRect = new GradientRectangleEntity()
            {
                Left = rect.Left,
                Top = rect.Top,
                Width = rect.Width,
                Height = rect.Height,
                ButtonState = DrawingUtils.en_ButtonState.Pressed,
                GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
            };
            Drawer.Draw(gradientRect);
            sData = "";
            // The name's string ID comes from the record, not from the display structure. The font
            // returned with it replaces whatever the ack read left in fontIndex.
            Utils.ReadStorageStringParamsFromPlc(groupRecord.iStrID, out sData, out fontIndex, Plc);

            textPosition = m_FontDrawer.CalculateTextPosition(rect, FontDrawer.en_TextAlignment.MiddleCenter, sData, fontIndex);
            // The name keeps its vertical centering but is left-aligned 5 pixels inside its box,
            // so every name starts at the same x whatever its length.
            textPosition.X = rect.Left + 5;
            simText = new SimpleTextEntity(textPosition.Left, textPosition.Top, sData, m_FontDrawer, fontIndex, groupRecord.byColorFore, groupRecord.byColorBack, -1, false);
            Drawer.Draw(simText);


            //priority
            const int priorityHighImageNum = -314660852;
            const int priorityNotHighImageNum = 1517961004;
            var imageToDrawPriorityFlag = priorityNotHighImageNum;

            // Only bit 0 of byPriority is tested. If any other bits are set while bit 0 is clear,
            // the not-high image is still used.
            ByteBits priorityBits = new ByteBits(groupRecord.byPriority);

            if (priorityBits[0] != 0)    //bPriorityHi  остальные пока считаем за priorityNotHighImageNum
                imageToDrawPriorityFlag = priorityHighImageNum;

            // If GetSystemImage returns null, no priority flag is drawn, but the row still
            // advances below.
            var priorityHighFlag = m_ImageDrawer.GetSystemImage(imageToDrawPriorityFlag);
            if (priorityHighFlag != null)
            {
                // The flag sits at +282, just right of the name field, which ends at +279.
                var ent = new ImageEntity()
                {
                    Left = (RemotePLC.DisplayWidth - 320) / 2 + 282,
                    Top = recordStart + 5,
                    ImageBitmap = priorityHighFlag,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = priorityHighFlag.Height,
                    Width = priorityHighFlag.Width
                };
                Drawer.Draw(ent);
                ent.Dispose();
            }

            // Advancing recordStart through the ref parameter lets the caller draw consecutive
            // records with one variable: starting at 100, rows begin at 100, 135, 170 and so on.
            recordStart += rowHeight;
        }



        /// <summary>
        /// Draws one V2 alarm row at fixed x positions. Text goes at y = recordStart, and images
        /// are raised 5 or 7 pixels above it. No background is drawn, so the row appears directly
        /// over the V2 screen background. The row height is 32 pixels.
        /// </summary>
        private void drawSingleAlarmRecordV2(ref int recordStart, Utils.AlarmRecord groupRecord)
        {
            int fontIndex = 0; //не PLC стандарт, для совместимости со старыми DLU приборов когда во многих строках меняются стандарт и цвет шрифта
            int rowHeight = 32;
            string sData;
            byte[] byTimeOn = new byte[4];
            SimpleTextEntity simText;

            // Either holds a priority string ID or -1 when the record's priority matches no named
            // level.
            int alarmMessageId = 0;

            /// Поле order
            sData = groupRecord.iID.ToString().PadLeft(3, '0');
            // The order, time, date and name fields always use font 1; only the priority caption
            // keeps the font index returned from the PLC.
            simText = new SimpleTextEntity(60, recordStart, sData, m_FontDrawer, 1, 6, 0, -1, true);
            Drawer.Draw(simText);

            ///Поле 'time on'
            Array.Copy(groupRecord.byTimeOn, 0, byTimeOn, 0, byTimeOn.Length);
            // The time has to be formatted before the next copy overwrites the same four-byte
            // buffer with the date bytes.
            sData = convertTimeByteArrayToString(byTimeOn, en_TimeFormat.HH_MM_SS);
            simText = new SimpleTextEntity(330, recordStart, sData, m_FontDrawer, 1, 6, 0, -1, true);
            Drawer.Draw(simText);

            ///Поле 'Date On'
            Array.Copy(groupRecord.byTimeOn, 4, byTimeOn, 0, byTimeOn.Length);
            // Bytes 4 to 7 of byTimeOn are formatted as a date using the format byte from the
            // alarm group parameters, so the record's array must hold at least eight bytes.
            sData = convertDateByteArrayToString(byTimeOn, (en_DateFormat)m_AlarmsDluStruct.tAGP.byDateFormat);
            simText = new SimpleTextEntity(400, recordStart, sData, m_FontDrawer, 1, 6, 0, -1, true);
            Drawer.Draw(simText);


            /// Поле 'ack'
            if (groupRecord.byAckStatus == 1)
            {
                System.Drawing.Bitmap imgAck = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmAckButtonSmallWithV);
                if (imgAck != null)
                {
                    // The image is placed 7 pixels above the text line at x 715, under the ack
                    // heading of the V2 static layout.
                    var ent = new ImageEntity()
                    {
                        Left = 715,
                        Top = recordStart - 7,
                        ImageBitmap = imgAck,
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                        Height = imgAck.Height,
                        Width = imgAck.Width
                    };

                    Drawer.Draw(ent);
                    ent.Dispose();
                }
            }

            /// Поле имени тревоги 'alarm name'
            Utils.ReadStorageStringParamsFromPlc(groupRecord.iStrID, out sData, out fontIndex, Plc);
            // Names of 26 characters or more are cut to their first 26, so a 30-character name
            // keeps 26 characters; shorter names are drawn as they are.
            if (sData.Length >= 26)
                sData = sData.Substring(0, 26);
            simText = new SimpleTextEntity(150, recordStart, sData, m_FontDrawer, 1, 6, 0, -1, true);
            Drawer.Draw(simText);


            /// Поле 'priority'
            switch ((en_Priority) groupRecord.byPriority)
            {
                case en_Priority.Low:
                    alarmMessageId = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
                    break;
                case en_Priority.Medium:
                    alarmMessageId = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
                    break;
                case en_Priority.High:
                    alarmMessageId = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
                    break;
                case en_Priority.Emergency:
                    alarmMessageId = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
                    break;
                default:
                    alarmMessageId = -1;
                    break;
            }
            if (alarmMessageId != -1)
            {
                Utils.ReadStorageStringParamsFromPlc(alarmMessageId, out sData, out fontIndex, Plc);
                // The text goes at x 550, slightly right of the priority heading at 540.
                simText = new SimpleTextEntity(550, recordStart, sData, m_FontDrawer, fontIndex, 6, 0, -1, true);
                Drawer.Draw(simText);
            }


            /// Поле 'default' индикация прихода активной или снятой аварии
            SystemImages sys;
            // A nonzero bySpare01 selects the active image and zero selects the inactive one, so
            // exactly one of the two is requested for every row.
            if (groupRecord.bySpare01 != 0)
                sys = SystemImages.AlarmActiveSmall;
            else
                sys = SystemImages.AlarmInactiveSmall;
            // The chosen image is drawn at x 470, under the heading taken from
            // iSSAlarmThirdDisplayActive. It is skipped if the bitmap is missing.
            var images = m_ImageDrawer.GetImageByIndex(sys);
            if (images != null)
            {
                var ent = new ImageEntity()
                {
                    Left = 470,
                    Top = recordStart - 7,
                    ImageBitmap = images,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = images.Height,
                    Width = images.Width
                };
                Drawer.Draw(ent);
                ent.Dispose();
            }

            /// Поле 'details' button image
            var detailsImage = m_ImageDrawer.GetImageByIndex(SystemImages.AlarmDetailsButton);
            if (detailsImage != null)
            {
                var ent = new ImageEntity()
                {
                    Left = 630,
                    Top = recordStart - 5,
                    ImageBitmap = detailsImage,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    Height = detailsImage.Height,
                    Width = detailsImage.Width
                };
                Drawer.Draw(ent);
                ent.Dispose();
            }



            // Advances by 32 pixels, so rows starting at 100 continue at 132, 164 and so on.
            recordStart += rowHeight;
        }
    }
}
