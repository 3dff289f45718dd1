using System;
using Evteria.ComDriver;
using EvteriaCommons;

namespace Evteria.RemoteAccess.Fonts
{
	/// <summary>
	/// Evteria UltiFont 8-bit wide fonts.
	/// </summary>
	internal class Font
	{
		#region Constants

		private const Int32 FONT_HEIGHT_INDEX = 2;
		private const Int32 HEADER_PREFIX_SIZE = 4;
		private const Int32 CHAR_HEADER_LENGTH = 8;
		#endregion
		public struct CharProperties
		{
			public int CharWidth;
			public byte[] CharImageBytes;
		} 

		#region Public methods and Properties

		/// <summary>
		/// Gets or sets the font header.
		/// </summary>
		/// <value></value>
		public Byte[] FontHeader { get; set; }

		/// <summary>
		/// Gets or sets the font bitmaps.
		/// </summary>
		/// <value></value>
		public Byte[] FontBitmaps { get; set; }

		/// <summary>
		/// Gets or sets the CRC.
		/// </summary>
		/// <value></value>
		public Int32 CRC { get; set; }

		/// <summary>
		/// Gets or sets the id.
		/// </summary>
		/// <value></value>
		public Int32 Id { get; set; }

		/// <summary>
		/// Gets the height of the font.
		/// </summary>
		/// <value>The height of the font.</value>
		public Int32 FontHeight
		{
			get
			{
			    return BitConverter.ToUInt16(FontHeader, 2);
			}
		}
		public CharProperties  GetCharProperties(char singleChar)
		{
            CharProperties TempChar;
            int CharValue, HeaderPrefixCharAddress, CharWidth;

            TempChar = new CharProperties();


            // Bitmap addresses in the header are absolute. Subtracting the start address at header
            // offset 12 turns them into indexes into FontBitmaps.
            int fontStartAddress = BitConverter.ToInt32(FontHeader, 12);
			CharValue = singleChar; 
			// Each character has an 8-byte entry after a 4-byte prefix: the address, then the
			// length in 16-bit words at +4, then the width at +6. 'A' (65) is at 4 + 8 * 65 = 524.
			HeaderPrefixCharAddress = HEADER_PREFIX_SIZE + (CHAR_HEADER_LENGTH * CharValue);
			// Codes beyond the header, or with zero length, fall back to the '*' entry.
			bool inHeader = HeaderPrefixCharAddress + CHAR_HEADER_LENGTH <= FontHeader.Length;
			CharWidth = inHeader ? BitConverter.ToUInt16(FontHeader, HeaderPrefixCharAddress + 6) : 0;
            int dWLength = inHeader ? BitConverter.ToUInt16(FontHeader, HeaderPrefixCharAddress + 4) : 0;
            if (dWLength > 0) //when data of this char is exist in font file
			{
                int address = BitConverter.ToInt32(FontHeader, HeaderPrefixCharAddress);
                // The length counts 16-bit words, hence the doubling.
                TempChar.CharImageBytes = new byte[dWLength * 2];
                Array.Copy(FontBitmaps, address - fontStartAddress, TempChar.CharImageBytes, 0, TempChar.CharImageBytes.Length);
                TempChar.CharImageBytes = paddBytesFor32BitLineAlignment(TempChar.CharImageBytes, CharWidth, FontHeight);
                TempChar.CharWidth = CharWidth;
			}
            else
            {
                // we use char 42 '*' with 340 address in font by default.
                HeaderPrefixCharAddress = 340;
                // If '*' itself has no data, the image array is empty.
                CharWidth = BitConverter.ToUInt16(FontHeader, HeaderPrefixCharAddress + 6);
                dWLength = BitConverter.ToUInt16(FontHeader, HeaderPrefixCharAddress + 4);
                int address = BitConverter.ToInt32(FontHeader, HeaderPrefixCharAddress);
                TempChar.CharImageBytes = new byte[dWLength * 2];
                Array.Copy(FontBitmaps, address - fontStartAddress, TempChar.CharImageBytes, 0, TempChar.CharImageBytes.Length);
                TempChar.CharImageBytes = paddBytesFor32BitLineAlignment(TempChar.CharImageBytes, CharWidth, FontHeight);
                TempChar.CharWidth = CharWidth;

            }
            return TempChar;

		
        }
        private byte[] paddBytesFor32BitLineAlignment(byte[] imageBytes, int imageWidth, int imageHeight)
        {
            // Rows are stored in whole 16-bit words and padded to 32 bits. Width 20 is 2 words and
            // is returned as is. Width 10 is 1 word, so each row grows from 2 to 4 bytes with the
            // extra two zero.
            int imageWidthInWords = (imageWidth + 15) / 16;
            if (imageWidthInWords % 2 == 0)
                return imageBytes;
            
            int paddedImageWidthInBytes = (imageWidthInWords + (imageWidthInWords % 2)) * 2;
            byte[] paddedBytes = new byte[paddedImageWidthInBytes * imageHeight];
            
            for (int line = 0; line <= imageHeight - 1; line++)
            {
                // imageBytes must hold imageWidthInWords * 2 * imageHeight bytes, or the copy
                // throws.
                Array.Copy(imageBytes, line * imageWidthInWords * 2, paddedBytes, line * paddedImageWidthInBytes, imageWidthInWords * 2);
            }
            return paddedBytes;
        }

		#endregion
	}
}
