/*
 * Keeps a 256-entry palette of packed colours and uses it to turn screen data into GDI+ bitmaps.
 * The incoming data can be palette-indexed, 16-bit or 1-bit packed. The palette is also used to
 * draw lines, rectangles, ellipses and shaded button frames onto those bitmaps. CreateColorTable
 * must run before any member that reads the palette, because the array stays null until then. Each
 * entry holds its own index in the top byte and an RGB colour in the low three bytes; entries
 * 16..87 form eight-step shade blocks whose pivots sit at 96..104. The converters return whole
 * arrays that the bitmap builders copy into locked bitmap memory, so row padding and byte order
 * must already match the target pixel format.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// All members are static and read the one palette in m_ColorTable, so a write made through
    /// ColorTable changes the colours of every later palette-index drawing and conversion.
    /// </summary>
    internal static class DrawingUtils
    {

        /******************************************************************************************
         Description: 
         The following enumerations are used to define colors to fill the BMP.
         These are used as parameters to PaintOnState() function to draw on the Capture Bitmap.
        ******************************************************************************************/
        #region Public_Enumeration_Definitions
        internal enum en_FlatColors
        {
            /// <summary>
            /// Values 0..7 equal the palette indices whose entries hold these colours; for example,
            /// Yellow is 3 and entry 3 is 0x03FFFF00, full red plus full green.
            /// </summary>
            Red,
            Green,
            Blue,
            Yellow,
            Magenta,
            Cyan,
            White,
            Black
        };

        /// <summary>
        /// Values 96..104 are the palette indices of each block's pivot colour. The eight shade
        /// steps lie elsewhere (Red at 16..23, Green at 24..31, and so on up to SkinButton at
        /// 80..87) and are reached through GetGradientColorIndex. SkinPage is 88, a single entry
        /// with no case in the gradient switches, so those helpers give black or index 0 for it.
        /// </summary>
        internal enum en_GradientPivotColors
        {
            Red = 96,
            Green = 97,
            Blue = 98,
            Yellow = 99,
            GrayLight = 100,
            GrayNormal = 101,
            GrayDark = 102,
            SkinFrame = 103,
            SkinButton = 104,
            SkinPage = 88,
            // Pressed-key frames of the virtual keypad; they have no shade block of their own,
            // so each borrows the nearest pivot above.
            en_PointCyan = Blue,
            en_PointWhite = GrayLight,
            en_PointLightGray = GrayNormal
        };

        internal enum en_RectAppearance
        {
            Flat,
            FixedSingle,
            Gradient
        };

        /// <summary>
        /// None is -1, so the four directions take the values 0..3.
        /// </summary>
        internal enum en_BarGraphDrawType
        {
            None = -1,
            BottomToTop,
            TopToBottom,
            LeftToRight,
            RightToLeft
        };

        internal enum en_BarGraphStatus
        {
            Empty,
            Full,
            PartialFilled
        };

        internal enum en_TextType
        {
            False,
            FixedText,
            StorageIdToTextDirect,
            StorageIdToTextIndirect,
            // Field types of a password element: the storage type is the direct one; the
            // password type follows the text types and must differ from both storage ones.
            PasswordToText,
            StorageIdToText = StorageIdToTextDirect
        };

        /// <summary>
        /// Selects which shade steps DrawRectangleWithGradientEdges puts on the top/left edges and
        /// which on the bottom/right edges.
        /// </summary>
        internal enum en_ButtonState
        {
            Unpressed,
            Pressed
        };

        internal enum en_BarGraphStyle
        {
            Full,
            CubesBarGraph
        };

        #endregion
        /************************************
         Global Variables
        *************************************/
        private static uint[] m_ColorTable;
        /// <summary>
        /// Bits per byte; the 1-bit row sizes below, (width + 7) / 8, round a pixel width up to
        /// whole bytes of this size.
        /// </summary>
        internal const int BITS_IN_BYTE = 8;

        /// <summary>
        /// Returns the live array rather than a copy, so a caller that writes into it changes the
        /// colours every method here uses; it is null until CreateColorTable has run.
        /// </summary>
        internal static uint[] ColorTable
        {
            get { return m_ColorTable; }
        }

        /******************************************************************************************
         Description: 
         The function uses bit values from PLC Color table to calculate the corresponding Color values.
         The Color values are Alpha blended and appended in the Color Table. 
         The Color Table is an Array of uint. Where each element in the array corresponds to a Color value.
         Default Color table is used to initialize the PLC Screen.
         GetRGBFromColorTable() is used to get corresponding RGB from the Color table.
        ******************************************************************************************/
        internal static void CreateColorTable()
        {
            // A fresh array is created on each call, so any earlier writes made through ColorTable
            // are discarded and the same palette is rebuilt.
            m_ColorTable = new uint[256];
            for (int i = 1; i <= 255; i++)
                m_ColorTable[i] = 0x07000000;

            // Entries are packed as 0xIIRRGGBB: the top byte repeats the index and the low three
            // bytes are red, green and blue. The readers below unpack them with BitConverter,
            // which on a little-endian host yields blue, green, red, index in that order.
            m_ColorTable[0] = 0x00FF0000;  //red
            m_ColorTable[1] = 0x0100FF00;
            m_ColorTable[2] = 0x020000FF;
            m_ColorTable[3] = 0x03FFFF00;
            m_ColorTable[4] = 0x04FF00FF;
            m_ColorTable[5] = 0x0500FFFF;
            m_ColorTable[6] = 0x06FFFFFF;
            m_ColorTable[7] = 0x07000000;

            // In every block, steps 1..4 run from the darkest shade toward the pivot and steps
            // 5..8 from the lightest back toward it. For example, Red step 1 (entry 16) is
            // 0xA60C0C and step 5 (entry 20) is 0xFA7C64. The bevel drawing puts opposite ends of
            // this range on opposite edges.
            m_ColorTable[96] = 0x60D40000;
            m_ColorTable[16] = 0x10A60C0C;
            m_ColorTable[17] = 0x11B20D10;
            m_ColorTable[18] = 0x12BD1012;
            m_ColorTable[19] = 0x13CE0F0F;
            m_ColorTable[20] = 0x14FA7C64;
            m_ColorTable[21] = 0x15EA6A52;
            m_ColorTable[22] = 0x16E25641;
            m_ColorTable[23] = 0x17DF3F32;
            m_ColorTable[97] = 0x6100BD3A;
            m_ColorTable[24] = 0x18007A22;
            m_ColorTable[25] = 0x1900882A;
            m_ColorTable[26] = 0x1A00952E;
            m_ColorTable[27] = 0x1B00A934;
            m_ColorTable[28] = 0x1C00F952;
            m_ColorTable[29] = 0x1D00EB4D;
            m_ColorTable[30] = 0x1E00DC48;
            m_ColorTable[31] = 0x1F00C942;
            m_ColorTable[98] = 0x620000CF;
            m_ColorTable[32] = 0x20000098;
            m_ColorTable[33] = 0x2100009E;
            m_ColorTable[34] = 0x220000AC;
            m_ColorTable[35] = 0x230000BC;
            m_ColorTable[36] = 0x24008CFD;
            m_ColorTable[37] = 0x250070F3;
            m_ColorTable[38] = 0x260057E8;
            m_ColorTable[39] = 0x270043D0;
            m_ColorTable[99] = 0x63C0C000;
            m_ColorTable[40] = 0x289A9A00;
            m_ColorTable[41] = 0x29A2A200;
            m_ColorTable[42] = 0x2AACAC00;
            m_ColorTable[43] = 0x2BB6B600;
            m_ColorTable[44] = 0x2CF1F100;
            m_ColorTable[45] = 0x2DE6E600;
            m_ColorTable[46] = 0x2ED9D900;
            m_ColorTable[47] = 0x2FCFCF00;
            m_ColorTable[100] = 0x64C0C0C0;
            m_ColorTable[48] = 0x309A9A9A;
            m_ColorTable[49] = 0x31A2A2A2;
            m_ColorTable[50] = 0x32ACACAC;
            m_ColorTable[51] = 0x33B6B6B6;
            m_ColorTable[52] = 0x34F1F1F1;
            m_ColorTable[53] = 0x35E6E6E6;
            m_ColorTable[54] = 0x36D9D9D9;
            m_ColorTable[55] = 0x37CFCFCF;
            m_ColorTable[101] = 0x65AFAFAF;
            m_ColorTable[56] = 0x38686868;
            m_ColorTable[57] = 0x39777777;
            m_ColorTable[58] = 0x3A8A8A8A;
            m_ColorTable[59] = 0x3BA7A7A7;
            m_ColorTable[60] = 0x3CD7D7D7;
            m_ColorTable[61] = 0x3DCFCFCF;
            m_ColorTable[62] = 0x3EC5C5C5;
            m_ColorTable[63] = 0x3FB9B9B9;
            m_ColorTable[102] = 0x66828282;
            m_ColorTable[64] = 0x40595959;
            m_ColorTable[65] = 0x41656565;
            m_ColorTable[66] = 0x42717171;
            m_ColorTable[67] = 0x437D7D7D;
            m_ColorTable[68] = 0x44B2B2B2;
            m_ColorTable[69] = 0x45ABABAB;
            m_ColorTable[70] = 0x46929292;
            m_ColorTable[71] = 0x47898989;
            m_ColorTable[103] = 0x67849BC4;
            m_ColorTable[72] = 0x48314A84;
            m_ColorTable[73] = 0x49455F97;
            m_ColorTable[74] = 0x4A5A74A8;
            m_ColorTable[75] = 0x4B6F88B7;
            m_ColorTable[76] = 0x4CC0CFE3;
            m_ColorTable[77] = 0x4DB4C5DD;
            m_ColorTable[78] = 0x4EA6B9D6;
            m_ColorTable[79] = 0x4F96ABCE;
            m_ColorTable[104] = 0x683F64A3;
            m_ColorTable[80] = 0x50081953;
            m_ColorTable[81] = 0x51102868;
            m_ColorTable[82] = 0x521C3A7D;
            m_ColorTable[83] = 0x532D4F91;
            m_ColorTable[84] = 0x548EACD3;
            m_ColorTable[85] = 0x557B9CCA;
            m_ColorTable[86] = 0x56678BBF;
            m_ColorTable[87] = 0x575378B2;
            // Entry 88 is the value behind en_GradientPivotColors.SkinPage; it has no shade block
            // of its own.
            m_ColorTable[88] = 0x5829426B;
            // Entries 9..15 and 89..95 begin a set of further colours that continues at 105..255.
            m_ColorTable[9] = 0x09FFFF99;
            m_ColorTable[10] = 0x0AFFFF66;
            m_ColorTable[11] = 0x0BFFFF33;
            m_ColorTable[12] = 0x0CFFCCFF;
            m_ColorTable[13] = 0x0DFFCCCC;
            m_ColorTable[14] = 0x0EFFCC99;
            m_ColorTable[15] = 0x0FFFCC66;
            m_ColorTable[89] = 0x59FFCC00;
            m_ColorTable[90] = 0x5AFF99FF;
            m_ColorTable[91] = 0x5BFF99CC;
            m_ColorTable[92] = 0x5CFF9999;
            m_ColorTable[93] = 0x5DFF9966;
            m_ColorTable[94] = 0x5EFF9933;
            m_ColorTable[95] = 0x5FFF66FF;

            m_ColorTable[105] = 0x69FF66CC;
            m_ColorTable[106] = 0x6AFF6699;
            m_ColorTable[107] = 0x6BFF6666;
            m_ColorTable[108] = 0x6CFF6600;
            m_ColorTable[109] = 0x6DFF33FF;
            m_ColorTable[110] = 0x6EFF3399;
            m_ColorTable[111] = 0x6FFF3366;
            m_ColorTable[112] = 0x70FF3300;
            m_ColorTable[113] = 0x71FF00CC;
            m_ColorTable[114] = 0x72FF0099;
            m_ColorTable[115] = 0x73FF0066;
            m_ColorTable[116] = 0x74FF0033;
            m_ColorTable[117] = 0x75CCFFFF;
            m_ColorTable[118] = 0x76CCFFCC;
            m_ColorTable[119] = 0x77CCFF99;
            m_ColorTable[120] = 0x78CCFF66;
            m_ColorTable[121] = 0x79CCFF00;
            m_ColorTable[122] = 0x7ACCCCFF;
            m_ColorTable[123] = 0x7BCCCC99;
            m_ColorTable[124] = 0x7CCCCC66;
            m_ColorTable[125] = 0x7DCCCC33;
            m_ColorTable[126] = 0x7ECC99FF;
            m_ColorTable[127] = 0x7FCC99CC;
            m_ColorTable[128] = 0x80CC9999;
            m_ColorTable[129] = 0x81CC9966;
            m_ColorTable[130] = 0x82CC9900;
            m_ColorTable[131] = 0x83CC66FF;
            m_ColorTable[132] = 0x84CC66CC;
            m_ColorTable[133] = 0x85CC6699;
            m_ColorTable[134] = 0x86CC6666;
            m_ColorTable[135] = 0x87CC6633;
            m_ColorTable[136] = 0x88CC33CC;
            m_ColorTable[137] = 0x89CC3399;
            m_ColorTable[138] = 0x8ACC3366;
            m_ColorTable[139] = 0x8BCC3300;
            m_ColorTable[140] = 0x8CCC00FF;
            m_ColorTable[141] = 0x8DCC00CC;
            m_ColorTable[142] = 0x8ECC0099;
            m_ColorTable[143] = 0x8FCC0066;
            m_ColorTable[144] = 0x90CC0033;
            m_ColorTable[145] = 0x9199FFFF;
            m_ColorTable[146] = 0x9299FFCC;
            m_ColorTable[147] = 0x9399FF99;
            m_ColorTable[148] = 0x9499FF66;
            m_ColorTable[149] = 0x9599FF00;
            m_ColorTable[150] = 0x9699CCFF;
            m_ColorTable[151] = 0x9799CCCC;
            m_ColorTable[152] = 0x9899CC99;
            m_ColorTable[153] = 0x9999CC66;
            m_ColorTable[154] = 0x9A99CC33;
            m_ColorTable[155] = 0x9B9999FF;
            m_ColorTable[156] = 0x9C9999CC;
            m_ColorTable[157] = 0x9D999966;
            m_ColorTable[158] = 0x9E999900;
            m_ColorTable[159] = 0x9F9966FF;
            m_ColorTable[160] = 0xA09966CC;
            m_ColorTable[161] = 0xA1996699;
            m_ColorTable[162] = 0xA2996666;
            m_ColorTable[163] = 0xA3996633;
            m_ColorTable[164] = 0xA49933FF;
            m_ColorTable[165] = 0xA59933CC;
            m_ColorTable[166] = 0xA6993399;
            m_ColorTable[167] = 0xA7993366;
            m_ColorTable[168] = 0xA8993300;
            m_ColorTable[169] = 0xA99900CC;
            m_ColorTable[170] = 0xAA990099;
            m_ColorTable[171] = 0xAB990066;
            m_ColorTable[172] = 0xAC990033;
            m_ColorTable[173] = 0xAD66FFFF;
            m_ColorTable[174] = 0xAE66FFCC;
            m_ColorTable[175] = 0xAF66FF99;
            m_ColorTable[176] = 0xB066FF66;
            m_ColorTable[177] = 0xB166FF00;
            m_ColorTable[178] = 0xB266CCFF;
            m_ColorTable[179] = 0xB366CCCC;
            m_ColorTable[180] = 0xB466CC99;
            m_ColorTable[181] = 0xB566CC66;
            m_ColorTable[182] = 0xB666CC33;
            m_ColorTable[183] = 0xB76699FF;
            m_ColorTable[184] = 0xB86699CC;
            m_ColorTable[185] = 0xB9669999;
            m_ColorTable[186] = 0xBA669966;
            m_ColorTable[187] = 0xBB669900;
            m_ColorTable[188] = 0xBC6666FF;
            m_ColorTable[189] = 0xBD6666CC;
            m_ColorTable[190] = 0xBE666699;
            m_ColorTable[191] = 0xBF666633;
            m_ColorTable[192] = 0xC06633FF;
            m_ColorTable[193] = 0xC16633CC;
            m_ColorTable[194] = 0xC2663399;
            m_ColorTable[195] = 0xC3663366;
            m_ColorTable[196] = 0xC4663300;
            m_ColorTable[197] = 0xC56600FF;
            m_ColorTable[198] = 0xC66600CC;
            m_ColorTable[199] = 0xC7660099;
            m_ColorTable[200] = 0xC8660033;
            m_ColorTable[201] = 0xC933FFFF;
            m_ColorTable[202] = 0xCA33FFCC;
            m_ColorTable[203] = 0xCB33FF99;
            m_ColorTable[204] = 0xCC33FF66;
            m_ColorTable[205] = 0xCD33FF00;
            m_ColorTable[206] = 0xCE33CCFF;
            m_ColorTable[207] = 0xCF33CCCC;
            m_ColorTable[208] = 0xD033CC99;
            m_ColorTable[209] = 0xD133CC66;
            m_ColorTable[210] = 0xD233CC33;
            m_ColorTable[211] = 0xD33399FF;
            m_ColorTable[212] = 0xD43399CC;
            m_ColorTable[213] = 0xD5339999;
            m_ColorTable[214] = 0xD6339966;
            m_ColorTable[215] = 0xD7339900;
            m_ColorTable[216] = 0xD83366FF;
            m_ColorTable[217] = 0xD93366CC;
            m_ColorTable[218] = 0xDA336699;
            m_ColorTable[219] = 0xDB336666;
            m_ColorTable[220] = 0xDC336633;
            m_ColorTable[221] = 0xDD3333FF;
            m_ColorTable[222] = 0xDE3333CC;
            m_ColorTable[223] = 0xDF333399;
            m_ColorTable[224] = 0xE0333366;
            m_ColorTable[225] = 0xE1333300;
            m_ColorTable[226] = 0xE23300FF;
            m_ColorTable[227] = 0xE33300CC;
            m_ColorTable[228] = 0xE4330099;
            m_ColorTable[229] = 0xE5330066;
            m_ColorTable[230] = 0xE6330033;
            m_ColorTable[231] = 0xE700FFCC;
            m_ColorTable[232] = 0xE800FF99;
            m_ColorTable[233] = 0xE900FF66;
            m_ColorTable[234] = 0xEA00FF33;
            m_ColorTable[235] = 0xEB00CCFF;
            m_ColorTable[236] = 0xEC00CCCC;
            m_ColorTable[237] = 0xED00CC99;
            m_ColorTable[238] = 0xEE00CC66;
            m_ColorTable[239] = 0xEF00CC00;
            m_ColorTable[240] = 0xF00099FF;
            m_ColorTable[241] = 0xF10099CC;
            m_ColorTable[242] = 0xF2009999;
            m_ColorTable[243] = 0xF3009966;
            m_ColorTable[244] = 0xF4FFCC33;
            m_ColorTable[245] = 0xF50066FF;
            m_ColorTable[246] = 0xF60066CC;
            m_ColorTable[247] = 0xF7006699;
            m_ColorTable[248] = 0xF8006666;
            m_ColorTable[249] = 0xF9006600;
            m_ColorTable[250] = 0xFA0033CC;
            m_ColorTable[251] = 0xFB003399;
            m_ColorTable[252] = 0xFC003366;
            m_ColorTable[253] = 0xFD003300;
            m_ColorTable[254] = 0xFE333333;
            m_ColorTable[255] = 0xFF000066;

            // Runs last, so its writes decide entries 8..15, 89..95 and 105..255; index 8 gets its
            // own colour only there.
            appendWebColorsToPalette();
        } //CreateColorTable()

        /********************************************************************************
        Description: 
        This function returns the closest color matching to gradient color from the 
        defined color pallette. This value is returned to the original call and 
        replaces the original color. Due to the round off errors the colors  may look 
        deviated which is comparatively very small and can be omitted.
        ********************************************************************************/
        internal static int ConvertFlatColorToClosestGradientColor(int flatColorIndex)
        {
            // Each pivot colour in 96..104 is compared with the flat colour. The method returns
            // the nearest pivot that passes the threshold, or 0 if none does.
            byte[] gradientColorBytes = new byte[3];
            byte[] colorBytes = new byte[3];
            double closestNumber;
            // Starts at the largest double so the first pivot within the threshold replaces it;
            // the strict < below keeps the lower index when two pivots tie.
            double smallestNumber = double.MaxValue;
            int gradientColorIndex = 0;

            // flatColorIndex must lie in 0..255 or the lookup throws. GetBytes returns four bytes
            // in host order, so on a little-endian host bytes 0, 1 and 2 are blue, green and red,
            // and byte 3 (the index) is not compared.
            colorBytes = BitConverter.GetBytes(m_ColorTable[flatColorIndex]);

            for (int i = 96; i <= 104; i++)
            {
                // Worked case for flat index 0 (0x00FF0000, bytes 00 00 FF). Against pivot 96
                // (0x60D40000) only byte 2 differs, by 43, giving 0.11 × 1849 ≈ 203.4. Pivot 99
                // (0x63C0C000) gives 0.59 × 192² + 0.11 × 63² ≈ 22186. So 96, the red pivot, is
                // returned.
                gradientColorBytes = BitConverter.GetBytes(m_ColorTable[i]);
                //The following is the Euclidean distance which has been weighted to approximate the
                //human visual system response to red and blue primary lights
                closestNumber = 0.3 * Math.Pow((colorBytes[0] - gradientColorBytes[0]), 2) + 0.59 * Math.Pow((colorBytes[1] - gradientColorBytes[1]), 2) + 0.11 * Math.Pow((colorBytes[2] - gradientColorBytes[2]), 2);
                // The weights apply by byte position: 0.3 to byte 0, 0.59 to byte 1 and 0.11 to
                // byte 2.
                if (closestNumber <= 0.099E12 && closestNumber < smallestNumber) //0.099E12 is the max variation of r, g & b
                {
                    smallestNumber = closestNumber;
                    gradientColorIndex = i;
                }
            }
            // A non-zero result is a palette index in 96..104 and equals the matching
            // en_GradientPivotColors value, so it can be cast straight to that enum for the
            // gradient helpers below.
            return gradientColorIndex;
        } //ConvertFlatColorToClosestGradientColor()

        /// <summary>
        /// Drops the index byte and returns an opaque colour, since the three-argument
        /// Color.FromArgb sets alpha to 255. For example, index 96 (0x60D40000) gives R 212, G 0, B
        /// 0. The index must be 0..255 and the palette already built.
        /// </summary>
        internal static Color GetRgbFromColorTable(int indexInColorTable)
        {
            byte[] tempByteArray = new byte[3];

            tempByteArray = BitConverter.GetBytes(m_ColorTable[indexInColorTable]);

            return Color.FromArgb(tempByteArray[2], tempByteArray[1], tempByteArray[0]);
        } //GetRgbFromColorTable()


        /********************************************************************************
        Description: 
         This function returns corresponding RGB for the gradient color.
        ********************************************************************************/
        internal static Color GetRgbOfGradientColorIndex(int gradIndex, en_GradientPivotColors gradientPivotColor)
        {
            // Stays a three-byte zero array for a pivot with no case, such as SkinPage, so that
            // value yields black.
            byte[] tempByteArray = new byte[3];

            // Aliases such as en_PointCyan share the numeric value of Blue, GrayLight or
            // GrayNormal, so they fall into those cases.
            switch (gradientPivotColor)
            {
                case en_GradientPivotColors.Red:
                    // gradIndex is a step from 1 to 8, so Red step 1 reads entry 16 and step 8
                    // reads entry 23; a step of 0 reads the entry just before the block, and steps
                    // above 8 run into the next block. Example: GrayNormal step 4 reads 56 + 4 - 1
                    // = 59, which is 0x3BA7A7A7 and gives RGB 167,167,167.
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 16 - 1]);
                    break;
                case en_GradientPivotColors.Green:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 24 - 1]);
                    break;
                case en_GradientPivotColors.Blue:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 32 - 1]);
                    break;
                case en_GradientPivotColors.Yellow:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 40 - 1]);
                    break;
                case en_GradientPivotColors.GrayLight:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 48 - 1]);
                    break;
                case en_GradientPivotColors.GrayNormal:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 56 - 1]);
                    break;
                case en_GradientPivotColors.GrayDark:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 64 - 1]);
                    break;
                case en_GradientPivotColors.SkinFrame:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 72 - 1]);
                    break;
                case en_GradientPivotColors.SkinButton:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[gradIndex + 80 - 1]);
                    break;
            }

            return Color.FromArgb(tempByteArray[2], tempByteArray[1], tempByteArray[0]);
        } //GetRgbOfGradientColorIndex()

        /// <summary>
        /// Returns the palette index that GetRgbOfGradientColorIndex reads for the same pivot and
        /// step; for example, SkinFrame step 1 gives 72 and step 8 gives 79.
        /// </summary>
        internal static int GetGradientColorIndex(int gradIndex, en_GradientPivotColors gradientPivotColor)
        {
            switch (gradientPivotColor)
            {
                case en_GradientPivotColors.Red:
                    return gradIndex + 16 - 1;
                   
                case en_GradientPivotColors.Green:
                    return gradIndex + 24 - 1;
                   
                case en_GradientPivotColors.Blue:
                    return gradIndex + 32 - 1;
                   
                case en_GradientPivotColors.Yellow:
                    return gradIndex + 40 - 1;
                   
                case en_GradientPivotColors.GrayLight:
                    return gradIndex + 48 - 1;
                    
                case en_GradientPivotColors.GrayNormal:
                    return gradIndex + 56 - 1;
                   
                case en_GradientPivotColors.GrayDark:
                    return gradIndex + 64 - 1;
                    
                case en_GradientPivotColors.SkinFrame:
                    return gradIndex + 72 - 1;
                    
                case en_GradientPivotColors.SkinButton:
                    return gradIndex + 80 - 1;
            }
            // Reached for SkinPage and for any value outside the enum; 0 is also the palette index
            // of plain red.
            return 0;
        } //GetGradientColorIndex()

        /********************************************************************************
        Description: 
         This function returns corresponding RGB for the gradient pivot color.
        ********************************************************************************/
        internal static Color GetRgbOfGradientPivotColor(en_GradientPivotColors gradientPivotColor)
        {
            // Left as zeros for SkinPage, so that value returns black (0,0,0).
            byte[] tempByteArray = new byte[3];

            switch (gradientPivotColor)
            {
                case en_GradientPivotColors.Red:
                    // Reads the pivot entry itself; for example, Yellow reads entry 99,
                    // 0x63C0C000, giving RGB 192,192,0.
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[96]);
                    break;
                case en_GradientPivotColors.Green:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[97]);
                    break;
                case en_GradientPivotColors.Blue:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[98]);
                    break;
                case en_GradientPivotColors.Yellow:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[99]);
                    break;
                case en_GradientPivotColors.GrayLight:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[100]);
                    break;
                case en_GradientPivotColors.GrayNormal:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[101]);
                    break;
                case en_GradientPivotColors.GrayDark:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[102]);
                    break;
                case en_GradientPivotColors.SkinFrame:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[103]);
                    break;
                case en_GradientPivotColors.SkinButton:
                    tempByteArray = BitConverter.GetBytes(m_ColorTable[104]);
                    break;
            }

            return Color.FromArgb(tempByteArray[2], tempByteArray[1], tempByteArray[0]);
        } //GetRgbOfGradientPivotColor()

        /// <summary>
        /// Draws a bevelled frame four pixels deep inside left, top, width and height, then fills
        /// the rest with the pivot colour. Each ring is one pixel wide and has one shade on its
        /// bottom and right edges and another on its top and left. Unpressed uses steps 1..4 from
        /// the outside in on bottom/right and 5..8 on top/left. Pressed uses 8..5 and 4..1 instead,
        /// swapping the dark and light sides.
        /// </summary>
        internal static void DrawRectangleWithGradientEdges(int left, int top, int width, int height, en_GradientPivotColors gradientPivotColor, en_ButtonState buttonState, Bitmap bitmap)
        {
            // right and bottom hold the left and top coordinates, while boundedRight and
            // boundedBottom are the last column and row inside the area; for example, left 10 with
            // width 30 spans columns 10 through 39.
            int right = left, bottom = top;
            int boundedRight = left + width - 1, boundedBottom = top + height - 1;

            switch (buttonState)
            {
                // The bottom and right lines are drawn first and reach both corners, while the top
                // and left lines stop one pixel short of the far end. So in this state the
                // top-right and bottom-left corner pixels of every ring keep the bottom/right
                // shade.
                case en_ButtonState.Unpressed:
                    //Lines at the outer end of right and bottom
                    DrawLine(boundedRight, boundedBottom, right, boundedBottom, GetRgbOfGradientColorIndex(1, gradientPivotColor), 1, bitmap);
                    DrawLine(boundedRight, boundedBottom, boundedRight, bottom, GetRgbOfGradientColorIndex(1, gradientPivotColor), 1, bitmap);

                    //Lines at the end of boundedRight and boundedBottom
                    DrawLine(boundedRight - 1, boundedBottom - 1, right + 1, boundedBottom - 1, GetRgbOfGradientColorIndex(2, gradientPivotColor), 1, bitmap);
                    DrawLine(boundedRight - 1, boundedBottom - 1, boundedRight - 1, bottom + 1, GetRgbOfGradientColorIndex(2, gradientPivotColor), 1, bitmap);

                    //Lines at the inner end of right and bottom
                    DrawLine(boundedRight - 2, boundedBottom - 2, right + 2, boundedBottom - 2, GetRgbOfGradientColorIndex(3, gradientPivotColor), 1, bitmap);
                    DrawLine(boundedRight - 2, boundedBottom - 2, boundedRight - 2, bottom + 2, GetRgbOfGradientColorIndex(3, gradientPivotColor), 1, bitmap);

                    DrawLine(boundedRight - 3, boundedBottom - 3, right + 3, boundedBottom - 3, GetRgbOfGradientColorIndex(4, gradientPivotColor), 1, bitmap); //pivot color
                    DrawLine(boundedRight - 3, boundedBottom - 3, boundedRight - 3, bottom + 3, GetRgbOfGradientColorIndex(4, gradientPivotColor), 1, bitmap);//pivot color

                    //Lines at the ends of left and top
                    DrawLine(right, bottom, boundedRight - 1, bottom, GetRgbOfGradientColorIndex(5, gradientPivotColor), 1, bitmap);
                    DrawLine(right, bottom, right, boundedBottom - 1, GetRgbOfGradientColorIndex(5, gradientPivotColor), 1, bitmap);

                    DrawLine(right + 1, bottom + 1, boundedRight - 2, bottom + 1, GetRgbOfGradientColorIndex(6, gradientPivotColor), 1, bitmap);
                    DrawLine(right + 1, bottom + 1, right + 1, boundedBottom - 2, GetRgbOfGradientColorIndex(6, gradientPivotColor), 1, bitmap);

                    //Lines at the inner ends of left and top
                    DrawLine(right + 2, bottom + 2, boundedRight - 3, bottom + 2, GetRgbOfGradientColorIndex(7, gradientPivotColor), 1, bitmap);
                    DrawLine(right + 2, bottom + 2, right + 2, boundedBottom - 3, GetRgbOfGradientColorIndex(7, gradientPivotColor), 1, bitmap);

                    DrawLine(right + 3, bottom + 3, boundedRight - 4, bottom + 3, GetRgbOfGradientColorIndex(8, gradientPivotColor), 1, bitmap);
                    DrawLine(right + 3, bottom + 3, right + 3, boundedBottom - 4, GetRgbOfGradientColorIndex(8, gradientPivotColor), 1, bitmap);

                    break;

                // Here the top and left lines run all the way to boundedRight and boundedBottom
                // and are drawn after the bottom and right lines. They therefore overwrite the
                // top-right and bottom-left corners of each ring with the top/left shade.
                case en_ButtonState.Pressed:
                    //Lines at the outer end of right and bottom
                    DrawLine(boundedRight, boundedBottom, right, boundedBottom, GetRgbOfGradientColorIndex(8, gradientPivotColor), 1, bitmap);
                    DrawLine(boundedRight, boundedBottom, boundedRight, bottom, GetRgbOfGradientColorIndex(8, gradientPivotColor), 1, bitmap);

                    //Lines at the end of boundedRight and boundedBottom
                    DrawLine(boundedRight - 1, boundedBottom - 1, right + 1, boundedBottom - 1, GetRgbOfGradientColorIndex(7, gradientPivotColor), 1, bitmap);
                    DrawLine(boundedRight - 1, boundedBottom - 1, boundedRight - 1, bottom + 1, GetRgbOfGradientColorIndex(7, gradientPivotColor), 1, bitmap);

                    //Lines at the inner end of right and bottom
                    DrawLine(boundedRight - 2, boundedBottom - 2, right + 2, boundedBottom - 2, GetRgbOfGradientColorIndex(6, gradientPivotColor), 1, bitmap);
                    DrawLine(boundedRight - 2, boundedBottom - 2, boundedRight - 2, bottom + 2, GetRgbOfGradientColorIndex(6, gradientPivotColor), 1, bitmap);

                    DrawLine(boundedRight - 3, boundedBottom - 3, right + 3, boundedBottom - 3, GetRgbOfGradientColorIndex(5, gradientPivotColor), 1, bitmap); //pivot color
                    DrawLine(boundedRight - 3, boundedBottom - 3, boundedRight - 3, bottom + 3, GetRgbOfGradientColorIndex(5, gradientPivotColor), 1, bitmap);//pivot color

                    //Lines at the ends of left and top
                    DrawLine(right, bottom, boundedRight, bottom, GetRgbOfGradientColorIndex(4, gradientPivotColor), 1, bitmap);
                    DrawLine(right, bottom, right, boundedBottom, GetRgbOfGradientColorIndex(4, gradientPivotColor), 1, bitmap);

                    DrawLine(right + 1, bottom + 1, boundedRight - 1, bottom + 1, GetRgbOfGradientColorIndex(3, gradientPivotColor), 1, bitmap);
                    DrawLine(right + 1, bottom + 1, right + 1, boundedBottom - 1, GetRgbOfGradientColorIndex(3, gradientPivotColor), 1, bitmap);

                    //Lines at the inner ends of left and top
                    DrawLine(right + 2, bottom + 2, boundedRight - 2, bottom + 2, GetRgbOfGradientColorIndex(2, gradientPivotColor), 1, bitmap);
                    DrawLine(right + 2, bottom + 2, right + 2, boundedBottom - 2, GetRgbOfGradientColorIndex(2, gradientPivotColor), 1, bitmap);

                    DrawLine(right + 3, bottom + 3, boundedRight - 3, bottom + 3, GetRgbOfGradientColorIndex(1, gradientPivotColor), 1, bitmap);
                    DrawLine(right + 3, bottom + 3, right + 3, boundedBottom - 3, GetRgbOfGradientColorIndex(1, gradientPivotColor), 1, bitmap);
                    break;
            }
            // The fill starts four pixels in on each side and measures width - 8 by height - 8.
            // With left 10, top 20, width 30 and height 16, it covers columns 14..35 and rows
            // 24..31, inside rings at columns 10..13 and 36..39 and rows 20..23 and 32..35. It
            // uses the pivot entry, which lies between steps 4 and 5 in tone.
            DrawFlatRectangle(right + 4, bottom + 4, width - 8, height - 8, GetRgbOfGradientPivotColor(gradientPivotColor), bitmap);
        } //DrawRectangleWithGradientEdges()

        /// <summary>
        /// Opens a Graphics on the bitmap for this one line, then disposes the pen and the
        /// Graphics, so nothing is held between calls. Graphics.FromImage throws for indexed pixel
        /// formats, so the target must be a non-indexed bitmap such as the 32-bit ones from
        /// BytesOf32BppToBmp, not the 1-bit one from BytesToBmp.
        /// </summary>
        internal static void DrawLine(int x1, int y1, int x2, int y2, Color color, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(color, penWidth);

            g.DrawLine(aPen, new Point(x1, y1), new Point(x2, y2));

            aPen.Dispose();
            g.Dispose();
        } //DrawLine()

        /// <summary>
        /// Same drawing as the coordinate overload, with the end points given as Point values.
        /// </summary>
        internal static void DrawLine(Point pt1, Point pt2, Color color, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(color, penWidth);

            g.DrawLine(aPen, pt1, pt2);

            aPen.Dispose();
            g.Dispose();
        } //DrawLine()

        /// <summary>
        /// The colorIndex overloads look the colour up through GetRgbFromColorTable, so the index
        /// must be 0..255 with the palette built, and the drawn colour is always opaque.
        /// </summary>
        internal static void DrawLine(int x1, int y1, int x2, int y2, int colorIndex, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(GetRgbFromColorTable(colorIndex), penWidth);

            g.DrawLine(aPen, new Point(x1, y1), new Point(x2, y2));

            aPen.Dispose();
            g.Dispose();
        } //DrawLine()

        internal static void DrawLine(Point pt1, Point pt2, int colorIndex, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(GetRgbFromColorTable(colorIndex), penWidth);

            g.DrawLine(aPen, pt1, pt2);

            aPen.Dispose();
            g.Dispose();
        } //DrawLine()

        /// <summary>
        /// The guard uses &gt; 0, so pixels in column 0 or row 0 are skipped as well as those
        /// outside the bitmap. SetPixel is also rejected by GDI+ for indexed formats such as the
        /// 1-bit bitmaps from BytesToBmp.
        /// </summary>
        internal static void DrawPixel(Point pt1, int colorIndex, Bitmap bitmap)
        {
            if (pt1.X > 0 && pt1.X < bitmap.Width && pt1.Y > 0 && pt1.Y < bitmap.Height) //to avoid exceptions when all pixels are in margin.
                bitmap.SetPixel(pt1.X, pt1.Y, GetRgbFromColorTable(colorIndex));
        } //DrawPixel()

        /// <summary>
        /// Same bounds rule as the index overload, with the colour given directly.
        /// </summary>
        internal static void DrawPixel(Point pt1, Color color, Bitmap bitmap)
        {
            if (pt1.X > 0 && pt1.X < bitmap.Width && pt1.Y > 0 && pt1.Y < bitmap.Height) //to avoid exceptions when all pixels are in margin.
                bitmap.SetPixel(pt1.X, pt1.Y, color);
        } //DrawPixel()

        /// <summary>
        /// Same bounds rule with separate coordinates: (0, 5) and (5, 0) are not drawn, while (1,
        /// 1) is.
        /// </summary>
        internal static void DrawPixel(int left, int top, int colorIndex, Bitmap bitmap)
        {
            if (left > 0 && left < bitmap.Width && top > 0 && top < bitmap.Height) //to avoid exceptions when all pixels are in margin.
                bitmap.SetPixel(left, top, GetRgbFromColorTable(colorIndex));
        } //DrawPixel()

        /// <summary>
        /// With GDI+ DrawRectangle and a 1-pixel pen, the outline spans left to left + width and
        /// top to top + height, one pixel more each way than DrawFlatRectangle fills with the same
        /// arguments.
        /// </summary>
        internal static void DrawHollowRectangle(int left, int top, int width, int height, Color color, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(color, penWidth);

            g.DrawRectangle(aPen, left, top, width, height);

            aPen.Dispose();
            g.Dispose();
        } //DrawHollowRectangle()

        /// <summary>
        /// Palette-index form of the outline above; the colour comes from GetRgbFromColorTable.
        /// </summary>
        internal static void DrawHollowRectangle(int left, int top, int width, int height, int colorIndex, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(GetRgbFromColorTable(colorIndex), penWidth);

            g.DrawRectangle(aPen, left, top, width, height);

            aPen.Dispose();
            g.Dispose();
        } //DrawHollowRectangle()

        /// <summary>
        /// FillRectangle covers exactly width by height pixels from left, top; the inner fill of
        /// DrawRectangleWithGradientEdges relies on this to meet its rings without a gap.
        /// </summary>
        internal static void DrawFlatRectangle(int left, int top, int width, int height, Color color, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            SolidBrush sBrush = new SolidBrush(color);

            g.FillRectangle(sBrush, left, top, width, height);

            sBrush.Dispose();
            g.Dispose();
        } //DrawFlatRectangle()

        /// <summary>
        /// Palette-index form of the fill; the colour is opaque.
        /// </summary>
        internal static void DrawFlatRectangle(int left, int top, int width, int height, int colorIndex, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            SolidBrush sBrush = new SolidBrush(GetRgbFromColorTable(colorIndex));

            g.FillRectangle(sBrush, left, top, width, height);

            sBrush.Dispose();
            g.Dispose();
        } //DrawFlatRectangle()

        /// <summary>
        /// left, top, width and height give the bounding box of the ellipse, not its centre.
        /// </summary>
        internal static void DrawEllipse(int left, int top, int width, int height, Color color, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(color, penWidth);

            g.DrawEllipse(aPen, left, top, width, height);

            aPen.Dispose();
            g.Dispose();
        } //DrawEllipse()

        /// <summary>
        /// Palette-index form of the outline ellipse.
        /// </summary>
        internal static void DrawEllipse(int left, int top, int width, int height, int colorIndex, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            Pen aPen = new Pen(GetRgbFromColorTable(colorIndex), penWidth);

            g.DrawEllipse(aPen, left, top, width, height);

            aPen.Dispose();
            g.Dispose();
        } //DrawEllipse()

        /// <summary>
        /// x and y are the top-left corner of the square enclosing the circle, so its centre is at
        /// x + diameter / 2, y + diameter / 2; ballColor is a palette index.
        /// </summary>
        internal static void DrawSolidCircle(float x, float y, float diameter, int ballColor, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            SolidBrush sBrush = new SolidBrush(GetRgbFromColorTable(ballColor));

            g.FillEllipse(sBrush, x, y, diameter, diameter);

            sBrush.Dispose();
            g.Dispose();
        } //DrawSolidCircle()

        /// <summary>
        /// Builds a closed path of four straight edges and four quarter-ellipse corners. Each
        /// corner's arc box is half the width by half the height, so the corner radii are width / 4
        /// and height / 4. The right edge lies at left + width - 1 and the bottom at top + height -
        /// 1, keeping the outline inside the area. For example, width 40 and height 20 give radii
        /// 10 and 5 and a right edge at left + 39.
        /// </summary>
        internal static void DrawRoundRectandle(int left, int top, int width, int height, Color color, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            GraphicsPath gp = new GraphicsPath();
            float floatLeft = left;
            float floatTop = top;
            float floatCurveDeltaX = width / 4f;
            float floatCurveDeltaY = height / 4f;

            // Each straight piece may end before the next arc begins; within one figure,
            // GraphicsPath joins consecutive segments with a straight line, so the edge stays
            // continuous.
            gp.AddLine(floatLeft + floatCurveDeltaX, floatTop, floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop);
            gp.AddArc(floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 270, 90);
            gp.AddLine(floatLeft + width - 1, floatTop + floatCurveDeltaY, floatLeft + width - 1, floatTop + height - floatCurveDeltaY * 2 - 1);
            gp.AddArc(floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop + height - floatCurveDeltaY * 2 - 1, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 0, 90);
            gp.AddLine(floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop + height - 1, floatLeft + floatCurveDeltaX, floatTop + height - 1);
            gp.AddArc(floatLeft, floatTop + height - floatCurveDeltaY * 2 - 1, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 90, 90);
            gp.AddLine(floatLeft, floatTop + height - floatCurveDeltaY * 2 - 1, floatLeft, floatTop + floatCurveDeltaY);
            gp.AddArc(floatLeft, floatTop, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 180, 90);

            // Joins the last arc back to the start of the first line, so the outline has no open
            // end.
            gp.CloseFigure();
            Pen aPen = new Pen(color, penWidth);

            g.DrawPath(aPen, gp);

            aPen.Dispose();
            gp.Dispose();
            g.Dispose();
        } //DrawRoundRectandle()

        /// <summary>
        /// Same outline as the Color overload, with the colour taken from the palette by index.
        /// </summary>
        internal static void DrawRoundRectandle(int left, int top, int width, int height, int colorIndex, float penWidth, Bitmap bitmap)
        {
            Graphics g = Graphics.FromImage(bitmap);
            GraphicsPath gp = new GraphicsPath();
            float floatLeft = left;
            float floatTop = top;
            float floatCurveDeltaX = width / 4f;
            float floatCurveDeltaY = height / 4f;
            Color localColor = GetRgbFromColorTable(colorIndex);

            gp.AddLine(floatLeft + floatCurveDeltaX, floatTop, floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop);
            gp.AddArc(floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 270, 90);
            gp.AddLine(floatLeft + width - 1, floatTop + floatCurveDeltaY, floatLeft + width - 1, floatTop + height - floatCurveDeltaY * 2 - 1);
            gp.AddArc(floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop + height - floatCurveDeltaY * 2 - 1, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 0, 90);
            gp.AddLine(floatLeft + width - floatCurveDeltaX * 2 - 1, floatTop + height - 1, floatLeft + floatCurveDeltaX, floatTop + height - 1);
            gp.AddArc(floatLeft, floatTop + height - floatCurveDeltaY * 2 - 1, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 90, 90);
            gp.AddLine(floatLeft, floatTop + height - floatCurveDeltaY * 2 - 1, floatLeft, floatTop + floatCurveDeltaY);
            gp.AddArc(floatLeft, floatTop, floatCurveDeltaX * 2, floatCurveDeltaY * 2, 180, 90);

            gp.CloseFigure();
            Pen aPen = new Pen(localColor, penWidth);

            g.DrawPath(aPen, gp);

            gp.Dispose();
            aPen.Dispose();
            g.Dispose();
        } //DrawRoundRectandle()


        /// <summary>
        /// Expands palette indices, one byte per pixel, to four bytes per pixel by copying each
        /// referenced palette entry. On a little-endian host this gives blue, green, red and a
        /// zeroed fourth byte. Output rows are width * 4 bytes with no padding, matching the stride
        /// of the 32-bit bitmap from BytesOf32BppToBmp, which later sets the fourth byte to 255.
        /// </summary>
        internal static byte[] ConvertFrom8BppTo32Bpp(byte[] src, int width, int height)
        {
            int widthIsOdd,
                pixelRow = 0,
                i;
            byte[] abyte32BppBytes;

            widthIsOdd = width % 2;
            Int32 size32Bpp = width * height * 4;
            // A zero width or height returns the input array itself instead of a converted one.
            if (size32Bpp == 0)
                return src;
            abyte32BppBytes = new byte[size32Bpp];
            // For an even width, the source is taken as packed rows of exactly width bytes; it
            // must hold no more than width * height bytes or Array.Copy runs past the output.
            if (widthIsOdd == 0)
            {
                for (i = 0; i < src.Length; i++)
                {
                    byte[] arrBytesColor = BitConverter.GetBytes(m_ColorTable[src[i]]);
                    arrBytesColor[3] = 0; //Required for BMP i.e. the images will be transparent.
                    // Copies all four bytes, so each pixel's fourth output byte is the 0 set just
                    // above, not the index byte.
                    Array.Copy(arrBytesColor, 0, abyte32BppBytes, pixelRow, arrBytesColor.Length);
                    pixelRow += 4;
                }
            }
            else
            {
                for (i = 0; i < src.Length; i++)
                {
                    // For odd widths, each source row is width + 1 bytes and the byte at position
                    // width in each group is dropped. For example, width 3 skips source bytes 3,
                    // 7, 11 and so on, turning 4 bytes per row into 3 pixels.
                    if ((i % (width + 1)) != width) //skip extra pixes padded with 0 at the end of every row(PLC display width != 8)
                    {
                        byte[] arrBytesColor = BitConverter.GetBytes(m_ColorTable[src[i]]);
                        arrBytesColor[3] = 0; //Required for BMP i.e. the images will be transparent.
                        Array.Copy(arrBytesColor, 0, abyte32BppBytes, pixelRow, arrBytesColor.Length);
                        pixelRow += 4;
                    }
                }
            }
            return abyte32BppBytes;
        } //ConvertFrom8BppTo32Bpp()

        /// <summary>
        /// Decodes 16-bit pixels read in host byte order: the low five bits, the middle six bits
        /// and the top five bits become output bytes 0, 1 and 2 of a four-byte pixel, and byte 3
        /// stays 0.
        /// </summary>
        internal static byte[] ConvertFrom16BppTo32Bpp(byte[] src, int width, int height)
        {
            byte[] abytConvertedBytes = new byte[0];
            int i;
            Int32 size32Bpp = width * height * 4;
            Int32 size16Bpp = width * height * 2;

            // Zero size returns the input unchanged, and a source whose length is not exactly
            // width * height * 2 returns an empty array, so callers can check for both.
            if (size32Bpp == 0)
                return src;
            if (src.Length != size16Bpp)
                return abytConvertedBytes;

            abytConvertedBytes = new byte[size32Bpp];
            for (i = 0; i < src.Length; i += 2)
            {
                UInt16 tempColor = BitConverter.ToUInt16(src, i);

                // tempColor % 32 takes bits 0-4, / 32 % 64 takes bits 5-10, and the next / 64 % 32
                // takes bits 11-15.
                int red = tempColor % 32;
                int remainder = tempColor / 32;
                int green = remainder % 64;

                int blue = (remainder / 64) % 32;
                // Scales 5-bit fields to 0..255 by multiplying by 8 and adding back the top bits,
                // and 6-bit fields by multiplying by 4 plus the top two bits. So 31 gives 248 + 7
                // = 255, 16 gives 128 + 4 = 132, and 63 gives 252 + 3 = 255, mapping full fields
                // to 255 and zero fields to 0.
                red = red * 8 + red / 4;
                green = green * 4 + green / 16;
                blue = blue * 8 + blue / 4;

                // Source offset i covers two bytes and the output pixel four, so the destination
                // offset is i * 2; for example, the third pixel, at i = 4, is written to bytes
                // 8..10.
                abytConvertedBytes[i * 2] = (byte)red;
                abytConvertedBytes[i * 2 + 1] = (byte)green;
                abytConvertedBytes[i * 2 + 2] = (byte)blue;
            }
            return abytConvertedBytes;
        } //ConvertFrom16BppTo32Bpp()

        /*******************************************************************************************
         Description 
            This function converts given bytes in the bpp format to Bitmap. This Bitmap is displayed
            on Pic Border.
         Parameter Description
            bmpBytes        -Bytes converted using GetDataOfType() function
            background      -background color of the image. Default color is Black.
            foreground      -foreground color of the image. Default color is White.
        *******************************************************************************************/
        internal static Bitmap BytesToBmp(byte[] bmpBytes, int width, int height, Color background, Color foreground)
        {
            Bitmap returnBmp;
            // A zero width or height returns null, so callers must check the result before use.
            if (width != 0 && height != 0)
            {
                returnBmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            }
            else
            {
                return null;
            }
            // Palette returns a copy, so entries are set on it and then assigned back; pixels
            // whose bit is 0 take background and those whose bit is 1 take foreground.
            ColorPalette palette = returnBmp.Palette;
            palette.Entries[0] = background;
            palette.Entries[1] = foreground;
            returnBmp.Palette = palette;
            // bmpBytes must already use the bitmap's stride: rows padded to a multiple of four
            // bytes, with the leftmost pixel in each byte's most significant bit. AddEmptyBytes
            // gives that padding; for example, width 20 uses 3 data bytes padded to a 4-byte
            // stride.
            BitmapData data = returnBmp.LockBits(new Rectangle(new Point(), returnBmp.Size), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format1bppIndexed);
            // getCopyLength caps the count, so a short array fills only the leading rows and a
            // long one is cut at stride * height.
            Marshal.Copy(bmpBytes, 0, data.Scan0, getCopyLength(bmpBytes, data));
            returnBmp.UnlockBits(data);

            return returnBmp;
        }//end of BytesToImage()

        /// <summary>
        /// Builds a 32-bit ARGB bitmap from rows of width * 4 bytes, ordered blue, green, red,
        /// alpha per pixel. It first sets every alpha byte to 255 so data from
        /// ConvertFrom8BppTo32Bpp, whose alpha is 0, shows as opaque. The alpha write changes the
        /// caller's array in place.
        /// </summary>
        internal static Bitmap BytesOf32BppToBmp(byte[] bmpBytes, int width, int height)
        {
            bmpBytes = setAlphaBlendValueTo255(bmpBytes);
            Bitmap returnBmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData data = returnBmp.LockBits(new Rectangle(new Point(), returnBmp.Size), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Marshal.Copy(bmpBytes, 0, data.Scan0, getCopyLength(bmpBytes, data));
            returnBmp.UnlockBits(data);

            return returnBmp;
        }//end of BytesOf32BppToBmp()

        /// <summary>
        /// Stride is negative for bottom-up bitmaps, so its absolute value is used, and the product
        /// is taken as long so large images do not overflow before the comparison. Taking the
        /// smaller of the array length and the locked buffer size keeps Marshal.Copy inside both.
        /// </summary>
        private static int getCopyLength(byte[] bmpBytes, BitmapData data)
        {
            long bufferSize = (long)Math.Abs(data.Stride) * data.Height;
            return (int)Math.Min((long)bmpBytes.Length, bufferSize);
        }//getCopyLength()

        /// <summary>
        /// Reads the first six characters as two-digit hexadecimal red, green and blue; for
        /// example, "FF8000" gives alpha 255, red 255, green 128, blue 0. Characters after the
        /// sixth are ignored. Fewer than six makes Substring throw, and a non-hex digit or a
        /// leading '#' makes Convert.ToInt32 throw.
        /// </summary>
        internal static Color GetColorFromString(string rgbColor)
        {
            int red, green, blue;

            red = Convert.ToInt32(rgbColor.Substring(0, 2), 16);
            green = Convert.ToInt32(rgbColor.Substring(2, 2), 16);
            blue = Convert.ToInt32(rgbColor.Substring(4, 2), 16);

            return Color.FromArgb(255, red, green, blue);
        } //GetColorFromString()

        /*******************************************************************************************
         Description 
            This function shifts bits from PLC230 to PC software.
        ********************************************************************************************/
        internal static byte[] ShiftBitsFromPLC230ToPCDirection(byte[] src, int width, int height)
        {
            // shiftByte[i] holds 2 to the power i (1, 2, 4 up to 128), used as single-bit masks.
            byte[] shiftByte = new byte[8];
            byte[] shiftedBytes;

            for (int i = 0; i <= 7; i++)
            {
                shiftByte[i] = Convert.ToByte(Math.Pow(2, i));
            }
            // Output is row-major, 1 bit per pixel, with (width + 7) / 8 bytes per row and no
            // further padding; for example, width 10 and height 12 give 2 * 12 = 24 bytes.
            int shiftedImageSize = ((width + 7) / 8) * height;
            int outputIndex = 0;
            int sourceColumn;

            shiftedBytes = new byte[shiftedImageSize];
            // The source is read in bands of eight rows. Each source byte is one column of a band,
            // with width bytes per band, so index sourceColumn + j * width is column sourceColumn
            // of band j. The source needs width * ((height + 7) / 8) bytes.
            for (int j = 0; j < (height + 7) / 8; j++)
            {
                // i is the row inside the band, taken from bit 7 - i, so each source byte's most
                // significant bit is the band's top row.
                for (int i = 0; i <= 7; i++)
                {
                    for (sourceColumn = 0; sourceColumn < width; sourceColumn++)
                    {
                        // Moves to the next output byte after every eight columns. Together with
                        // the increment after the column loop, this gives exactly (width + 7) / 8
                        // bytes per row; for example, width 10 advances once at column 8 and once
                        // at the row's end.
                        if (sourceColumn % 8 == 0 && sourceColumn > 0)
                        {
                            outputIndex++;
                            if (outputIndex > shiftedImageSize - 1) break;
                        }
                        if (Convert.ToByte(src[sourceColumn + j * width] & shiftByte[7 - i]) != 0)
                        {
                            // Sets bit 7 - column % 8, so each output byte's leftmost pixel is its
                            // most significant bit. Example: with width 8, src[3] = 0x01 is column
                            // 3, row 7, and sets output byte 7 to 0x10.
                            shiftedBytes[outputIndex] = Convert.ToByte(shiftedBytes[outputIndex] | shiftByte[7 - (sourceColumn % 8)]);
                        }
                    }

                    // Once the last output row is written, the break ends the current band. When
                    // height is not a multiple of eight, the unused rows of the last band are
                    // never read; for example, height 12 stops after row 3 of the second band.
                    outputIndex++;
                    if (outputIndex > (shiftedImageSize - 1))
                    {
                        break;
                    }
                }
            }
            return shiftedBytes;
        } //ShiftBitsFromPLC230ToPCDirection

        /// <summary>
        /// Converts eight-row bands of column bytes, width bytes per band, into row-major 1-bit
        /// rows of (width + 7) / 8 bytes, turned 180 degrees. Source column x, row r lands in
        /// output row height - 1 - r, in byte x / 8 counted from the right end of that row, shifted
        /// left by x % 8. Only height / 8 whole bands are read, so when height is not a multiple of
        /// eight the first height % 8 output rows stay zero.
        /// </summary>
        internal static byte[] FlipScreenBytesToPcFormat(byte[] incomingBuffer, int width, int height)
        {
            byte[] returnBytes = null;

            int x, k, n;

            int shiftedByteWidth = (width + 7) / 8;

            k = 1;

            byte dataColumn;
            int shiftedByte;
            int totalCompensatedBytes;
            byte[] bandColumns;
            int dataOffset = 0;

            // For example, width 16 and height 8 give shiftedByteWidth 2 and 16 output bytes.
            totalCompensatedBytes = shiftedByteWidth * height;
            returnBytes = new byte[totalCompensatedBytes];
            bandColumns = new byte[width];
            for (k = 1; k <= (height / 8); k++)
            {
                // Takes the next width bytes as band k - 1; incomingBuffer must hold at least
                // (height / 8) * width bytes or Array.Copy throws.
                Array.Copy(incomingBuffer, dataOffset, bandColumns, 0, width);
                for (x = 0; x <= width - 1; x++)
                {
                    dataColumn = bandColumns[x];
                    // n is the bit of the column byte and stands for row n of the band, which
                    // becomes output row height - 1 - ((k - 1) * 8 + n).
                    for (n = 0; n <= 7; n++)
                    {
                        ByteBits byteBits = new ByteBits(dataColumn);
                        shiftedByte = byteBits[n] << (x % 8);
                        // Counts back from the last byte: each band moves up eight rows, each n
                        // one row, and each eight columns one byte, while |= lets eight columns
                        // share one byte. Example with width 16, height 8: column 0, n 0 goes to
                        // byte 15, the last; column 9, n 3 goes to 16 - 1 - 1 - 3 * 2 = 8.
                        returnBytes[totalCompensatedBytes - 1 - (k - 1) * 8 * shiftedByteWidth - x / 8 - n * shiftedByteWidth] |= Convert.ToByte(shiftedByte);
                    }
                }
                dataOffset += width;
            }
            return returnBytes;
        } //FlipScreenBytesToPcFormat()

        /// <summary>
        /// Writes 255 to bytes 3, 7, 11 and so on, the alpha byte of each four-byte pixel, in the
        /// given array itself, and returns that same array.
        /// </summary>
        private static byte[] setAlphaBlendValueTo255(byte[] imageBytes)
        {
            for (int i = 3; i < imageBytes.Length; i += 4)
                imageBytes[i] = 255;
            return imageBytes;
        }//setAlphaBlendValueTo255()

        /// <summary>
        /// Called last by CreateColorTable, so its values decide entries 8..15, 89..95 and
        /// 105..255; it needs m_ColorTable to exist already.
        /// </summary>
        private static void appendWebColorsToPalette()
        {
            m_ColorTable[8] = 0x08FFFFCC;
            m_ColorTable[9] = 0x09FFFF99;
            m_ColorTable[10] = 0x0AFFFF66;
            m_ColorTable[11] = 0x0BFFFF33;
            m_ColorTable[12] = 0x0CFFCCFF;
            m_ColorTable[13] = 0x0DFFCCCC;
            m_ColorTable[14] = 0x0EFFCC99;
            m_ColorTable[15] = 0x0FFFCC66;
            m_ColorTable[89] = 0x59FFCC00;
            m_ColorTable[90] = 0x5AFF99FF;
            m_ColorTable[91] = 0x5BFF99CC;
            m_ColorTable[92] = 0x5CFF9999;
            m_ColorTable[93] = 0x5DFF9966;
            m_ColorTable[94] = 0x5EFF9933;
            m_ColorTable[95] = 0x5FFF66FF;
            m_ColorTable[105] = 0x69FF66CC;
            m_ColorTable[106] = 0x6AFF6699;
            m_ColorTable[107] = 0x6BFF6666;
            m_ColorTable[108] = 0x6CFF6600;
            m_ColorTable[109] = 0x6DFF33FF;
            m_ColorTable[110] = 0x6EFF3399;
            m_ColorTable[111] = 0x6FFF3366;
            m_ColorTable[112] = 0x70FF3300;
            m_ColorTable[113] = 0x71FF00CC;
            m_ColorTable[114] = 0x72FF0099;
            m_ColorTable[115] = 0x73FF0066;
            m_ColorTable[116] = 0x74FF0033;
            m_ColorTable[117] = 0x75CCFFFF;
            m_ColorTable[118] = 0x76CCFFCC;
            m_ColorTable[119] = 0x77CCFF99;
            m_ColorTable[120] = 0x78CCFF66;
            m_ColorTable[121] = 0x79CCFF00;
            m_ColorTable[122] = 0x7ACCCCFF;
            m_ColorTable[123] = 0x7BCCCC99;
            m_ColorTable[124] = 0x7CCCCC66;
            m_ColorTable[125] = 0x7DCCCC33;
            m_ColorTable[126] = 0x7ECC99FF;
            m_ColorTable[127] = 0x7FCC99CC;
            m_ColorTable[128] = 0x80CC9999;
            m_ColorTable[129] = 0x81CC9966;
            m_ColorTable[130] = 0x82CC9900;
            m_ColorTable[131] = 0x83CC66FF;
            m_ColorTable[132] = 0x84CC66CC;
            m_ColorTable[133] = 0x85CC6699;
            m_ColorTable[134] = 0x86CC6666;
            m_ColorTable[135] = 0x87CC6633;
            m_ColorTable[136] = 0x88CC33CC;
            m_ColorTable[137] = 0x89CC3399;
            m_ColorTable[138] = 0x8ACC3366;
            m_ColorTable[139] = 0x8BCC3300;
            m_ColorTable[140] = 0x8CCC00FF;
            m_ColorTable[141] = 0x8DCC00CC;
            m_ColorTable[142] = 0x8ECC0099;
            m_ColorTable[143] = 0x8FCC0066;
            m_ColorTable[144] = 0x90CC0033;
            m_ColorTable[145] = 0x9199FFFF;
            m_ColorTable[146] = 0x9299FFCC;
            m_ColorTable[147] = 0x9399FF99;
            m_ColorTable[148] = 0x9499FF66;
            m_ColorTable[149] = 0x9599FF00;
            m_ColorTable[150] = 0x9699CCFF;
            m_ColorTable[151] = 0x9799CCCC;
            m_ColorTable[152] = 0x9899CC99;
            m_ColorTable[153] = 0x9999CC66;
            m_ColorTable[154] = 0x9A99CC33;
            m_ColorTable[155] = 0x9B9999FF;
            m_ColorTable[156] = 0x9C9999CC;
            m_ColorTable[157] = 0x9D999966;
            m_ColorTable[158] = 0x9E999900;
            m_ColorTable[159] = 0x9F9966FF;
            m_ColorTable[160] = 0xA09966CC;
            m_ColorTable[161] = 0xA1996699;
            m_ColorTable[162] = 0xA2996666;
            m_ColorTable[163] = 0xA3996633;
            m_ColorTable[164] = 0xA49933FF;
            m_ColorTable[165] = 0xA59933CC;
            m_ColorTable[166] = 0xA6993399;
            m_ColorTable[167] = 0xA7993366;
            m_ColorTable[168] = 0xA8993300;
            m_ColorTable[169] = 0xA99900CC;
            m_ColorTable[170] = 0xAA990099;
            m_ColorTable[171] = 0xAB990066;
            m_ColorTable[172] = 0xAC990033;
            m_ColorTable[173] = 0xAD66FFFF;
            m_ColorTable[174] = 0xAE66FFCC;
            m_ColorTable[175] = 0xAF66FF99;
            m_ColorTable[176] = 0xB066FF66;
            m_ColorTable[177] = 0xB166FF00;
            m_ColorTable[178] = 0xB266CCFF;
            m_ColorTable[179] = 0xB366CCCC;
            m_ColorTable[180] = 0xB466CC99;
            m_ColorTable[181] = 0xB566CC66;
            m_ColorTable[182] = 0xB666CC33;
            m_ColorTable[183] = 0xB76699FF;
            m_ColorTable[184] = 0xB86699CC;
            m_ColorTable[185] = 0xB9669999;
            m_ColorTable[186] = 0xBA669966;
            m_ColorTable[187] = 0xBB669900;
            m_ColorTable[188] = 0xBC6666FF;
            m_ColorTable[189] = 0xBD6666CC;
            m_ColorTable[190] = 0xBE666699;
            m_ColorTable[191] = 0xBF666633;
            m_ColorTable[192] = 0xC06633FF;
            m_ColorTable[193] = 0xC16633CC;
            m_ColorTable[194] = 0xC2663399;
            m_ColorTable[195] = 0xC3663366;
            m_ColorTable[196] = 0xC4663300;
            m_ColorTable[197] = 0xC56600FF;
            m_ColorTable[198] = 0xC66600CC;
            m_ColorTable[199] = 0xC7660099;
            m_ColorTable[200] = 0xC8660033;
            m_ColorTable[201] = 0xC933FFFF;
            m_ColorTable[202] = 0xCA33FFCC;
            m_ColorTable[203] = 0xCB33FF99;
            m_ColorTable[204] = 0xCC33FF66;
            m_ColorTable[205] = 0xCD33FF00;
            m_ColorTable[206] = 0xCE33CCFF;
            m_ColorTable[207] = 0xCF33CCCC;
            m_ColorTable[208] = 0xD033CC99;
            m_ColorTable[209] = 0xD133CC66;
            m_ColorTable[210] = 0xD233CC33;
            m_ColorTable[211] = 0xD33399FF;
            m_ColorTable[212] = 0xD43399CC;
            m_ColorTable[213] = 0xD5339999;
            m_ColorTable[214] = 0xD6339966;
            m_ColorTable[215] = 0xD7339900;
            m_ColorTable[216] = 0xD83366FF;
            m_ColorTable[217] = 0xD93366CC;
            m_ColorTable[218] = 0xDA336699;
            m_ColorTable[219] = 0xDB336666;
            m_ColorTable[220] = 0xDC336633;
            m_ColorTable[221] = 0xDD3333FF;
            m_ColorTable[222] = 0xDE3333CC;
            m_ColorTable[223] = 0xDF333399;
            m_ColorTable[224] = 0xE0333366;
            m_ColorTable[225] = 0xE1333300;
            m_ColorTable[226] = 0xE23300FF;
            m_ColorTable[227] = 0xE33300CC;
            m_ColorTable[228] = 0xE4330099;
            m_ColorTable[229] = 0xE5330066;
            m_ColorTable[230] = 0xE6330033;
            m_ColorTable[231] = 0xE700FFCC;
            m_ColorTable[232] = 0xE800FF99;
            m_ColorTable[233] = 0xE900FF66;
            m_ColorTable[234] = 0xEA00FF33;
            m_ColorTable[235] = 0xEB00CCFF;
            m_ColorTable[236] = 0xEC00CCCC;
            m_ColorTable[237] = 0xED00CC99;
            m_ColorTable[238] = 0xEE00CC66;
            m_ColorTable[239] = 0xEF00CC00;
            m_ColorTable[240] = 0xF00099FF;
            m_ColorTable[241] = 0xF10099CC;
            m_ColorTable[242] = 0xF2009999;
            m_ColorTable[243] = 0xF3009966;
            m_ColorTable[244] = 0xF4FFCC33;
            m_ColorTable[245] = 0xF50066FF;
            m_ColorTable[246] = 0xF60066CC;
            m_ColorTable[247] = 0xF7006699;
            m_ColorTable[248] = 0xF8006666;
            m_ColorTable[249] = 0xF9006600;
            m_ColorTable[250] = 0xFA0033CC;
            m_ColorTable[251] = 0xFB003399;
            m_ColorTable[252] = 0xFC003366;
            m_ColorTable[253] = 0xFD003300;
            m_ColorTable[254] = 0xFE333333;
            m_ColorTable[255] = 0xFF000066;
        }

        /// <summary>
        /// Flips every bit in place and returns the same array; for example, 0x0F becomes 0xF0. For
        /// 1-bit image data this swaps which pixels use palette entry 0 and which use entry 1.
        /// </summary>
        internal static byte[] InvertBytes(byte[] byteArray)
        {
            for (int i = 0; i < byteArray.Length; i++)
                byteArray[i] = (byte)(~byteArray[i]);
            return byteArray;
        }

        /// <summary>
        /// Works on a clone, so the input is left as is, and reverses the bit order inside each
        /// byte. Bit j of the source becomes bit 7 - j, so 0x01 becomes 0x80 and 0xC0 becomes 0x03.
        /// This moves pixels between least-significant-first and most-significant-first order
        /// within each byte.
        /// </summary>
        internal static byte[] Flip8Bits(byte[] src)
        {
            byte[] newBytes = (byte[])src.Clone();

            for (int i = 0; i < newBytes.Length; i++)
            {
                ByteBits srcWork = new ByteBits(newBytes[i]);
                // Starts from a cleared byte, so only the set bits are carried across.
                ByteBits flipWork = new ByteBits(0);

                for (int j = 7; j >= 0; j--)
                    if (srcWork[j] != 0) flipWork[7 - j] = 1;

                newBytes[i] = flipWork.Value;
            }
            return newBytes;
        }

        /************************************************************************************
         Description:
         The function is used to add empty bytes to the Bitmap data.
        *************************************************************************************/
        internal static byte[] AddEmptyBytes(byte[] imageBytes, int imageWidth, int imageHeight)
        {
            // Each packed 1-bit row is (imageWidth + 7) / 8 bytes; rows are padded up to the next
            // multiple of four, the stride of a 1-bit GDI+ bitmap, so the result fits BytesToBmp.
            int bytesWidth = (imageWidth + 7) / 8;
            // Widths that are already aligned, including 0, return the same array without copying.
            if (bytesWidth % 4 == 0)
                return imageBytes;
            int newBytesWidth;
            // For example, width 20 gives 3 bytes padded to 4, and width 70 gives 9 padded to 12;
            // height 2 at width 20 yields 8 bytes with bytes 3 and 7 zero.
            newBytesWidth = bytesWidth + (4 - bytesWidth % 4);
            byte[] newBytes = new byte[newBytesWidth * imageHeight];

            for (int i = 0; i <= imageHeight - 1; i++)
            {
                // imageBytes must hold bytesWidth * imageHeight bytes of unpadded rows, or
                // Array.Copy throws.
                Array.Copy(imageBytes, i * bytesWidth, newBytes, i * newBytesWidth, bytesWidth);
            }
            return newBytes;
        } //AddEmptyBytes()

        /// <summary>
        /// Splits a linear display address into column and row for a display remotePLCDisplayWidth
        /// pixels wide. For example, width 240 and address 500 give left 20 and top 2. A width of 0
        /// throws DivideByZeroException.
        /// </summary>
        internal static void GetPositionFromDisplayAddress(int displayAddress, out int left, out int top, int remotePLCDisplayWidth)
        {
            left = (displayAddress % remotePLCDisplayWidth);
            top = (displayAddress / remotePLCDisplayWidth);
        } //GetPositionFromDisplayAddress()

        /// <summary>
        /// Reads an 8-byte record in host byte order: bytes 0-1 are the width and 2-3 the height,
        /// both unsigned 16-bit. Bytes 4-7 are a signed 32-bit display address that
        /// GetPositionFromDisplayAddress turns into left and top. The array must hold at least 8
        /// bytes.
        /// </summary>
        internal static void getLineStructParameter(byte[] binLineStruct, out int left, out int top, out int width, out int height, int remotePlcWidth)
        {
            width = BitConverter.ToUInt16(binLineStruct, 0);
            height = BitConverter.ToUInt16(binLineStruct, 2);
            GetPositionFromDisplayAddress(BitConverter.ToInt32(binLineStruct, 4), out left, out top, remotePlcWidth);
        } //getLineStructParameter()
    }
}
