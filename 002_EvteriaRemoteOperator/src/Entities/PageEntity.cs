/*
 * Builds and draws one page of HMI elements from PLC memory. The constructor reads color indexes
 * from the page's own bytes, then reads the element count at offset 32 and the 16-bit guid table
 * after it. It looks up each guid's address and length, reads every element's first-time ranges in
 * one Utils.MultiMemoryRead, and turns each image into a ColorVisionEntity subclass chosen by its
 * type byte. UpdateHmiElementsDluData later batches every element's refresh ranges the same way,
 * and ResyncColorVisionEntitiesStatus re-derives their modes and touch flags. Draw paints the
 * background, then each element through Drawer, and elements read ParentPageEntity for width,
 * background and mode colors.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Evteria.ComDriver;
using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.Trends;
using Evteria.RemoteOperator.ImageHandler;

namespace Evteria.RemoteOperator.Entities
{
    /// <summary>
    /// The Entity we use to calc what to draw on which location.
    /// </summary>
    internal class PageEntity : DisplayEntity
    {
        #region Members

        /// <summary>
        /// Elements in the order of the page's guid table; getHmiElementsDluData fills this list
        /// once, and Draw walks it in this order.
        /// </summary>
        private readonly List<ColorVisionEntity> displayEntityList;
        /// <summary>
        /// The page image is kept after construction because Draw reads byte 15 and the 14 bytes
        /// starting at offset 16.
        /// </summary>
        private byte[] m_PageDluBinaryData;
        private int m_DisplayGuid;

        private TrendData[] m_TrendsData;
        private int m_DisableModeColorAsIndex;
        private int m_DisableModeTextColorAsIndex;
        private int m_FocusColorAsIndex;
        private int m_FocusTextColorAsIndex;
        private int m_MarkingViewColorAsIndex;
        private int m_MarkingViewTextColorAsIndex;
        private PlcVersion m_PlcVersion;

        #endregion

        #region Properties

        /// <summary>
        /// Must be assigned before GetTrendIndexByTrendNumber is called, because that method
        /// iterates this array.
        /// </summary>
        internal TrendData[] TrendsData
        {
            get => this.m_TrendsData;
            set => this.m_TrendsData = value;
        }

        internal int TrendsBufferAddress { get; set; }
        internal int TrendsHistoryAddress { get; set; }
        /// <summary>
        /// Each color-index setter also stores the matching RGB value from the color table, so an
        /// index and its Color property stay paired. The Color properties have private setters and
        /// change only through these index setters.
        /// </summary>
        public int DisableModeColorAsIndex
        {
            get => this.m_DisableModeColorAsIndex;
            set
            {
                this.m_DisableModeColorAsIndex = value;
                this.DisableModeColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }

        public int DisableModeTextColorAsIndex
        {
            get => this.m_DisableModeTextColorAsIndex;
            set
            {
                this.m_DisableModeTextColorAsIndex = value;
                this.DisableModeTextColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }

        public int FocusColorAsIndex
        {
            get => this.m_FocusColorAsIndex;
            set
            {
                this.m_FocusColorAsIndex = value;
                this.FocusColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }

        public int FocusTextColorAsIndex
        {
            get => this.m_FocusTextColorAsIndex;
            set
            {
                this.m_FocusTextColorAsIndex = value;
                this.FocusTextColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }

        public int MarkingViewColorAsIndex
        {
            get => this.m_MarkingViewColorAsIndex;
            set
            {
                this.m_MarkingViewColorAsIndex = value;
                this.MarkingViewColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }

        public int MarkingViewTextColorAsIndex
        {
            get => this.m_MarkingViewTextColorAsIndex;
            set
            {
                this.m_MarkingViewTextColorAsIndex = value;
                this.MarkingViewTextColor = DrawingUtils.GetRgbFromColorTable(value);
            }
        }

        public Color DisableModeColor { get; private set; }
        public Color DisableModeTextColor { get; private set; }
        public Color FocusColor { get; private set; }
        public Color FocusTextColor { get; private set; }
        public Color MarkingViewColor { get; private set; }
        public Color MarkingViewTextColor { get; private set; }
        public PLC Plc { get; set; }
        /// <summary>
        /// Passed to Utils.MultiMemoryRead with every combined batch of requests, both at
        /// construction and on refresh.
        /// </summary>
        public int PlcBufferSize { get; set; }
        public Drawer Drawer { get; set; }
        public FontDrawer FontDrawer { get; set; }
        public ImageDrawer ImageDrawer { get; set; }
        public int Guid { get; set; }
        #endregion

        /// <summary>
        /// Plc, PlcBufferSize and Width are assigned before analysePageDluData runs, because the
        /// element reads use the PLC and elements later draw against this Width. The whole page and
        /// all its elements are read during construction.
        /// </summary>
        public PageEntity(byte[] pageDluData, int displayGuid, PLC plc, int plcBufferSize, Drawer drawer, int width, int height, FontDrawer fontDrawer, ImageDrawer imageDrawer, PlcVersion plcVersion)
        {
            this.displayEntityList = new List<ColorVisionEntity>();
            this.PlcBufferSize = plcBufferSize;
            this.m_PlcVersion = plcVersion;
            this.m_DisplayGuid = displayGuid;
            this.Plc = plc;
            this.Drawer = drawer;
            this.Width = width;
            this.Height = height;
            this.FontDrawer = fontDrawer;
            this.ImageDrawer = imageDrawer;

            analysePageDluData(pageDluData);
        }

        #region  Methods

        /// <summary>
        /// Refresh of all hmi elements.
        /// </summary>
        public void UpdateHmiElementsDluData()
        {
            // Each entity's own request list is kept beside it, so the list can be handed back to
            // that entity after one combined read for the whole page.
            var displayQueriedFields = new List<KeyValuePair<ColorVisionEntity, IEnumerable<Utils.MultiReadStruct>>>();
            var multiReadRequests = new List<Utils.MultiReadStruct>();
            foreach (var entity in this.displayEntityList)
            {
                // foreach hmi we send many requests 

                var entityMultiReadRequests = entity.GetMultiReadRequests().ToList();
                multiReadRequests.AddRange(entityMultiReadRequests);
                displayQueriedFields.Add(new KeyValuePair<ColorVisionEntity, IEnumerable<Utils.MultiReadStruct>>(
                    entity,
                    entityMultiReadRequests));
            }

            Utils.MultiMemoryRead(ref multiReadRequests, this.PlcBufferSize, this.Plc);

            foreach (var displayEntityPair in displayQueriedFields)
            {
                var entity = displayEntityPair.Key;
                var entityMultiReadRequestsQueried = displayEntityPair.Value;
                // Each entity copies only the ranges it asked for into its own image buffer.
                entity.SetMultiReadResponses(entityMultiReadRequestsQueried);
            }
        }

        /// <summary>
        /// Re-derives ActiveElementOperands and TouchStatus for every element from its current
        /// image. When TouchStatus is 1, updateHmiElementBinaryData inverts byte 51, so a second
        /// call without a new read of that byte inverts it back.
        /// </summary>
        public void ResyncColorVisionEntitiesStatus()
        {
            for (int i = 0; i < this.displayEntityList.Count(); i++)
            {
                ColorVisionEntity displayEntity = this.displayEntityList.ElementAt(i);
                byte[] data = displayEntity.HmiElementBinaryData;
                this.updateHmiElementBinaryData(data, ref displayEntity);
            }
        }

        /// <summary>
        /// Byte 15 of the page image selects the background. Zero draws a flat BackColor bitmap of
        /// page size through Drawer and disposes it afterwards. Any other value sends the 14 bytes
        /// at offsets 16–29 to ImageDrawer, with index -1 and the page size.
        /// </summary>
        public override void Draw(Bitmap p_Bitmap)
        {
            if (this.m_PageDluBinaryData[15] == 0)
            {
                Bitmap backGround = new Bitmap(this.Width, this.Height);
                DrawingUtils.DrawFlatRectangle(0, 0, this.Width, this.Height, this.BackColor, backGround);

                ImageEntity imageEntity = new ImageEntity()
                {
                    ImageBitmap = backGround,
                    Left = 0,
                    Top = 0,
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                };
                this.Drawer.Draw(imageEntity);
                imageEntity.Dispose();
            }
            else
            {
                byte[] imageOperands = new byte[14];

                Array.Copy(this.m_PageDluBinaryData,
                    16, imageOperands, 0, imageOperands.Length);

                this.ImageDrawer.DrawImage(imageOperands, p_Bitmap, -1, this.Width, this.Height);
            }

            // Elements are drawn after the background, one by one in list order.
            foreach (var hmiElement in this.displayEntityList)
            {
                this.Drawer.Draw(hmiElement);
            }
        }

        /// <summary>
        /// Packs OSVersion and OSBuildNum into one integer as (major*1000 + minor)*100 + build.
        /// Example: "3.12" with build "7" gives (3000 + 12) * 100 + 7 = 301207. A build that
        /// Convert.ToInt32 rejects is left out, and an OSVersion with fewer than two dot-separated
        /// parts throws.
        /// </summary>
        public int GetPlsOsVersion()
        {
            var osVersionParts = this.m_PlcVersion.OSVersion.Split('.');
            int majorOsVersion = Convert.ToInt32(osVersionParts[0]) * 1000;
            int minorOsVersion = Convert.ToInt32(osVersionParts[1]);

            int plsOsVersion = (majorOsVersion + minorOsVersion) * 100;
            try
            {
                plsOsVersion += Convert.ToInt32(this.m_PlcVersion.OSBuildNum);
            }
            catch
            {
            }

            return plsOsVersion;
            
        }

        /// <summary>
        /// Linear search over TrendsData that returns the first index whose TrendNumber matches, or
        /// -1 when none does.
        /// </summary>
        internal int GetTrendIndexByTrendNumber(int trendNumber)
        {
            for (int index = 0; index < this.m_TrendsData.Length; index++)
            {
                if (this.m_TrendsData[index].TrendNumber == trendNumber)
                {
                    return index;
                }
            }

            return -1;
        }

        #endregion

        #region  Private Methods

        /// <summary>
        /// Byte 4 of the page header is the background palette index. The text and fill index pairs
        /// are bytes 5/6 for focus, 8/9 for disable and 11/12 for marking. The buffer is stored
        /// before getHmiElementsDluData runs, because that method reads the element table from it.
        /// </summary>
        private void analysePageDluData(byte[] pageDluData)
        {
            this.BackColor = DrawingUtils.GetRgbFromColorTable(pageDluData[4]);

            this.DisableModeColorAsIndex = pageDluData[9];
            this.DisableModeTextColorAsIndex = pageDluData[8];
            this.FocusColorAsIndex = pageDluData[6];
            this.FocusTextColorAsIndex = pageDluData[5];
            this.MarkingViewColorAsIndex = pageDluData[12];
            this.MarkingViewTextColorAsIndex = pageDluData[11];

            this.m_PageDluBinaryData = pageDluData;

            getHmiElementsDluData();
        }

        /// <summary>
        /// The element count is the 16-bit value at offset 32, and guid i sits at 34 + 2i, so three
        /// elements have their guids at 34, 36 and 38. Utils.GetDluAddressAndLengthByGuid supplies
        /// each guid's address and length, and the element's first-time ranges join one combined
        /// request list.
        /// </summary>
        private void getHmiElementsDluData()
        {
            // zero page offset header address (32: page DLU offset)
            int numberOfHmiElements = BitConverter.ToUInt16(this.m_PageDluBinaryData, 32);

            var displayQueriedFields = new List<KeyValuePair<int, Utils.ColorVisionEntityMultiReadRequestsContainer>>();
            var multiReadRequests = new List<Utils.MultiReadStruct>();
            for (int i = 0; i < numberOfHmiElements; i++)
            {
                int hmiElementGuid = BitConverter.ToUInt16(this.m_PageDluBinaryData, 34 + (i * 2));
                Utils.GetDluAddressAndLengthByGuid(hmiElementGuid, this.Plc, out int address, out int length);

                var entityMultiReadRequests =
                    ColorVisionEntity.GetFirstTimeGetMultiReadRequests(address, length).ToList();
                multiReadRequests.AddRange(entityMultiReadRequests);
                // Address and length are kept with the requests, so the image can be rebuilt at
                // the right size and offsets after the read.
                var containerStruct = new Utils.ColorVisionEntityMultiReadRequestsContainer
                {
                    Address = address,
                    Length = (ushort)length,
                    Requests = entityMultiReadRequests
                };
                displayQueriedFields.Add(new KeyValuePair<int, Utils.ColorVisionEntityMultiReadRequestsContainer>(
                    hmiElementGuid,
                    containerStruct));
            }

            Utils.MultiMemoryRead(ref multiReadRequests, this.PlcBufferSize, this.Plc);

            // Entities are created only after the single combined read, in guid-table order.
            foreach (KeyValuePair<int, Utils.ColorVisionEntityMultiReadRequestsContainer> queriedFieldEntry in
                displayQueriedFields)
            {
                var queriedFieldContainer = queriedFieldEntry.Value;

                var colorVisionEntity = this.getColorVisionEntityByGuidAndBinarydata(
                    queriedFieldEntry.Key,
                    queriedFieldContainer.Requests,
                    queriedFieldContainer.Address,
                    queriedFieldContainer.Length);
                this.displayEntityList.Add(colorVisionEntity);
            }
        }


        /// <summary>
        /// Builds an entity from an image that was already fetched whole; getColorVisionEntity
        /// calls it. It maps type ids the same way as getColorVisionEntityByGuidAndBinarydata.
        /// Unlisted ids fall back to the plain ColorVisionEntity, which draws a rectangle.
        /// </summary>
        private ColorVisionEntity getColorVisionEntityFromBinaryData(int hmiElementGuid,
            byte[] hmiElementBinData, int address, int length)
        {
            // Byte 2 of the image is the element type id that picks the subclass.
            int hmiElementTypeId = hmiElementBinData[2];

            ColorVisionEntity hmiEntity;
            switch (hmiElementTypeId)
            {
                case 32:
                    hmiEntity = new ColorVisionEntities.Line();
                    break;
                case 33:
                    hmiEntity = new ColorVisionEntities.Rectangle();
                    break;
                case 38:
                    hmiEntity = new ColorVisionEntities.Ellipse();
                    break;
                case 39:
                    hmiEntity = new ColorVisionEntities.RoundRectangle();
                    break;
                case 22:// static simple text
                case 24:// ststic extended text
                    hmiEntity = new ColorVisionEntities.StaticText();
                    break;
                case 21:
                    hmiEntity = new ColorVisionEntities.Button();
                    break;
                case 2:
                    hmiEntity = new ColorVisionEntities.BinaryText();
                    break;
                case 3:
                    hmiEntity = new ColorVisionEntities.ListOfText();
                    break;
                case 11:
                    hmiEntity = new ColorVisionEntities.RangeOfText();
                    break;
                case 8://(((un)) GP numeric)  
                case 25://((u)) GP32 numeric
                    hmiEntity = new ColorVisionEntities.Numeric();
                    break;
                case 15:// (using Operand 10h)8:(((un)) GP string)
                case 41:// (using Operand 60h) 
                    hmiEntity = new ColorVisionEntities.AsciiString();
                    break;
                case 44: // numeric entry (( ((u)) GP32 )) 
                case 45: // numeric entry ((un)) GP 
                    hmiEntity = new ColorVisionEntities.NumericRange();
                    break;
                case 9:
                    hmiEntity = new ColorVisionEntities.BarGraph();
                    break;
                case 6:// time functions GP32 
                case 27:// time functions X GP16
                    hmiEntity = new ColorVisionEntities.TimeFunctions();
                    break;
                case 5://  RTC GP32
                case 26:// RTC X 16
                    hmiEntity = new ColorVisionEntities.RTC();
                    break;
                case 19:// UTC 
                case 28:// UTC XGP16
                    hmiEntity = new ColorVisionEntities.UTC();
                    break;
                case 16://	Counter - GP
                case 30://  Counter - XGP
                    hmiEntity = new ColorVisionEntities.Counter();
                    break;
                case 7:// Timer GP32 
                case 29:// Timer X GP16
                    hmiEntity = new ColorVisionEntities.Timer();
                    break;
                case 37://	(((un))GP font LED)
                    hmiEntity = new ColorVisionEntities.LedGraph();
                    break;
                case 23:
                    hmiEntity = new ColorVisionEntities.StaticImage();
                    break;
                case 1:
                    hmiEntity = new ColorVisionEntities.BinaryImage();
                    break;
                case 4:
                    hmiEntity = new ColorVisionEntities.ListOfImagesByPointer();
                    break;
                case 12:
                    hmiEntity = new ColorVisionEntities.ListOfImagesByRange();
                    break;
                case 34:
                    hmiEntity = new ColorVisionEntities.TankGraph();
                    break;
                case 40:
                    hmiEntity = new ColorVisionEntities.ThermometerGraph();
                    break;
                case 43:
                    hmiEntity = new ColorVisionEntities.SdBrowser();
                    break;
                case 35:
                    hmiEntity = new ColorVisionEntities.Meter();
                    break;
                case 36:
                    hmiEntity = new ColorVisionEntities.Trend();
                    break;
                case 46:
                    hmiEntity = new ColorVisionEntities.PasswordString();
                    break;
                case 47:
                    hmiEntity = new ColorVisionEntities.ListOfMeters();
                    break;
                default:
                    hmiEntity = new ColorVisionEntity();
                    break;
            }

            // The entity holds a reference to this same array, so later refreshes and the byte-51
            // inversion below change the array the entity draws from.
            hmiEntity.HmiElementGuid = hmiElementGuid;
            hmiEntity.HmiElementBinaryData = hmiElementBinData;
            hmiEntity.Address = address;
            hmiEntity.Length = length;
            hmiEntity.ParentPageEntity = this;
            updateHmiElementBinaryData(hmiElementBinData, ref hmiEntity);

            return hmiEntity;
        }

        /// <summary>
        /// Rebuilds an element image from its first-time responses. A zeroed array of 'length'
        /// bytes receives each ResultBuffer at its offset from baseAddress: with base 2000, a
        /// 12-byte response at 2040 fills offsets 40–51. Bytes that no range covers stay zero.
        /// </summary>
        private ColorVisionEntity getColorVisionEntityByGuidAndBinarydata(int hmiElementGuid,
            List<Utils.MultiReadStruct> mrRequests, int baseAddress, int length)
        {
            byte[] hmiElementBinData = new byte[length];
            foreach (var response in mrRequests)
            {
                Buffer.BlockCopy(
                    response.ResultBuffer,
                    0,
                    hmiElementBinData,
                    response.Address - baseAddress,
                    response.Length);
            }

            // Uses the same type-id table as getColorVisionEntityFromBinaryData.
            int hmiElementTypeId = hmiElementBinData[2];

            ColorVisionEntity hmiEntity;
            switch (hmiElementTypeId)
            {
                case 32:
                    hmiEntity = new ColorVisionEntities.Line();
                    break;
                case 33:
                    hmiEntity = new ColorVisionEntities.Rectangle();
                    break;
                case 38:
                    hmiEntity = new ColorVisionEntities.Ellipse();
                    break;
                case 39:
                    hmiEntity = new ColorVisionEntities.RoundRectangle();
                    break;
                case 22:// static simple text
                case 24:// ststic extended text
                    hmiEntity = new ColorVisionEntities.StaticText();
                    break;
                case 21:
                    hmiEntity = new ColorVisionEntities.Button();
                    break;
                case 2:
                    hmiEntity = new ColorVisionEntities.BinaryText();
                    break;
                case 3:
                    hmiEntity = new ColorVisionEntities.ListOfText();
                    break;
                case 11:
                    hmiEntity = new ColorVisionEntities.RangeOfText();
                    break;
                case 8://(((un)) GP numeric)  
                case 25://((u)) GP32 numeric
                    hmiEntity = new ColorVisionEntities.Numeric();
                    break;
                case 15:// (using Operand 10h)8:(((un)) GP string)
                case 41:// (using Operand 60h) 
                    hmiEntity = new ColorVisionEntities.AsciiString();
                    break;
                case 44: // numeric entry (( ((u)) GP32 )) 
                case 45: // numeric entry ((un)) GP 
                    hmiEntity = new ColorVisionEntities.NumericRange();
                    break;
                case 9:
                    hmiEntity = new ColorVisionEntities.BarGraph();
                    break;
                case 6:// time functions GP32 
                case 27:// time functions X GP16
                    hmiEntity = new ColorVisionEntities.TimeFunctions();
                    break;
                case 5://  RTC GP32
                case 26:// RTC X 16
                    hmiEntity = new ColorVisionEntities.RTC();
                    break;
                case 19:// UTC 
                case 28:// UTC XGP16
                    hmiEntity = new ColorVisionEntities.UTC();
                    break;
                case 16://	Counter - GP
                case 30://  Counter - XGP
                    hmiEntity = new ColorVisionEntities.Counter();
                    break;
                case 7:// Timer GP32 
                case 29:// Timer X GP16
                    hmiEntity = new ColorVisionEntities.Timer();
                    break;
                case 37://	(((un))GP font LED)
                    hmiEntity = new ColorVisionEntities.LedGraph();
                    break;
                case 23:
                    hmiEntity = new ColorVisionEntities.StaticImage();
                    break;
                case 1:
                    hmiEntity = new ColorVisionEntities.BinaryImage();
                    break;
                case 4:
                    hmiEntity = new ColorVisionEntities.ListOfImagesByPointer();
                    break;
                case 12:
                    hmiEntity = new ColorVisionEntities.ListOfImagesByRange();
                    break;
                case 34:
                    hmiEntity = new ColorVisionEntities.TankGraph();
                    break;
                case 40:
                    hmiEntity = new ColorVisionEntities.ThermometerGraph();
                    break;
                case 43:
                    hmiEntity = new ColorVisionEntities.SdBrowser();
                    break;
                case 35:
                    hmiEntity = new ColorVisionEntities.Meter();
                    break;
                case 36:
                    hmiEntity = new ColorVisionEntities.Trend();
                    break;
                case 46:
                    hmiEntity = new ColorVisionEntities.PasswordString();
                    break;
                case 47:
                    hmiEntity = new ColorVisionEntities.ListOfMeters();
                    break;
                default:
                    hmiEntity = new ColorVisionEntity();
                    break;
            }

            hmiEntity.HmiElementGuid = hmiElementGuid;
            hmiEntity.HmiElementBinaryData = hmiElementBinData;
            hmiEntity.Address = baseAddress;
            hmiEntity.Length = length;
            hmiEntity.ParentPageEntity = this;
            // The active mode and touch state are set from the freshly built image before the
            // entity is returned and added to the page.
            updateHmiElementBinaryData(hmiElementBinData, ref hmiEntity);

            return hmiEntity;
        }

        /// <summary>
        /// Fetches one element's full image by guid, together with its address and length, and
        /// builds the entity from it.
        /// </summary>
        private ColorVisionEntity getColorVisionEntity(int hmiElementGuid)
        {
            var data = Utils.GetDluDataByGuid(hmiElementGuid, this.Plc,
                out int address, out int length);

            return getColorVisionEntityFromBinaryData(hmiElementGuid, data, address, length);
        }


        /// <summary>
        /// Only a value of exactly 1 counts. Checks run on byte 14 (Hide), 18 (Disable), 22
        /// (Marking) and 30 (Focus), so the first set byte wins and none set gives None.
        /// </summary>
        private void updateHmiElementBinaryData(byte[] hmiElementBinData, ref ColorVisionEntity hmiElement)
        {
            if (hmiElementBinData[14] == 1)
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Hide;
            }
            else if (hmiElementBinData[18] == 1)
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Disable;
            }
            else if (hmiElementBinData[22] == 1)
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Marking;
            }
            else if (hmiElementBinData[30] == 1)
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.Focus;
            }
            else
            {
                hmiElement.ActiveElementOperands = ColorVisionEntity.en_ActiveElementOperands.None;
            }

            // The default touch flag is byte 29. Types 21 and 24 with byte 4 equal to 8 use byte
            // 81 instead, and types 1 and 2 with byte 4 equal to 6 use byte 58.
            hmiElement.TouchStatus = hmiElementBinData[29];

            int hmiElementOrAsciiControl = hmiElementBinData[2];
            switch (hmiElementOrAsciiControl)
            {
                case 21:
                case 24:  {

                    switch (hmiElementBinData[4])
                    {
                        case 8://((un)) GP string, control by string
                            hmiElement.TouchStatus = hmiElementBinData[81];
                            break;
                    }
                    break;
                }

                case 1:
                case 2:  {

                    switch (hmiElementBinData[4])
                    {
                        case 6:
                            hmiElement.TouchStatus = hmiElementBinData[58];
                            break;
                    }
                    break;
                }
            }

            // While the element is touched, button-state byte 51 in the image is inverted: Pressed
            // becomes Unpressed and any other value becomes Pressed, and Draw then reads the
            // inverted byte. Every call inverts it again, so the byte returns to the PLC's value
            // only when it is read anew.
            if (hmiElement.TouchStatus == 1)
            {
                Evteria.RemoteOperator.DrawingUtils.en_ButtonState buttonState = (DrawingUtils.en_ButtonState)hmiElementBinData[51];
                if (buttonState == Evteria.RemoteOperator.DrawingUtils.en_ButtonState.Pressed)
                {
                    buttonState = DrawingUtils.en_ButtonState.Unpressed;
                }
                else
                {
                    buttonState = Evteria.RemoteOperator.DrawingUtils.en_ButtonState.Pressed;
                }
                hmiElementBinData[51] = (byte)buttonState;
            }
        }
        #endregion
    }
}
