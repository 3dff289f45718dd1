using System;
using System.Collections.Generic;
using System.Text;
using Evteria.RemoteOperator.Resources;
using System.Drawing;
using System.Text.RegularExpressions;
using Evteria.ComDriver;
using System.Windows.Forms;
namespace Evteria.RemoteOperator.Presenters
{
    /// <summary>
    /// Draws the text display read with "RS". PLC codes are mapped to the HMI code page and drawn
    /// 16 characters per row.
    /// </summary>
    class AlphaNumericPresenter : Presenter
    {
        bool m_FirstTimeRun = true;
        private int m_HmiLanguage;
        /// <summary>
        /// Indexed by PLC code, it holds the keyboard code, and 0 means unmapped.
        /// </summary>
        private byte[] m_PLcToKeyboardMap = new byte[256];
        private Font font = new Font("Courier New", 16, FontStyle.Bold);
        private Encoding m_Encoding;

        #region CTOR

        public AlphaNumericPresenter() : base() { }

        #endregion

        #region IPresenter Members

        public override void Redraw()
        {
            Plc.SendString("ID"); // Communication test to make sure that the PLC is online before getting updated.
            if (m_FirstTimeRun)
            {
                this.firstTimeRun();
            }

            string m90DisplayText; // M90 Display

            m90DisplayText = this.readM90Display();

            string[] pcTextLines= this.createPcText(m_HmiLanguage, m90DisplayText); // Convert text to PC Text - First item is the Display Text, Second item is PC text escape sequence.
            string pcText = pcTextLines[0];

            string displayText = "";
            // drawText counts positions in this string, so each '&' takes one of the 16
            // places in a row.
            for (int i = 0; i < pcText.Length; i++)
            {
                if (pcText[i] == '&')
                {
                    displayText += "&";
                }
                else
                {
                    displayText += pcText[i];
                }
            }
            // Each char is cut to one byte and decoded with the HMI code page, so codes above 127
            // show as that code page's characters. m_Encoding is set only in firstTimeRun.
            byte[] displayTextInByteArray = this.convertStringToByteArray(displayText);  
            displayText = m_Encoding.GetString(displayTextInByteArray);
            Bitmap image = new Bitmap(this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);
            Graphics g = Graphics.FromImage(image);
            g.Clear(DrawingUtils.GetColorFromString(this.RemotePLC.DefaultBackColor));
            this.drawText(g, displayText);
            g.Dispose();

            ImageEntity imageEntity = new ImageEntity()
            {
                Top = 0,
                Left = 0,
                ImageBitmap = image,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap
            };
            this.Drawer.Draw(imageEntity);
            // The bitmap is disposed as soon as Draw returns, so Draw must be done with it by
            // then.
            image.Dispose();
            this.Drawer.NotifyOnNewFrame(); 
        }

        public override void Dispose()
        {
            
        }

        public override void CreateCacheFileFromPLC(string outputFilePath, ProgressStatusChangedDelegate del)
        {
            throw new RemoteDisplayException("Cache file creation from PLC is not valid for this type of PLC Model.", eRemotePlcException.InvalidAction);
        }

        /// <summary>
        /// No need to implement for this type of model
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, int> GetCRCFromPLC()
        {
            return new Dictionary<string, int>();
        }

        public override void RefreshScreen()
        {}

        #endregion

        private void firstTimeRun()
        {
            this.getHmiLanguageFromPlc();
            this.createMappingFromPlcToKeyboard(m_HmiLanguage);

            string iniFileContent = RemoteAccessResource.KeyboardToPlcMapping;

            // Matches one CSV line "name,language,codepage,...". Regex.Split puts the captured
            // group right after the text before the match. For language 0 and the line
            // "AB,0,1253,0x01", splitLines[1] is "1253".
            if (System.Text.RegularExpressions.Regex.IsMatch(iniFileContent, ".*?," + m_HmiLanguage + ",(\\d+)"))
            {
                string[] splitLines = System.Text.RegularExpressions.Regex.Split(iniFileContent, ".*?," + m_HmiLanguage + ",(\\d+)");
                m_Encoding = Encoding.GetEncoding(int.Parse(splitLines[1]));// EnCodePage is attached right away
            }
            else
            {
                m_Encoding = Encoding.GetEncoding(1252);// Default, NON_SUPPORTED language
            }
        }

        /// <summary>
        /// Keeps only the low 8 bits of each char. Every char built from the display reply is at
        /// most 255, so nothing is lost on this path.
        /// </summary>
        private byte[] convertStringToByteArray(string text)
        {
            byte[] byteArray = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                byteArray[i] = (byte)text[i];
            }
            return byteArray;
        }
 
        private void drawText(Graphics g, string text)
        {
            int left, top;
            // Single-line displays start 15 pixels down. Rows advance by the measured height of
            // the last character drawn.
            if (this.RemotePLC.NumOfTextLines == 1)
            {
                left = 0;
                top = 15;
            }
            else
            {
                left = 0;
                top = 0;
            }
            for (int i = 0; i < text.Length; i++)
            {
                string charToDraw = text.Substring(i, 1); ;
                g.DrawString(charToDraw, font, Brushes.Black, left, top);
                SizeF stringSize = getStringSize(charToDraw, font, g);
                left += (int)stringSize.Width;
                if (i % 16 == 15)
                {
                    top += (int)stringSize.Height; // Move to second row
                    left = 0; // Reset horizontal
                }
            }
        }

        private SizeF getStringSize(string text, Font font, Graphics g)
        {
            //We want to measure only the letter surface. There fore we use NoPadding flags for text measuring. Default flag would have added padding space which we don't need.
            TextFormatFlags flags = TextFormatFlags.NoPadding;
            // Selecting very large space to bound part of the text to such space. BUt since this is a very large space it won't really bound anything and will just return an appropriate size.
            Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
            Size returnedSize = TextRenderer.MeasureText(g, text, font, proposedSize, flags);
            return returnedSize;
        }

        /// <summary>
        /// This function reads HMI language and returns target device.
        /// </summary>
        private void getHmiLanguageFromPlc()
        {
            this.m_HmiLanguage = -1; 
            string rxHexStream = Plc.SendString("DRS000020"); // Read the next 4 locations which includes Terminal device setting ...
            rxHexStream = rxHexStream.Substring(2, rxHexStream.Length - 2); // Remove Length and Leading '1' Char 
            if (rxHexStream.Length % 2 != 0)
            {
                throw new RemoteDisplayException("Read HMI language has returned a response with odd number of bytes", eRemotePlcException.UnexpectedError);
            }
            byte[] binaryStreamFromRawData = this.convertHexStringToBinaryStream(rxHexStream);
            // The language is byte 26 of the decoded reply, so the reply needs at least 54 hex
            // digits after the prefix. m_HmiLanguage stays -1 if any step throws.
            this.m_HmiLanguage = binaryStreamFromRawData[26];
        }

        private byte[] convertHexStringToBinaryStream(string hexString)
        {
            byte[] binaryStream = new byte[hexString.Length / 2];
            for (int i = 0; i < binaryStream.Length; ++i)
            {
                string charRepresentation = hexString.Substring(i * 2, 2);
                binaryStream[i] = Convert.ToByte(charRepresentation, 16);
            }
            return binaryStream;
        }

        /// <summary>
        /// This function reads raw M90 display from M90 Unit
        /// </summary>
        /// <returns></returns>
        private string readM90Display()
        {
            string rxHexstream = Plc.SendString("RS"); // Read the display's content ...
            rxHexstream = rxHexstream.Substring(2, rxHexstream.Length - 2); // Remove Length and Leading '1' Char
            if (rxHexstream.Length % 2 != 0)
            {
                throw new RemoteDisplayException("Read M90 Display has returned a response with odd number of bytes", eRemotePlcException.UnexpectedError);
            }
            return this.convertReadDisplayHexStreamToText(rxHexstream);
        }

        /// <summary>
        /// Codes 07 to 0F and FF become placeholder characters. Any other pair becomes the char
        /// with that code, so "41" gives 'A', and "26" yields '&amp;' either way.
        /// </summary>
        private string convertReadDisplayHexStreamToText(string hexString)
        {
            string text = ""; // Result variable
            for (int i = 0; i < hexString.Length / 2; ++i)
            {
                // Convert Pair of bytes into character representation - 48 is '0' ASCII Char, 65 is 'A' ascii char, 
                string charRepresentation = hexString.Substring(i * 2, 2);

                if (charRepresentation.Equals("07"))
                {
                    text += "_";// underline last char
                }
                else if (charRepresentation.Equals("08"))
                {
                    text += "_";// underline first char
                }
                else if (charRepresentation.Equals("09"))
                {
                    text += "?";// Blnking cursor
                }
                else if (charRepresentation.Equals("0A"))
                {
                    text += "$";// currency sign
                }
                else if (charRepresentation.Equals("0B"))
                {
                    text += ";";// numerical space
                }
                else if (charRepresentation.Equals("0C"))
                {
                    text += "|";// Progress sign
                }
                else if (charRepresentation.Equals("0E"))
                {
                    text += "~";// External Font
                }
                else if (charRepresentation.Equals("0D"))
                {
                    text += "~";// External Font
                }
                else if (charRepresentation.Equals("0F"))
                {
                    text += "~";//  External Font
                }
                else if (charRepresentation.Equals("26"))
                {
                    text += "&";// & Sign in text field
                }
                else if (charRepresentation.Equals("FF"))
                {
                    text += "|";// Numerical space (no digits pnly |)
                }
                else
                {
                    text += (Convert.ToChar(Convert.ToInt32(charRepresentation, 16)));
                }
            }
            return text;
        }

        /// <summary>
        /// Inverts the keyboard-to-PLC table, skipping zero entries. When two keyboard codes share
        /// a PLC code, the higher one wins. Entries are never cleared.
        /// </summary>
        private void createMappingFromPlcToKeyboard(int HmiLanguage)
        {
            byte[] keyboardToPlc = new byte[256];
            if (this.loadKeyboardLanguageMappTable(HmiLanguage, keyboardToPlc))
            {
                for (int index = 0; index <= 255; index++)
                {
                    if (keyboardToPlc[index] > 0)
                    {
                        byte plcKey = (byte)keyboardToPlc[index];
                        m_PLcToKeyboardMap[plcKey] = (byte)index;
                    }
                }
            }
        }

        private bool loadKeyboardLanguageMappTable(int HmiLanguage, byte[] keybordToPlc)
        {
            String iniFileContent = RemoteAccessResource.KeyboardToPlcMapping;
            int languageIndex = iniFileContent.IndexOf("Language=" + HmiLanguage);
            if (languageIndex >= 0)
            {
                iniFileContent = iniFileContent.Substring(languageIndex);
                // Entry 0 is the "Language=" line, and entries 1 and 2 are skipped. Fewer than 259
                // lines from here makes Array.Copy throw.
                string[] splitLines = iniFileContent.Split(new String[] { "\r\n" }, StringSplitOptions.None);
                string[] keyValues = new string[256];
                Array.Copy(splitLines, 3, keyValues, 0, keyValues.Length); // from item 3 to 258
                for (int index = 0; index <= 255; index++)
                {
                    int equalPos = keyValues[index].IndexOf("=");
                    // Takes the text after '=' without its last character. A value that is not a
                    // number from 0 to 255 throws.
                    string keyValueStr = keyValues[index].Substring(equalPos + 1, keyValues[index].Length - equalPos - 2);
                    keybordToPlc[index] = Convert.ToByte(keyValueStr);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// This function translates raw text from plc to printable text
        /// </summary>
        /// <param name="plcText"></param>
        /// <returns></returns>
        private string[] createPcText(int hmiLanguage, string plcText)
        {
            string[] returnStr = new string[2];
            returnStr[0] = ""; // Display string parameter
            returnStr[1] = ""; // ESC Sequences string parameter

            for (int index = 0; index < plcText.Length; index++)
            {
                char ch = plcText[index];
                string pc = "";
                string esc = "";
                int ascIIcode = ch;

                // Hebrew
                if (hmiLanguage == 1 || hmiLanguage == 2 || hmiLanguage == 3)
                {
                    // Codes 160..186 move up by 64, so 160 becomes 224.
                    if (ascIIcode >= 160 && ascIIcode <= 186)
                        pc = ((char)(ascIIcode + 64)).ToString();
                }
                else // Other Language
                {
                    // ascIIcode is at most 255 here, since each char came from one hex pair.
                    if (m_PLcToKeyboardMap[ascIIcode] > 0)
                        pc = ((char)m_PLcToKeyboardMap[ascIIcode]).ToString();
                }

                if (pc == "") // Break Underlinning
                {
                    if (this.isGlobalChar(ascIIcode))
                    {
                        pc = ch.ToString();
                        esc = " ";  // Escape char string representation
                    }
                    else
                    {
                        pc = "~";
                        esc = ch.ToString();
                    }
                }
                returnStr[0] += pc;
                returnStr[1] += esc;
            }
            return returnStr;
        }

        private bool isGlobalChar(int chatAscii)
        {
            // Excludes ', ;, ?, @, [, \, ], _ and `. ';', '?' and '_' are placeholders from
            // convertReadDisplayHexStreamToText, so they show as '~' unless the keyboard map
            // covers them.
            if (chatAscii < 32 || chatAscii > 122)
                return false;
            switch (chatAscii)
            {
                case 39:
                case 59:
                case 63:
                case 64:
                case 91:
                case 92:
                case 93:
                case 95:
                case 96: return false;
            }
            return true;
        }
    }
}
