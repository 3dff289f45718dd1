/*
 * Holds the display and keypad settings of one remote PLC, filled from XML whose root element is
 * PLCConfig. Each public read-write property maps to an element of that document, including the
 * lists of keys and image-processing routines.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Evteria.RemoteAccess
{
    [XmlRoot("PLCConfig")]
    public class RemotePLC
    {
        public string PresenterName { get; set; }


        public int DisplayWidth { get; set; }

        public int DisplayHeight { get; set; }

        public string DefaultForeColor { get; set; }

        public string DefaultBackColor { get; set; }

        public Case Case { get; set; }

        public List<Key> Keys { get; set; }

        public bool IsTouchable { get; set; }

        public int KeyUpValue { get; set; }

        public int KeyDownValue { get; set; }


        /// <summary>
        /// Names of the image-processing steps a configuration can list. The order of the list is
        /// the order in which they are stored.
        /// </summary>
        public enum en_ImageProcessingRoutines
        {
            V130ImageFlipping,
            V230ImageFlipping,
            AddEmptyBytes,
            ByteInverse,
            ByteMirroring
        }

        /// <summary>
        /// Tells how bytes are laid out in the screen memory, either standing or laying.
        /// </summary>
        public enum en_ScreenMemType
        {
            StandingBytes,
            LayingBytes
        }

        private en_ScreenMemType m_ScreenMemType;
        public en_ScreenMemType ScreenMemType
        {
            get { return m_ScreenMemType; }
            set { m_ScreenMemType = value; }
        }

        public SymbolsScreenRect SymbolsScreenRect { get; set; }

        public DosScreen DosScreen { get; set; }

        private List<en_ImageProcessingRoutines> m_ImageProcessingRoutines;
        public List<en_ImageProcessingRoutines> ImageProcessingRoutines
        {
            get { return m_ImageProcessingRoutines; }
            set { m_ImageProcessingRoutines = value; }
        }

        public int NumOfTextLines { get; set; }

        public int MaxKeyID { get; set; }

        public string Version { get; set; }
        
       

    }



}// end namespace Evteria.RemoteAccess
