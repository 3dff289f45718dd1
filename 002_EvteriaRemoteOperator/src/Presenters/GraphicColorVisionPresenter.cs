using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.IO;

using Evteria.RemoteOperator.Fonts;
using Evteria.RemoteOperator.ImageHandler;
using Evteria.RemoteOperator.Entities;
using Evteria.ComDriver;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Resources;
using Evteria.RemoteOperator.Trends;

namespace Evteria.RemoteOperator.Presenters
{
    internal partial class GraphicColorVisionPresenter : Presenter 
    {
        private bool m_FirstTimeRun = true;
        private PlcVersion m_PlcVersion;
        private int m_PlcBufferSize;
        private int m_PageNumOnLastCycle = -1;
        private bool _isCacheFileMatched = false;
        private PageEntity currentPage;
        private DAL m_DAL;
        private FontDrawer m_FontDrawer;
        private ImageDrawer m_ImageDrawer;
        private byte[] m_KeyboardsDlu;
        private int m_TrendsBufferAddress;
        private int m_TrendsHistoryAddress;
        private byte[] m_TrendsDlu;
        private TrendData[] m_TrendsData;
        private byte[] m_AlarmsDlu;
        private Utils.MainDluInfoData m_AlarmsDluStruct;

        #region c'tor
        /// <summary>
        /// constructor for the presenter
        /// </summary>
        internal GraphicColorVisionPresenter()
            : base()
        {
            // we don't do anything here because we're waiting for a
            // Start command and there is no drawer yet to print messages
        }

        #endregion //ctor

        #region Implementation of IRemoteOperator
        /// <summary>
        /// redraws the screen
        /// </summary>
        public override void Redraw()
        {
            if (m_FirstTimeRun)
            {
                // if this is the first time running, we gather some
                // information that we need later, such as the plc version
                // and the operator type
                firstTimeRun();
            }

            int currentDisplay = 0;
            en_ScreenStatus status;
            // A controller whose model string contains "BOOT" is treated as showing the DOS
            // screen, and the screen-status request is never sent to it.
            if (m_PlcVersion.OPLCModel.Contains("BOOT"))
            {
                status = en_ScreenStatus.DosScreen;
            }
            else
            {
                status = getScreenStatus(out currentDisplay);
            }

            switch (status)
            {
                case en_ScreenStatus.Info:
                    handleInfo();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.DosScreen:
                    handleDosScreen();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.VirtualKeypad:
                    handleVirtualKeypad();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AccessToFlash:
                    handleSystemMode();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.Calibration:
                    handleCalibration();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.HMIDisplay:
                    handleHmiDisplay(currentDisplay);
                    // Only the HMI branch records the page it drew. Every other branch resets this
                    // to -1, so returning to an HMI page after any other screen always rebuilds
                    // the page instead of just updating it.
                    m_PageNumOnLastCycle = currentDisplay;
                    break;
                case en_ScreenStatus.DayOfWeek:
                    handleDayOfWeek();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.DayOfMonth:
                    handleDayOfMonth();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.Month:
                    handleMonth();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.VirtualAlphanumericKeypad:
                    handleVirtualAlphanumericKeypad();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmGroupList:
                    if (this.RemotePLC.AlarmUIVersion >= 2)
                        handleAlarmGroupsListDisplayV2();
                    else
                        handleAlarmGroupsListDisplay();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmsList:
                    if (this.RemotePLC.AlarmUIVersion >= 2)
                        handleAlarmAlarmsListDisplayV2();
                    else
                        handleAlarmAlarmsListDisplay();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmDetails:
                    if (this.RemotePLC.AlarmUIVersion >= 2)
                        handleAlarmDetailsDisplayV2();
                    else
                        handleAlarmDetailsDisplay();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.AlarmsHistory:
                    if (this.RemotePLC.AlarmUIVersion >= 2)
                        handleAlarmsHistoryDisplayV2();
                    else
                        handleAlarmsHistoryDisplay();
                    m_PageNumOnLastCycle = -1;
                    break;
                case en_ScreenStatus.SdBrowserMain:
                    handleSdBrowserDisplay();
                    m_PageNumOnLastCycle = -1;
                    break;
                default:
                    m_PageNumOnLastCycle = -1;
                    break;
            }

            // This is signalled once per cycle, whatever branch ran, including the default branch
            // that draws nothing.
            this.Drawer.NotifyOnNewFrame();
        }

        /// <summary>
        /// Dispose the remote display
        /// </summary>
        public override void Dispose()
        {
            m_DAL.CloseConnection();
        }

        /// <summary>
        /// Create a cache file with the PLC data
        /// </summary>
        /// <param name="outputFilePath">full path to the cache file</param>
        /// <param name="del">Delegate representing the progress</param>
        public override void CreateCacheFileFromPLC(string outputFilePath, ProgressStatusChangedDelegate del)
        {
            // The extension check ignores case, so ".URC" is accepted. The path must have a ".urc"
            // extension before anything is copied or sent to the controller.
            if (Path.GetExtension(outputFilePath).ToLower() != ".urc")
            {
                throw new RemoteDisplayException("Invalid Cache file extension. Expected: .urc file", eRemotePlcException.GeneralException);
            }
            RequestProgress reqProg = new RequestProgress();
            reqProg.Minimum = 0;
            reqProg.Maximum = 100;
            reqProg.NotificationType = RequestProgress.en_NotificationType.SetMinMax;
            reqProg.Text = "Creating " + outputFilePath + " From PLC";
            reqProg.Value = 0;

            // notify the caller of the progress
            if (del != null)
            {
                del(reqProg);
            }

            // The template must exist on disk before it can be copied into the output file.
            // Extraction is guarded by the same lock used elsewhere, so it happens only once per
            // process.
            if (!Utils.TemplateExtracted)
            {
                m_DAL = new DAL();
                lock (zipFileExtractLock)
                {
                    createRemoteAccessTemplate();
                }
            }

            reqProg.Text = "Preparing template...";
            // notify the caller of the progress
            if (del != null)
            {
                del(reqProg);
            }
            // The output file starts as a full copy of the extracted template and is overwritten
            // if it already exists.
            File.Copy((Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp), outputFilePath, true);
            Dictionary<string, int> plcCrc = getCRCFromPLC();
            int fontsCrc = plcCrc[Utils.XmlElements.CacheFontsCrcAttribute];
            int imagesCrc = plcCrc[Utils.XmlElements.CacheImagesCrcAttribute];
            
            // Start preparing the cache file
            m_DAL = new DAL();
            m_DAL.OpenConnectionToFile(outputFilePath);

            // The template is created when the user first checks-out a cache file from the PLC
            // One of the last thigns it does is to execute imageprocessing if possible (will only
            // work on 64bit machines). Imageprocessing will convert all project images and kips to
            // 32bpp, so the following lines ensure that this process is executed on the cache file.

            m_DAL.DeleteFromTemplateInfo(Utils.TemplateInfoFieldName.DoneWith32bpp);

            // Copy system images from Template Table to Project Table
            m_DAL.CopyTable(Utils.Tables.SystemImages, Utils.Tables.ProjectImages);
            
            // Copy system fonts from Template Table to Project Table
            m_DAL.CopyTable(Utils.Tables.SystemFonts, Utils.Tables.TblFonts);

            // Empty Project Images
            m_DAL.EmptyTable(Utils.Tables.ProjectImages);

            // Empty Fonts
            m_DAL.EmptyTable(Utils.Tables.TblFonts);

            // The checksums are checked before blind mode is entered. An invalid checksum
            // therefore throws without the controller ever being put into blind mode.
            if (fontsCrc == 0 || imagesCrc == 0)
            {
                throw new RemoteDisplayException("The PLC has returned an invalid Fonts or Images checksum", eRemotePlcException.UnexpectedError);
            }

            try
            {
                // Blind mode stays on for the whole font and image transfer. The finally block
                // always turns it off again, even when a restore step throws.
                SetPlcBlindModeState(true);
                restoreFontsFromPLC(del);
                restoreImagesFromPLC(del);

                // update the cache file with CRC values
                // so we can match it later to a machine
                m_DAL.InsertIntoTemplateInfo("FontsCRC", fontsCrc.ToString());
                // The stored CRCs are what getUserCacheFile later matches against the controller.
                // They are written only after both restores have succeeded.
                m_DAL.InsertIntoTemplateInfo("ImagesCRC", imagesCrc.ToString());
            }
            finally
            {
                SetPlcBlindModeState(false);
                if (m_DAL != null)
                {
                    // Errors from closing are swallowed so that they cannot hide an exception from
                    // the try block.
                    try { m_DAL.CloseConnection(); }
                    // do nothing, just try to close the connection
                    catch { };
                }
            }

        }

        /// <summary>
        /// Returns the Os version from the plc
        /// </summary>
        /// <returns>Os version from the plc</returns>
        public int GetPlsOsVersion()
        {
            string[] dividedOSVersion = m_PlcVersion.OSVersion.Split(new char[] { '.' });
            int majorVersion = Convert.ToInt32(dividedOSVersion[0]) * 1000;
            int minorVersion = Convert.ToInt32(dividedOSVersion[1]);
            // The version is packed as (major * 1000 + minor) * 100 + build. For example, "3.12"
            // with build "05" gives (3000 + 12) * 100 + 5 = 301205. OSVersion needs at least two
            // dot-separated numeric parts, or this throws.
            int returnValue = (majorVersion + minorVersion) * 100;
            try
            {
                // If the build number is missing or not numeric, the result keeps a build value of
                // 0.
                returnValue += Convert.ToInt32(m_PlcVersion.OSBuildNum);
            }
            // Build number is optional
            catch { }

            return returnValue;
        }

        public override void RefreshScreen()
        {
            // nothing to be done here
        }
        
        #endregion //IRemoteOperator

        #region private methods

        /// <summary>
        /// handles events needed for the first time this
        /// object is called
        /// </summary>
        private void firstTimeRun()
        {
            m_PlcBufferSize = Plc.Version.PlcBuffer;
            m_PlcVersion = Plc.Version;
            // The flag is cleared before the checks below, so a too-old OS or a failure later in
            // this method is not retried on the next Redraw.
            m_FirstTimeRun = false;
            m_TrendsBufferAddress = 0;
            m_TrendsHistoryAddress = 0;
            m_DAL = new DAL();

            // !!!
            // not all PLCs support this operator type. only
            // whitestone and above are ok. the PLC OS version
            // tells us which PLCs are good
            if (readPointersTableVersion() < 4)
            {
                throw new RemoteDisplayException("The OS on the PLC is too old for working with Remote Access", eRemotePlcException.PlcOsIsTooOld);
            }

            // use the Color Vision cache file built into the assembly
            // unless the user chose to use a cache file with actual data
            if (RemoteDisplayUseCacheFile == true)
            {
                // Both paths set up m_DAL, m_FontDrawer and m_ImageDrawer. handleDlu13 depends on
                // the controller connection only, not on which path was taken.
                getUserCacheFile();
            }
            else
            {
                createRemoteAccessTemplate();
            }

            // load up important stuff from DLU ID13
            handleDlu13();
        }

        private int readPointersTableVersion()
        {
            BinaryRequest request = new BinaryRequest();
            request.CommandCode = 0x10;
            request.SubCommand = 0x0C;

            ReadWriteRequest[] requests = new ReadWriteRequest[] { request };
            Plc.ReadWrite(ref requests);

            // The first reply holds a 4-byte address. The second request reads 4 elements at that
            // address, and byte 2 of that reply is the version.
            int pointerAddress = BitConverter.ToInt32(request.IncomingBuffer, 0);

            request = new BinaryRequest();
            request.CommandCode = 0x01;
            request.Address = pointerAddress;
            request.ElementsCount = 4;

            requests = new ReadWriteRequest[] { request };
            Plc.ReadWrite(ref requests);

            return request.IncomingBuffer[0x02];
        } 

        /// <summary>
        /// gets the cache file from the user
        /// </summary>
        private void getUserCacheFile()
        {
            // if the user wants to use actual cache data
            // we need to find it first and make sure it matches
            // the plc. there can be more than one cache file 
            // here. we will search in the same folder as the
            // assembly for CRC matches

            Dictionary<string, int> plcCrc = getCRCFromPLC();

            // Candidate files are tried in list order, and the first one that exists and matches
            // the CRCs is used.
            List<string> cacheFilesList = Utils.GetCacheFilePath(plcCrc);

            for (int i = 0; i < cacheFilesList.Count; i++)
            {
                if (File.Exists(cacheFilesList[i]) && Utils.CheckCRC(plcCrc, cacheFilesList[i]) == true)
                {
                    // we found the cache file to use that matches the plc
                    _isCacheFileMatched = true;
                    m_DAL.OpenConnectionToFile(cacheFilesList[i]);
                    convertImagesTo32Bpp();
                    m_FontDrawer = new FontDrawer(m_DAL);
                    // A matched user cache supplies its own fonts, so machine fonts are turned
                    // off. The template path turns them on and loads font info from DLU 11.
                    m_FontDrawer.UseMachineFonts = false;
                    m_ImageDrawer = new ImageDrawer(m_DAL, RemotePLC.DisplayWidth);
                    return;
                }
            }

            createRemoteAccessTemplate();
        }

        private void convertImagesTo32Bpp()
        {
            // The DoneWith32bpp entry in TemplateInfo marks the file as already converted, so the
            // conversion runs at most once per file.
            if (m_DAL.GetFieldDataForFieldName(Utils.TemplateInfoFieldName.DoneWith32bpp) == null)
            {
                m_DAL.SetPrimaryKeys();
                m_DAL.ClearProjectImagesData8bppORG();
                m_DAL.ConvertProjectImagesTo32Bpp();
                m_DAL.InsertIntoTemplateInfo(Utils.TemplateInfoFieldName.DoneWith32bpp, "1");
            }
        }

        /// <summary>
        /// creates a connection with the remote access template
        /// </summary>
        private void createRemoteAccessTemplate()
        {
            // the only way we can create our template is by
            // extracting it from the assembly. extract it,
            // then open a connection to the extracted template
            // the template is NOT embedded into the dll

            lock (zipFileExtractLock)
            {
                // Only the first caller in the process extracts the zip and copies the system
                // tables. Later callers just open the already extracted template.
                if (!Utils.TemplateExtracted)
                {
                    decompressTemplateZipFile();

                    m_DAL.OpenConnectionToFile(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp);

                    // Copy system images from Template Table to Project Table
                    m_DAL.CopyTable(Utils.Tables.SystemImages, Utils.Tables.ProjectImages);

                    // Copy system fonts from Template Table to Project Table
                    m_DAL.CopyTable(Utils.Tables.SystemFonts, Utils.Tables.TblFonts);

                    // The template is created when the user first checks-out a cache file from the PLC
                    // One of the last thigns it does is to execute imageprocessing if possible (will only
                    // work on 64bit machines). Imageprocessing will convert all project images and kips to
                    // 32bpp, so the following lines ensure that this process is executed on the cache file.
                    convertImagesTo32Bpp();

                    m_FontDrawer = new FontDrawer(m_DAL);
                    int dummy1, dummy2;
                    m_FontDrawer.FontsInfoDlu = Utils.GetDluDataByGuid(11, Plc, out dummy1, out dummy2);
                    m_FontDrawer.UseMachineFonts = true;
                    m_ImageDrawer = new ImageDrawer(m_DAL, RemotePLC.DisplayWidth);
                }
                else
                {
                    m_DAL.OpenConnectionToFile(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp);

                    // The template is created when the user first checks-out a cache file from the PLC
                    // One of the last thigns it does is to execute imageprocessing if possible (will only
                    // work on 64bit machines). Imageprocessing will convert all project images and kips to
                    // 32bpp, so the following lines ensure that this process is executed on the cache file.
                    convertImagesTo32Bpp();
                    m_FontDrawer = new FontDrawer(m_DAL);
                    int dummy1, dummy2;
                    m_FontDrawer.FontsInfoDlu = Utils.GetDluDataByGuid(11, Plc, out dummy1, out dummy2);
                    m_FontDrawer.UseMachineFonts = true;
                    m_ImageDrawer = new ImageDrawer(m_DAL, RemotePLC.DisplayWidth);
                }
            }
        }

        private void decompressTemplateZipFile()
        {
            // check if the directory exists, if not create it
            if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.TemplatesFolderName))
            {
                Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.TemplatesFolderName);
            }

            // check who exists, if exists delete it. we need one zip file so delete the first one
            if (File.Exists(Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip))
            {
                // Any old zip is replaced by the one embedded in the resources, so the extracted
                // template always comes from this assembly's copy.
                File.Delete(Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip);
            }
            // write the zip file from the resource
            File.WriteAllBytes((Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip), RemoteAccessResource.RA_TempZIP);

            // delete the template and the extract it from the zip file because the zip file is new
            if (File.Exists(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp))
            {
                // The old template is deleted so the fresh extraction below cannot be mixed with a
                // stale file.
                File.Delete(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp);
            }

            //Now uncompress the zip file
            Utils.DecompressZipFile((Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip), (Utils.AssemblyPath() + Utils.Paths.TemplatesFolderName));

            // The flag is set only after extraction completes, so an exception earlier in this
            // method leaves it false and the extraction is tried again next time.
            Utils.TemplateExtracted = true;	//the zip is extracted so next time, no need for extracting
        }

        public override Dictionary<string, int> GetCRCFromPLC()
        {
            return getCRCFromPLC();
        }

        private Dictionary<string, int> getCRCFromPLC()
        {
            int fontsCrc = 0;
            int imgCrc = 0;
            Dictionary<string, int> ret = new Dictionary<string, int>();

            BinaryRequest request;

            request = new BinaryRequest();
            request.CommandCode = 0x18;
            request.SubCommand = 0x00;

            ReadWriteRequest[] requests = new ReadWriteRequest[] { request };
            Plc.ReadWrite(ref requests);

            // The fonts CRC is read from bytes 6 to 9 of the 0x18/0x00 reply. The images CRC uses
            // the same offset in the 0x18/0x01 reply.
            fontsCrc = BitConverter.ToInt32(request.IncomingBuffer, 6);

            request = new BinaryRequest();
            request.CommandCode = 0x18;
            request.SubCommand = 0x01;

            requests = new ReadWriteRequest[] { request };
            Plc.ReadWrite(ref requests);

            imgCrc = BitConverter.ToInt32(request.IncomingBuffer, 6);

            ret.Add(Utils.XmlElements.CacheFontsCrcAttribute, fontsCrc);
            ret.Add(Utils.XmlElements.CacheImagesCrcAttribute, imgCrc);

            return ret;
        }


        /// <summary>
        /// Turns the Blind Mode on the plc on or off 
        /// </summary>
        /// <param name="inBlindMode">true to set blind mode, false to exit</param>
        private void SetPlcBlindModeState(bool inBlindMode)
        {
            if (inBlindMode)
            {
                BinaryRequest request = new BinaryRequest();
                request.CommandCode = 0x0B;
                request.SubCommand = 0x02;

                ReadWriteRequest[] requests = new ReadWriteRequest[] { request };
                Plc.ReadWrite(ref requests);

                // give the plc some time
                System.Threading.Thread.Sleep(100);
            }
            else
            {
                BinaryRequest request = new BinaryRequest();
                request.CommandCode = 0x13;
                request.SubCommand = 0x00;

                ReadWriteRequest[] requests = new ReadWriteRequest[] { request };
                Plc.ReadWrite(ref requests);
            }
        }

        private en_ScreenStatus getScreenStatus(out int displayGuid)
        {
            var request = new BinaryRequest { CommandCode = 0x15 };

            ReadWriteRequest[] requests = new ReadWriteRequest[] { request };
            Plc.ReadWrite(ref requests);

            // Byte 1 of the reply is the screen status, and bytes 2 to 3 hold the display GUID as
            // an unsigned 16-bit value.
            displayGuid = BitConverter.ToUInt16(request.IncomingBuffer, 2);

            try
            {
                return (en_ScreenStatus)request.IncomingBuffer[1];
            }
            catch
            {
                return en_ScreenStatus.Unknown;
            }
        }

        private void handleDlu13()
        {
            int dummy1;
            int dummy2;

            byte[] resData = Utils.GetDluDataByGuid(13, Plc, out dummy1, out dummy2);
            int alarmsGuid, trendsGuid;

            // DLU 13 layout: the alarms GUID is at bytes 8 to 11, the trends GUID at 12 to 15, and
            // the keyboards GUID at 16 to 19 when present.
            trendsGuid = BitConverter.ToInt32(resData, 12);

            alarmsGuid = BitConverter.ToInt32(resData, 8);

            // Shorter DLUs carry no keyboards entry, so m_KeyboardsDlu is left unset in that case.
            if (resData.Length >= 20)
            {
                int keyboardGuid = BitConverter.ToInt32(resData, 16);
                handleKeyboardsDlu(keyboardGuid);
            }

            handleTrendsDlu(trendsGuid);
            handleAlarmsDlu(alarmsGuid);
        }

        private void handleKeyboardsDlu(int Guid)
        {
            m_KeyboardsDlu = new byte[0];
            int trash1, trash2;
            m_KeyboardsDlu = Utils.GetDluDataByGuid(Guid, Plc, out trash1, out trash2);
        }

        private void handleAlarmsDlu(int Guid)
        {
            m_AlarmsDlu = new byte[0];
            int trash1, trash2;
            m_AlarmsDlu = Utils.GetDluDataByGuid(Guid, Plc, out trash1, out trash2);
            m_AlarmsDluStruct = new Utils.MainDluInfoData(m_AlarmsDlu);
        }

        private void handleTrendsDlu(int Guid)
        {
            m_TrendsDlu = new byte[0];
            m_TrendsData = new TrendData[0];
            int trash1, trash2;
            m_TrendsDlu = Utils.GetDluDataByGuid(Guid, Plc, out trash1, out trash2);


            // Byte 3 holds the number of trends. Bytes 4 to 19 hold eight 16-bit offsets, one per
            // trend slot, and an offset of 0 marks an empty slot.
            int numOfTrends = m_TrendsDlu[3];
            if (numOfTrends > 0)
            {
                // The array is sized by the count in byte 3, while index only advances for
                // non-zero offsets. The two must agree for the array to be filled exactly.
                m_TrendsData = new TrendData[numOfTrends];

                int index = 0;
                for (int trendNumber = 0; trendNumber < 8; trendNumber++)
                {
                    int trendOffset = BitConverter.ToUInt16(m_TrendsDlu, 4 + (trendNumber * 2));
                    if (trendOffset > 0)
                    {
                        m_TrendsData[index] = new TrendData();
                        m_TrendsData[index].TrendHmiDataList = new Dictionary<int, TrendHmiData>();
                        // TrendNumber is 1-based and follows the slot, not the position in the
                        // array. For example, slot 5 gives trend 6 even if it is the first
                        // non-empty slot.
                        m_TrendsData[index].TrendNumber = trendNumber + 1;
                        // Per-trend record layout: the sampling interval is at +0 (4 bytes), the
                        // history sample count at +4 (2 bytes), the stop/run flag at +6, and the
                        // curve count at +14.
                        m_TrendsData[index].NumberOfHistorySamples = BitConverter.ToUInt16(m_TrendsDlu, trendOffset + 4);
                        m_TrendsData[index].StopRunOperandExists = false;
                        if (m_TrendsDlu[trendOffset + 6] != 0x00)
                        {
                            m_TrendsData[index].StopRunOperandExists = true;
                        }
                        m_TrendsData[index].SamplingInterval = BitConverter.ToInt32(m_TrendsDlu, trendOffset);
                        int numOfCurves = m_TrendsDlu[trendOffset + 14];
                        m_TrendsData[index].BufferAddresses = new int[numOfCurves];
                        for (int i = 0; i < numOfCurves; i++)
                        {
                            // Curve records are 14 bytes apart starting at +18, with the buffer
                            // address first. For example, curve 2 starts at offset +46.
                            m_TrendsData[index].BufferAddresses[i] = BitConverter.ToInt32(m_TrendsDlu, trendOffset + 18 + (14 * i));
                        }

                        index++;
                    }
                }
            }

            // Lets get pointers for Trends Buffer & History
            // =============================================
            BinaryRequest request = new BinaryRequest();
            request.CommandCode = 0x1E;

            ReadWriteRequest[] requests = new ReadWriteRequest[] { request };
            Plc.ReadWrite(ref requests);

            // The 0x1E reply holds the trends buffer address at bytes 2 to 5 and the history
            // address at bytes 6 to 9.
            m_TrendsBufferAddress = BitConverter.ToInt32(request.IncomingBuffer, 2);
            m_TrendsHistoryAddress = BitConverter.ToInt32(request.IncomingBuffer, 6);
        }

        private void clearCurvesContent()
        {
            for (int i = 0; i < m_TrendsData.Length; i++)
            {
                m_TrendsData[i].TrendHmiDataList.Clear();
            }
        }

        /// <summary>
        /// Renders to diplay that shows the HMI screen
        /// </summary>
        /// <param name="displayGuid">displayGuid</param>
        private void handleHmiDisplay(int displayGuid)
        {
            //If it's new display we save it to the current page
            //and reset the trend buffers.
            //Else we update the dynamic elements of the current
            //page (HmiElements & ColorVision Effects)
            if (currentPage == null || displayGuid != m_PageNumOnLastCycle)
            { 
                // Curve samples collected for the previous page are dropped so the new page starts
                // its trends empty.
                clearCurvesContent();
                int trash1, trash2;
                byte[] pageData = Utils.GetDluDataByGuid(displayGuid, Plc, out trash1, out trash2);
                currentPage = new PageEntity(pageData, displayGuid, Plc, m_PlcBufferSize, this.Drawer, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight, m_FontDrawer, m_ImageDrawer, m_PlcVersion);
                currentPage.Guid = displayGuid;
                currentPage.Left = 0;
                currentPage.Top = 0;
                currentPage.TrendsData = m_TrendsData;
                currentPage.TrendsBufferAddress = m_TrendsBufferAddress;
                currentPage.TrendsHistoryAddress = m_TrendsHistoryAddress;
            }
            else
            {
                // On the same page, only the dynamic data is refreshed, and the parsed page is
                // reused.
                currentPage.UpdateHmiElementsDluData();
                currentPage.ResyncColorVisionEntitiesStatus();
            }

            this.Drawer.Draw(currentPage);
            
        }

        /// <summary>
        /// Renders the Virtual Keypad
        /// </summary>
        private void handleVirtualKeypad()
        {
            en_VirtualKeypadFormat format;
            string title = "";
            int titleFontIndex;
            int titleLength;
            int cursorIndex;
            string text = "";
            int textLength;
            int textFont;
            int index;
            byte[] data;
            byte[] titleBytes;

            int heightOfElement;
            int keypadWidth;
            int titleTop;
            // TexboxAjust* contains distance from center to top/left of texbox
            int textboxAdjustLeft;
            int textboxAdjustTop;

            BinaryRequest request = new BinaryRequest();
            request.CommandCode = 0x17;

            ReadWriteRequest[] requests = new ReadWriteRequest[] { request };
            Plc.ReadWrite(ref requests);

            data = request.IncomingBuffer;

            // make sure it's an active keypad.
            // form is first byte, so it starts with 100
            if (data[0] != 100)
            {
                return;
            }

            // Read Limits
            ReadOperands LimitCommand = new ReadOperands();
            LimitCommand.NumberOfOperands = 1;
            LimitCommand.OperandType = OperandTypes.MI;
            LimitCommand.StartAddress = 49;

            ReadWriteRequest[] LimitRequests = new ReadWriteRequest[] { LimitCommand };
            Plc.ReadWrite(ref LimitRequests);
            // MI 49 carries the limit state. A low byte of 1 means a limit screen, and bit 8 then
            // selects the backspace image instead of the delete image.
            int limitNumber = Convert.ToInt16(((object[])LimitCommand.ResponseValues)[0]);

            index = 1;
            // Reply layout: byte 1 is the format, byte 2 the title font and byte 3 the title
            // length, followed by the title bytes.
            format = (en_VirtualKeypadFormat)data[index];
            index++;
            titleFontIndex = data[index];
            index++;
            titleLength = data[index];
            index++;
            if (titleLength > 0)
            {
                titleBytes = new byte[titleLength];
                Array.Copy(data, index, titleBytes, 0, titleLength);
                title = FontDrawer.GetStringFromBytes(titleBytes);
            }
            // The extra 1 skips one byte after the title before the value read into cursorIndex.
            index += 1 + titleLength;

            cursorIndex = data[index];
            index++;

            // The length of the entered text, and that text after it.
            textLength = data[index];
            index++;
            if (textLength > 0)
            {
                titleBytes = new byte[textLength];
                Array.Copy(data, index, titleBytes, 0, textLength);
                text = FontDrawer.GetStringFromBytes(titleBytes);
            }

            // Text longer than 12 bytes is drawn with font 4, and shorter text with font 3.
            if (textLength > 12)
            {
                textFont = 4;
            }
            else
            {
                textFont = 3;
            }

            FlatRectangleEntity background = new FlatRectangleEntity();
            background.Left = 0;
            background.Top = 0;
            background.Width = RemotePLC.DisplayWidth;
            background.Height = RemotePLC.DisplayHeight;
            background.FlatColorIndex = 7;

            this.Drawer.Draw(background);

            // The enhanced keyboard is used only when the controller supports it and its packed OS
            // version is at least the configured minimum.
            int version = GetPlsOsVersion();
            if (this.RemotePLC.IsEnhancedNumericKeyboard
                && version >= Utils.GetOsVersionFromString(this.RemotePLC.MinOsVerForEnhancedNumericKeyboard))
            {
                keypadWidth = this.RemotePLC.EnhancedKeyboardSize.Width;
                heightOfElement = this.RemotePLC.EnhancedKeyboardSize.Height;
                titleTop = this.RemotePLC.EnhancedKeyboardVarNameTop;
                textboxAdjustLeft = this.RemotePLC.EnhancedKeyboardTexboxLeft;
                textboxAdjustTop = this.RemotePLC.EnhancedKeyboardTexboxTop;

                SystemImages virtualKeypadImage = default(SystemImages);

                if ((limitNumber & 0xFF) == 1)
                {
                    if ((limitNumber & 0x100) == 0x100)
                    {
                        // user pressed BACKSPACE
                        virtualKeypadImage = SystemImages.SimpleNumericBack;
                    }
                    else
                    {
                        // user pressed DEL
                        virtualKeypadImage = SystemImages.SimpleNumericDel;
                    }
                }
                else
                {
                    switch (format)
                    {
                        case en_VirtualKeypadFormat.Decimal:
                        case en_VirtualKeypadFormat.Password:
                            virtualKeypadImage = SystemImages.ComplexNumeric;
                            break;
                        case en_VirtualKeypadFormat.Hex:
                            virtualKeypadImage = SystemImages.ComplexNumericHex;
                            break;
                    }
                }

                Bitmap virtualKeypadBitmap = m_ImageDrawer.GetImageByIndex(virtualKeypadImage);
                if(virtualKeypadBitmap != null)
                {
                    ImageEntity intermediateImage = new ImageEntity();
                    // The keypad image is centred on the display. Its layout offsets come from the
                    // RemotePLC enhanced-keyboard settings.
                    intermediateImage.Left = (this.RemotePLC.DisplayWidth - virtualKeypadBitmap.Width)/2;
                    intermediateImage.Top = (this.RemotePLC.DisplayHeight - virtualKeypadBitmap.Height)/2;
                    intermediateImage.ImageBitmap = virtualKeypadBitmap;
                    intermediateImage.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
                    intermediateImage.Height = virtualKeypadBitmap.Height;
                    intermediateImage.Width = virtualKeypadBitmap.Width;
                    this.Drawer.Draw(intermediateImage);
                    intermediateImage.Dispose();
                }
                else
                {
                    byte[] imageStream;
                    // When the image is missing, a 14-byte stream with 0xFFFFFFFF at byte 10 is
                    // drawn over a full-screen bitmap, so the keypad area falls back to a single
                    // fill.
                    byte[] fakeTransparent = BitConverter.GetBytes(0xFFFFFFFF);
                    imageStream = new byte[14];
                    Array.Copy(fakeTransparent, 0, imageStream, 10, 4);

                    Bitmap intermediateBitmap = new Bitmap(this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);

                    m_ImageDrawer.DrawImage(imageStream, intermediateBitmap, -1, this.RemotePLC.DisplayWidth, this.RemotePLC.DisplayHeight);

                    ImageEntity intermediateImage = new ImageEntity();
                    intermediateImage.ImageBitmap = intermediateBitmap;
                    intermediateImage.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
                    intermediateImage.Left = 0;
                    intermediateImage.Top = 0;
                    intermediateImage.Width = this.RemotePLC.DisplayWidth;
                    intermediateImage.Height = this.RemotePLC.DisplayHeight;

                    this.Drawer.Draw(intermediateImage);
                }
            }
            else
            {
                // Legacy keypads are a fixed 320x240 image centred on the display. For example, an
                // 800x480 display places it at left 240, top 120.
                heightOfElement = 240;
                keypadWidth = 320;
                titleTop = 10;
                textboxAdjustLeft = 5;
                textboxAdjustTop = 0;

                ImageEntity intermediateImage = new ImageEntity();
                intermediateImage.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
                intermediateImage.Left = (this.RemotePLC.DisplayWidth - 320) / 2;
                intermediateImage.Top = (this.RemotePLC.DisplayHeight - 240) / 2;
                if ((limitNumber & 0xFF) == 1)
                {
                    if ((limitNumber & 0x100) == 0x100)
                    {
                        // user pressed BACKSPACE
                        intermediateImage.ImageBitmap = RemoteAccessResource.KP_LIMIT_BS;
                    }
                    else
                    {
                        // user pressed DEL
                        intermediateImage.ImageBitmap = RemoteAccessResource.KP_LIMIT_DEL;
                    }
                }
                else
                {
                    switch (format)
                    {
                        case en_VirtualKeypadFormat.Decimal:
                        case en_VirtualKeypadFormat.Password:
                            intermediateImage.ImageBitmap = RemoteAccessResource.KP_DEC;
                            break;
                        case en_VirtualKeypadFormat.Hex:
                            intermediateImage.ImageBitmap = RemoteAccessResource.KP_HEX;
                            break;
                    }
                }

                this.Drawer.Draw(intermediateImage);
                intermediateImage.Dispose();
            }

            // Center the title
            int len = m_FontDrawer.CalculateLineLength(title, titleFontIndex);
            int titleLeft = (this.RemotePLC.DisplayWidth - len) / 2;
            // If the title is wider than the display, centring would give a small or negative
            // left, so it is clamped to 10 pixels.
            if (titleLeft < 10)
            {
                titleLeft = 10;
            }
            SimpleTextEntity entity = new SimpleTextEntity(titleLeft, ((this.RemotePLC.DisplayHeight - heightOfElement) / 2) + titleTop, title, m_FontDrawer, titleFontIndex, 0x06, 0x3B, -1, false);
            this.Drawer.Draw(entity);

            // Draw the text
            if (System.DateTime.Now.Millisecond < 500)
            {
                entity = new SimpleTextEntity(((this.RemotePLC.DisplayWidth - keypadWidth) / 2) + 10 + textboxAdjustLeft, ((this.RemotePLC.DisplayHeight - heightOfElement) / 2) + 50 + textboxAdjustTop, text, m_FontDrawer, textFont, 7, 6, cursorIndex, false);
            }
            else
            {
                entity = new SimpleTextEntity(((this.RemotePLC.DisplayWidth - keypadWidth) / 2) + 10 + textboxAdjustLeft, ((this.RemotePLC.DisplayHeight - heightOfElement) / 2) + 50 + textboxAdjustTop, text, m_FontDrawer, textFont, 7, 6, -1, false);
            }
            this.Drawer.Draw(entity);
        }

        #endregion //private methods
    }
}
