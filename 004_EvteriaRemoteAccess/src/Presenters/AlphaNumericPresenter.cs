/*
 * Renders a character-based PLC display as a bitmap. Each Redraw sends ID, reads the display text
 * with RS as a hex stream and turns control bytes into printable characters. It then maps each PLC
 * character to a PC character by HMI language, re-decodes the result through a code page and draws
 * it one character at a time in 16-column rows. firstTimeRun fills the language, keyboard mapping
 * and encoding, and it must run before the text conversion because createPcText and the re-decode
 * read those fields.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using Evteria.RemoteAccess.Resources;

namespace Evteria.RemoteAccess.Presenters
{
    internal class AlphaNumericPresenter : Presenter
    {
        private bool m_FirstTimeRun = true;
        private int m_HmiLanguage;
        /// <summary>
        /// Inverse of the resource's keyboard-to-PLC table: indexed by PLC code, it holds the
        /// keyboard code, or 0 where unmapped.
        /// </summary>
        private byte[] m_PLcToKeyboardMap = new byte[256];
        private System.Text.Encoding m_Encoding;
        private Font font = new Font("Courier New", 16, FontStyle.Bold);

        public override void Redraw()
        {
            Plc.SendString("ID");
            // firstTimeRun is called whenever the flag is true; it fills the language, mapping and
            // encoding used below.
            if (m_FirstTimeRun)
            {
                firstTimeRun();
            }

            string str = readM90Display();
            string pcText = createPcText(m_HmiLanguage, str)[0];
            string text = "";

            for (int i = 0; i < pcText.Length; i++)
            {
                if (pcText[i] == '&')
                {
                    // Passes each ampersand through as a single character for the renderer.
                    text += "&";
                }
                else
                {
                    text += pcText[i];
                }
            }

            // Each char is cut to its low byte and the bytes are decoded with the chosen code
            // page, so a value from 0x80 to 0xFF shows as that code page's character.
            byte[] btextArray = this.convertStringToByteArray(text);
            text = m_Encoding.GetString(btextArray);

            // A fresh bitmap of the display size is made for each frame and cleared to the default
            // background. It is wrapped as a true bitmap image at the origin and handed to the
            // Drawer, which is then told that a frame is ready.
            Bitmap M90ImageBitMap = new Bitmap(RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
            Graphics graphics = Graphics.FromImage(M90ImageBitMap);
            graphics.Clear(DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor));

            drawText(graphics, text);

            graphics.Dispose();

            ImageEntity imageEntity = new ImageEntity()
            {
                Top = 0,
                Left = 0,
                ImageBitmap = M90ImageBitMap,
                ImageType = ImageEntity.en_ImageType.TrueImageBitmap
            };
            Drawer.Draw(imageEntity);
            Drawer.NotifyOnNewFrame();
        }

        public override void Dispose()
        {

        }

        private void firstTimeRun()
        {
            getHmiLanguageFromPlc();
            createMappingFromPlcToKeyboard(m_HmiLanguage);

            string str = RemoteAccessResource.KeyboardToPlcMapping;
            // The resource is searched for ",<language>,<digits>". Because the digits are a
            // capture group, Regex.Split puts them at index 1, where they are used as a code page
            // number; without a match, code page 1252 is used.
            if (Regex.IsMatch(str,".*?,"+ m_HmiLanguage.ToString() + ",(\\d+)"))
            {
                string[] strArray = Regex.Split(str, @".*?," + m_HmiLanguage.ToString() + ",(\\d+)");
                m_Encoding = Encoding.GetEncoding(int.Parse(strArray[1]));
            }
            else
            {
                m_Encoding = Encoding.GetEncoding(1252);
            }
        }

        private byte[] convertStringToByteArray(string text)
        {
            // Keeps only the low byte of each char, so characters above 255 lose their high byte.
            byte[] btext = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                btext[i] = (byte)text[i];
            }
            return btext;
        }

        private void drawText(Graphics g, string text)
        {
            int x, y;

            // A single-line display starts drawing 15 pixels down; otherwise drawing starts at the
            // top left.
            if (RemotePLC.NumOfTextLines == 1)
            {
                x = 0;
                y = 15;
            }
            else
            {
                x = 0;
                y = 0; ;
            }
            for (int i = 0; i < text.Length; i++)
            {
                string txt = text.Substring(i, 1);
                g.DrawString(txt, font, Brushes.Black, x, y);
                Size size = getStringSize(txt, font, g);
                x += size.Width;
                // After every 16th character the row ends: x returns to 0 and y moves down one
                // measured character height, so 32 characters fill two rows.
                if (i % 16 == 15)
                {
                    y += size.Height;
                    x = 0;
                }
            }
        }

        private Size getStringSize(string text, Font font, Graphics g)
        {
            Point p = new Point(0, 0);
            TextFormatFlags tff = TextFormatFlags.NoPadding;
            Size sz = new Size(int.MaxValue, int.MaxValue);
            // NoPadding leaves out the side padding that TextRenderer normally adds, so each
            // advance is just the character's width.
            Size newSize = TextRenderer.MeasureText(g, text, font, sz, tff);
            return newSize;
        }

        private void getHmiLanguageFromPlc()
        {
            // Set to -1 first, so a read that throws leaves -1 rather than an earlier language.
            m_HmiLanguage = -1;

            string result = Plc.SendString("DRS000020"); // Get HMI language - reserved memory
            // The first two response characters are dropped, and the rest must be an even count of
            // hex digits. Byte 26 of the decoded bytes is the language, so at least 27 bytes are
            // needed.
            result = result.Substring(2, result.Length - 2);

            if (result.Length % 2 != 0)
            {
                throw new RemoteDisplayException("Read HMI language has returned a response with odd number of bytes", eRemotePlcException.UnexpectedError);
            }
            byte[] binaryStream = convertHexStringToBinaryStream(result);
            m_HmiLanguage = binaryStream[26];
        }

        private byte[] convertHexStringToBinaryStream(string hexString)
        {
            // Each pair of hex digits becomes one byte, so "0A1F" gives 0x0A, 0x1F; a non-hex pair
            // throws FormatException.
            byte[] byteArray = new byte[hexString.Length / 2];
            for (int i = 0; i < byteArray.Length; i++)
            {
                string axisEvent = hexString.Substring(i * 2, 2);

                byteArray[i] = Convert.ToByte(axisEvent, 16);
            }
            return byteArray;
        }
        
        private string readM90Display()
        {
            string result = Plc.SendString("RS");

            // Same framing as the language read: the two leading characters are removed and an
            // even hex length is required.
            result = result.Substring(2, result.Length - 2);
            if (result.Length % 2 != 0)
            {
                throw new RemoteDisplayException("Read M90 Display has returned a response with odd number of bytes", eRemotePlcException.UnexpectedError);
            }
            return convertReadDisplayHexStreamToText(result);
        }

        private string convertReadDisplayHexStreamToText(string hexString)
        {
            string text = "";
            for (int i = 0; i < hexString.Length / 2; i++)
            {
                string hex = hexString.Substring(i * 2, 2);
                // Bytes 07–0F and FF are replaced with printable characters. Matching is on
                // upper-case pairs, so a lower-case pair falls to the default and is converted as
                // its raw byte.
                switch (hex)
                {
                    case "07":
                        text = text + "_";
                        break;
                    case "08":
                        text = text + "_";
                        break;
                    case "09":
                        text = text + "?";
                        break;
                    case "0A":
                        text = text + "$";
                        break;
                    case "0B":
                        text = text + ";";
                        break;
                    case "0C":
                        text = text + "|";
                        break;
                    case "0D":
                        text = text + "~";
                        break;
                    case "0E":
                        text = text + "~";
                        break;
                    case "0F":
                        text = text + "~";
                        break;
                    case "FF":
                        text = text + "|";
                        break;
                    case "26":
                        text = text + "&";
                        break;
                    default:
                        text = text + (char)(Convert.ToByte(hex, 16));
                        break;
                }

            }
            return text;
        }

        private void createMappingFromPlcToKeyboard(int HmiLanguage)
        {
            byte[] keybordToPLcArray = new byte[256];
            // When the table loads, each nonzero keyboard-to-PLC entry i → p is stored as p → i,
            // and if two keyboard codes share a PLC code the higher one wins. If the table does
            // not load, the map stays all zero.
            if (loadKeyboardLanguageMappTable(HmiLanguage, keybordToPLcArray))
            {
                for (int i = 0; i <= 255; i++)  //Build PLC to keyboard conversion
                {
                    if (keybordToPLcArray[i] > 0)
                    {
                        byte index = keybordToPLcArray[i];
                        this.m_PLcToKeyboardMap[index] = (byte)i;
                    }
                }
            }
        }

        private bool loadKeyboardLanguageMappTable(int HmiLanguage, byte[] keybordToPlc)
        {
            string pathToLanguageFile = RemoteAccessResource.KeyboardToPlcMapping;

            // Finds the first "Language=<n>" in the resource; the 256 lines starting three lines
            // after it form the table, one line per keyboard code.
            int index = pathToLanguageFile.IndexOf("Language=" + HmiLanguage.ToString());
            if (index >=0)
            {

                pathToLanguageFile = pathToLanguageFile.Substring(index);
                string[] lines = pathToLanguageFile.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                string[] currentLanguageArray = new string[256];
                // Fewer than 259 lines from the match makes Array.Copy throw.
                Array.Copy(lines, 3, currentLanguageArray, 0, currentLanguageArray.Length); //Write PLC to keyboard conversion
                for (int i = 0; i <= 255; i++)
                {
                    int sIndex = currentLanguageArray[i].IndexOf("=");
                    // Takes the text between '=' and the line's last character as a decimal byte,
                    // so a line like "A=97;" gives 97.
                    string char10 = currentLanguageArray[i].Substring(sIndex + 1, currentLanguageArray[i].Length - sIndex - 2);
                    keybordToPlc[i] = Convert.ToByte(char10);
                }
                return true;
            }
            return false;
        }

        private string[] createPcText(int hmiLanguage, string plcText)
        {
            string[] textarray = new string[2];
            textarray[0] = "";
            textarray[1] = "";
            for (int i = 0; i < plcText.Length; i++)
            {
                char ch = plcText[i];
                string str = "";
                string str2 = "";
                int num2 = ch;
                // Languages 1–3 shift codes 0xA0–0xBA up by 0x40, so 0xA1 becomes 0xE1. Other
                // languages use the inverted keyboard map, where 0 means no mapping.
                switch (hmiLanguage)
                {
                    case 1:
                    case 2:
                    case 3:
                        switch (num2)
                        {
                            case 160:
                            case 0xa1:
                            case 0xa2:
                            case 0xa3:
                            case 0xa4:
                            case 0xa5:
                            case 0xa6:
                            case 0xa7:
                            case 0xa8:
                            case 0xa9:
                            case 170:
                            case 0xab:
                            case 0xac:
                            case 0xad:
                            case 0xae:
                            case 0xaf:
                            case 0xb0:
                            case 0xb1:
                            case 0xb2:
                            case 0xb3:
                            case 180:
                            case 0xb5:
                            case 0xb6:
                            case 0xb7:
                            case 0xb8:
                            case 0xb9:
                            case 0xba:
                                char ch8 = (char)(num2 + 0x40);
                                str = ch8.ToString();
                                break;
                        }
                        break;
                    default:
                        if (this.m_PLcToKeyboardMap[num2] > 0)
                        {
                            str = ((char)this.m_PLcToKeyboardMap[num2]).ToString();
                        }
                        break;
                }
                // An unmapped character that is plain printable ASCII is kept. Anything else
                // becomes "~" in the first string, while the second string records the original
                // character at the same position.
                if (str == "")
                {
                    if (this.isGlobalChar(num2))
                    {
                        str = ch.ToString();
                        str2 = " ";
                    }
                    else
                    {
                        str = "~";
                        str2 = ch.ToString();
                    }
                }
                textarray[0] += str;
                textarray[1] += str2;
            }
            return textarray;
        }

        private bool isGlobalChar(int chatAscii)
        {
            // Accepts 0x20–0x7A except the apostrophe, semicolon, question mark, @, square
            // brackets, backslash, underscore and backtick.
            if ((chatAscii >= 0x20) && (chatAscii <= 0x7a))
            {
                int num = chatAscii;
                switch (num)
                {
                    case 0x27:
                    case 0x3b:
                    case 0x3f:
                    case 0x40:
                    case 0x5b:
                    case 0x5c:
                    case 0x5d:
                    case 0x5f:
                    case 0x60:
                        return false;
                }
                return true;
            }
            return false;
        }

    }

}
