/*
 * Draws the remote PLC's system screens and restores the PLC's fonts and images into the local
 * database. Every screen handler first clears the whole display to flat colour index 7. The
 * keyboard and text-console handlers then build their picture from data read over Plc.ReadWrite,
 * while the mode screens draw a fixed resource picture in a centred 320x240 area. Both restore
 * methods follow the same order: ask for a table address, read the header tables, then read each
 * item, check its CRC or checksum, and insert it through m_DAL. They report each phase to the
 * optional delegate as Start, Working and End notifications. The alarm reader maps a screen status
 * to a command code and copies the reply into the caller's buffer, swallowing failures.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Evteria.ComDriver;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Entities;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.ImageHandler;
using Evteria.RemoteOperator.Resources;

namespace Evteria.RemoteOperator.Presenters
{
    internal partial class GraphicColorVisionPresenter : Presenter
    {

        #region Private methods
        /// <summary>
        /// Reads the keyboard state with command 0x1f and finds the layout of the active key map
        /// inside m_KeyboardsDlu. It composes a full-display bitmap holding the keyboard picture
        /// and any pressed-key highlight, then draws that bitmap, the textbox value with a blinking
        /// cursor, and the centred variable name. If the status byte is not 100 or the layout table
        /// is too short, it returns after the background clear, leaving a blank screen.
        /// </summary>
        private void handleVirtualAlphanumericKeypad()
        {
            string keyboardTitle = string.Empty;
            int varNameLen;
            string textVariableValue = string.Empty;
            int textboxCursorPos;
            int textVarNameFontIndex;
            int textVarLen;
            int kbdLinesCount;
            int displayLinesCount;
            int titleWidth;
            int currentKeyboardFontType;
            int keysOffset;
            int titleLeft;
            int offset;
            int touchpanelX, touchpanelY;
            int touchWidth, touchHeight;
            int pressedTouchpanelIndex;
            int keyMap;
            int keyOffset;

            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            // The clear happens before any read, so both early returns below still leave a cleared
            // screen rather than the previous picture.
            Drawer.Draw(flatRect);
            //Read Display data
            BinaryRequest cmd = new BinaryRequest()
            {
                CommandCode = 0x1f
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] readCmd =
                                                                         {
                                                                         cmd
                                                                     };
            // The request array is passed by ref, and the reply bytes are read from
            // cmd.IncomingBuffer after the call.
            Plc.ReadWrite(ref readCmd);

            byte[] cmdRetVal = cmd.IncomingBuffer;
            // Byte 0 of the reply is a status byte, and only the value 100 lets drawing continue.
            if (cmdRetVal[0] != 100)
            {
                return;
            }
            // Byte 1 is the keyboard line count, used to locate the key-section pointer in the
            // layout table. Byte 2 picks which key-map block to use.
            kbdLinesCount = (int)(cmdRetVal[1]);
            keyMap = (int)(cmdRetVal[2]);
            //text variable value
            varNameLen = cmdRetVal[3];
            // The reply is laid out as status, lines, key map, value length N, N value bytes,
            // cursor, pressed key, title font, title length M, then M title bytes. For example,
            // with N = 3 the value is at bytes 4..6, the cursor at 7, the pressed key at 8, the
            // font at 9, the title length at 10 and the title from 11.
            if (varNameLen > 0)
            {
                byte[] varName = new byte[varNameLen];
                Array.Copy(cmdRetVal, 4, varName, 0, varNameLen);
                textVariableValue = FontDrawer.GetStringFromBytes(varName);
            }
            // Skips the four fixed bytes and the N value bytes. With N = 3, offset becomes 7, the
            // cursor position.
            offset = 4 + varNameLen;
            textboxCursorPos = cmdRetVal[offset];
            offset++;
            keyOffset = (int)cmdRetVal[offset];
            offset++;

            // Checks that the table holds at least 4 + 4*kbdLinesCount + 8 bytes, which covers the
            // four-byte pointer read at 4 + 4*kbdLinesCount. With zero lines the minimum is 12
            // bytes, which also covers the font byte at index 8.
            if (m_KeyboardsDlu == null || m_KeyboardsDlu.Length < 4 + 4 * kbdLinesCount + 8)
            {
                return;
            }
            // Byte 8 of the layout table is the font used for the textbox value.
            currentKeyboardFontType = m_KeyboardsDlu[8];

            // The Int32 after the per-line entries is the start of the key section. For example,
            // with 2 lines it is read from bytes 12..15.
            keysOffset = BitConverter.ToInt32(m_KeyboardsDlu, 4 + 4 * kbdLinesCount);
            displayLinesCount = (int)(m_KeyboardsDlu[keysOffset + 2]);
            // Each key-map block is 8 + 10*displayLinesCount bytes long, and the skip adds 2 plus
            // keyMap whole blocks. For example, displayLinesCount = 5 and keyMap = 1 give
            // keysOffset += 2 + 58 = 60.
            keysOffset += 2 + (8 + displayLinesCount * 10) * keyMap;

            // A 14-byte descriptor for DrawImage, in which only bytes 10..13 are set: they get the
            // image reference stored at keysOffset + 4. The other bytes stay zero.
            var touchpanel = new byte[14];
            Array.Copy(m_KeyboardsDlu, keysOffset + 4, touchpanel, 10, 4);
            var fullImage = new Bitmap(RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
            // checking cacheFile and DLU associate keyboard image item
            int nextItemIndex, nextItemOffset, hash, serialNum;
            byte[] bytes;
            // When the cache file matched and holds an entry at index 17 + keyMap, the cache's
            // nextItemIndex replaces the image reference in bytes 10..13. The other out values are
            // not used here.
            if (_isCacheFileMatched && m_DAL.GetImageFromCacheFileByIndex(17 + keyMap, out nextItemIndex, out nextItemOffset,
                out bytes, out hash, out serialNum))
            {
                Array.Copy(BitConverter.GetBytes(nextItemIndex), 0, touchpanel, 10, 4);
            }

            // Renders the keyboard picture into fullImage, sized to the whole display, so that key
            // coordinates from the layout table can be used directly.
            m_ImageDrawer.DrawImage(touchpanel, fullImage, -1, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);

            // A pressed-key value of 255 means no highlight, and any lower value is the index of a
            // 10-byte key record.
            if (keyOffset < 255)
            {
                //Draw pressed key
                DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(m_KeyboardsDlu, keysOffset + 8 + keyOffset * 10),
                    out touchpanelX, out touchpanelY, RemotePLC.DisplayWidth);

                touchWidth = BitConverter.ToUInt16(m_KeyboardsDlu, keysOffset + 8 + keyOffset * 10 + 4);
                touchHeight = BitConverter.ToUInt16(m_KeyboardsDlu, keysOffset + 8 + keyOffset * 10 + 6);

                // Saves the key face inset 4 pixels on every side before the pressed frame is
                // drawn. Pasting it back afterwards overwrites whatever the gradient call painted
                // inside that inset, so only the 4-pixel border shows the pressed state. Keys
                // narrower or shorter than 8 pixels would give a non-positive clone size.
                Bitmap keyImg = fullImage.Clone(new Rectangle(touchpanelX + 4, touchpanelY + 4, touchWidth - 8, touchHeight - 8), PixelFormat.Format32bppArgb);
                // Key 0 gets a cyan pressed frame, keys 66 and 67 get white, and every other key
                // gets light gray.
                if (keyOffset == 0)
                {
                    pressedTouchpanelIndex = (int)DrawingUtils.en_GradientPivotColors.en_PointCyan;
                }
                else if (keyOffset == 66 || keyOffset == 67)
                {
                    pressedTouchpanelIndex = (int)DrawingUtils.en_GradientPivotColors.en_PointWhite;
                }
                else
                {
                    pressedTouchpanelIndex = (int)DrawingUtils.en_GradientPivotColors.en_PointLightGray;
                }
                DrawingUtils.DrawRectangleWithGradientEdges(touchpanelX, touchpanelY, touchWidth, touchHeight,
                    (DrawingUtils.en_GradientPivotColors)pressedTouchpanelIndex, DrawingUtils.en_ButtonState.Pressed, fullImage);
                // The Graphics object and the saved key image are both disposed once the face is
                // pasted back.
                Graphics g = Graphics.FromImage(fullImage);
                g.DrawImage(keyImg, touchpanelX + 4, touchpanelY + 4, touchWidth - 8, touchHeight - 8);
                g.Dispose();
                keyImg.Dispose();
             }

            // Draw Touchpanel
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = fullImage,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = 0,
                Top = 0,
                Width = fullImage.Width,
                Height = fullImage.Height
            };
            // The composed bitmap always covers the full display. When KeyboardSize is set, its
            // origin is shifted by half the difference. For example, an 800x480 display with a
            // 480x272 keyboard gives Left 160 and Top 104.
            if (RemotePLC.KeyboardSize != null)
            {
                LCDimage.Left = (RemotePLC.DisplayWidth - RemotePLC.KeyboardSize.Value.Width) / 2;
                LCDimage.Top = (RemotePLC.DisplayHeight - RemotePLC.KeyboardSize.Value.Height) / 2;
            }
            Drawer.Draw(LCDimage);
            LCDimage.Dispose();

            //Draw value text on textbox
            if (textboxCursorPos < 255)
            {
                // Makes the cursor blink. During the second half of each wall-clock second the
                // value is drawn with cursor position -1, and during the first half with the real
                // position. When the position is 255, the value is drawn with the two colour
                // indices swapped and no blinking.
                if (DateTime.Now.Millisecond >= 500)
                {
                    SimpleTextEntity txtEntity = new SimpleTextEntity(RemotePLC.KeyboardTexboxLeft, RemotePLC.KeyboardTexboxTop, textVariableValue,
                        m_FontDrawer,
                        currentKeyboardFontType, 7, 6, -1, false);
                    Drawer.Draw(txtEntity);
                }
                else
                {
                    SimpleTextEntity txtEntity = new SimpleTextEntity(RemotePLC.KeyboardTexboxLeft, RemotePLC.KeyboardTexboxTop, textVariableValue,
                        m_FontDrawer,
                        currentKeyboardFontType, 7, 6, textboxCursorPos, false);
                    Drawer.Draw(txtEntity);
                }
            }
            else
            {
                SimpleTextEntity txtEntity = new SimpleTextEntity(RemotePLC.KeyboardTexboxLeft, RemotePLC.KeyboardTexboxTop, textVariableValue,
                    m_FontDrawer,
                    currentKeyboardFontType, 6, 7, textboxCursorPos, false);
                Drawer.Draw(txtEntity);
            }

            //text variable name
            textVarNameFontIndex = cmdRetVal[offset];
            offset++;
            // The title font index sits right after the pressed-key byte, and the title length
            // right after that, with the title bytes starting at offset + 1.
            textVarLen = cmdRetVal[offset];
            if (textVarLen > 0)
            {
                byte[] textVarName = new byte[textVarLen];
                Array.Copy(cmdRetVal, offset + 1, textVarName, 0, textVarLen);
                keyboardTitle = FontDrawer.GetStringFromBytes(textVarName);
            }

            // Centres the title on the display width and clamps the left edge to at least 10. For
            // example, a 340-pixel title on a 320-pixel display gives -10, which becomes 10.
            titleWidth = m_FontDrawer.CalculateLineLength(keyboardTitle, textVarNameFontIndex);
            titleLeft = (RemotePLC.DisplayWidth - titleWidth) / 2;
            if (titleLeft < 10)
            {
                titleLeft = 10;
            }

            //Draw data name text
            SimpleTextEntity dataNameTxt = new SimpleTextEntity(titleLeft, RemotePLC.KeyboardVarNameTop, keyboardTitle,
                m_FontDrawer,
                textVarNameFontIndex, 6, 58, -1, false);
            Drawer.Draw(dataNameTxt);
        }
        /// <summary>
        /// Reads the memory block described by RemotePLC.DosScreen with command 0x01, sub-command
        /// 0x04. It splits the block into fixed-width text lines joined by CRLF and draws the text
        /// with font 255 on a cleared background.
        /// </summary>
        private void handleDosScreen()
        {
            String str = "";
            int lineSize;

            BinaryRequest response = new BinaryRequest
            {
                CommandCode = 0x01,
                SubCommand = 0x04,
                Address = RemotePLC.DosScreen.Address,
                ElementsCount = RemotePLC.DosScreen.Length,
                ChunkSizeAlignment = 2
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] readCmd =
            {
                response
            };
            Plc.ReadWrite(ref readCmd);

            int offset = 0;
            lineSize = RemotePLC.DosScreen.LineSize;
            // Each pass copies exactly LineSize bytes, so the buffer length has to be a whole
            // number of lines.
            while (offset < response.IncomingBuffer.Length)
            {
                byte[] lineBuffer = new byte[lineSize];
                Array.Copy(response.IncomingBuffer, offset, lineBuffer, 0, lineSize);
                string lineStr = FontDrawer.GetStringFromBytes(lineBuffer);
                offset += lineSize;
                str += lineStr;
                // A CRLF is added only between lines. For example, three lines give two separators
                // and no trailing one.
                if (offset < response.IncomingBuffer.Length)
                {
                    str += "\r\n";
                }
            }

            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);

            // Draw Text
            SimpleTextEntity txtEntity = new SimpleTextEntity((RemotePLC.DisplayWidth - 320) / 2, (RemotePLC.DisplayHeight - 240) / 2, str, m_FontDrawer,
                255, 6, 7, -1, false);

            // The text starts at the top-left of a centred 320x240 area. For example, a 480x272
            // display puts it at (80, 16).
            Drawer.Draw(txtEntity);
        }
        /// <summary>
        /// Clears the display and draws the info-mode resource picture at the top-left of a centred
        /// 320x240 area. The other mode-screen handlers below follow the same two steps with a
        /// different picture.
        /// </summary>
        private void handleInfo()
        {
            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);

            // Draw Image
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = RemoteAccessResource.INFO_MODE,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2
            };
            Drawer.Draw(LCDimage);
            // The entity is disposed right after drawing, because each call builds a new one.
            LCDimage.Dispose();
        }
        /// <summary>
        /// Same layout as handleInfo, with the system-mode picture.
        /// </summary>
        private void handleSystemMode()
        {
            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);

            // Draw Image
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = RemoteAccessResource.SYSTEM_MODE,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2
            };
            Drawer.Draw(LCDimage);
            LCDimage.Dispose();
        }
        /// <summary>
        /// Same layout as handleInfo, with the calibration picture.
        /// </summary>
        private void handleCalibration()
        {
            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);

            // Draw Image
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = RemoteAccessResource.CALIBRATION,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2
            };
            Drawer.Draw(LCDimage);
            LCDimage.Dispose();
        }
        /// <summary>
        /// Same layout as handleInfo, showing the KP_CW resource picture.
        /// </summary>
        private void handleDayOfWeek()
        {
            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);

            // Draw Image
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = RemoteAccessResource.KP_CW,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2
            };
            Drawer.Draw(LCDimage);
            LCDimage.Dispose();
        }
        /// <summary>
        /// Same layout as handleInfo, showing the KP_CD resource picture.
        /// </summary>
        private void handleDayOfMonth()
        {
            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);

            // Draw Image
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = RemoteAccessResource.KP_CD,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2
            };
            Drawer.Draw(LCDimage);
            LCDimage.Dispose();
        }
        /// <summary>
        /// Same layout as handleInfo, showing the KP_CM resource picture.
        /// </summary>
        private void handleMonth()
        {
            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);

            // Draw Image
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = RemoteAccessResource.KP_CM,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2
            };
            Drawer.Draw(LCDimage);
            LCDimage.Dispose();
        }
        /// <summary>
        /// Same layout as handleInfo, with the SD-browse picture.
        /// </summary>
        private void handleSdBrowserDisplay()
        {
            // Clear the screen / repaint background
            DisplayEntity flatRect = new FlatRectangleEntity
            {
                Left = 0,
                Top = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight,
                FlatColorIndex = 7,
            };
            Drawer.Draw(flatRect);
            // Draw Image
            ImageEntity LCDimage = new ImageEntity
            {
                ImageBitmap = RemoteAccessResource.SD_BROWSE,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                Left = (RemotePLC.DisplayWidth - 320) / 2,
                Top = (RemotePLC.DisplayHeight - 240) / 2
            };
            Drawer.Draw(LCDimage);
            LCDimage.Dispose();
        }
        /// <summary>
        /// Restores every font from PLC flash. Command 0x10/0x04 gives the font area address. A
        /// 384-byte main header there holds the font count at byte 24 and one CRC per font from
        /// byte 256. The 2048-byte per-font headers start 2048 bytes past the area address. Each
        /// font's size comes from the start address of the next font, or, for the last one, from
        /// the entries inside its own header. Every font is CRC-checked and then inserted with a
        /// 1-based number.
        /// </summary>
        private void restoreFontsFromPLC(ComDriver.ProgressStatusChangedDelegate del)
        {
            int fontAddress = 0; //DWORD = int 4
            int fontsCount = 0; //WORD = int 2
            int[] crcMap;
            byte[] allHeaders;
            int currentFontAddress;
            int nextFontAddress;
            byte[] headers;
            byte[] fontData;

            //Read fonts address
            BinaryRequest firstCmd = new BinaryRequest
            {
                CommandCode = 0x10,
                SubCommand = 0x04
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] firstReadCmd =
            {
                firstCmd
            };
            Plc.ReadWrite(ref firstReadCmd);
            // The first four reply bytes are the flash address where the font area begins.
            fontAddress = BitConverter.ToInt32(firstCmd.IncomingBuffer, 0);

            // Update progress
            var progress = new RequestProgress();
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Start;
            progress.Text = "Reading Main Fonts Header";
            progress.Value = 0;
            if (del != null)
            {
                del(progress);
            }

            //Read fonts header
            BinaryRequest secondCmd = new BinaryRequest
            {
                CommandCode = 0x01,
                Address = fontAddress,
                ElementsCount = 384,
                ChunkSizeAlignment = 2,
                FlashBankSize = 256 * 1024,
                SubCommand = 0x01
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] secondReadCmd =
            {
                secondCmd
            };
            Plc.ReadWrite(ref secondReadCmd);

            progress.NotificationType = RequestProgress.en_NotificationType.End;
            progress.Value = 100;
            if (del != null)
            {
                del(progress);
            }

            // Converting the byte to a string and parsing it gives the byte's own value, so the
            // count ranges from 0 to 255.
            fontsCount = int.Parse(secondCmd.IncomingBuffer[24].ToString());

            //Fill checksum array with each font crc
            crcMap = new int[fontsCount];
            for (var i = 0; i < fontsCount; i++)
            {
                // CRCs are 4-byte values from offset 256. The 384-byte read therefore has room for
                // 32 of them, at offsets 256..383.
                crcMap[i] = BitConverter.ToInt32(secondCmd.IncomingBuffer, 256 + i * 4);
            }

            //Read all fonts
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Start;
            progress.Text = "Reading Fonts Headers";
            progress.Value = 0;
            if (del != null)
            {
                del(progress);
            }
            BinaryRequest thirdCmd = new BinaryRequest
            {
                CommandCode = 0x01,
                Address = fontAddress + 2048,
                ElementsCount = 2048 * fontsCount,
                ChunkSizeAlignment = 2,
                FlashBankSize = 256 * 1024,
                SubCommand = 0x01
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] thirdReadCmd =
            {
                thirdCmd
            };
            Plc.ReadWrite(ref thirdReadCmd);

            progress.NotificationType = RequestProgress.en_NotificationType.End;
            progress.Value = 100;
            if (del != null)
            {
                del(progress);
            }

            allHeaders = thirdCmd.IncomingBuffer;

            progress.Minimum = 0;
            progress.Maximum = fontsCount;
            progress.NotificationType = RequestProgress.en_NotificationType.Start;
            progress.Text = "Importing Fonts...";
            progress.Value = 0;
            if (del != null)
            {
                del(progress);
            }
            // Every font except the last is handled here, because each size is the distance to the
            // next header's start address. The last font has no following header and is handled
            // after the loop.
            for (var i = 1; i < fontsCount; i++)
            {
                progress.NotificationType = RequestProgress.en_NotificationType.Working;
                progress.Text = "Importing Font " + i + "/" + fontsCount;
                progress.Value = i - 1;
                if (del != null)
                {
                    del(progress);
                }

                // Offset 4 of each 2048-byte header holds that font's start address in flash.
                currentFontAddress = BitConverter.ToInt32(allHeaders, (i - 1) * 2048 + 4);
                nextFontAddress = BitConverter.ToInt32(allHeaders, i * 2048 + 4);

                //Insert header to DB
                headers = new byte[2048];
                Array.Copy(allHeaders, (i - 1) * 2048, headers, 0, 2048);

                // The variable is reused to hold the font's length. For example, a font at 0x1000
                // followed by one at 0x1800 gives 0x800 bytes.
                nextFontAddress = nextFontAddress - currentFontAddress;
                //Read font
                var fontCmd = new BinaryRequest
                {
                    CommandCode = 0x01,
                    Address = currentFontAddress,
                    ElementsCount = nextFontAddress,
                    ChunkSizeAlignment = 2,
                    FlashBankSize = 256 * 1024,
                    SubCommand = 0x01
                };
                Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] fontReadCmd =
                {
                    fontCmd
                };
                Plc.ReadWrite(ref fontReadCmd);

                fontData = fontCmd.IncomingBuffer;

                //verify checksum
                if (Utils.CalcCrc(fontData) != crcMap[i - 1])
                {
                    throw new RemoteDisplayException("The calculated checksum for the fonts does not match the expected checksum.", eRemotePlcException.UnexpectedError);
                }
                // The font is stored under the 1-based number i, with the CRC from slot i - 1.
                m_DAL.insertRestoredFontIntoDB(i, crcMap[i - 1], fontData, headers);

                progress.NotificationType = RequestProgress.en_NotificationType.Working;
                progress.Text = "Importing Font " + i + "/" + fontsCount;
                progress.Value = i;
                if (del != null)
                {
                    del(progress);
                }

            }

            //last

            progress.NotificationType = RequestProgress.en_NotificationType.Working;
            progress.Text = "Importing Font " + fontsCount + "/" + fontsCount;
            progress.Value = fontsCount - 1;
            if (del != null)
            {
                del(progress);
            }
            headers = new byte[2048];
            Array.Copy(allHeaders, (fontsCount - 1) * 2048, headers, 0, 2048);
            //1. get the last font address
            currentFontAddress = BitConverter.ToInt32(allHeaders, (fontsCount - 1) * 2048 + 4);
            //2. go from the end of all headers to the last font start address
            for (var i = (2048 * fontsCount) - 12; i >= (fontsCount - 1) * 2048 + 4; i -= 8)
            {
                var temp = BitConverter.ToInt32(allHeaders, i);
                if (temp != 0)
                {
                    var strLen = BitConverter.ToUInt16(allHeaders, i + 4);

                    // The length runs from the font start to the end of that entry. For example,
                    // an entry at 0x5000 with length 10 and a font starting at 0x4000 gives 0x1000
                    // + 20 = 4116 bytes.
                    temp = temp - currentFontAddress + strLen * 2;

                    var fontCmd = new BinaryRequest
                    {
                        CommandCode = 0x01,
                        Address = currentFontAddress,
                        ElementsCount = temp,
                        ChunkSizeAlignment = 2,
                        FlashBankSize = 256 * 1024,
                        SubCommand = 0x01
                    };
                    Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] fontReadCmd =
                    {
                        fontCmd
                    };
                    Plc.ReadWrite(ref fontReadCmd);

                    fontData = fontCmd.IncomingBuffer;

                    //verify checksum
                    if (Utils.CalcCrc(fontData) != crcMap[fontsCount - 1])
                    {
                        throw new RemoteDisplayException("The calculated checksum for the fonts does not match the expected checksum.", eRemotePlcException.UnexpectedError);
                    }
                    m_DAL.insertRestoredFontIntoDB(fontsCount, crcMap[fontsCount - 1], fontData, headers);

                    // Only the entry found closest to the end is needed, so the scan stops after
                    // the first read.
                    break;
                }
            }

            // A Working notice at the full count is sent first, then the End notice with the same
            // values.
            progress.NotificationType = RequestProgress.en_NotificationType.Working;
            progress.Text = "Importing Font " + fontsCount + "/" + fontsCount;
            progress.Value = fontsCount;
            if (del != null)
            {
                del(progress);
            }

            progress.NotificationType = RequestProgress.en_NotificationType.End;
            progress.Text = "Importing Font " + fontsCount + "/" + fontsCount;
            progress.Value = fontsCount;
            if (del != null)
            {
                del(progress);
            }


        }
        /// <summary>
        /// Restores every image from PLC flash. Command 0x10/0x07 gives the image table address,
        /// where a library header is followed by one fixed-size entry per image. The header's
        /// marker bytes and a 16-bit word-sum checksum over the header and all entries are checked
        /// before any image is read. Each image with a non-zero size is read, decompressed when
        /// needed, checked by CRC and length, recompressed locally and stored. Images with no size
        /// are stored with empty data, so indices stay aligned.
        /// </summary>
        private void restoreImagesFromPLC(ComDriver.ProgressStatusChangedDelegate del)
        {
            int imgAddr = 0; //DWORD = int 4
            int imgHeaderSize = Utils.ImageLibraryHeader.GetSize();
            int imgEntrySize = Utils.ImageHeader.GetSize();
            Utils.ImageHeader[] imgHeaders;
            byte[] headerDataBytes;

            //Read Image table address
            var firstCmd = new BinaryRequest
            {
                CommandCode = 0x10,
                SubCommand = 0x07
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] firstReadCmd =
            {
                firstCmd
            };
            Plc.ReadWrite(ref firstReadCmd);
            // The first four reply bytes are the flash address of the image table.
            imgAddr = BitConverter.ToInt32(firstCmd.IncomingBuffer, 0);

            //Read Image Table Header
            var progress = new RequestProgress();
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Start;
            progress.Text = "Reading Main Images Header";
            progress.Value = 0;
            if (del != null)
            {
                del(progress);
            }

            var secondCmd = new BinaryRequest
            {
                CommandCode = 0x01,
                Address = imgAddr,
                ElementsCount = imgHeaderSize,
                ChunkSizeAlignment = 2,
                FlashBankSize = 256 * 1024,
                SubCommand = 0x01
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] secondReadCmd =
            {
                secondCmd
            };
            Plc.ReadWrite(ref secondReadCmd);
            progress.NotificationType = RequestProgress.en_NotificationType.End;
            progress.Value = 100;
            if (del != null)
            {
                del(progress);
            }
            headerDataBytes = secondCmd.IncomingBuffer;

            // The library header is parsed before bytes 8..11 are zeroed further down, so Checksum
            // keeps the value read from flash.
            var imgHeader = new Utils.ImageLibraryHeader(secondCmd.IncomingBuffer);

            //Validate header
            if (imgHeader.byte_I != 73 || imgHeader.byte_T != 84 || imgHeader.Crc == -1)
            {
                throw new RemoteDisplayException("The Image table header contains invalid data.", eRemotePlcException.UnexpectedError);
            }

            imgHeaders = new Utils.ImageHeader[(int)imgHeader.NumImages];

            //Read images headers
            progress.Minimum = 0;
            progress.Maximum = 100;
            progress.NotificationType = RequestProgress.en_NotificationType.Start;
            progress.Text = "Reading Images Headers";
            progress.Value = 0;
            if (del != null)
            {
                del(progress);
            }

            var thirdCmd = new BinaryRequest
            {
                CommandCode = 0x01,
                Address = imgAddr + imgHeaderSize,
                ElementsCount = imgEntrySize * imgHeader.NumImages,
                ChunkSizeAlignment = 2,
                FlashBankSize = 256 * 1024,
                SubCommand = 0x01
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] thirdReadCmd =
            {
                thirdCmd
            };
            Plc.ReadWrite(ref thirdReadCmd);
            progress.NotificationType = RequestProgress.en_NotificationType.End;
            progress.Value = 100;
            if (del != null)
            {
                del(progress);
            }

            // Slices the reply into imgEntrySize-byte pieces, one ImageHeader per image, in table
            // order.
            for (var i = 0; i < imgHeaders.Length; i++)
            {
                byte[] imgEntry = new byte[imgEntrySize];
                Array.Copy(thirdCmd.IncomingBuffer, i * imgEntrySize, imgEntry, 0, imgEntrySize);
                imgHeaders[i] = new Utils.ImageHeader(imgEntry);
            }

            //Validate checksum
            var originalCrc = imgHeader.Checksum;
            // Bytes 8..11 of the header are set to zero before summing, so those four bytes add
            // nothing to the checksum.
            headerDataBytes[8] = 0;
            headerDataBytes[9] = 0;
            headerDataBytes[10] = 0;
            headerDataBytes[11] = 0;
            // The checksum covers the library header and every image entry together. Because
            // CalcChecksum reads 2-byte words, the combined length has to be even.
            var crcBuffer = new byte[imgHeaderSize + thirdCmd.IncomingBuffer.Length];
            Array.Copy(headerDataBytes, 0, crcBuffer, 0, headerDataBytes.Length);
            Array.Copy(thirdCmd.IncomingBuffer, 0, crcBuffer, headerDataBytes.Length, thirdCmd.IncomingBuffer.Length);
            if (CalcChecksum(crcBuffer) != originalCrc)
            {
                throw new RemoteDisplayException("The calculated checksum for the images does not match the expected checksum.", eRemotePlcException.UnexpectedError);
            }

            //Read Images
            progress.Minimum = 0;
            progress.Maximum = imgHeaders.Length + 1;
            progress.NotificationType = RequestProgress.en_NotificationType.Start;
            progress.Text = "Importing Images...";
            progress.Value = 0;
            if (del != null)
            {
                del(progress);
            }

            //Read Images
            for (var i = 0; i < imgHeaders.Length; i++)
            {
                progress.NotificationType = RequestProgress.en_NotificationType.Working;
                progress.Text = "Importing Image " + (i + 1) + "/" + imgHeaders.Length;
                progress.Value = i;
                if (del != null)
                {
                    del(progress);
                }

                // An entry whose Dx and Dy are both 0 or less has no pixel data to read.
                if (imgHeaders[i].Dx > 0 || imgHeaders[i].Dy > 0)
                {
                    var fourthCmd = new BinaryRequest
                    {
                        CommandCode = 0x01,
                        Address = imgHeaders[i].ImgAddrInFlash,
                        ElementsCount = imgHeaders[i].NumOfBytesInFlash,
                        ChunkSizeAlignment = 2,
                        FlashBankSize = 256 * 1024,
                        SubCommand = 0x01
                    };
                    Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] fourthReadCmd =
                    {
                        fourthCmd
                    };
                    Plc.ReadWrite(ref fourthReadCmd);
                    byte[] imgData = fourthCmd.IncomingBuffer;

                    // Compression type 1 is run-length encoded. Image type 16 uses the 16-bpp
                    // variant, and every other type uses the general one.
                    if (imgHeaders[i].CompressionType == 1)
                    {
                        if (imgHeaders[i].ImageType == 16)
                        {
                            imgData = Utils.UnCompressDataRlcFor16Bpp(imgData);
                        }
                        else
                        {
                            imgData = Utils.UnCompressDataRlc(imgData);
                        }
                    }
                    // The CRC is accepted in one of two forms: over the pixel data alone, or over
                    // the UTF-16 text of Dx and then Dy followed by the data. For example, Dx = 12
                    // and Dy = 5 put the 6 bytes of "12" and "5" ahead of the data.
                    if (Utils.CalcCrc(imgData) != imgHeaders[i].Crc)
                    {
                        List<byte> buffer = new List<byte>();
                        buffer.AddRange(Encoding.Unicode.GetBytes(imgHeaders[i].Dx.ToString()));
                        buffer.AddRange(Encoding.Unicode.GetBytes(imgHeaders[i].Dy.ToString()));
                        buffer.AddRange(imgData);
                        if (Utils.CalcCrc(buffer.ToArray()) != imgHeaders[i].Crc)
                        {
                            throw new RemoteDisplayException("Image decompression failed on either checksum or size.", eRemotePlcException.UnexpectedError); //Could not restore image , image corrupted
                        }
                    }

                    // The decompressed size must be exactly ImgLengthInWords * 2 bytes. For
                    // example, 100 words must give 200 bytes, whichever CRC form matched.
                    if (imgData.Length != imgHeaders[i].ImgLengthInWords * 2)
                    {
                        throw new RemoteDisplayException("Image decompression failed on either checksum or size.", eRemotePlcException.UnexpectedError); //Could not restore image , image corrupted
                    }

                    //Write to local DB
                    byte[] imgCompress = Utils.CompressData(imgData);
                    // Images are stored under their 0-based table index, unlike fonts, which use
                    // 1-based numbers. The data is recompressed locally first.
                    m_DAL.insertRestoredImageIntoDB(i, imgCompress, imgHeaders[i]);
                }
                else
                {
                    // An empty array keeps the image's entry in the database even though it has no
                    // pixel data.
                    m_DAL.insertRestoredImageIntoDB(i, new byte[0], imgHeaders[i]);
                }

                progress.NotificationType = RequestProgress.en_NotificationType.Working;
                progress.Text = "Importing Image " + (i + 1) + "/" + imgHeaders.Length;
                progress.Value = i + 1;
                if (del != null)
                {
                    del(progress);
                }
            }
            progress.NotificationType = RequestProgress.en_NotificationType.End;
            progress.Text = "Importing Image " + imgHeaders.Length + "/" + imgHeaders.Length;
            progress.Value = imgHeaders.Length;
            if (del != null)
            {
                del(progress);
            }

        }
        /// <summary>
        /// Adds up the buffer as signed little-endian 16-bit words and keeps only the low 24 bits
        /// of the total. The length must be even, because each step reads two bytes. For example,
        /// bytes 01 00 FF FF sum to 1 + (-1) = 0, and a total of -2 becomes 0xFFFFFE.
        /// </summary>
        private int CalcChecksum(byte[] binData)
        {
            int crc = 0;
            for (var i = 0; i < binData.Length; i += 2)
            {
                crc += BitConverter.ToInt16(binData, i);
            }
            crc &= 0xffffff;
            return crc;
        }
        /// <summary>
        /// Maps the four alarm screen statuses to command codes 33 to 36 and replaces dataToDisplay
        /// with a copy of the reply. Any other status, a failed request or a failed copy leaves the
        /// caller's buffer exactly as it was.
        /// </summary>
        private void readAlarmsDisplayData(en_ScreenStatus screenStatus, ref byte[] dataToDisplay)
        {
            int cmdCode;

            switch (screenStatus)
            {
                case en_ScreenStatus.AlarmGroupList:
                    cmdCode = 33;
                    break;
                case en_ScreenStatus.AlarmsList:
                    cmdCode = 34;
                    break;
                case en_ScreenStatus.AlarmDetails:
                    cmdCode = 35;
                    break;
                case en_ScreenStatus.AlarmsHistory:
                    cmdCode = 36;
                    break;
                // Statuses other than the four alarm screens send no request at all.
                default:
                    return;
            }

            //Read Display data
            BinaryRequest cmd = new BinaryRequest
            {
                CommandCode = cmdCode
            };
            Evteria.ComDriver.Messages.DataRequest.ReadWriteRequest[] readCmd =
                                                                         {
                                                                         cmd
                                                                     };
            // Errors from the request are swallowed, so the caller keeps showing its previous
            // data.
            try
            {

                Plc.ReadWrite(ref readCmd);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                // The new array is assigned only after its size is read from the reply. If
                // IncomingBuffer is null, the exception is thrown before assignment and is caught,
                // leaving the old buffer in place.
                dataToDisplay = new byte[cmd.IncomingBuffer.Length];
                Array.Copy(cmd.IncomingBuffer, 0, dataToDisplay, 0, dataToDisplay.Length);
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
