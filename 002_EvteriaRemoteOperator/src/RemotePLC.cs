/*
 * Describes one device model's remote display and keypad, read by XmlSerializer from a PLCConfig
 * root element. It holds the display size, colors, case and key layout, screen memory layout and
 * image-processing steps. It also holds the touch flag, key codes and key bound that RemoteDisplay
 * uses to turn keyboard and mouse input into device events.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;

namespace Evteria.RemoteOperator
{
    [XmlRoot("PLCConfig")]
    public class RemotePLC
    {
        public enum en_ImageProcessingRoutines { V130ImageFlipping, V230ImageFlipping, AddEmptyBytes, ByteInverse, ByteMirroring }
        public enum en_ScreenMemType { StandingBytes, LayingBytes }


        private en_ScreenMemType m_ScreenMemType;
        private List<en_ImageProcessingRoutines> m_ImageProcessingRoutines;
        public string PresenterName { get; set; }
        public int DisplayWidth { get; set; }
        public int DisplayHeight { get; set; }
        public string DefaultForeColor { get; set; }
        public string DefaultBackColor { get; set; }
        public Case Case { get; set; }
        public List<Key> Keys { get; set; }
        /// <summary>
        /// RemoteDisplay forwards mouse down and up to the device, and shows the hand cursor over
        /// the display, only when this is true.
        /// </summary>
        public bool IsTouchable { get; set; }

        /// <summary>
        /// These are the raw codes for the Up and Down arrow keys. RemoteDisplay adds 40 to them
        /// before sending, as it does for its fixed key codes.
        /// </summary>
        public int KeyUpValue { get; set; }
        public int KeyDownValue { get; set; }

        public SymbolsScreenRect SymbolsScreenRect { get; set; }

        public DosScreen DosScreen { get; set; }

        public int NumOfTextLines { get; set; }

        /// <summary>
        /// RemoteDisplay drops any key whose value plus 40 exceeds this. For example, F12 maps to
        /// 29, and 29 + 40 = 69, so it is sent only if MaxKeyID is at least 69.
        /// </summary>
        public int MaxKeyID { get; set; }

        public int KeyboardTexboxLeft { get; set; }

        public int KeyboardTexboxTop { get; set; }

        public int KeyboardVarNameTop{ get; set;}

        public bool IsEnhancedNumericKeyboard{ get; set; }

        public Size EnhancedKeyboardSize { get; set; }

        public int EnhancedKeyboardTexboxLeft { get; set; }

        public int EnhancedKeyboardTexboxTop { get; set; }

        public int EnhancedKeyboardVarNameTop { get; set; }

        public int AlarmUIVersion { get; set; }

        public string MinOsVerForEnhancedNumericKeyboard { get; set; }



        /// <summary>
        /// Nullable, unlike EnhancedKeyboardSize, so it can stay unset.
        /// </summary>
        public Size? KeyboardSize { get; set; }
        public string Version { get; set; }

        public List<en_ImageProcessingRoutines> ImageProcessingRoutines
        {
            get
            {
                return m_ImageProcessingRoutines;
            }
            set
            {
                m_ImageProcessingRoutines = value;
            }
        }

        public en_ScreenMemType ScreenMemType
        {
            get
            {
                return m_ScreenMemType;
            }
            set
            {
                m_ScreenMemType = value;
            }
        }

        public RemotePLC()
        {
            // XmlSerializer runs this constructor before it reads the elements, so a config
            // without AlarmUIVersion keeps the value 1.
            AlarmUIVersion = 1;
        }




    }
}
