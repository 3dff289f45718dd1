/*
 * Draws and measures text on bitmaps from one of two font sources: bitmap fonts read through DAL
 * at construction, or GDI fonts rebuilt from the FontsInfoDlu bytes when UseMachineFonts is
 * switched on. FontsInfoDlu must be assigned before UseMachineFonts is set to true, since the
 * setter parses it then. Font index 255 is the DOS bitmap font and never uses machine fonts.
 * DrawText sends aligned text through drawTextWithAlignment, which splits it into lines and calls
 * DrawText back per line, and machine-font text through drawTextUsingMachineFonts; the measuring
 * methods make the same font choice.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Evteria.RemoteAccess.Fonts
{
    class FontDrawer
    {
        #region Members

        /// <summary>
        /// Bitmap fonts keyed by fontIndex as text; position 0, the first tblFonts row, is the
        /// fallback for unknown indexes.
        /// </summary>
        OrderedDictionary m_FontsList;
        bool m_UseMachineFonts;
        /// <summary>
        /// GDI fonts keyed "0" to count-1 in FontsInfoDlu order; null whenever UseMachineFonts is
        /// false.
        /// </summary>
        OrderedDictionary m_MachineFonts;

        #endregion

        #region Enumerator

        /// <summary>
        /// None makes DrawText treat left/top as the glyph origin; every other value makes it an
        /// anchor, and CalculateTextPosition places text inside a box by it.
        /// </summary>
        public enum en_TextAlignment
        {
            None = -1,
            LeftUp,
            LeftCenter,
            LeftBottom,
            MiddleUp,
            MiddleCenter,
            MiddleBottom,
            RightUp,
            RightCenter,
            RightBottom,

        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Bytes 0 and 1 are a fixed signature, byte 3 the font count, then one 60-byte record per
        /// font from offset 4.
        /// </summary>
        public byte[] FontsInfoDlu { get; set; }

        public bool UseMachineFonts
        {
            get
            {
                return m_UseMachineFonts;
            }
            // Setting true parses FontsInfoDlu and, on invalid data, switches itself back to
            // false; setting false empties FontsInfoDlu and drops the machine fonts, so the bytes
            // must be assigned again before re-enabling.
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

        #region struct

        /// <summary>
        /// Field order and sizes follow the Unicode LOGFONT layout that Font.FromLogFont reads;
        /// FaceName holds 32 UTF-16 characters.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct LogFont
        {
            public Int32 Height;
            public Int32 Width;
            public Int32 Escapement;
            public Int32 Orientation;
            public Int32 Weight;
            public byte Italic;
            public byte Underline;
            public byte StrikeOut;
            public byte Charset;
            public byte OutPrecision;
            public byte ClipPrecision;
            public byte Quality;
            public byte PitchAndFamily;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] FaceName; //=32
        }

        #endregion

        #region c'tor

        /// <summary>
        /// tblFonts is loaded before DosFont so its rows take positions 0 onward and position 0,
        /// the fallback, is its first row when it has rows.
        /// </summary>
        public FontDrawer(DAL dal)
        {
            m_FontsList = new OrderedDictionary();
            dal.FillListWithFontsFromConnection(ref m_FontsList);
            dal.FillListWithDosFontsFromConnection(ref m_FontsList);
        }

        #endregion

        #region Public Methods

        public void DrawText(int left, int top, string text, Bitmap bitmap, int fontIndex, int textColorIndex, int backColorIndex, en_TextAlignment textAlignment, int keypadCursorIndex, bool isTransparent)
        {
            if (textAlignment != en_TextAlignment.None)
            {
                drawTextWithAlignment(left, top, text, bitmap, fontIndex, textColorIndex, backColorIndex, textAlignment, isTransparent);
                return;
            }
            int curTop = top;
            int curLeft = left;
            int lastChar;
            int charHeight;
            bool cursorDrawn = false;

            Color backColor = DrawingUtils.GetRgbFromColorTable(backColorIndex);
            Color textColor = DrawingUtils.GetRgbFromColorTable(textColorIndex);

            // Aligned text reaches this test line by line through drawTextWithAlignment, so its
            // lines can still be drawn with machine fonts.
            if (UseMachineFonts && fontIndex != 255)
            {
                drawTextUsingMachineFonts(left, top, text, bitmap, fontIndex, textColorIndex, backColorIndex, keypadCursorIndex, isTransparent);
                return;
            }

            // The string key finds the font by fontIndex; a missing key yields null from
            // OrderedDictionary, which then falls back to position 0.
            Font curFont;
            try
            {
                curFont = (Font)m_FontsList[fontIndex.ToString()];
            }
            catch
            {
                curFont = (Font)m_FontsList[0];
            }
            if (curFont == null)
                curFont = (Font)m_FontsList[0];

            charHeight = curFont.FontHeight;

            Graphics graphics = Graphics.FromImage(bitmap);

            for (lastChar = 0; lastChar < text.Length; lastChar++)
            {
                char currChar = text[lastChar];

                if (currChar == '\n')
                {
                    curTop += charHeight;
                }
                else if (currChar == '\r')
                {
                    curLeft = left;
                }
                else
                {
                    Font.CharProperties properties = curFont.GetCharProperties(currChar);
                    Color tmpColor = backColor;
                    Color tmpTextColor = textColor;
                    // The glyph is rendered over backColor and that colour is then keyed out; when
                    // both colours match, backColor becomes its RGB inverse so the key does not
                    // erase the glyph too, e.g. white on white keys out black, and the change
                    // stays for the rest of the call.
                    if (isTransparent)
                    {
                        if (backColor == textColor)
                            backColor = Color.FromArgb(255 - textColor.R, 255 - textColor.G, 255 - textColor.B);
                        Bitmap tmpCharBitmap = DrawingUtils.BytesToBmp(properties.CharImageBytes, properties.CharWidth, curFont.FontHeight, backColor, textColor);

                        ImageAttributes attr = new ImageAttributes();
                        attr.SetColorKey(backColor, backColor);

                        Rectangle destRect = new Rectangle(curLeft, curTop, tmpCharBitmap.Width, tmpCharBitmap.Height);
                        if (tmpCharBitmap != null)
                            graphics.DrawImage(tmpCharBitmap, destRect, 0, 0, tmpCharBitmap.Width, tmpCharBitmap.Height, GraphicsUnit.Pixel, attr);
                    }
                    else
                    {
                        // In opaque mode the cursor character is drawn inverted by swapping the
                        // colours for this glyph only; cursorDrawn stops the end-of-text cursor
                        // from also being drawn.
                        if (lastChar == keypadCursorIndex)
                        {
                            backColor = tmpTextColor;
                            textColor = tmpColor;
                            cursorDrawn = true;
                        }
                        Bitmap tmpCharBitmap = DrawingUtils.BytesToBmp(properties.CharImageBytes, properties.CharWidth, curFont.FontHeight, backColor, textColor);
                        if (tmpCharBitmap != null)
                            graphics.DrawImage(tmpCharBitmap, new Point(curLeft, curTop));
                    }

                    if (lastChar == keypadCursorIndex)
                    {
                        backColor = tmpColor;
                        textColor = tmpTextColor;
                    }

                    curLeft += properties.CharWidth;
                }
            }
            // The fallback cursor glyph is drawn at the final pen position with the colours passed
            // in swapped order; transparent text never gets a cursor.
            if (keypadCursorIndex > -1 && !isTransparent && !cursorDrawn)
            {
                Font.CharProperties properties = curFont.GetCharProperties('\u0001');
                Bitmap tmpCharBitmap = DrawingUtils.BytesToBmp(properties.CharImageBytes, properties.CharWidth, curFont.FontHeight, textColor, backColor);
                if (tmpCharBitmap != null)
                    graphics.DrawImage(tmpCharBitmap, new Point(curLeft, curTop));
            }

            graphics.Dispose();
        }

        /// <summary>
        /// Returns the width in pixels of one line; line breaks add no width and an unknown bitmap
        /// font index falls back to the first loaded font.
        /// </summary>
        internal int CalculateLineLength(string text, int fontIndex)
        {
            int width = 0;

            // Machine fonts are measured through TextRenderer, which needs a Graphics, so one is
            // taken from a scratch 10x10 bitmap.
            if (UseMachineFonts && fontIndex != 255)
            {
                System.Drawing.Font curFont;
                try
                {
                    curFont = (System.Drawing.Font)m_MachineFonts[fontIndex.ToString()];
                }
                catch
                {
                    curFont = (System.Drawing.Font)m_MachineFonts[0];
                }
                if (curFont == null)
                    curFont = (System.Drawing.Font)m_MachineFonts[0];

                Bitmap tmpBitmap = new Bitmap(10, 10);
                Graphics g = Graphics.FromImage(tmpBitmap);
                Size stringSize = getStringSize(text, curFont, g);
                g.Dispose();
                return stringSize.Width;
            }

            Font theFont = (Font)m_FontsList[fontIndex.ToString()];
            if (theFont == null)
                theFont = (Font)m_FontsList[0];
            // Example: for "ab" then "c" with glyph widths 6, 6 and 4, the result is 16.
            for (int i = 0; i < text.Length; i++)
            {
                char theChar = text[i];
                if (theChar == '\n' || theChar == '\r')
                    continue;

                Font.CharProperties properties = theFont.GetCharProperties(theChar);
                width += properties.CharWidth;
            }
            return width;
        }

        /// <summary>
        /// Returns the rectangle the text occupies when aligned inside boundingRectangle; for
        /// bitmap fonts the height is one FontHeight, so multi-line text is placed as a single
        /// line. Example: X 10, Right 110 and text 40 wide give MiddleUp X = (110 + 10 - 40) / 2 =
        /// 40, centring the text on 60.
        /// </summary>
        internal Rectangle CalculateTextPosition(Rectangle boundingRectangle, en_TextAlignment textAlignment, string text, int fontIndex)
        {
            int width = 0;
            int height = 0;

            Rectangle result = new Rectangle();
            if (UseMachineFonts && fontIndex != 255)
            {
                System.Drawing.Font curFont;
                try
                {
                    curFont = (System.Drawing.Font)m_MachineFonts[fontIndex.ToString()];
                }
                catch
                {
                    curFont = (System.Drawing.Font)m_MachineFonts[0];
                }
                if (curFont == null)
                    curFont = (System.Drawing.Font)m_MachineFonts[0];

                Bitmap tmpBitmap = new Bitmap(10, 10);
                Graphics g = Graphics.FromImage(tmpBitmap);
                Size stringSize = getStringSize(text, curFont, g);
                g.Dispose();
                width = stringSize.Width;
                height = stringSize.Height;
            }
            else
            {
                Font curFont;
                try
                {
                    curFont = (Font)m_FontsList[fontIndex.ToString()];
                }
                catch
                {
                    curFont = (Font)m_FontsList[0];
                }
                if (curFont == null)
                    curFont = (Font)m_FontsList[0];

                width = CalculateLineLength(text, fontIndex);
                height = curFont.FontHeight;
            }

            result.Width = width;
            result.Height = height;
            switch (textAlignment)
            {
                case en_TextAlignment.LeftUp:
                    result.X = boundingRectangle.X;
                    result.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.LeftCenter:
                    result.X = boundingRectangle.X;
                    result.Y = (boundingRectangle.Bottom + boundingRectangle.Y - height) / 2;
                    break;
                case en_TextAlignment.LeftBottom:
                    result.X = boundingRectangle.X;
                    result.Y = boundingRectangle.Bottom - height;
                    break;
                case en_TextAlignment.MiddleUp:
                    result.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    result.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.MiddleCenter:
                    result.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    result.Y = (boundingRectangle.Bottom + boundingRectangle.Y - height) / 2;
                    break;
                case en_TextAlignment.MiddleBottom:
                    result.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    result.Y = boundingRectangle.Bottom - height;
                    break;
                case en_TextAlignment.RightUp:
                    result.X = boundingRectangle.Right - width;
                    result.Y = boundingRectangle.Y;
                    break;
                case en_TextAlignment.RightCenter:
                    result.X = boundingRectangle.Right - width;
                    result.Y = (boundingRectangle.Bottom + boundingRectangle.Y - height) / 2;
                    break;
                case en_TextAlignment.RightBottom:
                    result.X = boundingRectangle.Right - width;
                    result.Y = boundingRectangle.Bottom - height;
                    break;
                // None and any other value fall back to the MiddleBottom placement.
                default:
                    result.X = (boundingRectangle.Right + boundingRectangle.X - width) / 2;
                    result.Y = boundingRectangle.Bottom - height;
                    break;
            }
            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Treats left/top as an anchor for lines split on "\r\n": top is the block's top, centre
        /// or bottom and left each line's start, centre or end. Each line goes through DrawText
        /// with no alignment, no cursor and opaque colours, stepping down by the bitmap font's
        /// height.
        /// </summary>
        private void drawTextWithAlignment(int left, int top, string text, Bitmap bitmap, int fontIndex, int textColorIndex, int backColorIndex, en_TextAlignment textAlignment, bool isTransparent)
        {
            int curTop, curLeft, charHeight;

            // Only the two-character pair splits lines; a lone '\n' stays in its line and DrawText
            // moves down without returning to left.
            string[] lines = text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

            Font curFont;
            try
            {
                curFont = (Font)m_FontsList[fontIndex.ToString()];
            }
            catch
            {
                curFont = (Font)m_FontsList[0];
            }
            if (curFont == null)
                curFont = (Font)m_FontsList[0];

            charHeight = curFont.FontHeight;

            curTop = calculateLineTopPosition(top, lines.Count<string>(), charHeight, textAlignment);

            for (int lineIndex = 0; lineIndex < lines.Count<string>() ; lineIndex++)
            {
                string currLine = lines[lineIndex];
                curLeft = calculateLineLeftPosition(left, currLine, fontIndex, textAlignment);
                DrawText(curLeft, curTop, currLine, bitmap, fontIndex, textColorIndex, backColorIndex, en_TextAlignment.None, -1, false);
                
                curTop += charHeight;

            }
            curFont = null;
        }

        private void drawTextUsingMachineFonts(int left, int top, string text, Bitmap bitmap, int fontIndex, int textColorIndex, int backColorIndex, int keypadCursorIndex, bool isTransparent)
        {
            text = text.Replace('\u0001', (char)32);

            System.Drawing.Font curFont;
            try
            {
                curFont = (System.Drawing.Font)m_MachineFonts[fontIndex.ToString()];
            }
            catch
            {
                curFont = (System.Drawing.Font)m_MachineFonts[0];
            }
            if (curFont == null)
                curFont = (System.Drawing.Font)m_MachineFonts[0];

            // Characters are re-read through the font's charset code page before any measuring or
            // drawing.
            text = convertTextFromAnsiiToCharsetEncoding(text, curFont);

            Graphics graphics = Graphics.FromImage(bitmap);

            int curTop = top;
            int curLeft = left;

            int lineHeight;
            Size stringSize = getStringSize("X", curFont, graphics);
            lineHeight = stringSize.Height;

            for (int textIndex = 0; textIndex < text.Length; textIndex++)
            {
                string ch = text.Substring(textIndex, 1);
                if (ch == "\n")
                {
                    curTop += lineHeight;
                }
                else if (ch == "\r")
                {
                    curLeft = left;
                }
                else
                {
                    stringSize = getStringSize(ch, curFont, graphics);
                    int charWidth = stringSize.Width;

                    if (keypadCursorIndex == textIndex && !isTransparent)
                    {
                        DrawingUtils.DrawFlatRectangle(curLeft, curTop, charWidth, lineHeight, DrawingUtils.GetRgbFromColorTable(textColorIndex), bitmap);
                        graphics.DrawString(ch, curFont, new SolidBrush(DrawingUtils.GetRgbFromColorTable(backColorIndex)), curLeft, curTop, StringFormat.GenericTypographic);
                    }
                    else
                    {
                        if (!isTransparent)
                            DrawingUtils.DrawFlatRectangle(curLeft, curTop, charWidth, lineHeight, DrawingUtils.GetRgbFromColorTable(backColorIndex), bitmap);
                        graphics.DrawString(ch, curFont, new SolidBrush(DrawingUtils.GetRgbFromColorTable(textColorIndex)), curLeft, curTop, StringFormat.GenericTypographic);
                    }
                    curLeft += charWidth;
                }
            }
            if (keypadCursorIndex >= text.Length)
            {
                int stringLength = getStringSize(text, curFont, graphics).Width;
                Size charSize = getStringSize("9", curFont, graphics);
                DrawingUtils.DrawFlatRectangle(left + stringLength, top, charSize.Width, charSize.Height, DrawingUtils.GetRgbFromColorTable(textColorIndex), bitmap);
                graphics.DrawString(" ", curFont, new SolidBrush(DrawingUtils.GetRgbFromColorTable(backColorIndex)), left + stringLength, top, StringFormat.GenericTypographic);
            }

            graphics.Dispose();
        }
        /// <summary>
        /// Encodes the text with code page 1252 and decodes those bytes with the code page Utils
        /// maps the font's GdiCharSet to, so each byte value becomes that charset's character; on
        /// any failure, such as an unknown code page, it decodes with 1252 again.
        /// </summary>
        string convertTextFromAnsiiToCharsetEncoding(string text, System.Drawing.Font font)
        {
            byte[] textInAnsii = Encoding.GetEncoding(1252).GetBytes(text);
            string textInCharset = "";

            try
            {
                textInCharset = Encoding.GetEncoding(Utils.getCodePageByCharset(font.GdiCharSet)).GetString(textInAnsii);
            }
            catch
            {
                textInCharset = Encoding.GetEncoding(1252).GetString(textInAnsii);
            }
            return textInCharset;
        }
        /// <summary>
        /// Measures with TextRenderer, no padding and an unbounded area, so the size is not limited
        /// by a box.
        /// </summary>
        private Size getStringSize(string text, System.Drawing.Font font, Graphics g)
        {
            TextFormatFlags flag = TextFormatFlags.NoPadding;
            Size area = new Size(int.MaxValue, int.MaxValue);
            Size size = TextRenderer.MeasureText(g, text, font, area, flag);
            return size;
        }
        /// <summary>
        /// A null array, fewer than 4 bytes, a wrong signature in bytes 0 and 1, or fewer than
        /// count * 60 + 4 bytes turns UseMachineFonts off. Example: a count of 2 needs 124 bytes,
        /// and font 1's record starts at 64.
        /// </summary>
        void recontructFontsFromFontsInfoDlu()
        {
            if (FontsInfoDlu == null)
            {
                UseMachineFonts = false;
                return;
            }

            if (FontsInfoDlu.Length < 4)
            {
                UseMachineFonts = false;
                return;
            }

            if (FontsInfoDlu[0] != 70 || FontsInfoDlu[1] != 73)
            {
                UseMachineFonts = false;
                return;
            }

            int numberOfFonts = FontsInfoDlu[3];
            if (FontsInfoDlu.Length < numberOfFonts * 60 + 4)
            {
                UseMachineFonts = false;
                return;
            }

            m_MachineFonts = new OrderedDictionary();

            for (int index = 0; index < numberOfFonts; index++)
            {

                // Relative to 4 + 60 * index, a record holds five Int32 values in the machine's
                // byte order at 0-19, eight bytes at 20-27 and a 32-byte face name at 28-59.
                LogFont logFont = new LogFont();
                logFont.Height = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * index);
                logFont.Width = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * index + 4);
                logFont.Escapement = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * index + 8);
                logFont.Orientation = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * index + 12);
                logFont.Weight = BitConverter.ToInt32(FontsInfoDlu, 4 + 60 * index + 16);
                logFont.Italic = FontsInfoDlu[4 + 60 * index + 20];
                logFont.Underline = FontsInfoDlu[4 + 60 * index + 21];
                logFont.StrikeOut = FontsInfoDlu[4 + 60 * index + 22];
                logFont.Charset = FontsInfoDlu[4 + 60 * index + 23];
                logFont.OutPrecision = FontsInfoDlu[4 + 60 * index + 24];
                logFont.ClipPrecision = FontsInfoDlu[4 + 60 * index + 25];
                logFont.Quality = FontsInfoDlu[4 + 60 * index + 26];
                logFont.PitchAndFamily = FontsInfoDlu[4 + 60 * index + 27];
                byte[] faceNameAnsi = new byte[32];
                System.Array.Copy(FontsInfoDlu, 4 + 60 * index + 28, faceNameAnsi, 0, faceNameAnsi.Length);
                // Decoding with code page 1252 yields one UTF-16 character per byte, so 32 bytes
                // fill exactly the 64-byte FaceName, and trailing zero bytes become NUL characters
                // ending the name.
                byte[] faceNameUnicode = Encoding.Unicode.GetBytes(Encoding.GetEncoding(1252).GetString(faceNameAnsi));
                logFont.FaceName = new byte[64];
                System.Array.Copy(faceNameUnicode, logFont.FaceName, Math.Min(faceNameUnicode.Length, logFont.FaceName.Length));

                // FromLogFont reads the struct by its marshalled layout, so LogFont's field order
                // must stay as declared.
                System.Drawing.Font font = System.Drawing.Font.FromLogFont(logFont);
                m_MachineFonts.Add(index.ToString(), font);
            }
        }

        /// <summary>
        /// Moves top so the block sits above it for Bottom alignments or is centred on it for
        /// Center ones. Example: 3 lines of height 10 at top 100 give 70 for Bottom and 100 - 30 /
        /// 2 = 85 for Center; Up alignments keep 100.
        /// </summary>
        private int calculateLineTopPosition(int top, int numberOfLines, int fontHeight, en_TextAlignment textAlignment)
        {
            int newTop = top;

            switch (textAlignment)
            {
                case en_TextAlignment.LeftBottom:
                case en_TextAlignment.MiddleBottom:
                case en_TextAlignment.RightBottom:
                    newTop = top - numberOfLines * fontHeight;
                    break;
                case en_TextAlignment.LeftCenter:
                case en_TextAlignment.MiddleCenter:
                case en_TextAlignment.RightCenter:
                    newTop = top - numberOfLines * fontHeight / 2;
                    break;
            }
            return newTop;
        }

        /// <summary>
        /// Shifts left so the line is centred on it for Middle alignments or ends at it for Right
        /// ones. Example: a 41-pixel line at left 100 starts at 100 - 20 = 80 for Middle and at 59
        /// for Right.
        /// </summary>
        private int calculateLineLeftPosition(int left, string text, int fontIndex, en_TextAlignment textAlignment)
        {
            int newLeft = left;
            int lineLength = CalculateLineLength(text, fontIndex);
            switch (textAlignment)
            {
                case en_TextAlignment.MiddleUp:
                case en_TextAlignment.MiddleCenter:
                case en_TextAlignment.MiddleBottom:
                    newLeft = left - lineLength / 2;
                    break;
                case en_TextAlignment.RightUp:
                case en_TextAlignment.RightCenter:
                case en_TextAlignment.RightBottom:
                    newLeft = left - lineLength;
                    break;
            }
            return newLeft;
        }
        #endregion
    }
}
