/*
 * Builds a page from its binary descriptor and the PLC. The constructor stores the drawing helpers
 * and the PLC link, then reads the page colours and the table of child element ids. For each id it
 * fetches that element's bytes from the PLC and creates a typed ColorVisionEntity chosen by the
 * element's type byte. Later, UpdateHmiElementsDluData refreshes a window of every element's bytes
 * in one multi-read, and ResyncColorVisionEntitiesStatus derives visibility and touch state from
 * those bytes, so it should follow a refresh. Draw paints the background, then the children in
 * list order, over the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evteria.RemoteAccess.Trends;
using System.Drawing;
using Evteria.RemoteAccess.Fonts;
using Evteria.ComDriver;
using Evteria.RemoteAccess.Entities.ColorVisionEntities;
using System.Drawing.Imaging;
using Evteria.RemoteAccess.ImageHandler;
using Evteria.RemoteAccess.Dialogs;


namespace Evteria.RemoteAccess.Entities
{
    internal class PageEntity : DisplayEntity
    {

        Bitmap m_BackgroundImage;
        /// <summary>
        /// Child elements in the order their ids appear in the page data; UpdateHmiElementsDluData
        /// relies on this order matching its read list, and Draw paints in this order.
        /// </summary>
        List<ColorVisionEntity> displayEntityList;
        /// <summary>
        /// Page descriptor bytes, kept as given to the constructor; Draw later reads byte 15 and
        /// bytes 16 to 29 from it.
        /// </summary>
        byte[] m_PageDluBinaryData = null;
        int m_DisplayGuid;
        PlcVersion m_PlcVersion;
        /// <summary>
        /// Assigned from outside the class; GetTrendIndexByTrendNumber iterates it, so it must be
        /// set before any trend lookup.
        /// </summary>
        Trends.TrendData[] m_TrendsData = null;
        internal Trends.TrendData[] TrendsData
        {
            get { return m_TrendsData; }
            set { m_TrendsData = value; }
        }

        internal int TrendsBufferAddress { get; set; }
        internal int TrendsHistoryAddress { get; set; }


        int m_DisableModeColorAsIndex;
        int m_DisableModeTextColorAsIndex;
        int m_FocusColorAsIndex;
        int m_FocusTextColorAsIndex;
        int m_MarkingViewColorAsIndex;
        int m_MarkingViewTextColorAsIndex;

        /// <summary>
        /// Each of these index setters also looks up the matching Color in the colour table, so the
        /// index and its Color stay in step; the Color properties have private setters, so the
        /// index is the only way to change them.
        /// </summary>
        public int DisableModeColorAsIndex
        {
            get { return m_DisableModeColorAsIndex; }
            set { m_DisableModeColorAsIndex = value; DisableModeColor = DrawingUtils.GetRgbFromColorTable(value); }
        }
        public int DisableModeTextColorAsIndex
        {
            get { return m_DisableModeTextColorAsIndex; }
            set { m_DisableModeTextColorAsIndex = value; DisableModeTextColor = DrawingUtils.GetRgbFromColorTable(value); }
        }
        public int FocusColorAsIndex
        {
            get { return m_FocusColorAsIndex; }
            set { m_FocusColorAsIndex = value; FocusColor = DrawingUtils.GetRgbFromColorTable(value); }
        }
        public int FocusTextColorAsIndex
        {
            get { return m_FocusTextColorAsIndex; }
            set { m_FocusTextColorAsIndex = value; FocusTextColor = DrawingUtils.GetRgbFromColorTable(value); }
        }
        public int MarkingViewColorAsIndex
        {
            get { return m_MarkingViewColorAsIndex; }
            set { m_MarkingViewColorAsIndex = value; MarkingViewColor = DrawingUtils.GetRgbFromColorTable(value); }
        }
        public int MarkingViewTextColorAsIndex
        {
            get { return m_MarkingViewTextColorAsIndex; }
            set { m_MarkingViewTextColorAsIndex = value; MarkingViewTextColor = DrawingUtils.GetRgbFromColorTable(value); }
        }
        public Color DisableModeColor { get; private set; }
        public Color DisableModeTextColor { get; private set; }
        public Color FocusColor { get; private set; }
        public Color FocusTextColor { get; private set; }
        public Color MarkingViewColor { get; private set; }
        public Color MarkingViewTextColor { get; private set; }
        public PLC Plc { get; set; }
        public int PlcBufferSize { get; set; }
        public Drawer Drawer { get; set; }
        public FontDrawer FontDrawer { get; set; }
        public ImageDrawer ImageDrawer { get; set; }
        public int Guid { get; set; }
        
        /// <summary>
        /// Plc and the other fields are assigned before analysePageDluData because creating the
        /// children fetches their bytes through Plc.
        /// </summary>
        public PageEntity(byte[] pageDluData, int displayGuid, PLC plc, int plcBufferSize, Drawer drawer, int width, int height ,FontDrawer fontDrawer,ImageDrawer imageDrawer, PlcVersion plcVersion)
        {
            displayEntityList = new List<ColorVisionEntity>();
            PlcBufferSize = plcBufferSize;
            m_PlcVersion = plcVersion;
            m_DisplayGuid = displayGuid;
            Plc = plc;
            this.Drawer = drawer;
            this.Width = width;
            this.Height = height;
            this.FontDrawer = fontDrawer;
            this.ImageDrawer = imageDrawer;
            analysePageDluData(pageDluData);
        }

        /// <summary>
        /// Retrieves hmi elements binary data and updates each element's binary data
        /// </summary>
        public void UpdateHmiElementsDluData()
        {
            // The refreshed window is bytes 14 to 81 of each element (14 + 68 = 82). It covers
            // every status byte that updateHmiElementBinaryData reads (14, 18, 22, 29, 30, 51, 58,
            // 81), but not the type byte 2 or the byte at 4.
            int startOffset = 14;
            int length = 68;

            List<Utils.MultiReadStruct> readStructsList = new List<Utils.MultiReadStruct>();
            Utils.MultiReadStruct tempReadStruct;
            foreach (ColorVisionEntity temp in displayEntityList)
            {
                tempReadStruct = new Utils.MultiReadStruct();
                // The read starts 14 bytes into the element's PLC area, so it lines up with the
                // copy into HmiElementBinaryData at the same offset.
                tempReadStruct.Address = temp.Address + startOffset;
                tempReadStruct.Length = (ushort)length;
                readStructsList.Add(tempReadStruct);
            }
            // All element windows are fetched in one call; each struct's ResultBuffer receives its
            // data.
            Utils.MultiMemoryRead(ref readStructsList, PlcBufferSize, Plc);

            // Index i pairs each result with its entity because both lists share the same order.
            // The copy overwrites the existing array in place, so each element's data must be at
            // least 82 bytes long.
            for (int i = 0; i < displayEntityList.Count; i++)
            {
                Array.Copy(readStructsList[i].ResultBuffer, 0, displayEntityList[i].HmiElementBinaryData, startOffset, length);
            }
        }

        /// <summary>
        /// Verifies that all list elements are updated according the source binary data
        /// </summary>
        public void ResyncColorVisionEntitiesStatus()
        {
            // No PLC read happens here; the status is derived from whatever bytes each entity
            // currently holds. When TouchStatus is 1, each call inverts byte 51 again, so two
            // resyncs without a refresh between them return that byte to its earlier value.
            for (int i = 0; i < displayEntityList.Count(); i++)
            {
                ColorVisionEntity temp = displayEntityList[i];
                byte[] hmiElementBinaryData = temp.HmiElementBinaryData;
                updateHmiElementBinaryData(hmiElementBinaryData, ref temp);
            }
        }

        public override void Draw(Bitmap p_Bitmap)
        {
            // When byte 15 is zero, a bitmap filled with BackColor is handed to Drawer as an image
            // at 0,0. Otherwise the 14 bytes from offset 16 are given to ImageDrawer, which draws
            // the background image onto p_Bitmap.
            if (m_PageDluBinaryData[15] == 0)
            {
                Bitmap tempBitmap = new Bitmap(Width, Height);
                DrawingUtils.DrawFlatRectangle(0, 0, Width, Height, this.BackColor, tempBitmap);
                ImageEntity img = new ImageEntity() { ImageBitmap = tempBitmap, Left = 0, Top = 0, ImageType = ImageEntity.en_ImageType.TrueImageBitmap };
                Drawer.Draw(img);
            }
            else
            {
                byte[] data = new byte[14];
                Array.Copy(m_PageDluBinaryData, 16, data, 0, data.Length);
                ImageDrawer.DrawImage(data, p_Bitmap, -1, this.Width, this.Height);
            }

            // Children are drawn after the background and in list order, so a later element paints
            // over an earlier one where they overlap.
            foreach (ColorVisionEntity pageEntity in displayEntityList)
            {
                Drawer.Draw(pageEntity);
            }
        }

        /// <summary>
        /// OSVersion must contain at least "major.minor". For example, "2.5" with build "17" gives
        /// (2000 + 5) * 100 = 200500, plus 17 = 200517. A build number that does not convert is
        /// ignored, which leaves 200500.
        /// </summary>
        public int GetPlsOsVersion()
        {
            int major, minor, result;
            string[] version = m_PlcVersion.OSVersion.Split('.');
            major = (Convert.ToInt32(version[0])) * 1000;
            minor = Convert.ToInt32(version[1]);
            result = (major + minor) * 100;
            try
            {
                result = result + Convert.ToInt32(m_PlcVersion.OSBuildNum);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Returns the index of the first trend whose TrendNumber matches, or -1 when none does.
        /// </summary>
        internal int GetTrendIndexByTrendNumber(int trendNumber)
        {
            for (int trendIndex = 0; trendIndex < m_TrendsData.Length; trendIndex++)
            {
                if (m_TrendsData[trendIndex].TrendNumber == trendNumber)
                    return trendIndex;
            }

            return -1;
        }

        private void analysePageDluData(byte[] pageDluData)
        {
            // Colour table indexes come from bytes 4, 5, 6, 8, 9, 11 and 12; the AsIndex setters
            // also fill in the matching Colors.
            BackColor = DrawingUtils.GetRgbFromColorTable(pageDluData[4]);        //bg color						
            DisableModeColorAsIndex = pageDluData[9];
            DisableModeTextColorAsIndex = pageDluData[8];
            FocusColorAsIndex = pageDluData[6];
            FocusTextColorAsIndex = pageDluData[5];
            MarkingViewColorAsIndex = pageDluData[12];
            MarkingViewTextColorAsIndex = pageDluData[11];

            // The page data is stored before the children are read, because getHmiElementsDluData
            // reads from this field rather than from the parameter.
            m_PageDluBinaryData = pageDluData;
            getHmiElementsDluData();
        }

        private void getHmiElementsDluData()
        {
            // The child count is a 16-bit value at offset 32, and the ids follow it as consecutive
            // 16-bit values. Child i sits at 34 + 2i; for example, the third child (i = 2) is at
            // 38. The page data must hold at least 34 + 2 × count bytes.
            int totalChildElemenets = BitConverter.ToUInt16(m_PageDluBinaryData, 32);
            int childElementsStartPoint = 32 + 2;
            for (int i = 0; i < totalChildElemenets; ++i)
            {
                int hmiElementGuid = BitConverter.ToUInt16(m_PageDluBinaryData, childElementsStartPoint + (i * 2));
                ColorVisionEntity temp = getColorVisionEntity(hmiElementGuid);
                displayEntityList.Add(temp);
            }
        }

        private ColorVisionEntity getColorVisionEntity(int hmiElementGuid)
        {
            int entityAddress;
            int entityLen;
            // Returns the element's bytes along with its PLC address and length; the address is
            // what UpdateHmiElementsDluData later reads from.
            byte[] binaryData = Utils.GetDluDataByGuid(hmiElementGuid, Plc, out entityAddress, out entityLen);
            // Byte 2 holds the element type. Several SdBrowser variants share a class with their
            // plain counterparts, and an unlisted type still yields a base ColorVisionEntity, so
            // the element is still listed and drawn.
            int elementType = binaryData[2];

            ColorVisionEntity temp;
            switch (elementType)
            {
                case (int)(DrawingUtils.en_ElementsTypes.Line): temp = new Line(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Rectangle): temp = new ColorVisionEntities.Rectangle(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Ellipse): temp = new Ellipse(); break;
                case (int)(DrawingUtils.en_ElementsTypes.RoundRectangle): temp = new RoundRectangle(); break;
                case (int)(DrawingUtils.en_ElementsTypes.HmiElementStaticText):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserStaticText): temp = new StaticText(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Button): temp = new Button(); break;
                case (int)(DrawingUtils.en_ElementsTypes.BinaryText): temp = new BinaryText(); break;
                case (int)(DrawingUtils.en_ElementsTypes.ListOfText): temp = new ListOfText(); break;
                case (int)(DrawingUtils.en_ElementsTypes.RangeOfText): temp = new RangeOfText(); break;
                case (int)(DrawingUtils.en_ElementsTypes.HmiElementNumeric):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserNumeric): temp = new Numeric(); break;
                case (int)(DrawingUtils.en_ElementsTypes.String):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserString): temp = new AsciiString(); break;
                case (int)(DrawingUtils.en_ElementsTypes.StartEndValue):
                case (int)(DrawingUtils.en_ElementsTypes.SetValue): temp = new NumericRange(); break;
                case (int)(DrawingUtils.en_ElementsTypes.BarGraph): temp = new BarGraph(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Timer):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserTimeFunctions): temp = new TimeFunctions(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Clock):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserClock): temp = new RTC(); break;
                case (int)(DrawingUtils.en_ElementsTypes.UTC):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserUTC): temp = new UTC(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Counter):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserCounter): temp = new Counter(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Gauge):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserGauge): temp = new Timer(); break;
                case (int)(DrawingUtils.en_ElementsTypes.LedGraph): temp = new LedGraph(); break;
                case (int)(DrawingUtils.en_ElementsTypes.StaticImage): temp = new StaticImage(); break;
                case (int)(DrawingUtils.en_ElementsTypes.BinaryImage): temp = new BinaryImage(); break;
                case (int)(DrawingUtils.en_ElementsTypes.ImageList): temp = new ListOfImagesByPointer(); break;
                case (int)(DrawingUtils.en_ElementsTypes.ImageListByRange): temp = new ListOfImagesByRange(); break;
                case (int)(DrawingUtils.en_ElementsTypes.TankGraph): temp = new TankGraph(); break;
                case (int)(DrawingUtils.en_ElementsTypes.ThermoGraph): temp = new ThermometerGraph(); break;
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowser): temp = new SdBrowser(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Meter): temp = new Meter(); break;
                case (int)(DrawingUtils.en_ElementsTypes.Trend): temp = new Trend(); break;
                default: temp = new ColorVisionEntity(); break;
            }
            // These fields tie the entity to its source bytes, its PLC location and this page.
            temp.HmiElementGuid = hmiElementGuid;
            temp.HmiElementBinaryData = binaryData;
            temp.Address = entityAddress;
            temp.Length = entityLen;
            temp.ParentPageEntity = this;

            // Sets the initial status from the freshly fetched bytes.
            updateHmiElementBinaryData(binaryData, ref temp);

            return temp;
        }

        /// <summary>
        /// Modifies the byte array in place (byte 51) as well as the entity's properties.
        /// </summary>
        private void updateHmiElementBinaryData(byte[] hmiElementBinData, ref ColorVisionEntity hmiElement)
        {
            // The first flag byte equal to 1 wins, checked in this order: Hide (14), Disable (18),
            // Marking (22), Focus (30). For example, if bytes 18 and 30 are both 1, the result is
            // Disable.
            if (hmiElementBinData[14] == 1)
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Hide;
            else if (hmiElementBinData[18] == 1)
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Disable;
            else if (hmiElementBinData[22] == 1)
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Marking;
            else if (hmiElementBinData[30] == 1)
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Focus;
            else
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.None;

            // Byte 29 is the default touch status. BinaryImage and BinaryText with byte 4 equal to
            // 6 take it from byte 58 instead, and Button and SdBrowserStaticText with byte 4 equal
            // to 8 take it from byte 81.
            hmiElement.TouchStatus = hmiElementBinData[29];

            switch (hmiElementBinData[2])
            {
                case (int)(DrawingUtils.en_ElementsTypes.BinaryImage):
                case (int)(DrawingUtils.en_ElementsTypes.BinaryText):
                    if (hmiElementBinData[4] == 6)
                        hmiElement.TouchStatus = hmiElementBinData[58];
                    break;
                case (int)(DrawingUtils.en_ElementsTypes.Button):
                case (int)(DrawingUtils.en_ElementsTypes.SdBrowserStaticText):
                    if (hmiElementBinData[4] == 8)
                        hmiElement.TouchStatus = hmiElementBinData[81];
                    break;
            }

            // When touch status is 1, the button state in byte 51 is inverted: Pressed becomes
            // Unpressed, and any other value becomes Pressed. The result is written back into the
            // same array, which is the entity's HmiElementBinaryData.
            if (hmiElement.TouchStatus == 1)
            {
                DrawingUtils.en_ButtonState selectedState = (DrawingUtils.en_ButtonState)hmiElementBinData[51];
                if (selectedState == DrawingUtils.en_ButtonState.Pressed)
                    selectedState = DrawingUtils.en_ButtonState.Unpressed;
                else
                    selectedState = DrawingUtils.en_ButtonState.Pressed;
                hmiElementBinData[51] = (byte)selectedState;
            }
        }

    }
}
