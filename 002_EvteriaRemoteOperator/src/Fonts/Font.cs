/*
 * Pulls single-glyph pixel data out of a bitmap font kept as two byte arrays: FontHeader, which
 * holds the font height and an 8-byte record per char code, and FontBitmaps, which holds the
 * packed glyph pixels. GetCharProperties reads a char's record, copies its bytes out of
 * FontBitmaps and widens each row through paddBytesFor32BitLineAlignment, then returns them with
 * the glyph width.
 */
using System;

namespace Evteria.RemoteOperator.Fonts
{
    internal class Font
    {
        #region Constants

        private const int FONT_HEIGHT_INDEX = 2;
        private const int HEADER_PREFIX_SIZE = 4;
        private const int CHAR_HEADER_LENGTH = 8;

        #endregion

        #region FontHeader properties

        public byte[] FontHeader { get; set; }

        public byte[] FontBitmaps { get; set; }

        public int CRC { get; set; }

        public int Id { get; set; }

        public int FontHeight
        {
            get { return BitConverter.ToUInt16(FontHeader, FONT_HEIGHT_INDEX); }
        }

        #endregion

        #region Char properties

        public struct CharProperties
        {
            public int CharWidth;
            public byte[] CharImageBytes;
        }

        public CharProperties GetCharProperties(char singleChar)
        {
            int offset;
            int charWidth;
            int wordsPerLine;

            CharProperties charProperties = new CharProperties();

            // Base for the image addresses in the records: a glyph's bytes start at
            // FontBitmaps[imageAddress - this value].
            int charsOffsetStartAddress = BitConverter.ToInt32(FontHeader, 12);

            offset = (Int32)singleChar;
            // Records start at 4 + 8 * code, with an Int32 image address at +0, a UInt16 word
            // count at +4 and a UInt16 width at +6, so for 'A' (65) the record is at byte 524. A
            // record past the end of FontHeader makes BitConverter throw.
            offset = HEADER_PREFIX_SIZE + (CHAR_HEADER_LENGTH * offset);
            //actual character width
            charWidth = BitConverter.ToUInt16(FontHeader, offset + 6);
            // word size
            wordsPerLine = BitConverter.ToUInt16(FontHeader, offset + 4);
            // A zero word count means the char has no pixel data. The count covers the whole
            // glyph, not one row, so wordsPerLine * 2 bytes are copied.
            if (wordsPerLine > 0)
            {
                var imageAddress = BitConverter.ToInt32(FontHeader, offset);
                charProperties.CharImageBytes = new Byte[wordsPerLine * 2];

                Array.Copy(FontBitmaps, imageAddress - charsOffsetStartAddress, charProperties.CharImageBytes, 0, charProperties.CharImageBytes.Length);

                charProperties.CharImageBytes = paddBytesFor32BitLineAlignment(charProperties.CharImageBytes, charWidth, FontHeight);
                charProperties.CharWidth = charWidth;
            }
            else
            {
                // the char has no bitmap - fall back to a fixed replacement char
                offset = 340;
                // The fallback record at byte 340 is read with the same field offsets as above.
                charWidth = BitConverter.ToUInt16(FontHeader, offset + 6);
                wordsPerLine = BitConverter.ToUInt16(FontHeader, offset + 4);
                var imageAddress = BitConverter.ToInt32(FontHeader, offset);
                charProperties.CharImageBytes = new Byte[wordsPerLine * 2];

                Array.Copy(FontBitmaps, imageAddress - charsOffsetStartAddress,
                           charProperties.CharImageBytes, 0,
                           charProperties.CharImageBytes.Length);
                charProperties.CharImageBytes = paddBytesFor32BitLineAlignment(charProperties.CharImageBytes,
                                                                                   charWidth, FontHeight);
                charProperties.CharWidth = charWidth;
            }

            return charProperties;
        }

        /// <summary>
        /// Each row holds (width + 15) / 16 words, and an odd count gets one zero word appended per
        /// row so rows become multiples of 4 bytes. Example: width 10 and height 16 give 2-byte
        /// rows, each copied to y * 4 in a 64-byte buffer. Even counts return the input as it is.
        /// </summary>
        private byte[] paddBytesFor32BitLineAlignment(byte[] imageBytes, int imageWidth, int imageHeight)
        {
            var wordsPerLine = (imageWidth + 15) / 16;
            if (wordsPerLine % 2 == 0)
                return imageBytes;

            // there is a proble in the fonts describing the byte
            // alignment of the ine. this solves this issue.
            var newwordsPerLine = wordsPerLine + wordsPerLine % 2;
            var newBytesPerLine = newwordsPerLine * 2;
            var newImageBytes = new byte[newBytesPerLine * imageHeight];
            for (var y = 0; y <= imageHeight - 1; y++)
            {
                Array.Copy(imageBytes, y * wordsPerLine * 2, newImageBytes, y * newBytesPerLine, wordsPerLine * 2);
            }
            return newImageBytes;
        }
        #endregion
    }
}
