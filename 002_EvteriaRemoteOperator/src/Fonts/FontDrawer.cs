/*
 * Renders text into a Bitmap from one of two sources: the bitmap fonts the DAL loads into
 * m_FontsList, or, when UseMachineFonts is on, GDI fonts rebuilt from the LOGFONT records in
 * FontsInfoDlu. DrawText is the entry point. An alignment other than None goes to
 * drawTextWithAlignment, which splits the text into lines, positions each line from its measured
 * width and calls DrawText again with None. A machine-font index goes to
 * drawTextUsingMachineFonts, and anything else is drawn glyph by glyph in DrawText itself.
 * CalculateLineLength and CalculateTextPosition choose fonts the same way, so font index 0xff
 * always selects the bitmap fonts.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Evteria.RemoteOperator.Fonts
{
    internal class FontDrawer
    {
        #region Constants

        private const int DEFAULT_FONT_INDEX = 0;

        #endregion

        #region Fields

        /// <summary>
        /// Bitmap fonts, keyed by the font index as a string. A missing key gets null from
        /// OrderedDictionary and falls back to DEFAULT_FONT_INDEX. Being an int, that index selects
        /// by position, so the default is whichever font sits first.
        /// </summary>
        private OrderedDictionary m_FontsList;

        private bool m_UseMachineFonts;
        /// <summary>
        /// GDI fonts keyed "0" to "n-1" in record order, so key and position agree. Null while
        /// machine fonts are off.
        /// </summary>
        private OrderedDictionary m_MachineFonts;

        #endregion

        #region Properties

        /// <summary>
        /// Raw machine-font block. It is parsed only at the moment UseMachineFonts is set to true,
        /// so it must be assigned first.
        /// </summary>
        public byte[] FontsInfoDlu { get; set; }

        /// <summary>
        /// Turning this on parses FontsInfoDlu. If the parse rejects the data, it sets this
        /// property back to false, which runs the else branch and clears FontsInfoDlu and
        /// m_MachineFonts. Turning it off empties FontsInfoDlu, so enabling it again needs a fresh
        /// block.
        /// </summary>
        public bool UseMachineFonts
        {
            get
            {
                return m_UseMachineFonts;
            }

            set
            {
                m_UseMachineFonts = value;
                if (m_UseMachineFonts)
                    recontructFontsFromFontsInfoDlu();
            	else
                {
                    FontsInfoDlu = new byte[0];
                    m_MachineFonts = null;
                }
            }
        }

        #endregion

        #region Ctor and methods

        /// <summary>
        /// Both fills target the same dictionary, regular fonts first. The drawing code falls back
        /// to whatever entry ends up at position 0.
        /// </summary>
        public  FontDrawer(DAL dal){
            m_FontsList = new OrderedDictionary();
            dal.FillListWithFontsFromConnection(ref m_FontsList);
            dal.FillListWithDosFontsFromConnection(ref m_FontsList);
        }

        /// <summary>
        /// Turns each byte into the char with the same code, 0 to 255, without any code page:
        /// {0x41, 0xE9} gives "Aé".
        /// </summary>
        public static string GetStringFromBytes(byte[] textBytes)
        {
            var stringBuilder = new StringBuilder();
            for(int i=0; i < textBytes.Length; i++)
            {
                stringBuilder.Append((char)textBytes[i]);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Colors are indexes into the color table. In the bitmap path x advances by each glyph
        /// width from left. keypadCursorIndex marks one char drawn with swapped colors, and -1
        /// means no cursor. isTransparent keys out the back color instead of painting it.
        /// </summary>
        public void DrawText(int left, int top, string text, Bitmap bitmap, int fontIndex, int textColorIndex, int backColorIndex, en_TextAlignment textAlignment, int keypadCursorIndex = -1, bool isTransparent = false)
        {
            if (textAlignment != en_TextAlignment.None)
            {
                drawTextWithAlignment(left, top, text, bitmap,
                                      fontIndex, textColorIndex, backColorIndex, textAlignment, isTransparent);
                return;
            }

            var y = top;
            var x = left;
            var cursorFlag = false;

            var backColor = DrawingUtils.GetRgbFromColorTable(backColorIndex);
            var textColor = DrawingUtils.GetRgbFromColorTable(textColorIndex);

            if (UseMachineFonts && fontIndex != 0xff/*default font*/)
            {
                drawTextUsingMachineFonts(left, top, text, bitmap,
                                            fontIndex, textColorIndex, backColorIndex, keypadCursorIndex, isTransparent);
                return;
            }

            Font currentFont;

            // fontIndex.ToString() is a key, so a missing font yields null rather than an
            // exception, and the null check below then takes the first entry by position.
            try
            {
                currentFont = (Font)m_FontsList[fontIndex.ToString()];
            }
            catch
            {
                currentFont = (Font)m_FontsList[DEFAULT_FONT_INDEX];
            }
            if (currentFont == null)
                currentFont = (Font)m_FontsList[DEFAULT_FONT_INDEX];
            
            var fontHeight = currentFont.FontHeight;

            var gr = Graphics.FromImage(bitmap);

            // '\n' moves down one font height without resetting x, and '\r' returns x to left
            // without moving down, so a "\r\n" pair starts a new line. Neither char draws anything
            // or adds width.
            for (var j = 0; j < text.Length; j++)
            {
                var ch = text[j];
                if (ch == '\n')
                {
                    y += fontHeight;
                    continue;
                }
                if (ch == '\r')
                {
                    x = left;
                    continue;
                }

                var charProp = currentFont.GetCharProperties(ch);

                var saveBackColor = backColor;
                var saveTextColor = textColor;

                if (isTransparent)
                {
                    // in transparency mode, save the text color to the back and make sure the texts color is different
                    if (backColor == textColor) // invert the text color (don't support this feature so well)
                        backColor =
                            Color.FromArgb(255 - textColor.R,
                                           255 - textColor.G,
                                           255 - textColor.B);

                    var bmap = DrawingUtils.BytesToBmp(charProp.CharImageBytes, charProp.CharWidth, currentFont.FontHeight,
                                              backColor, textColor);

                    // Pixels exactly matching backColor are skipped, leaving only the glyph
                    // strokes on the target bitmap.
                    var imageAttributes = new ImageAttributes();
                    imageAttributes.SetColorKey(backColor, backColor);

                    var rectangle = new Rectangle(x, y, bmap.Width, bmap.Height);
                    if(bmap != null)
                        gr.DrawImage(bmap, rectangle, 0, 0, bmap.Width, bmap.Height, GraphicsUnit.Pixel, imageAttributes);
                }
                else
                {
                    //cursor
                    if (j == keypadCursorIndex)
                    {
                        // reverse backgound and forground
                        backColor = saveTextColor;
                        textColor = saveBackColor;
                        cursorFlag = true;
                    }

                    var bmap = DrawingUtils.BytesToBmp(charProp.CharImageBytes, charProp.CharWidth, currentFont.FontHeight,
                                                  backColor, textColor);

                    if (bmap != null)
                        gr.DrawImage(bmap, new Point(x, y));
                }

                // Restores the colors swapped for the cursor so later chars draw normally.
                if (j == keypadCursorIndex)
                {
                    backColor = saveBackColor;
                    textColor = saveTextColor;
                }

                x += charProp.CharWidth;
            }

            //cursro wrap
            if (keypadCursorIndex > -1 && !isTransparent && !cursorFlag)
            {
                var charProp = currentFont.GetCharProperties((char)1);
                var bmap = DrawingUtils.BytesToBmp(charProp.CharImageBytes, charProp.CharWidth,
                                               currentFont.FontHeight,
                                               textColor, backColor);
                if (bmap != null)
                    gr.DrawImage(bmap, new Point(x, y));
            }


            gr.Dispose();
        }

        #endregion

        #region Calculations

        /// <summary>
        /// Sums glyph widths without counting line breaks, so multi-line text gives the width of
        /// all lines combined. An unknown font index falls back to the default font, as in drawing.
        /// </summary>
        internal int CalculateLineLength(string text, int fontIndex)
        {
            int lineLength = 0;

            // Machine fonts measure the whole string at once with TextRenderer instead of summing
            // glyph widths.
            if (UseMachineFonts && fontIndex != 0xff/*default font*/)
            {
                System.Drawing.Font currentFont;
                try
                {
                    currentFont = (System.Drawing.Font)m_MachineFonts[fontIndex.ToString()];
                }
                catch
                {
                    currentFont = (System.Drawing.Font)m_MachineFonts[DEFAULT_FONT_INDEX];
                }
                if (currentFont == null)
                    currentFont = (System.Drawing.Font)m_MachineFonts[DEFAULT_FONT_INDEX];

                // The throwaway 10 x 10 bitmap only supplies a Graphics for measuring; its size
                // does not limit the result.
                var bmp = new Bitmap(10, 10);
                var gr = Graphics.FromImage(bmp);

                Size s = getStringSize(text, currentFont, gr);

                gr.Dispose();
                bmp.Dispose();

                return s.Width;
            }

            var font = (Font)m_FontsList[fontIndex.ToString()];
            if (font == null)
                font = (Font)m_FontsList[DEFAULT_FONT_INDEX];

            for (var j = 0; j < text.Length; j++)
            {
                var ch = text[j];
                switch (ch)
                {
                    case '\n':
                        continue;
                    case '\r':
                        continue;
                }

                // Example: glyph widths of 6, 7 and 6 for "abc" give 19.
                var charProp = font.GetCharProperties(ch);

                lineLength += charProp.CharWidth;
            }

            return lineLength;
        }

        /// <summary>
        /// Returns a rectangle the size of the measured text, placed inside boundingRectangle
        /// according to textAlignment. In the bitmap path the width comes from CalculateLineLength
        /// and the height is one font height, whatever the line count.
        /// </summary>
        internal Rectangle CalculateTextPosition(Rectangle boundingRectangle, en_TextAlignment textAlignment, string text, int fontIndex)
        {
            int width = 0;
            int height = 0;            
            Rectangle textRect = new Rectangle();

            if (UseMachineFonts && fontIndex != 0xff/*default font*/)
            {
                System.Drawing.Font currentFont;
                try
                {
                    currentFont = (System.Drawing.Font)m_MachineFonts[fontIndex.ToString()];
                }
                catch
                {
                    currentFont = (System.Drawing.Font)m_MachineFonts[DEFAULT_FONT_INDEX];
                }
                if (currentFont == null)
                    currentFont = (System.Drawing.Font)m_MachineFonts[DEFAULT_FONT_INDEX];

                var bmp = new Bitmap(10, 10);
                var gr = Graphics.FromImage(bmp);

                Size s = getStringSize(text, currentFont, gr);

                gr.Dispose();
                bmp.Dispose();

                width = s.Width; height = s.Height;
            }
            else
            {
                Font currentFont;
                try
                {
                    currentFont = (Font)m_FontsList[fontIndex.ToString()];
                }
                catch
                {
                    currentFont = (Font)m_FontsList[DEFAULT_FONT_INDEX];
                }
                if (currentFont == null)
                    currentFont = (Font)m_FontsList[DEFAULT_FONT_INDEX];
                width = CalculateLineLength(text, fontIndex); height = currentFont.FontHeight;
            }

            textRect.Width = width;
            textRect.Height = height;

            // Centering uses (Right + X - size) / 2, which equals X + (box size - text size) / 2:
            // a box at X 10 with width 100 and 40-pixel text gives (110 + 10 - 40) / 2 = 40.
            // Integer division drops odd halves, and text larger than the box starts before the
            // box's left or top edge.
            switch (textAlignment)
            {
                case en_TextAlignment.LeftUp:
                    textRect.X = boundingRectangle.X;
                    textRect.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.LeftCenter:
                    textRect.X = boundingRectangle.X;
                    textRect.Y = (boundingRectangle.Bottom + boundingRectangle.Y - height) / 2; 
                    break;
                case en_TextAlignment.LeftBottom:
                    textRect.X = boundingRectangle.X;
                    textRect.Y = boundingRectangle.Bottom - height;
                    break;
                case en_TextAlignment.MiddleUp: 
                    textRect.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    textRect.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.MiddleCenter:
                    textRect.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    textRect.Y = (boundingRectangle.Bottom + boundingRectangle.Y - height) / 2;                    
                    break;
                case en_TextAlignment.MiddleBottom:
                    textRect.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    textRect.Y = boundingRectangle.Bottom - height;
                    break;
                case en_TextAlignment.RightUp:
                    textRect.X = boundingRectangle.Right - width;
                    textRect.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.RightCenter:
                    textRect.X = boundingRectangle.Right - width; 
                    textRect.Y = (boundingRectangle.Bottom + boundingRectangle.Y - height) / 2;
                    break;
                case en_TextAlignment.RightBottom:
                    textRect.X = boundingRectangle.Right - width;
                    textRect.Y = boundingRectangle.Bottom - height;
                    break;
                // None, and any value outside the enum, is placed middle-bottom.
                default:
                    textRect.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    textRect.Y = boundingRectangle.Bottom - height;
                    break;
            }
            return textRect;
        }

        #endregion

        #region Private methods

        #region Drawing

        /// <summary>
        /// Unlike in CalculateTextPosition, left and top here are an anchor point. Each line is
        /// shifted so the anchor ends up at its left, center or right, and at the top, middle or
        /// bottom of the whole block.
        /// </summary>
        private void drawTextWithAlignment(int left, int top, string text, Bitmap bitmap, int fontIndex, int textColorIndex, int backColorIndex, en_TextAlignment textAlignment, bool isTransparent)
        {
            int x, y;
            Font currentFont;

            // Only "\r\n" splits lines. A lone '\n' or '\r' stays inside its line and is handled
            // by DrawText.
            var textLines = text.Split(new string[]{"\r\n"}, StringSplitOptions.None);

            try
            {
                currentFont = (Font)m_FontsList[fontIndex.ToString()];
            }
            catch
            {
                currentFont = (Font)m_FontsList[DEFAULT_FONT_INDEX];
            }
            if (currentFont == null)
                currentFont = (Font)m_FontsList[DEFAULT_FONT_INDEX];

            var fontHeight = currentFont.FontHeight;
            // With machine fonts, the line step becomes the measured height of "X" in the machine
            // font, replacing the bitmap font height read above.
            if (UseMachineFonts && fontIndex != 0xff/*default font*/)
            {
                var machineFont = (System.Drawing.Font)m_MachineFonts[fontIndex.ToString()] ?? (System.Drawing.Font)m_MachineFonts[DEFAULT_FONT_INDEX];
                using (var gr = Graphics.FromImage(bitmap))
                    fontHeight = getStringSize("X", machineFont, gr).Height;
            }

            // Block top: three lines of 12 pixels with top 100 start at 64 for bottom alignment
            // and at 82 for center alignment.
            y = calculateLineTopPosition(top, textLines.Count(), fontHeight, textAlignment);
            for (int i = 0; i < textLines.Count(); i++)
            {
                string textLine = textLines[i];
                x = calculateLineLeftPosition(left, textLine, fontIndex, textAlignment);
                // Each line is drawn with None, so DrawText does not come back here, and with -1,
                // so aligned text never shows a cursor.
                DrawText(x, y, textLine, bitmap, fontIndex, textColorIndex, backColorIndex, en_TextAlignment.None, 
                    -1, isTransparent);
                y = y + fontHeight;
            }

            currentFont = null;

        }

        /// <summary>
        /// Draws char by char with Graphics.DrawString, advancing x by each char's measured width
        /// and y by the height of "X". Unless isTransparent is set, each char first gets a
        /// back-colored rectangle. The cursor char instead gets a text-colored rectangle with
        /// back-colored text.
        /// </summary>
        private void drawTextUsingMachineFonts(int left, int top, string text, Bitmap bitmap, int fontIndex, int textColorIndex, int backColorIndex, int keypadCursorIndex, bool isTransparent)
        {
            // DrawText's bitmap path draws char code 1 as the cursor glyph; here that code prints
            // as a space.
            text = text.Replace((char)1, ' ');

            System.Drawing.Font currentFont;
            try
            {
                currentFont = (System.Drawing.Font)m_MachineFonts[fontIndex.ToString()];
            }
            catch
            {
                currentFont = (System.Drawing.Font)m_MachineFonts[DEFAULT_FONT_INDEX];
            }
            if (currentFont == null)
                currentFont = (System.Drawing.Font)m_MachineFonts[DEFAULT_FONT_INDEX];

            // Reinterprets the text's bytes in the font's own code page, so byte values map to
            // that charset's characters.
            text = convertTextFromAnsiiToCharsetEncoding(text, currentFont);

            var gr = Graphics.FromImage(bitmap);
            
            var y = top;
            var x = left;

            var charHeight = getStringSize("X", currentFont, gr).Height;

            for (var i = 0; i < text.Length; i++)
            {
                var ch = text.Substring(i, 1);
                if (ch == "\n")
                {
                    y += charHeight;
                    continue;
                }
                if (ch == "\r")
                {
                    x = left;
                    continue;
                }

                var charWidth = getStringSize(ch, currentFont, gr).Width;

                if (keypadCursorIndex == i && !isTransparent)
                {
                    DrawingUtils.DrawFlatRectangle(x, y, charWidth, charHeight, DrawingUtils.GetRgbFromColorTable(textColorIndex), bitmap);
                    var solidBrush = new SolidBrush(DrawingUtils.GetRgbFromColorTable(backColorIndex));
                    gr.DrawString(ch, currentFont, solidBrush, x, y, StringFormat.GenericTypographic);
                    solidBrush.Dispose();
                }
                else
                {
                    if(!isTransparent)
                        DrawingUtils.DrawFlatRectangle(x, y, charWidth, charHeight, DrawingUtils.GetRgbFromColorTable(backColorIndex), bitmap);
                    var solidBrush = new SolidBrush(DrawingUtils.GetRgbFromColorTable(textColorIndex));
                    gr.DrawString(ch, currentFont, solidBrush, x, y, StringFormat.GenericTypographic);
                    solidBrush.Dispose();
                }                

                x += charWidth;
            }

            //cursro wrap
            if (keypadCursorIndex >= text.Length)
            {
                var textWidth = getStringSize(text, currentFont, gr).Width;
                var textSize = getStringSize("9", currentFont, gr);
                DrawingUtils.DrawFlatRectangle(left + textWidth, top, textSize.Width, textSize.Height, DrawingUtils.GetRgbFromColorTable(textColorIndex), bitmap);
                var solidBrush = new SolidBrush(DrawingUtils.GetRgbFromColorTable(backColorIndex));
                gr.DrawString(" ", currentFont, solidBrush, left + textWidth, top, StringFormat.GenericTypographic);
                solidBrush.Dispose();
            }

            gr.Dispose();
        }

        /// <summary>
        /// Encodes with Windows-1252, which cannot carry chars outside that set, then decodes the
        /// bytes with the code page Utils.getCodePageByCharset returns for the font's GdiCharSet.
        /// If that step throws, the bytes are decoded as 1252 again.
        /// </summary>
        private string convertTextFromAnsiiToCharsetEncoding(string text, System.Drawing.Font font)
        {
            byte[] asciiBytes = Encoding.GetEncoding(1252/*ANSI*/).GetBytes(text);
            string convertedText = "";
            try
            {
                convertedText = Encoding.GetEncoding(Utils.getCodePageByCharset(font.GdiCharSet)).GetString(asciiBytes);
            }
            catch
            {
                convertedText = Encoding.GetEncoding(1252/*ANSI*/).GetString(asciiBytes);
            }
            return convertedText;
        }

        #endregion

        #region Calculations

        /// <summary>
        /// Measures with TextRenderer using no padding and an unbounded proposed size, so the
        /// result is the text's own extent.
        /// </summary>
        private Size getStringSize(string text, System.Drawing.Font font, Graphics g)
        {
            var f = TextFormatFlags.NoPadding;
            var size = new Size(int.MaxValue, int.MaxValue);

            return TextRenderer.MeasureText(g, text, font, size, f);
        }

        #endregion

        #region Machine Fonts

        #region LogFont structure

        /// <summary>
        /// Mirrors the Win32 LOGFONT field order for Font.FromLogFont. FaceName holds 64 bytes,
        /// room for 32 UTF-16 chars.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct LogFont
        {
            public int Height;
            public int Width;
            public int Escapement;
            public int Orientation;
            public int Weight;
            public Byte Italic;
            public Byte Underline;
            public Byte StrikeOut;
            public Byte Charset;
            public Byte OutPrecision;
            public Byte ClipPrecision;
            public Byte Quality;
            public Byte PitchAndFamily;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Byte[] FaceName;
        }

        #endregion

        /// <summary>
        /// FontsInfoDlu layout: 'F', 'I', an unread byte, a font count, then one 60-byte record per
        /// font. Each record holds five Int32 values (height, width, escapement, orientation,
        /// weight), eight single bytes and a 32-byte ANSI face name. A failed check sets
        /// UseMachineFonts to false instead of throwing.
        /// </summary>
        private void recontructFontsFromFontsInfoDlu()
        {
            if (FontsInfoDlu == null || FontsInfoDlu.Length < 4)
            {
                UseMachineFonts = false;
                return;
            }
            if (FontsInfoDlu[0] != 'F' || FontsInfoDlu[1] != 'I')
            {
                UseMachineFonts = false;
                return;
            }

            var fontCount = FontsInfoDlu[3];
            // Example: 2 fonts need 4 + 2 * 60 = 124 bytes; record 1 starts at 64 and its face
            // name at 92.
            if (FontsInfoDlu.Length < fontCount * 60 + 4)
            {
                UseMachineFonts = false;
                return;
            }

            m_MachineFonts = new OrderedDictionary();
            for (int i = 0; i < fontCount; i++)
            {
                var logFont = new LogFont()
                {
                    Height = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * i + 00),
                    Width = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * i + 4),
                    Escapement = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * i + 8),
                    Orientation = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * i + 12),
                    Weight = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * i + 16),

                    Italic = FontsInfoDlu[4 + 60 * i + 20],
                    Underline = FontsInfoDlu[4 + 60 * i + 21],
                    StrikeOut = FontsInfoDlu[4 + 60 * i + 22],

                    Charset = FontsInfoDlu[4 + 60 * i + 23],

                    OutPrecision = FontsInfoDlu[4 + 60 * i + 24],
                    ClipPrecision = FontsInfoDlu[4 + 60 * i + 25],

                    Quality = FontsInfoDlu[4 + 60 * i + 26],
                    PitchAndFamily = FontsInfoDlu[4 + 60 * i + 27],
                    // Font.FromLogFont reads the Unicode layout, so the 32-byte ANSI face name
                    // becomes 32 UTF-16 characters.
                    FaceName = Encoding.Unicode.GetBytes(Encoding.GetEncoding(1252/*ANSI*/).GetString(FontsInfoDlu, 4 + 60 * i + 28, 32)),
                };
                System.Drawing.Font font;
                // A record that FromLogFont rejects still gets an entry, a fixed 8-point font, so
                // later indexes keep their keys.
                try
                {
                    font = System.Drawing.Font.FromLogFont(logFont);
                }
                catch
                {
                    font = new System.Drawing.Font("Microsoft Sans Serif", 8);
                }
                m_MachineFonts.Add(i.ToString(), font);
            }
        }

        #endregion

        #region other calculations

        /// <summary>
        /// Moves the block up by its full height for bottom alignments or by half its height for
        /// center alignments. Other alignments keep top as the first line's top.
        /// </summary>
        private int calculateLineTopPosition(int top, int numberOfLines, int fontHeight, en_TextAlignment textAlignment)
        {
            int y = top;
            switch (textAlignment)
            {
                case en_TextAlignment.LeftBottom:
                case en_TextAlignment.MiddleBottom:
                case en_TextAlignment.RightBottom:
                    y = top - (numberOfLines * fontHeight);
                    break;
                case en_TextAlignment.LeftCenter:
                case en_TextAlignment.MiddleCenter:
                case en_TextAlignment.RightCenter:
                    y = top - ((numberOfLines * fontHeight) / 2);
                    break;
            }
            return y;
        }

        /// <summary>
        /// Does the same for x using the measured line width: half for middle alignments, the full
        /// width for right alignments.
        /// </summary>
        private int calculateLineLeftPosition(int left, string text, int fontIndex, en_TextAlignment textAlignment)
        {
            int x = left;
            int lineLength = CalculateLineLength(text, fontIndex);
            switch (textAlignment)
            {
                case en_TextAlignment.MiddleUp:
                case en_TextAlignment.MiddleCenter:
                case en_TextAlignment.MiddleBottom:
                    x = left - (lineLength / 2);
                    break;
                case en_TextAlignment.RightUp:
                case en_TextAlignment.RightCenter:
                case en_TextAlignment.RightBottom:
                    x = left - lineLength;
                    break;
            }
            return x;
        }

        #endregion

        #endregion

        #region Enums

        /// <summary>
        /// None (-1) marks plain drawing at left/top. Values 0 to 8 step through up, center and
        /// bottom within each horizontal column, in the order left, middle, right.
        /// </summary>
        public enum en_TextAlignment
        {
            None = -1,
            LeftUp = 0,
            LeftCenter = 1,
            LeftBottom = 2,
            MiddleUp = 3,
            MiddleCenter = 4,
            MiddleBottom = 5,
            RightUp = 6,
            RightCenter = 7,
            RightBottom = 8
        }

        #endregion

    }

}
