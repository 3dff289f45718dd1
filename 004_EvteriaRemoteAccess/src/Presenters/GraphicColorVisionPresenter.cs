/*
 * Renders a remote copy of a colour PLC panel's screen. Each Redraw asks the PLC which screen it
 * is showing, draws a matching picture through the inherited Drawer, and then calls
 * NotifyOnNewFrame. The first Redraw checks the PLC's pointer table version and opens a local
 * database, either a CRC-matched cache file or an extracted template, that backs the font and
 * image drawers. It also loads the trend, alarm and keyboard DLUs into fields. HMI pages are built
 * once as a PageEntity and only refreshed while the same page stays up. Keypad and alarm screens
 * are drawn from replies to binary PLC requests, decoded at fixed byte offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Evteria.RemoteAccess.Utilities;
using Evteria.RemoteAccess.Entities;
using Evteria.RemoteAccess.Fonts;
using Evteria.RemoteAccess.ImageHandler;
using Evteria.RemoteAccess.Trends;
using Evteria.RemoteAccess.DataAccessLayer;
using Evteria.ComDriver.Messages.DataRequest;
using Evteria.ComDriver;
using Xceed.Compression.Formats;
using Evteria.RemoteAccess.Resources;

namespace Evteria.RemoteAccess.Presenters
{
	/// <summary>
	/// Presenter for colour graphic panels whose state is filled lazily on the first Redraw and
	/// then reused on every frame. The screen handlers below assume that firstTimeRun has already
	/// set m_PlcVersion, m_DAL, m_FontDrawer, m_ImageDrawer and the DLU fields.
	/// </summary>
	class GraphicColorVisionPresenter : Presenter
	{
		/// <summary>
		/// Screen kinds in the order of the status byte at index 1 of the command 21 reply, so
		/// Unknown is 0, HMIDisplay is 6 and SdBrowserMain is 15. Inserting or reordering members
		/// changes how every received status is read. Redraw also selects DosScreen on its own when
		/// the PLC model name contains BOOT.
		/// </summary>
		enum en_ScreenStatus
		{
			Unknown,
			Info,
			DosScreen,
			VirtualKeypad,
			AccessToFlash,
			Calibtaion,
			HMIDisplay,
			DayOfWeek,
			DayOfMonth,
			Month,
			VirtualAlphanumericKeypad,
			AlarmGroupList,
			AlarmsList,
			AlarmDetails,
			AlarmsHistory,
			SdBrowserMain
		}

		/// <summary>
		/// Read by a cast from byte 1 of the command 23 reply: 0 is Decimal, 1 is Hex and 2 is
		/// Password. Decimal and Password share the same keypad picture when the picture is chosen
		/// by format.
		/// </summary>
		enum en_VirtualKeypadFormat
		{
			Decimal,
			Hex,
			Password
		}

		/// <summary>
		/// Compared against the alarm records' byPriority byte. Values 0 to 3 pick the low, medium,
		/// high or critical label string; any other value leaves the priority box without text.
		/// </summary>
		enum en_Priority : int
		{
			Low,
			Medium,
			High,
			Emergency
		}

		/// <summary>
		/// Formats passed to convertTimeByteArrayToString, chosen only inside this class. DDD and
		/// DDDDDDDDD print the weekday from byte 3, and the two AM_PM forms switch to a 12-hour
		/// clock.
		/// </summary>
		enum en_TimeFormat
		{
			HH_MM,
			HH_MM_SS,
			DDD,
			DDDDDDDDD,
			HH_MM_AM_PM,
			HH_MM_SS_AM_PM
		}

		/// <summary>
		/// Numbered from 4 because the details screen casts the alarms DLU's byDateFormat byte
		/// straight to this type. A value outside 4 to 7 makes convertDateByteArrayToString return
		/// an empty string.
		/// </summary>
		enum en_DateFormat
		{
			DD_MM  = 4,
			MM_DD  = 5,
			DD_MM_YY = 6,
			MM_DD_YY = 7
		}

		/// <summary>
		/// Cleared inside firstTimeRun, so the setup runs on the first Redraw only.
		/// </summary>
		private bool m_FirstTimeRun = true;
		/// <summary>
		/// PLC version captured at setup. Its OPLCModel decides the DOS screen path, and the
		/// version is handed to every PageEntity.
		/// </summary>
		private ComDriver.PlcVersion m_PlcVersion = null;
		/// <summary>
		/// Buffer size from the PLC version, read once at setup and passed to each new PageEntity.
		/// </summary>
		private int m_PlcBufferSize = 0;
		/// <summary>
		/// Static, so it is shared by every presenter instance. Together with the static
		/// Utils.TemplateExtracted flag, it serialises extracting and opening the template
		/// database.
		/// </summary>
		internal static object zipFileExtractLock = new Object();
		/// <summary>
		/// Page object kept between frames, so an unchanged HMI page is updated rather than
		/// rebuilt.
		/// </summary>
		Entities.PageEntity currentPage = null;
		DAL m_DAL = null;
		FontDrawer m_FontDrawer = null;
		ImageDrawer m_ImageDrawer = null;
		/// <summary>
		/// Raw keyboards DLU. It stays null when DLU 13 is shorter than 20 bytes, which the
		/// alphanumeric keypad checks before reading it.
		/// </summary>
		byte[] m_KeyboardsDlu = null;
		/// <summary>
		/// Trend buffer and history addresses reported by command 30 and copied into each new
		/// PageEntity.
		/// </summary>
		int m_TrendsBufferAddress = 0;
		int m_TrendsHistoryAddress = 0;
		byte[] m_TrendsDlu = null;
		/// <summary>
		/// One entry per active curve, shared by reference with the current PageEntity.
		/// clearCurvesContent empties their per-page HMI lists when the page changes.
		/// </summary>
		TrendData[] m_TrendsData=null;
		/// <summary>
		/// Display guid of the HMI page drawn on the previous frame, or -1 after any other screen.
		/// The value -1 never matches a guid, so the next HMI frame builds a new page.
		/// </summary>
		int m_PageNumOnLastCycle = -1;

		byte[] m_AlarmsDlu = null;
		/// <summary>
		/// Parsed view of the alarms DLU. The alarm screens take their label string ids from its
		/// tADS part and the details date format from its tAGP part.
		/// </summary>
		Utils.MainDluInfoData m_AlarmsDluStruct = null;

		internal GraphicColorVisionPresenter()
		{
		}

		/// <summary>
		/// Each call produces one frame. Example: while page 5 stays up, every frame finds
		/// m_PageNumOnLastCycle equal to 5 and only updates the page. If a keypad appears, the
		/// field becomes -1, so returning to page 5 rebuilds the page from its DLU.
		/// </summary>
		public override void Redraw()
		{
			int mainGuid = 0;
			// Setup needs the PLC link, so it runs lazily here. firstTimeRun can throw
			// RemoteDisplayException when the PLC OS is too old.
			if (m_FirstTimeRun)
			{
				firstTimeRun();
			}
			// work out what the screen displays
			en_ScreenStatus screenStatus;

			// A model name containing BOOT skips the status request entirely and shows the PLC's
			// text screen buffer instead.
			if (m_PlcVersion.OPLCModel.Contains("BOOT"))
				screenStatus = en_ScreenStatus.DosScreen;
			else
			{
				screenStatus = getScreenStatus(out mainGuid);
			}

			// Every branch except HMIDisplay resets the remembered page to -1. The default branch
			// covers Unknown and any status byte beyond the listed members, and draws nothing.
			switch (screenStatus)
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
				case en_ScreenStatus.Calibtaion:
					handleCalibration();
					m_PageNumOnLastCycle = -1;
					break;
				case en_ScreenStatus.HMIDisplay:
					handleHmiDisplay(mainGuid);
					m_PageNumOnLastCycle = mainGuid;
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
					handleAlarmGroupsListDisplay();
					m_PageNumOnLastCycle = -1;
					break;
				case en_ScreenStatus.AlarmsList:
					handleAlarmAlarmsListDisplay();
					m_PageNumOnLastCycle = -1;
					break;
				case en_ScreenStatus.AlarmDetails:
					handleAlarmDetailsDisplay();
					m_PageNumOnLastCycle = -1;
					break;
				case en_ScreenStatus.AlarmsHistory:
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

			// Reached on every path, including states that drew nothing or returned early, so the
			// drawer is told about a new frame each call.
			this.Drawer.NotifyOnNewFrame();
			return;
		}

		/// <summary>
		/// Closes the database connection that setup opened on the cache file or the template.
		/// </summary>
		public override void Dispose()
		{
			m_DAL.CloseConnection();
		}

		/// <summary>
		/// Setup order matters. The version and DAL come first, then the pointer table check, then
		/// the database and drawers, and last the DLUs that the screen handlers read.
		/// </summary>
		private void firstTimeRun()
		{
			m_PlcBufferSize = Plc.Version.PlcBuffer;
			m_PlcVersion = Plc.Version;
			m_FirstTimeRun = false;
			m_TrendsBufferAddress = 0;
			m_TrendsHistoryAddress = 0;
			m_DAL = new DAL();
			int PointersVersion;
			PointersVersion = readPointersTableVersion();
			// Pointer table versions below 4 are rejected with PlcOsIsTooOld before any database
			// or DLU work is done.
			if (PointersVersion < 4)
				throw new RemoteDisplayException("The OS on the PLC is too old for working with Remote Access", eRemotePlcException.PlcOsIsTooOld);
			// With caching enabled, a matching cache file is tried first. getUserCacheFile falls
			// back to the template itself when no file matches.
			if (RemoteDisplayUseCacheFile)
				getUserCacheFile();
			else
				createRemoteAccessTemplate();
			handleDlu13();
		}

		/// <summary>
		/// Uses two requests. Command 19 with sub-command 4 returns the pointer table address in
		/// its first four bytes. Command 1 then reads four elements at that address, and byte 2 of
		/// that reply is taken as the version.
		/// </summary>
		private int readPointersTableVersion()
		{
			BinaryRequest request = new BinaryRequest();
			request.CommandCode = 19;            //  assignUserCacheFileReadWrite
			request.SubCommand = 4;              //  read Pointers table version
			ReadWriteRequest[] readWrite = { request };
			Plc.ReadWrite(ref readWrite);
			int PointerTableAddr;
			PointerTableAddr = BitConverter.ToInt32(request.IncomingBuffer, 0);
			request = new BinaryRequest();
			request.CommandCode = 1;            //  readOperands
			request.Address = PointerTableAddr;
			request.ElementsCount = 4;
			readWrite = new ReadWriteRequest[] { request };
			Plc.ReadWrite(ref readWrite);
			int PointersVersion;
			PointersVersion = request.IncomingBuffer[2];
			return PointersVersion;
		}

		/// <summary>
		/// Tries each candidate path from Utils.GetCacheFilePath in order and opens the first file
		/// that exists and whose CRCs match those the PLC reports. Fonts are drawn from the cache
		/// file, so UseMachineFonts is false and FontsInfoDlu is not loaded. If no path qualifies,
		/// the bundled template is used instead.
		/// </summary>
		private void getUserCacheFile()
		{
			Dictionary<string, int> platformFilesCrcs = getCRCFromPLC();
			List<string> filePaths = Utils.GetCacheFilePath(platformFilesCrcs);
			for (int i = 0; i < filePaths.Count; i++)
			{
				if (System.IO.File.Exists(filePaths[i]) == true 
					&& Utils.CheckCRC(platformFilesCrcs, filePaths[i]) == true)
				{
					m_DAL.OpenConnectionToFile(filePaths[i]);
					convertImagesTo32Bpp();
					m_FontDrawer = new FontDrawer(m_DAL);
					m_FontDrawer.UseMachineFonts = false;
					m_ImageDrawer = new ImageDrawer(m_DAL, RemotePLC.DisplayWidth);
					return;
				}
			}
			createRemoteAccessTemplate();
		}

		/// <summary>
		/// Images are converted once per database. The DoneWith32bpp entry in the template info
		/// table marks the conversion, and a null lookup means it has not been done yet. After
		/// converting, the marker is written as "1", so later opens of the same file skip this
		/// block.
		/// </summary>
		private void convertImagesTo32Bpp()
		{
			string str = m_DAL.GetFieldDataForFieldName(Utils.TemplateInfoFieldName.DoneWith32bpp);
			if (str == null)
			{
				m_DAL.SetPrimaryKeys();
				m_DAL.ClearProjectImagesData8bppORG();
				m_DAL.ConvertProjectImagesTo32Bpp();
				m_DAL.InsertIntoTemplateInfo(Utils.TemplateInfoFieldName.DoneWith32bpp, "1");
			}
		}

		/// <summary>
		/// Opens the template database under the shared lock. The first presenter in the process
		/// extracts the zip and seeds the project tables from the system image and font tables.
		/// Later presenters find Utils.TemplateExtracted set and only open the file already on
		/// disk. Both paths draw with machine fonts described by DLU 11.
		/// </summary>
		private void createRemoteAccessTemplate()
		{
			lock(zipFileExtractLock)
			{ 
				if (!Utils.TemplateExtracted)
				{
					decompressTemplateZipFile();
					m_DAL.OpenConnectionToFile(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp);
					// The copying happens only right after an extraction, so the project tables
					// are seeded once per extracted file.
					m_DAL.CopyTable(Utils.Tables.SystemImages, Utils.Tables.ProjectImages);
					m_DAL.CopyTable(Utils.Tables.SystemFonts, Utils.Tables.TblFonts);
					convertImagesTo32Bpp();
					m_FontDrawer = new FontDrawer(m_DAL);
					int guid, dluGuid;
					// DLU 11 supplies the font information the font drawer uses when
					// UseMachineFonts is true. The two guids returned through out are not used.
					m_FontDrawer.FontsInfoDlu = Utils.GetDluDataByGuid(11, Plc, out guid, out dluGuid);
					m_FontDrawer.UseMachineFonts = true;

					m_ImageDrawer = new ImageDrawer(m_DAL, RemotePLC.DisplayWidth);
				}
				else
				{
					m_DAL.OpenConnectionToFile(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp);
					convertImagesTo32Bpp();
					m_FontDrawer = new FontDrawer(m_DAL);
					int DlibaseGuid, DliDlubaseGuid;
					m_FontDrawer.FontsInfoDlu = Utils.GetDluDataByGuid(11, Plc, out DlibaseGuid, out DliDlubaseGuid);
					m_FontDrawer.UseMachineFonts = true;

					m_ImageDrawer = new ImageDrawer(m_DAL, RemotePLC.DisplayWidth);
				}
			}
		}
	 
		/// <summary>
		/// Called with zipFileExtractLock held. Creates the templates folder if needed, replaces
		/// any earlier zip and database with a fresh copy of the embedded resource, unpacks the zip
		/// into the folder, and sets the shared flag so no later instance extracts again.
		/// </summary>
		private void decompressTemplateZipFile()
		{
			if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.TemplatesFolderName))
			{
				Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.TemplatesFolderName);
			}

			// Old files are deleted first, so the zip written next and the database extracted from
			// it come from the current resource rather than from leftovers.
			if (File.Exists(Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip))
			{
				File.Delete(Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip);
			}

			File.WriteAllBytes(Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip, RemoteAccessResource.RA_TempZIP);
			if (File.Exists(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp))
			{
				File.Delete(Utils.AssemblyPath() + Utils.Paths.TemplatesRATemp);
			}
			Utils.DecompressZipFile(Utils.AssemblyPath() + Utils.Paths.RA_TempUrcFileZip, Utils.AssemblyPath() + Utils.Paths.TemplatesFolderName);
			Utils.TemplateExtracted = true;
		}

		/// <summary>
		/// Sends command 24 twice, with sub-command 0 for the fonts file and 1 for the images file.
		/// Each CRC is read as a 32-bit integer at offset 6 of its reply. The results are keyed by
		/// the XML attribute names that GetCacheFilePath and CheckCRC use to match cache files.
		/// </summary>
		private Dictionary<string, int> getCRCFromPLC()
		{
			int fontsCrc = 0;
			int imagesCrc = 0;
			Dictionary<string, int> crcPerPlatformFile = new Dictionary<string, int>();

			{
				BinaryRequest request = new BinaryRequest();
				request.CommandCode = 24;            //  fwGetCacheFileCRC
				request.SubCommand = 0;              //  Fonts file CRC
				ReadWriteRequest[] readWrite = { request };
				Plc.ReadWrite(ref readWrite);
				fontsCrc = BitConverter.ToInt32(request.IncomingBuffer, 6);
			}

			{
				BinaryRequest request = new BinaryRequest();
				request.CommandCode = 24;            //  fwGetCacheFileCRC
				request.SubCommand = 1;              //  Images file CRC
				ReadWriteRequest[] readWrite = { request };
				Plc.ReadWrite(ref readWrite);
				imagesCrc = BitConverter.ToInt32(request.IncomingBuffer, 6);
			}

			crcPerPlatformFile.Add(Utils.XmlElements.CacheFontsCrcAttribute, fontsCrc);
			crcPerPlatformFile.Add(Utils.XmlElements.CacheImagesCrcAttribute, imagesCrc);

			return crcPerPlatformFile;

		}



		/// <summary>
		/// In the command 21 reply, byte 1 is the screen kind, cast to en_ScreenStatus. Bytes 2 and
		/// 3 are the page guid, read with BitConverter as an unsigned 16-bit value. Example: on a
		/// little-endian host, reply bytes 0x00 0x06 0x05 0x00 give HMIDisplay with guid 5.
		/// </summary>
		private en_ScreenStatus getScreenStatus(out int displayGuid)
		{
			BinaryRequest request = new BinaryRequest();
			request.CommandCode = 21;

			ReadWriteRequest[] readWrite = { request };
			Plc.ReadWrite(ref readWrite);

			displayGuid = BitConverter.ToUInt16(request.IncomingBuffer, 2);

			en_ScreenStatus screenStatus;
			try
			{
				screenStatus = (en_ScreenStatus)request.IncomingBuffer[1];
			}
			catch
			{
				screenStatus = en_ScreenStatus.Unknown;
			}

			return screenStatus;
		}


		/// <summary>
		/// DLU 13 is an index of other DLUs. It holds 32-bit guids at offset 8 for alarms, at
		/// offset 12 for trends and, when the DLU is at least 20 bytes long, at offset 16 for
		/// keyboards. Each guid is then fetched and parsed by its own handler.
		/// </summary>
		private void handleDlu13()
		{
			int guid, dluBaseGuid;
			byte[] dluData;
			dluData = Utils.GetDluDataByGuid(13, Plc, out guid, out dluBaseGuid);
			int trendGuid, AlarmGuid;
			trendGuid = BitConverter.ToInt32(dluData, 12);
			AlarmGuid = BitConverter.ToInt32(dluData, 8);
			// Shorter DLUs carry no keyboards guid, which leaves m_KeyboardsDlu null.
			if (dluData.Length >= 20)
			{
				int keyboardsGuid;
				keyboardsGuid = BitConverter.ToInt32(dluData, 16);
				handleKeyboardsDlu(keyboardsGuid);
			}
			handleTrendsDlu(trendGuid);
			handleAlarmsDlu(AlarmGuid);
		}

		/// <summary>
		/// Stores the raw keyboards DLU; handleVirtualAlphanumericKeypad parses it again on each
		/// frame.
		/// </summary>
		private void handleKeyboardsDlu(int Guid)
		{
			m_KeyboardsDlu = new byte[0];
			int guid, dluBaseGuid;
			m_KeyboardsDlu = Utils.GetDluDataByGuid(Guid, Plc, out guid, out dluBaseGuid);
		}

		/// <summary>
		/// Stores the alarms DLU and its parsed MainDluInfoData, which the alarm screens read for
		/// label string ids.
		/// </summary>
		private void handleAlarmsDlu(int Guid)
		{
			m_AlarmsDlu = new byte[0];
			int guid, dluBaseGuid;
			m_AlarmsDlu = Utils.GetDluDataByGuid(Guid, Plc, out guid, out dluBaseGuid);
			m_AlarmsDluStruct = new Utils.MainDluInfoData(m_AlarmsDlu);
		}

		/// <summary>
		/// Builds one TrendData per curve from the trends DLU. Byte 3 holds the active curve count,
		/// and bytes 4 to 19 hold eight 16-bit curve offsets, where 0 means the slot has no curve.
		/// Command 30 then supplies the trend buffer and history addresses; it is sent even when no
		/// curve is active.
		/// </summary>
		private void handleTrendsDlu(int Guid)
		{
			m_TrendsDlu = new byte[0];
			m_TrendsData = new TrendData[0];
			int guid, dluBaseGuid;
			m_TrendsDlu = Utils.GetDluDataByGuid(Guid, Plc, out guid, out dluBaseGuid);
			int numberOfActiveCurves = m_TrendsDlu[3];

			if (numberOfActiveCurves > 0)
			{
				m_TrendsData = new TrendData[numberOfActiveCurves];
				int idx = 0;
				// idx advances only for non-zero offsets, so m_TrendsData fills in slot order.
				// TrendNumber stays the 1-based slot number: a lone curve in slot 3 gets
				// TrendNumber 3 at index 0.
				for (int i = 0; i < 8; i++)
				{
					// Example: slot i = 2 reads its curve offset from bytes 8 and 9.
					int curveAddress = BitConverter.ToUInt16(m_TrendsDlu, 4 + (i * 2));
					if (curveAddress > 0)
					{
						m_TrendsData[idx] = new TrendData();
						m_TrendsData[idx].TrendHmiDataList = new Dictionary<int, TrendHmiData>();
						m_TrendsData[idx].TrendNumber = i + 1;
						// Curve record fields, relative to its offset: sampling interval as Int32
						// at +0, history sample count as UInt16 at +4, stop/run flag byte at +6,
						// buffer address count byte at +14, and addresses from +18.
						m_TrendsData[idx].NumberOfHistorySamples = BitConverter.ToUInt16(m_TrendsDlu, curveAddress + 4);
						m_TrendsData[idx].StopRunOperandExists = false;
						if (m_TrendsDlu[curveAddress + 6] != 0)
						{
							m_TrendsData[idx].StopRunOperandExists = true;
						}
						m_TrendsData[idx].SamplingInterval = BitConverter.ToInt32(m_TrendsDlu, curveAddress);
						int numOfHistSamples = m_TrendsDlu[curveAddress + 14];
						m_TrendsData[idx].BufferAddresses = new int[numOfHistSamples];
						for (int j = 0; j < numOfHistSamples; j++)
						{
							// Address entries are 14 bytes apart. Example: j = 2 reads the Int32
							// at curveAddress + 46.
							int historyAddr = BitConverter.ToInt32(m_TrendsDlu, curveAddress + 18 + (14 * j));
							m_TrendsData[idx].BufferAddresses[j] = historyAddr;
						}
						idx++;
					}
				}
			}
			{
				BinaryRequest getAddressesRequest = new BinaryRequest();
				getAddressesRequest.CommandCode = 30;
				ReadWriteRequest[] readWriteRequest = { getAddressesRequest };
				Plc.ReadWrite(ref readWriteRequest);
				// The buffer address is read at reply offset 2 and the history address at offset
				// 6.
				m_TrendsBufferAddress = BitConverter.ToInt32(getAddressesRequest.IncomingBuffer, 2);
				m_TrendsHistoryAddress = BitConverter.ToInt32(getAddressesRequest.IncomingBuffer, 6);
			}
		}

		/// <summary>
		/// Empties each curve's per-page HMI data. The TrendData objects themselves stay and are
		/// handed to the next page.
		/// </summary>
		private void clearCurvesContent()
		{
			for (int i = 0; i < m_TrendsData.Length; i++)
			{
				m_TrendsData[i].TrendHmiDataList.Clear();
			}
		}

		/// <summary>
		/// A new PageEntity is built from the page DLU when there is none yet or when the guid
		/// differs from the last HMI frame. Otherwise the existing page refreshes its element data
		/// and then its status. The trend array and addresses set on a new page are the shared ones
		/// loaded at setup.
		/// </summary>
		private void handleHmiDisplay(int displayGuid)
		{
			if (currentPage == null || displayGuid != m_PageNumOnLastCycle)
			{
				// Curves are cleared before the new page is built, so the new page starts without
				// the previous page's trend entries.
				clearCurvesContent();
				int guid, dluGuid;
				byte[] data = Utils.GetDluDataByGuid(displayGuid, Plc, out guid, out dluGuid);

				currentPage = new PageEntity(data, displayGuid, Plc, m_PlcBufferSize, this.Drawer, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight, m_FontDrawer, m_ImageDrawer, m_PlcVersion);
				currentPage.Guid = displayGuid;
				currentPage.Left = 0;
				currentPage.Top = 0;
				currentPage.TrendsData = m_TrendsData;
				currentPage.TrendsBufferAddress = m_TrendsBufferAddress;
				currentPage.TrendsHistoryAddress = m_TrendsHistoryAddress;
			}
			else
			{
				currentPage.UpdateHmiElementsDluData();
				currentPage.ResyncColorVisionEntitiesStatus();
			}

			this.Drawer.Draw(currentPage);
		}

		/// <summary>
		/// Draws the numeric keypad. In the command 23 reply, byte 0 must be 100, followed by the
		/// format, the minDigits byte, the prompt length and prompt, outCurBuffNum, the maximum
		/// digits, and the value length and value. Prompt and value bytes are decoded as UTF-7.
		/// </summary>
		private void handleVirtualKeypad()
		{
			en_VirtualKeypadFormat kpFormat;
			string totBuffer = "";
			int minDigits, totLen;
			int maxDigits, outCurBuffLen;
			string outCurBuffer = "";
			int maxCurBuffLen;

			BinaryRequest getKeypadDataReq = new BinaryRequest();
			getKeypadDataReq.CommandCode = 23;
			ReadWriteRequest[] readWriteRequest = { getKeypadDataReq };
			Plc.ReadWrite(ref readWriteRequest);

			string curBuffer = "";
			int buttonState;
			int index;
			int outCurBuffNum;
			int keyBoardOptions;
			int curTextColor = 0;
			byte[] incomingData = getKeypadDataReq.IncomingBuffer;

			buttonState = incomingData[0];
			// Any state other than 100 draws nothing this frame, although Redraw still notifies a
			// new frame.
			if (buttonState != 100)
			{
				return;
			}
			// Options start at 3, and more than 12 maximum digits switches them to 4. Example:
			// maxDigits 8 keeps 3; 3 & 1 is 1 and 3 & 256 is 0, so KP_LIMIT_DEL is shown.
			// maxDigits 16 gives 4; 4 & 1 is 0, so the picture is KP_DEC or KP_HEX by format.
			keyBoardOptions = 3;
			index = 1;
			// index walks the reply. Each length-prefixed text advances it by its length, so the
			// fields after it line up.
			kpFormat = (en_VirtualKeypadFormat)incomingData[index++];
			minDigits = incomingData[index++];
			totLen = incomingData[index++];

			if (totLen > 0) // Abbreviation
			{
				byte[] tmpArr = new byte[totLen];
				Array.Copy(incomingData, index, tmpArr, 0, totLen);
				totBuffer = Encoding.UTF7.GetString(tmpArr);
				index += totLen;
			}

			outCurBuffNum = incomingData[index++];

			maxDigits = incomingData[index++];
			outCurBuffLen = incomingData[index++];

			if (outCurBuffLen > 0)
			{
				byte[] outBuffArr = new byte[outCurBuffLen];
				Array.Copy(incomingData, index, outBuffArr, 0, outCurBuffLen);
				outCurBuffer = Encoding.UTF7.GetString(outBuffArr);
				index += outCurBuffLen;
			}

			if (maxDigits > 12)
			{
				keyBoardOptions = 4;
			}

			ImageEntity screen = new ImageEntity();
			screen.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
			screen.Left = 0;
			screen.Top = 0;
			if ((keyBoardOptions & 1) == 1)
			{
				if ((keyBoardOptions & 256) == 256)
					screen.ImageBitmap = RemoteAccessResource.KP_LIMIT_BS;
				else
					screen.ImageBitmap = RemoteAccessResource.KP_LIMIT_DEL;
			}
			else
				switch (kpFormat)
				{
					case en_VirtualKeypadFormat.Decimal:
					case en_VirtualKeypadFormat.Password:
						screen.ImageBitmap = RemoteAccessResource.KP_DEC;
						break;
					case en_VirtualKeypadFormat.Hex:
						screen.ImageBitmap = RemoteAccessResource.KP_HEX;
						break;
				}
			this.Drawer.Draw(screen);

			int offset;
			int lineLen;
			// The prompt is centred: offset = (DisplayWidth - line length) / 2, kept at least 10.
			// Example: a width of 320 and a 100-pixel line give 110, while a 310-pixel line gives
			// 5, which is raised to 10.
			lineLen = m_FontDrawer.CalculateLineLength(totBuffer, minDigits);
			offset = (RemotePLC.DisplayWidth - lineLen) / 2;
			if (offset < 10)
				offset = 10;
			{
				// The minDigits byte is passed in the argument where the alarm screens pass the
				// colour index returned by ReadStorageStringParamsFromPlc.
				SimpleTextEntity text = new SimpleTextEntity(offset, 10, totBuffer, m_FontDrawer, minDigits, 6, 59, -1, false);
				this.Drawer.Draw(text);
			}

			// Blink by clock: in the second half of each second the value is drawn with -1 in that
			// argument, and in the first half with outCurBuffNum. Successive frames therefore
			// alternate between the two.
			DateTime dt = DateTime.Now;
			if (dt.Millisecond >= 500)
			{


				SimpleTextEntity text = new SimpleTextEntity(10, 50, outCurBuffer, m_FontDrawer, curTextColor, 7, 6, -1, false);
				this.Drawer.Draw(text);
			}
			else
			{

				SimpleTextEntity text = new SimpleTextEntity(10, 50, outCurBuffer, m_FontDrawer, curTextColor, 7, 6, outCurBuffNum, false);
				this.Drawer.Draw(text);
			}
		}

		/// <summary>
		/// Draws the alphanumeric keypad from command 31 and the keyboards DLU. The reply holds the
		/// state at byte 0 (must be 100), the uppercase state, the pressed key (0xFF for none) and
		/// the prompt length, with the prompt from byte 4. It continues with outCurBuffNum, the
		/// maximum length, the value, and a second prompt's colour, length and text. The uppercase
		/// state selects which keyboard record supplies the background and key geometry.
		/// </summary>
		private void handleVirtualAlphanumericKeypad()
		{
			string totBuffer = "";
			int minDigits, totLen;
			int maxCurBuffLen, outCurBuffLen;
			string outCurBuffer = "";

			BinaryRequest getKeypadDataReq = new BinaryRequest();
			getKeypadDataReq.CommandCode = 31;
			ReadWriteRequest[] readWriteRequest = { getKeypadDataReq };
			Plc.ReadWrite(ref readWriteRequest);

			int buttonState;
			int index;
			int outCurBuffNum;
			int PressedButton, UppercaseState;
			int curL1, curL2;
			byte[] data;

			int keypadDlu, keypadNum;
			byte[] incomingData = getKeypadDataReq.IncomingBuffer;
			buttonState = incomingData[0];
			if (buttonState != 100)
			{
				return;
			}
			// Fixed value passed as the fifth argument of the value text.
			minDigits = 5;
			index = 1;
			UppercaseState = incomingData[index++];
			PressedButton = incomingData[index++];
			totLen = incomingData[index++];

			if (totLen > 0) // Abbreviation
			{
				data = new byte[totLen];
				Array.Copy(incomingData, 4, data, 0, totLen);
				totBuffer = Encoding.UTF7.GetString(data);
			}
			// index is recomputed from the fixed prompt start whether or not a prompt was present.
			// Example: totLen 6 puts outCurBuffNum at byte 10.
			index = 4 + totLen;
			outCurBuffNum = incomingData[index++];
			maxCurBuffLen = incomingData[index++];
			outCurBuffLen = incomingData[index++];

			if (outCurBuffLen > 0)
			{
				data = new byte[outCurBuffLen];
				Array.Copy(incomingData, index, data, 0, outCurBuffLen);
				outCurBuffer = Encoding.UTF7.GetString(data);
				index += outCurBuffLen;
			}

			// The DLU must contain the 32-bit record offset for this uppercase state. Example:
			// state 1 needs at least 4 + 4 + 8 = 16 bytes.
			if (m_KeyboardsDlu == null || m_KeyboardsDlu.Length < 4 + (4 * UppercaseState) + 8)
			{
				return;
			}
			// Example: state 0 reads the record offset from bytes 4 to 7, and state 1 reads it
			// from bytes 8 to 11.
			int Numofkeys0 = BitConverter.ToInt32(m_KeyboardsDlu, 4 + (4 * UppercaseState));
			keypadDlu = m_KeyboardsDlu[Numofkeys0 + 2];
			// Moves to the keypad's record: the picture at + 4, then 10 bytes per key from + 8.
			// The pressed key picks its entry there, not the record.
			Numofkeys0 = Numofkeys0 + 2;

			// Only bytes 10 to 13 of this 14-byte buffer carry data: the picture reference copied
			// from the record. The other bytes stay zero when the buffer is handed to DrawImage.
			byte[] keypadBack = new byte[14];
			Array.Copy(m_KeyboardsDlu, Numofkeys0 + 4, keypadBack, 10, 4);

			// The keypad is composed in one full-screen bitmap, which later becomes a single
			// ImageEntity.
			Bitmap backgroundImg = new Bitmap(RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);
			m_ImageDrawer.DrawImage(keypadBack, backgroundImg, -1, RemotePLC.DisplayWidth, RemotePLC.DisplayHeight);

			// 0xFF means no key is pressed, so no key frame is redrawn.
			if (PressedButton < 0xFF)
			{
				int ptr;
				// Key entry k is 10 bytes long and starts at record + 8 + 10k. It holds an Int32
				// display address, then a UInt16 width at +4 and a UInt16 height at +6. Example:
				// key 3 starts at record + 38.
				ptr = BitConverter.ToInt32(m_KeyboardsDlu, Numofkeys0 + 8 + (PressedButton * 10));

				int RBX, RBY;
				// The display address is converted into X and Y for this display width.
				DrawingUtils.GetPositionFromDisplayAddress(ptr, out RBX, out RBY, RemotePLC.DisplayWidth);

				int RBYsize, RBXsize;

				RBXsize = BitConverter.ToUInt16(m_KeyboardsDlu, Numofkeys0 + 8 + (PressedButton * 10) + 4);
				RBYsize = BitConverter.ToUInt16(m_KeyboardsDlu, Numofkeys0 + 8 + (PressedButton * 10) + 6);

				// The key's interior, 4 pixels in from each edge, is saved before the pressed
				// frame is drawn and pasted back afterwards, so only the border changes. Example:
				// a key at 20,100 sized 40 by 30 keeps the rectangle 24,104,32,22.
				Bitmap temp = backgroundImg.Clone(new Rectangle(RBX + 4, RBY + 4, RBXsize - 8, RBYsize - 8), PixelFormat.Format32bppArgb);

				DrawingUtils.en_GradientPivotColors newColor;
				// Keys 66 and 67 get a green pressed frame; every other key gets a red one.
				switch (PressedButton)
				{
					case 66:
					case 67:
						newColor = DrawingUtils.en_GradientPivotColors.SkinButtonGreen;
						break;
					default:
						newColor = DrawingUtils.en_GradientPivotColors.SkinButtonRed;
						break;
				}

				DrawingUtils.DrawRectangleWithGradientEdges(RBX, RBY, RBXsize, RBYsize, newColor, DrawingUtils.en_ButtonState.Pressed, backgroundImg);

				Graphics g = Graphics.FromImage(backgroundImg);
				g.DrawImage(temp, RBX + 4, RBY + 4, RBXsize - 8, RBYsize - 8);
				g.Dispose();

			}

			ImageEntity keyTemplate = new ImageEntity();
			keyTemplate.ImageBitmap = backgroundImg;
			keyTemplate.ImageType = ImageEntity.en_ImageType.TrueImageBitmap;
			keyTemplate.Left = 0;
			keyTemplate.Top = 0;
			keyTemplate.Width = RemotePLC.DisplayWidth;
			keyTemplate.Height = RemotePLC.DisplayHeight;

			this.Drawer.Draw(keyTemplate);

			// With outCurBuffNum below 0xFF, the value blinks the same way as on the numeric
			// keypad. With 0xFF it is drawn steadily, with the two colour arguments swapped.
			if (outCurBuffNum < 0xFF)
			{
				DateTime dt = DateTime.Now;
				if (dt.Millisecond >= 500)
				{
					SimpleTextEntity text = new SimpleTextEntity(68, 38, outCurBuffer, m_FontDrawer, minDigits, 7, 6, -1, false);
					this.Drawer.Draw(text);
				}
				else if (dt.Millisecond <= 500)
				{
					SimpleTextEntity text = new SimpleTextEntity(68, 38, outCurBuffer, m_FontDrawer, minDigits, 7, 6, outCurBuffNum, false);
					this.Drawer.Draw(text);
				}
			}
			else
			{
				SimpleTextEntity text = new SimpleTextEntity(68, 38, outCurBuffer, m_FontDrawer, minDigits, 6, 7, outCurBuffNum, false);
				this.Drawer.Draw(text);
			}

			// The second prompt and its colour follow the value bytes, which the index has
			// already passed.
			curL1 = incomingData[index++];
			// When curL2 is 0, totBuffer still holds the first prompt, so that text is drawn
			// centred at the top instead.
			curL2 = incomingData[index++];
			if (curL2 > 0)
			{
				data = new byte[curL2];
				Array.Copy(incomingData, index + 1, data, 0, curL2);
				totBuffer = Encoding.UTF7.GetString(data);
			}

			// Same centring as the numeric keypad: half the spare width, kept at least 10 pixels
			// from the left.
			int prefixLen = m_FontDrawer.CalculateLineLength(totBuffer, curL1);

			int offset = (RemotePLC.DisplayWidth - prefixLen) / 2;

			if (offset < 10)
				offset = 10;
			SimpleTextEntity text1 = new SimpleTextEntity(offset, 5, totBuffer, m_FontDrawer, curL1, 6, 58, -1, false);
			this.Drawer.Draw(text1);
		}

		/// <summary>
		/// Reads the text screen buffer whose address, length and line size come from
		/// RemotePLC.DosScreen. The buffer is cut into lines of LineSize ASCII bytes joined by
		/// CRLF, with none after the last line. Example: 80 bytes with a line size of 20 give four
		/// lines and three line breaks.
		/// </summary>
		private void handleDosScreen()
		{
			int lineSize;
			string text = "";

			BinaryRequest request = new BinaryRequest();
			request.CommandCode = 1;
			request.SubCommand = 4;
			request.Address = RemotePLC.DosScreen.Address;
			request.ElementsCount = RemotePLC.DosScreen.Length;
			request.ChunkSizeAlignment = 2;
			ReadWriteRequest[] readWrite = { request };
			Plc.ReadWrite(ref readWrite);
			int i = 0;
			byte[] b;
			string temp;

			lineSize = this.RemotePLC.DosScreen.LineSize;
			while (i < request.IncomingBuffer.Length)
			{
				b = new byte[lineSize];
				Array.Copy(request.IncomingBuffer, i, b, 0, lineSize);
				temp = Encoding.ASCII.GetString(b).ToString();
				i = i + lineSize;
				text += temp;
				if (i < request.IncomingBuffer.Length)
				{
					text += "\r\n";
				}
			}

			SimpleTextEntity entity = new SimpleTextEntity(0, 0, text, m_FontDrawer, 255, 6,7,-1, false);
			this.Drawer.Draw(entity);
		}

		/// <summary>
		/// Simple states show one stored bitmap at the top-left corner and read nothing from the
		/// PLC.
		/// </summary>
		private void handleInfo()
		{
			ImageEntity screen = new ImageEntity()
			{
				ImageBitmap = RemoteAccessResource.INFO_MODE,
				ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
				Left = 0,
				Top = 0
			};
			this.Drawer.Draw(screen);
		}

		/// <summary>
		/// Bitmap shown for the AccessToFlash status.
		/// </summary>
		private void handleSystemMode()
		{

			ImageEntity screen = new ImageEntity()
			{
				ImageBitmap = RemoteAccessResource.SYSTEM_MODE,
				ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
				Left = 0,
				Top = 0
			};
			this.Drawer.Draw(screen);
		}

		/// <summary>
		/// Bitmap shown for the Calibtaion status.
		/// </summary>
		private void handleCalibration()
		{
			ImageEntity screen = new ImageEntity()
			{
				ImageBitmap = RemoteAccessResource.CALIBRATION,
				ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
				Left = 0,
				Top = 0
			};
			this.Drawer.Draw(screen);
		}

		/// <summary>
		/// Bitmap shown for the DayOfWeek status; the two handlers below do the same for DayOfMonth
		/// and Month.
		/// </summary>
		private void handleDayOfWeek()
		{
			ImageEntity screen = new ImageEntity()
			{
				ImageBitmap = RemoteAccessResource.KP_CW,
				ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
				Left = 0,
				Top = 0
			};
			this.Drawer.Draw(screen);
		}

		private void handleDayOfMonth()
		{
			ImageEntity screen = new ImageEntity()
			{
				ImageBitmap = RemoteAccessResource.KP_CD,
				ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
				Left = 0,
				Top = 0
			};
			this.Drawer.Draw(screen);
		}

		private void handleMonth()
		{
			ImageEntity screen = new ImageEntity()
			{
				ImageBitmap = RemoteAccessResource.KP_CM,
				ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
				Left = 0,
				Top = 0
			};
			this.Drawer.Draw(screen);
		}
		
		private void handleSdBrowserDisplay()
		{
			ImageEntity screen = new ImageEntity()
			{
				ImageBitmap = RemoteAccessResource.SD_BROWSE,
				ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
				Left = 0,
				Top = 0
			};
			this.Drawer.Draw(screen);
		}

		/// <summary>
		/// Maps the alarm screen to its request code: 33 for the group list, 34 for the alarm list,
		/// 35 for details and 36 for history, then copies the reply into dataToDisplay. Any other
		/// status, a failed request or a failed copy returns with the caller's array unchanged.
		/// Callers then see their empty array and stop after the static elements.
		/// </summary>
		private void readAlarmsDisplayData(en_ScreenStatus screenStatus, ref byte[] dataToDisplay)
		{
			int opDataValue;
			switch (screenStatus)
			{
				case en_ScreenStatus.AlarmGroupList:
					opDataValue = 33;
					break;
				case en_ScreenStatus.AlarmsList:
					opDataValue = 34;
					break;
				case en_ScreenStatus.AlarmDetails:
					opDataValue = 35;
					break;
				case en_ScreenStatus.AlarmsHistory:
					opDataValue = 36;
					break;
				default:
					return;
			}

			BinaryRequest alarmsDisplayReq = new BinaryRequest();
			alarmsDisplayReq.CommandCode = opDataValue;
			ReadWriteRequest[] readWriteRequest = { alarmsDisplayReq };
			try
			{
				Plc.ReadWrite(ref readWriteRequest);
			}
			catch
			{
				return;
			}

			try
			{
				dataToDisplay = new byte[alarmsDisplayReq.IncomingBuffer.Length];
				Array.Copy(alarmsDisplayReq.IncomingBuffer, 0, dataToDisplay, 0, dataToDisplay.Length);
			}
			catch
			{ }
		}

		/// <summary>
		/// Draws the fixed parts of the group list: a background of colour 104 and a 38-pixel title
		/// bar with the title in a black box from 4 to 249. It adds a yellow Esc box at 254, a
		/// column header row from Y 38, and the refresh button at the bottom left. Label texts and
		/// colours come from string ids in tADS.
		/// </summary>
		private void drawGroupsListDisplayStaticElements()
		{
			FlatRectangleEntity wholeScreenBackgroundRect = new FlatRectangleEntity()
			{
				Left = 0,
				Top = 0,
				Width = RemotePLC.DisplayWidth,
				Height = RemotePLC.DisplayHeight,
				FlatColorIndex = 104
			};
			this.Drawer.Draw(wholeScreenBackgroundRect);

			GradientRectangleEntity headlineRect = new GradientRectangleEntity()
			{
				Left = 0,
				Top = 0,
				Width = RemotePLC.DisplayWidth,
				Height = 38,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(headlineRect);

			wholeScreenBackgroundRect = new FlatRectangleEntity()
			{
				Left = 4,
				Top = 4,
				Width = 246,
				Height = 30,
				FlatColorIndex = 0
			};
			this.Drawer.Draw(wholeScreenBackgroundRect);

			Rectangle abbrRect = new Rectangle(4, 4, 246, 30);
			short guidLive;
			string text;
			int colorIdx;
			guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayTitle;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			// Each label is centred in its box by CalculateTextPosition, using the colour index
			// returned with the string.
			Rectangle textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			SimpleTextEntity textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 0);
			this.Drawer.Draw(textEntity);

			headlineRect = new GradientRectangleEntity()
			{
				Left = 254,
				Top = 4,
				Width = 62,
				Height = 30,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(headlineRect);
			abbrRect = new Rectangle(254, 4, 62, 30);
			guidLive = m_AlarmsDluStruct.tADS.iSSEsc;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 0, 99);
			this.Drawer.Draw(textEntity);
			
			headlineRect = new GradientRectangleEntity()
			{
				Left = 0,
				Top = 38,
				Width = RemotePLC.DisplayWidth,
				Height = 30,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(headlineRect);
			abbrRect = new Rectangle(0, 38, RemotePLC.DisplayWidth, 30);
			guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayID;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			// Column headers keep the centred Y but get a fixed X, which places them at 15, 45 and
			// 82 above the record columns.
			textRect.X = 15;
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRes;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textRect.X = 45;
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayCount;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textRect.X = 82;
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayGroupName;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			// The group name header is centred over 120 to 280, matching the record text box,
			// while the details header is placed at X 266.
			abbrRect = new Rectangle(120, 38, 161, 34);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			guidLive =m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayDetails;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textRect.X = 266;
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);


			headlineRect = new GradientRectangleEntity()
			{
				Left = 0,
				Top = 209,
				Width = 76,
				Height = 31,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(headlineRect);
			guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			abbrRect = new Rectangle(0, 209, 76, 31);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			// The refresh label is shifted 15 pixels right of centre, leaving room for the icon
			// drawn at X 3.
			textRect.X += 15;
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
						
			// The image is looked up by its stored guid. When GetImage returns null, the label is
			// left without an icon.
			Bitmap refreshIcon = m_ImageDrawer.GetImage(1141083806);
			if (refreshIcon != null)
			{
				ImageEntity entity = new ImageEntity()
				{
					Left = 3,
					Top = 214,
					ImageBitmap = refreshIcon,
					ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
										Height = refreshIcon.Height,
					Width = refreshIcon.Width
				};
				this.Drawer.Draw(entity);
			}

		}

		/// <summary>
		/// Draws one 35-pixel group row at recordStart and advances recordStart by 35 through the
		/// ref, so successive calls stack rows downwards. Example: rows start at 68, 103, 138 and
		/// 173.
		/// </summary>
		private void drawSingleGroupRecord(ref int recordStart, Utils.AlarmGroupRecord groupRecord)
		{
			int height = 35;
			int boxHeight = 24;

			GradientRectangleEntity outlineRect = new GradientRectangleEntity()
			{
				Left = 0,
				Top = recordStart,
				Width = RemotePLC.DisplayWidth,
				Height = height + 1,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(outlineRect);


			// group ID
			outlineRect = new GradientRectangleEntity()
			{
				Left = 5,
				Top = recordStart + 5,
				Width = 34,
				Height = boxHeight,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
				ButtonState = DrawingUtils.en_ButtonState.Pressed
			};
			this.Drawer.Draw(outlineRect);
			Rectangle boxRect = new Rectangle(outlineRect.Left, outlineRect.Top, outlineRect.Width, outlineRect.Height);
			// IDs are zero-padded to two digits, so 7 becomes 07.
			string text = groupRecord.byID.ToString().PadLeft(2, '0');

			Rectangle textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, 0);

			SimpleTextEntity textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, 0, 6, 103);
			this.Drawer.Draw(textEntity);

			// reset button
			boxRect = new Rectangle(40, recordStart + 5, 39, boxHeight);
			outlineRect = new GradientRectangleEntity()
			{
				Left = boxRect.Left,
				Top = boxRect.Top,
				Width = boxRect.Width,
				Height = boxRect.Height,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
			};
			// A non-zero byRstBtn draws the reset button pressed.
			if (groupRecord.byRstBtn != 0)
			{
				outlineRect.ButtonState = DrawingUtils.en_ButtonState.Pressed;
			}
			else
			{
				outlineRect.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
			}
			this.Drawer.Draw(outlineRect);
			short guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
			text="";
			int colorIdx;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 104);
			this.Drawer.Draw(textEntity);

			// isActive
			boxRect = new Rectangle(80, recordStart + 5, 41, boxHeight);
			outlineRect = new GradientRectangleEntity()
			{
				Left = boxRect.Left,
				Top = boxRect.Top,
				Width = boxRect.Width,
				Height = boxRect.Height,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
				ButtonState = DrawingUtils.en_ButtonState.Pressed
			};
			this.Drawer.Draw(outlineRect);

			// The count box reuses the colour index returned with the reset label.
			text = groupRecord.iCount.ToString();
			textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);

			this.Drawer.Draw(textEntity);


			// text
			boxRect = new Rectangle(120, recordStart + 5, 159, boxHeight);
			outlineRect = new GradientRectangleEntity()
			{
				Left = boxRect.Left,
				Top = boxRect.Top,
				Width = boxRect.Width,
				Height = boxRect.Height,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
				ButtonState = DrawingUtils.en_ButtonState.Pressed
			};
			this.Drawer.Draw(outlineRect);
			guidLive = groupRecord.iStrID;
			text = "";
			colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			// Group text is left-aligned at X 126, 6 pixels inside its box, keeping the centred Y.
			textRect.X = 126;
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);

			// critical indicator
			int imageGuid = 1517961004;
			if (groupRecord.byIsCritic != 0)
				imageGuid = -314660852;

			Bitmap priorityIcon = m_ImageDrawer.GetImage(imageGuid);
			if (priorityIcon != null)
			{
				ImageEntity entity = new ImageEntity()
				{
					Left = 282,
					Top = recordStart + 5,
					ImageBitmap = priorityIcon,
					ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
										Height = priorityIcon.Height,
					Width = priorityIcon.Width
				};
				this.Drawer.Draw(entity);
			}

			recordStart = recordStart + height;
		}

		/// <summary>
		/// Draws the bottom bar from the header's screen byte. Entry 0 marks the ack button, 1
		/// backward, 2 forward, 3 a pressed refresh, 4 reset and 5 the left ack button. The left
		/// slot shows refresh on the two list screens, or the ack label when entry 5 is set on the
		/// other screens. Reset appears only on the details and alarm list screens.
		/// </summary>
		private void drawConditionalAlarmScreenElements(	byte screenData, 
															en_ScreenStatus screenStatus)
		{
			ByteBits screenStatusBits = new ByteBits(screenData);
			bool isThereAckButton = false;
			string text = "";
			int colorIdx = 0;
			int guidLive = 0;
			if (screenStatusBits[0] != 0)
			{
				isThereAckButton = true;
			}

			// The middle bar, from X 76 to 244, is drawn when any of ack, backward or forward is
			// present.
			if (isThereAckButton || screenStatusBits[1] != 0 || screenStatusBits[2] != 0)
			{
				GradientRectangleEntity headlineRect = new GradientRectangleEntity()
				{
					Left = 76,
					Top = 209,
					Width = 169,
					Height = 31,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed
				};
				this.Drawer.Draw(headlineRect);
			}

			if (isThereAckButton)
			{
				Bitmap ackIcon = m_ImageDrawer.GetImage(378234250);
				if (ackIcon != null)
				{
					ImageEntity entity = new ImageEntity()
					{ 
						Left = 150, 
						Top = 213, 
						ImageBitmap = ackIcon, 
						ImageType = ImageEntity.en_ImageType.TrueImageBitmap
					};
					this.Drawer.Draw(entity);
				}
			}

			if (screenStatusBits[1] != 0)
			{
				// Backward ends at X 160 on history and at 148 elsewhere, giving a width of 160 -
				// 84 + 1 = 77 or 148 - 84 + 1 = 65.
				Rectangle rectFrame = new Rectangle(84, 213, 1, 23);
				if (screenStatus == en_ScreenStatus.AlarmsHistory)
					rectFrame.Width = 160 - rectFrame.Left + 1;			
			    else
					rectFrame.Width = 148 - rectFrame.Left + 1;

                GradientRectangleEntity entity = new GradientRectangleEntity()
				{ 
					Left = rectFrame.Left, 
					Top = rectFrame.Top, 
					Width = rectFrame.Width, 
					Height = rectFrame.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.GrayNormal,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed
				};
				this.Drawer.Draw(entity);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayBackward;
				text = "";
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);

				Rectangle textRect = m_FontDrawer.CalculateTextPosition(rectFrame, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
				SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 104, 101);
				this.Drawer.Draw(textEntity);
			}

			if (screenStatusBits[2] != 0)
			{
				Rectangle rectFrame = new Rectangle();
				// Forward starts at 161 on history and at 172 elsewhere, and ends at 236. That
				// gives a width of 76 or 65 and a height of 235 - 213 + 1 = 23.
				rectFrame.X = screenStatus == en_ScreenStatus.AlarmsHistory? 161 : 172;
				rectFrame.Y = 213;
				rectFrame.Width = 236 - rectFrame.X + 1;
				rectFrame.Height = 235 - rectFrame.Y + 1;
				GradientRectangleEntity entity = new GradientRectangleEntity()
				{
					Left = rectFrame.Left,
					Top = rectFrame.Top,
					Width = rectFrame.Width,
					Height = rectFrame.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.GrayNormal,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed
				};
				this.Drawer.Draw(entity);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayForeward;
				text = "";
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);

				Rectangle textRect = m_FontDrawer.CalculateTextPosition(rectFrame, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
				SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 104, 101);
				this.Drawer.Draw(textEntity);
			}
			{
				Rectangle rectFrame = new Rectangle();
				rectFrame.X = 0;
				rectFrame.Y = 209;
				// The left slot spans X 0 to 75 and Y 209 to 239, so it is 76 by 31.
				rectFrame.Width = 75 - rectFrame.X + 1;
				rectFrame.Height = 239 - rectFrame.Y + 1;
				if (screenStatus == en_ScreenStatus.AlarmGroupList
					|| screenStatus == en_ScreenStatus.AlarmsList)
				{
					GradientRectangleEntity entity = new GradientRectangleEntity()
					{
						Left = rectFrame.Left,
						Top = rectFrame.Top,
						Width = rectFrame.Width,
						Height = rectFrame.Height,
						GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
						ButtonState = DrawingUtils.en_ButtonState.Unpressed
					};
					// On the list screens, entry 3 draws the refresh button pressed.
					if (screenStatusBits[3] != 0)
					{
						entity.ButtonState = DrawingUtils.en_ButtonState.Pressed;
					}
					this.Drawer.Draw(entity);
					guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayRefresh;
					text = "";
					Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
					Rectangle textRect = m_FontDrawer.CalculateTextPosition(rectFrame, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
					textRect.X += 15;
					SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 104);
					this.Drawer.Draw(textEntity);
					Bitmap refreshIcon = m_ImageDrawer.GetImage(1141083806);
					if (refreshIcon != null)
					{
						ImageEntity icon = new ImageEntity()
						{
							Left = 3,
							Top = 214,
							ImageBitmap = refreshIcon,
							ImageType = ImageEntity.en_ImageType.TrueImageBitmap
						};
						this.Drawer.Draw(icon);
					}

				}
				else if (screenStatusBits[5] != 0 )
				{
					GradientRectangleEntity entity = new GradientRectangleEntity()
					{
						Left = rectFrame.Left,
						Top = rectFrame.Top,
						Width = rectFrame.Width,
						Height = rectFrame.Height,
						GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
						ButtonState = DrawingUtils.en_ButtonState.Unpressed
					};
					// Outside the list screens, the left slot holds the ack label, drawn pressed
					// when entry 0 is set.
					if (isThereAckButton)
						entity.ButtonState = DrawingUtils.en_ButtonState.Pressed;

					this.Drawer.Draw(entity);
					guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAck;
					text = "";
					Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
					Rectangle textRect = m_FontDrawer.CalculateTextPosition(rectFrame, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
					SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 104);
					this.Drawer.Draw(textEntity);
				}
			}
			if (screenStatusBits[4] != 0)
			{
				Rectangle rectFrame = new Rectangle();
				rectFrame.X = 244;
				rectFrame.Y = 209;
				// The right slot spans X 244 to 319 and Y 209 to 239, so it is also 76 by 31.
				rectFrame.Width = 319 - rectFrame.X + 1;
				rectFrame.Height = 239 - rectFrame.Y + 1;
				if (screenStatus == en_ScreenStatus.AlarmDetails
					|| screenStatus == en_ScreenStatus.AlarmsList)
				{
					GradientRectangleEntity entity = new GradientRectangleEntity()
					{
						Left = rectFrame.Left,
						Top = rectFrame.Top,
						Width = rectFrame.Width,
						Height = rectFrame.Height,
						GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
						ButtonState = DrawingUtils.en_ButtonState.Unpressed
					};
					if (isThereAckButton)
					{
						entity.ButtonState = DrawingUtils.en_ButtonState.Unpressed;
					}
					this.Drawer.Draw(entity);
					guidLive = m_AlarmsDluStruct.tADS.iSSAlarmFirstDisplayReset;
					text = "";
					Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx, Plc);
					Rectangle textRect = m_FontDrawer.CalculateTextPosition(rectFrame, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
					SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 104);
					this.Drawer.Draw(textEntity);
				}
			}
			return;
		}

		/// <summary>
		/// Draws the fixed parts of the alarm list: background, title bar with a group ID label,
		/// and an empty pressed box at 80. handleAlarmAlarmsListDisplay later fills that box with
		/// the first record's group. The method also draws the active alarms title in a black box,
		/// the Esc box, and the column header row from Y 38.
		/// </summary>
		private void drawAlarmsListDisplayStaticElements()
		{
			int textNum;
			FlatRectangleEntity wholeScreenBackgroundRect = new FlatRectangleEntity()
			{
				Left = 0,
				Top = 0,
				Width = RemotePLC.DisplayWidth,
				Height = RemotePLC.DisplayHeight,
				FlatColorIndex = 104
			};
			this.Drawer.Draw(wholeScreenBackgroundRect);

			GradientRectangleEntity headlineRect = new GradientRectangleEntity()
			{
				Left = 0,
				Top = 0,
				Width = RemotePLC.DisplayWidth,
				Height = 38,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(headlineRect);

			Rectangle abbrRect;
			abbrRect = new Rectangle(12, 4, 101, 30);
			textNum = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayGroupID;
			string text = "";
			int colorIdx = 0;
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			Rectangle textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			// Labels keep the centred Y but use fixed X positions, here 10 for the group ID label.
			textRect.X = 10;
			SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 104);
			this.Drawer.Draw(textEntity);

			headlineRect = new GradientRectangleEntity()
			{
				Left = 80,
				Top = 4,
				Width = 36,
				Height = 30,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
				ButtonState = DrawingUtils.en_ButtonState.Pressed
			};
			this.Drawer.Draw(headlineRect);
			abbrRect = new Rectangle(120, 4, 130, 30);
			wholeScreenBackgroundRect = new FlatRectangleEntity()
			{
				Left = abbrRect.Left,
				Top = abbrRect.Top,
				Height = abbrRect.Height,
				Width = abbrRect.Width,
				FlatColorIndex = 0
			};
			this.Drawer.Draw(wholeScreenBackgroundRect);
			textNum = m_AlarmsDluStruct.tADS.iSSAlarmSecActiveAlarms;
			text = "";
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 0);
			this.Drawer.Draw(textEntity);
			
			abbrRect = new Rectangle(254, 4, 62, 30);
			headlineRect = new GradientRectangleEntity()
			{
				Left = abbrRect.Left,
				Top = abbrRect.Top,
				Width = abbrRect.Width,
				Height = abbrRect.Height,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(headlineRect);
			textNum = m_AlarmsDluStruct.tADS.iSSEsc;
			text = "";
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
            textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 0, 99);
			this.Drawer.Draw(textEntity);
			
			abbrRect = new Rectangle(0, 38, 320, 30);
			headlineRect = new GradientRectangleEntity()
			{
				Left = abbrRect.Left,
				Top = abbrRect.Top,
				Width = abbrRect.Width,
				Height = abbrRect.Height,
				GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
				ButtonState = DrawingUtils.en_ButtonState.Unpressed
			};
			this.Drawer.Draw(headlineRect);			
			textNum = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayID;
			text = "";
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			// Header columns start at X 12, 39, 104 and 267. The alarm name header is centred over
			// 130 to 280.
			textRect.X = 12;
			textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			textNum = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayTimeOn;
			text = "";
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textRect.X = 39;
			textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			textNum = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAck;
			text = "";
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textRect.X = 104;
			textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			textNum = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayDetails;
			text = "";
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textRect.X = 267;
			textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
			textNum = m_AlarmsDluStruct.tADS.iSSAlarmSecDisplayAlarmName;
			abbrRect = new Rectangle(130, 38, 151, 30);
			text = "";
			Utils.ReadStorageStringParamsFromPlc(textNum, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx, 6, 103);
			this.Drawer.Draw(textEntity);
		}

		/// <summary>
		/// Draws one 35-pixel alarm row at recordStart and advances it by 35. The boxes use the
		/// record's own colours: byColorBack becomes the gradient pivot colour, and both colour
		/// bytes are passed to the text. The caller BCD-decodes byTimeOn first.
		/// </summary>
		private void drawSingleAlarmRecord(ref int recordStart, Utils.AlarmRecord groupRecord)
		{
			int height;
			int boxHeight;
			Rectangle boxRect;
			byte[] dtArr=new byte[4];
			int colorIdx = 0;

			height = 35;
			boxHeight = 24;
			{
				GradientRectangleEntity outlineRect = new GradientRectangleEntity()
				{
					Left = 0,
					Top = recordStart,
					Width = RemotePLC.DisplayWidth,
					Height = height + 1,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(outlineRect);
			}

			boxRect = new Rectangle(5, 5 + recordStart, 36, boxHeight + 1);
			GradientRectangleEntity rectEntity = new GradientRectangleEntity()
			{
				Left = boxRect.Left,
				Top = boxRect.Top,
				Width = boxRect.Width,
				Height = boxRect.Height,
				ButtonState = DrawingUtils.en_ButtonState.Pressed,
				GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
			};
			this.Drawer.Draw(rectEntity);
			// IDs are padded to three digits, so 42 becomes 042.
			string text = groupRecord.iID.ToString().PadLeft(3, '0');
			Rectangle textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			SimpleTextEntity textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, groupRecord.byColorFore, groupRecord.byColorBack);
			this.Drawer.Draw(textEntity);

			boxRect = new Rectangle(43, 5 + recordStart, 60, boxHeight + 1);
			rectEntity = new GradientRectangleEntity()
			{
				Left = boxRect.Left,
				Top = boxRect.Top,
				Width = boxRect.Width,
				Height = boxRect.Height,
				ButtonState = DrawingUtils.en_ButtonState.Pressed,
				GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
			};
			this.Drawer.Draw(rectEntity);
			Array.Copy(groupRecord.byTimeOn,0,dtArr,0,dtArr.Length);
			// Only the first four bytes of byTimeOn are used, shown as HH:MM:SS. Example: bytes
			// 30, 15, 10 give 10:15:30.
			text = convertTimeByteArrayToString(dtArr, en_TimeFormat.HH_MM_SS);
			textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);

			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, groupRecord.byColorFore, groupRecord.byColorBack);
			this.Drawer.Draw(textEntity);

			rectEntity = new GradientRectangleEntity()
			{
				Left = 105,
				Top = 5 + recordStart,
				Width = 23,
				Height = boxHeight + 1,
				ButtonState = DrawingUtils.en_ButtonState.Pressed,
				GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
			};
			this.Drawer.Draw(rectEntity);
			int ackStatus=0;
			// byAckStatus 1 shows the yes string and 2 the no string; anything else leaves the box
			// empty.
			switch( groupRecord.byAckStatus)
			{
				case 1:
					ackStatus = m_AlarmsDluStruct.tADS.iAckYesStrID;
					break;
				case 2:
					ackStatus = m_AlarmsDluStruct.tADS.iAckNoStrID;
					break;
				default:
					ackStatus=-1;
					break;
			}
			if( ackStatus!= -1)
			{
				boxRect = new Rectangle(106, 5 + recordStart, 22, boxHeight + 1);
				text = "";
				Utils.ReadStorageStringParamsFromPlc(ackStatus, out text, out colorIdx, Plc);
				textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);

				textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, groupRecord.byColorFore, groupRecord.byColorBack);
				this.Drawer.Draw(textEntity);
			}
			boxRect = new Rectangle(130, 5 + recordStart, 149, boxHeight + 1);
			rectEntity = new GradientRectangleEntity()
			{
				Left = boxRect.Left,
				Top = boxRect.Top,
				Width = boxRect.Width,
				Height = boxRect.Height,
				ButtonState = DrawingUtils.en_ButtonState.Pressed,
				GradientPivotColors = (DrawingUtils.en_GradientPivotColors)groupRecord.byColorBack
			};
			this.Drawer.Draw(rectEntity);
			text="";
			Utils.ReadStorageStringParamsFromPlc(groupRecord.iStrID, out text, out colorIdx, Plc);
			textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx);
			// The alarm name is left-aligned 5 pixels inside its box.
			textRect.X = boxRect.Left+5;
			textEntity = new SimpleTextEntity(textRect.X, textRect.Y, text, m_FontDrawer, colorIdx, groupRecord.byColorFore, groupRecord.byColorBack);
			this.Drawer.Draw(textEntity);

			//Priority
			int imageGuid = 1517961004;
			// Entry 0 of byPriority chooses between the two stored icons.
			ByteBits priority = new ByteBits(groupRecord.byPriority);
			if (priority[0] != 0)
				imageGuid = -314660852;

			Bitmap priorityIcon = m_ImageDrawer.GetImage(imageGuid);
			if (priorityIcon != null)
			{
				ImageEntity entity = new ImageEntity()
				{
					Left = 282,
					Top = recordStart + 5,
					ImageBitmap = priorityIcon,
					ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
					Height = priorityIcon.Height,
					Width = priorityIcon.Width
				};
				this.Drawer.Draw(entity);
			}

			recordStart = recordStart + height;
		}

		/// <summary>
		/// Draws the alarm details screen: a title bar with priority and Esc, then label rows 29
		/// pixels apart starting at Y 40. Group is at 40, ID at 69, and date and time at 98. Count
		/// is at 127, beside an info box reaching to 197, and active is at 156.
		/// </summary>
		private void drawAlarmDetailsDisplayElement(Utils.AlarmDetails dataToDisplay)
		{
			int height;
			byte[] dt1=new byte[4];
			byte[] dt2=new byte[4];

			{
				GradientRectangleEntity headlineRect = new GradientRectangleEntity()
				{
					Left = 0,
					Top = 0,
					Width = RemotePLC.DisplayWidth,
					Height = 38,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
				};
				this.Drawer.Draw(headlineRect);
			}
			{

				GradientRectangleEntity headlineRect = new GradientRectangleEntity()
				{
					Left = 59,
					Top = 4,
					Width = 44,
					Height = 30,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinButton
				};
				this.Drawer.Draw(headlineRect);
				Rectangle abbrRect;
				int guidLive = 0;
				string text = "";
				// Priority 0 to 3 selects the low, medium, high or critical string; any other byte
				// leaves the box blank.
				switch((en_Priority)dataToDisplay.byPriority)
				{
					case en_Priority.Low:
						guidLive = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
						break;
					case en_Priority.Medium:
						guidLive = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
						break;
					case en_Priority.High:
						guidLive = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
						break;
					case en_Priority.Emergency:
						guidLive = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
						break;
					default:
						guidLive = -1;
						break;
				}
				if (guidLive != -1)
				{
				    int byColorFore;
					abbrRect = new Rectangle(59, 4, 44, 30);
					text="";
				    Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore, Plc);
				    Rectangle textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore);
				    SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, byColorFore, 6, 104);
				    this.Drawer.Draw(textEntity);
				}
				abbrRect = new Rectangle(5, 0, 60, 33);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority;
				text = "";
				int byColorFore2;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore2, Plc);
				Rectangle textRect1 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore2);
				SimpleTextEntity textEntity1 = new SimpleTextEntity(textRect1.Left, textRect1.Top, text, m_FontDrawer, byColorFore2, 6, 104);
				this.Drawer.Draw(textEntity1);

				abbrRect = new Rectangle(105, 4, 145, 30);
				FlatRectangleEntity wholeScreenBackgroundRect = new FlatRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					FlatColorIndex = 0
				};
				this.Drawer.Draw(wholeScreenBackgroundRect);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayAlarm;
				text = "";
				int byColorFore3;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore3, Plc);
				Rectangle textRect2 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore3);
				SimpleTextEntity textEntity2 = new SimpleTextEntity(textRect2.Left, textRect2.Top, text, m_FontDrawer, byColorFore3, 6, 0);
				this.Drawer.Draw(textEntity2);


				abbrRect = new Rectangle(254, 4, 62, 30);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed
				};
				this.Drawer.Draw(headlineRect);
				guidLive = m_AlarmsDluStruct.tADS.iSSEsc;
				text = "";
				int byColorFore4;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore4, Plc);
				Rectangle textRect3 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore4);
				SimpleTextEntity textEntity3 = new SimpleTextEntity(textRect3.Left, textRect3.Top, text, m_FontDrawer, byColorFore4, 0, 99);
				this.Drawer.Draw(textEntity3);
				int top = 40;
				height = 24;
				headlineRect = new GradientRectangleEntity()
				{
					Left = 60,
					Top = top,
					Width = 41,
					Height = height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
					ButtonState = DrawingUtils.en_ButtonState.Pressed
				};
				this.Drawer.Draw(headlineRect);
				abbrRect = new Rectangle(0, top, 61, height + 1);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup;
				text = "";
				int byColorFore5;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore5, Plc);
				Rectangle textRect4 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore5);
				SimpleTextEntity textEntity4 = new SimpleTextEntity(textRect4.Left, textRect4.Top, text, m_FontDrawer, byColorFore5, 6, 104);
				this.Drawer.Draw(textEntity4);
				abbrRect = new Rectangle(60, top, 41, height + 1);
				// Group IDs are padded to two digits here, and alarm IDs further down to three.
				text = dataToDisplay.byGroupID.ToString().PadLeft(2, '0');
				int colorIdx5 = 1;
				Rectangle TextRect6 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx5);
				SimpleTextEntity textEntity6 = new SimpleTextEntity(TextRect6.Left, TextRect6.Top, text, m_FontDrawer, colorIdx5, 6, 103);
				this.Drawer.Draw(textEntity6);
				abbrRect = new Rectangle(105, top, 206, height + 1);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
					ButtonState = DrawingUtils.en_ButtonState.Pressed
				};
				this.Drawer.Draw(headlineRect);
				text="";
				Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGroupStrID, out text, out byColorFore3, Plc);
				Rectangle textRect7 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore3);
				textRect7.X = 111;
				SimpleTextEntity textEntity7 = new SimpleTextEntity(textRect7.Left, textRect7.Top, text, m_FontDrawer, byColorFore3, 6, 103);
				this.Drawer.Draw(textEntity7);
				top += height + 5;
				abbrRect = new Rectangle(60, top, 41, height + 1);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
					ButtonState = DrawingUtils.en_ButtonState.Pressed
				};
				this.Drawer.Draw(headlineRect);
				text = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0');
				int colorIdx7 = 1;
				Rectangle TextRect8 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx7);
				SimpleTextEntity textEntity8 = new SimpleTextEntity(TextRect8.Left, TextRect8.Top, text, m_FontDrawer, colorIdx7, 6, 103);
				this.Drawer.Draw(textEntity8);
				abbrRect = new Rectangle(0, top, 61, height + 1);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID;
				text = "";
				int byColorFore6;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore6, Plc);
				Rectangle textRect9 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore6);
				SimpleTextEntity textEntity9 = new SimpleTextEntity(textRect9.Left, textRect9.Top, text, m_FontDrawer, byColorFore6, 6, 104);
				this.Drawer.Draw(textEntity9);

				headlineRect = new GradientRectangleEntity()
				{
					Left = 105,
					Top = top,
					Width = 206,
					Height = height + 1,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				abbrRect = new Rectangle(100, top, 211, height + 1);
				text="";
				Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmStrID, out text, out byColorFore3, Plc);
				Rectangle TextRect10 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore3);
				TextRect10.X = 111;
				SimpleTextEntity textEntity10 = new SimpleTextEntity(TextRect10.Left, TextRect10.Top, text, m_FontDrawer, byColorFore3, 6, 103);
				this.Drawer.Draw(textEntity10);
				top += height + 5;
				abbrRect = new Rectangle(0, top, 61, height + 1);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayDate;
				text = "";
				int byColorFore7;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore7, Plc);
				Rectangle TextRect11 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore7);
				SimpleTextEntity textEntity11 = new SimpleTextEntity(TextRect11.Left, TextRect11.Top, text, m_FontDrawer, byColorFore7, 6, 104);
				this.Drawer.Draw(textEntity11);

				abbrRect = new Rectangle(60, top, 251, height + 1);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
					ButtonState = DrawingUtils.en_ButtonState.Pressed
				};
				this.Drawer.Draw(headlineRect);
				// byDateTime holds the time in bytes 0 to 3 and the date in bytes 4 to 7. The text
				// is the date in the configured tAGP.byDateFormat, two spaces, then HH:MM.
				// Example: time bytes 0, 5, 9 give 09:05.
				Array.Copy(dataToDisplay.byDateTime, 0, dt1, 0, dt1.Length);
				Array.Copy(dataToDisplay.byDateTime, 4, dt2, 0, dt2.Length);
				text = convertDateByteArrayToString(dt2, (en_DateFormat)m_AlarmsDluStruct.tAGP.byDateFormat)
								+ "  " + convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
				int colorIdx12 = 1;
				Rectangle TextRect12 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx12);
				SimpleTextEntity textEntity12 = new SimpleTextEntity(TextRect12.Left, TextRect12.Top, text, m_FontDrawer, colorIdx12, 6, 103);
				this.Drawer.Draw(textEntity12);
				top += height + 5;
				abbrRect = new Rectangle(0, top, 61, height + 1);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayCount;
				text = "";
				int byColorFore8;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore8, Plc);
				Rectangle textRect13 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore8);
				SimpleTextEntity textEntity13 = new SimpleTextEntity(textRect13.Left, textRect13.Top, text, m_FontDrawer, byColorFore8, 6, 104);
				this.Drawer.Draw(textEntity13);
				abbrRect = new Rectangle(60, top, 41, height + 1);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
					ButtonState = DrawingUtils.en_ButtonState.Pressed
				};
				this.Drawer.Draw(headlineRect);
				text = dataToDisplay.iCount.ToString();
				int colorIdx14 = 1;
				Rectangle TextRect14 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx14);
				SimpleTextEntity textEntity14 = new SimpleTextEntity(TextRect14.Left, TextRect14.Top, text, m_FontDrawer, colorIdx14, 6, 103);
				this.Drawer.Draw(textEntity14);
				abbrRect = new Rectangle(104, top, 207, 71);

				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
					ButtonState = DrawingUtils.en_ButtonState.Pressed
				};
				this.Drawer.Draw(headlineRect);
				// Info text is drawn top-left inside the box shrunk by 4 on each side, and only
				// when its string id is not negative.
				if (dataToDisplay.iInfoStrID > -1)
				{
					abbrRect = new Rectangle(abbrRect.Left + 4, abbrRect.Top + 4, abbrRect.Width - 8, abbrRect.Height - 8);
					text = "";
					Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iInfoStrID, out text, out byColorFore7, Plc);
					Rectangle TextRect15 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.LeftUp, text, byColorFore7);
					SimpleTextEntity textEntity15 = new SimpleTextEntity(TextRect15.Left, TextRect15.Top, text, m_FontDrawer, byColorFore7, 6, 103);
					this.Drawer.Draw(textEntity15);
				}

				ByteBits specialDetails = new ByteBits(dataToDisplay.byBitmap);
				// Entry 0 of byBitmap adds an icon in the info box's top right corner, 33 pixels
				// in from its right edge.
				if (specialDetails[0] != 0)
				{
					Bitmap tipImage = m_ImageDrawer.GetImage(1517961004);
					if (tipImage != null)
					{
						ImageEntity entity = new ImageEntity()
						{
							Left = abbrRect.Right - 33,
							Top = abbrRect.Top,
							Width = tipImage.Width,
							Height = tipImage.Height,
							ImageBitmap = tipImage,
							ImageType = ImageEntity.en_ImageType.TrueImageBitmap
						};
						this.Drawer.Draw(entity);
					}
				}

				top += height + 5;
				abbrRect = new Rectangle(0, top, 61, height + 1);
				guidLive = m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayActive;
				text = "";
				int byColorFore11;
				Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out byColorFore11, Plc);
				Rectangle textRect16 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, byColorFore11);
				SimpleTextEntity textEntity16 = new SimpleTextEntity(textRect16.Left, textRect16.Top, text, m_FontDrawer, byColorFore11, 6, 104);
				this.Drawer.Draw(textEntity16);
				headlineRect = new GradientRectangleEntity()
				{
					Left = 60,
					Top = top,
					Width = 41,
					Height = height + 1,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame,
					ButtonState = DrawingUtils.en_ButtonState.Pressed
				};
				this.Drawer.Draw(headlineRect);
				{
					byte activeByte;
					activeByte = dataToDisplay.byActive;
					// Active reuses the ack yes/no strings: 0 shows no, and any other value shows
					// yes.
					if (activeByte == 0)
					{
						guidLive = m_AlarmsDluStruct.tADS.iAckNoStrID;
					}
					else
					{
						guidLive = m_AlarmsDluStruct.tADS.iAckYesStrID;
					}
					abbrRect = new Rectangle(60, top, 41, height + 1);
					text = "";
					int colorIdx17;
					Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx17, Plc);
					Rectangle TextRect17 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx17);
					SimpleTextEntity textEntity17 = new SimpleTextEntity(TextRect17.Left, TextRect17.Top, text, m_FontDrawer, colorIdx17, 6, 103);
					this.Drawer.Draw(textEntity17);
				}
			}
			return;
		}

		/// <summary>
		/// Draws the history screen for one alarm: a title bar with priority, title and Esc, a
		/// group row framed from 40 to 72, and an ID row framed from 73. A frame from 108 to 208
		/// then holds the rise, fall, ack and reset rows at Y 112, 136, 159 and 182. Dates here
		/// always use DD_MM_YY. The fall, ack and reset rows also show the time since rise.
		/// </summary>
		private void drawAlarmHistoryDisplay(Utils.AlarmHistoryRecord dataToDisplay)
		{

			int height;
			int top;
			byte[] dt1 = new byte[4];
			byte[] dt2 = new byte[4];
			{
				GradientRectangleEntity headlineRect = new GradientRectangleEntity()
				{
					Left = 0,
					Top = 0,
					Width = RemotePLC.DisplayWidth,
					Height = 38,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);
			}
			{

				GradientRectangleEntity headlineRect = new GradientRectangleEntity()
				{
					Left = 55,
					Top = 4,
					Width = 46,
					Height = 30,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);
				Rectangle abbrRect;
				int guidLive = 0;
				switch((en_Priority)dataToDisplay.byPriority)
				{
				case en_Priority.Low:
					guidLive = m_AlarmsDluStruct.tADS.iPriorityLowStrID;
					break;
				case en_Priority.Medium:
					guidLive = m_AlarmsDluStruct.tADS.iPriorityMedStrID;
					break;
				case en_Priority.High:
					guidLive = m_AlarmsDluStruct.tADS.iPriorityHiStrID;
					break;
				case en_Priority.Emergency:
					guidLive = m_AlarmsDluStruct.tADS.iPriorityCriStrID;
					break;
				default:
					guidLive = -1;
					break;
				}
				string text;
				int colorIdx2;
				if (guidLive != -1)
				{
					abbrRect = new Rectangle(55, 4, 41, 30);
					text="";
				    Utils.ReadStorageStringParamsFromPlc(guidLive, out text, out colorIdx2, Plc);
				    Rectangle textRect = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx2);
				    SimpleTextEntity textEntity = new SimpleTextEntity(textRect.Left, textRect.Top, text, m_FontDrawer, colorIdx2, 6, 103);
				    this.Drawer.Draw(textEntity);
				}
				abbrRect = new Rectangle(5, 0, 51, 38);
				text="";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayPriority, out text, out colorIdx2, Plc);
				Rectangle textRect1 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx2);
				SimpleTextEntity textEntity1 = new SimpleTextEntity(textRect1.Left, textRect1.Top, text, m_FontDrawer, colorIdx2, 6, 103);
				this.Drawer.Draw(textEntity1);

				abbrRect = new Rectangle(105, 4, 145, 30);
				FlatRectangleEntity wholeScreenBackgroundRect = new FlatRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					FlatColorIndex = 0
				};
				this.Drawer.Draw(wholeScreenBackgroundRect);

				text="";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTitleStrID, out text, out colorIdx2, Plc);
				Rectangle textRect2 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx2);
				SimpleTextEntity textEntity2 = new SimpleTextEntity(textRect2.Left, textRect2.Top, text, m_FontDrawer, colorIdx2, 6, 0);
				this.Drawer.Draw(textEntity2);

				abbrRect = new Rectangle(254, 4, 62, 30);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.Yellow
				};
				this.Drawer.Draw(headlineRect);

				text="";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSEsc, out text, out colorIdx2, Plc);
				Rectangle textRect3 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx2);
				SimpleTextEntity textEntity3 = new SimpleTextEntity(textRect3.Left, textRect3.Top, text, m_FontDrawer, colorIdx2, 0, 99);
				this.Drawer.Draw(textEntity3);
				height = 23;
				top = 40;
				headlineRect = new GradientRectangleEntity()
				{
					Left = 0,
					Top = top,
					Width = RemotePLC.DisplayWidth,
					Height = 72 - top + 1,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				abbrRect = new Rectangle(2, top + 4, 47, height + 1);
				text="";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayGroup, out text, out colorIdx2, Plc);
				Rectangle textRect4 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx2);
				SimpleTextEntity textEntity4 = new SimpleTextEntity(textRect4.Left, textRect4.Top, text, m_FontDrawer, colorIdx2, 6, 103);
				this.Drawer.Draw(textEntity4);
				abbrRect = new Rectangle(50, abbrRect.Top, 33, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);
				text = dataToDisplay.byGroupID.ToString().PadLeft(2, '0'); 
				int colorIdx4 = 1;
				Rectangle TextRect5 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx4);
				SimpleTextEntity textEntity5 = new SimpleTextEntity(TextRect5.Left, TextRect5.Top, text, m_FontDrawer, colorIdx4, 6, 103);
				this.Drawer.Draw(textEntity5);
				abbrRect = new Rectangle(88, abbrRect.Top, 227, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);
				Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iGrpNameStrID, out text, out colorIdx4, Plc);
				Rectangle textRect5 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx4);
				SimpleTextEntity textEntity6 = new SimpleTextEntity(textRect5.Left, textRect5.Top, text, m_FontDrawer, colorIdx4, 6, 103);
				this.Drawer.Draw(textEntity6);
				// Rows chain from the last box: the group label box at 44 with height 24 ends at
				// 68, so the ID row starts at 73.
				top = abbrRect.Bottom + 5;
				headlineRect = new GradientRectangleEntity()
				{
					Left = 0,
					Top = top,
					Width = RemotePLC.DisplayWidth,
					Height = height + 8 + 1,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				abbrRect = new Rectangle(2, top + 4, 47, height + 1);
				text="";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iSSAlarmThirdDisplayID, out text, out colorIdx4, Plc);
				Rectangle textRect6 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx4);

				textRect6.X = 5;
				SimpleTextEntity textEntity7 = new SimpleTextEntity(textRect6.Left, textRect6.Top, text, m_FontDrawer, colorIdx4, 6, 103);
				this.Drawer.Draw(textEntity7);
				abbrRect = new Rectangle(50, abbrRect.Top, 33, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);
				text = dataToDisplay.iAlarmID.ToString().PadLeft(3, '0'); 
				int colorIdx5 = 1;
				Rectangle TextRect6 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx5);
				SimpleTextEntity textEntity8 = new SimpleTextEntity(TextRect6.Left, TextRect6.Top, text, m_FontDrawer, colorIdx5, 6, 103);
				this.Drawer.Draw(textEntity8);

				abbrRect = new Rectangle(88, abbrRect.Top, 227, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				text="";
				Utils.ReadStorageStringParamsFromPlc(dataToDisplay.iAlarmNameStrID, out text, out colorIdx5, Plc);
				Rectangle textRect8 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx5);
				SimpleTextEntity textEntity10 = new SimpleTextEntity(textRect8.Left, textRect8.Top, text, m_FontDrawer, colorIdx5, 6, 103);
				this.Drawer.Draw(textEntity10);

				// Example: the ID label box at 77 ends at 101, so the large frame starts at 108.
				top = abbrRect.Bottom + 7;

				headlineRect = new GradientRectangleEntity()
				{
					Left = 0,
					Top = top,
					Width = RemotePLC.DisplayWidth,
					Height = 208 - top + 1,
					ButtonState = DrawingUtils.en_ButtonState.Unpressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				abbrRect = new Rectangle(0, top + 4, 85, height + 1);
				text="";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTrgRiseStrID, out text, out colorIdx5, Plc);
				Rectangle textRect9 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx5);
				textRect9.X = 4;
				SimpleTextEntity textEntity11 = new SimpleTextEntity(textRect9.Left, textRect9.Top, text, m_FontDrawer, colorIdx5, 6, 103);
				this.Drawer.Draw(textEntity11);
				abbrRect = new Rectangle(88, abbrRect.Y, 119, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);


				Array.Copy(dataToDisplay.byDateTimeON, 0, dt1, 0, dt1.Length);
				Array.Copy(dataToDisplay.byDateTimeON, 4, dt2, 0, dt2.Length);
				// The rise stamp is split like the others: bytes 0 to 3 go to the time and bytes 4
				// to 7 to the date.
				text = convertDateByteArrayToString(dt2, en_DateFormat.DD_MM_YY) + "  " + 
									convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
				int colorIdx11 = colorIdx5;
				Rectangle TextRect12 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx11);
				SimpleTextEntity textEntity13 = new SimpleTextEntity(TextRect12.Left, TextRect12.Top, text, m_FontDrawer, colorIdx11, 6, 103);
				this.Drawer.Draw(textEntity13);

				abbrRect = new Rectangle(208, abbrRect.Y, 107, abbrRect.Height);
				// The duration column header sits in the rise row at X 208, without a frame of its
				// own.
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispDurationStrID, out text, out colorIdx5, Plc);
				Rectangle TextRect13 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx5);
				SimpleTextEntity textEntity14 = new SimpleTextEntity(TextRect13.Left, TextRect13.Top, text, m_FontDrawer, colorIdx5, 6, 103);
				this.Drawer.Draw(textEntity14);

				top += height + 3;

				abbrRect = new Rectangle(0, top + 2, 85, height + 1);
				text = "";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispTrgFallStrID, out text, out colorIdx5, Plc);
				Rectangle TextRect14 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx5);
				TextRect14.X = 4;
				SimpleTextEntity textEntity15 = new SimpleTextEntity(TextRect14.Left, TextRect14.Top, text, m_FontDrawer, colorIdx5, 6, 103);
				this.Drawer.Draw(textEntity15);

				abbrRect = new Rectangle(88, abbrRect.Y, 119, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				Array.Copy(dataToDisplay.byDateTimeOFF, 0, dt1, 0, dt1.Length);
				Array.Copy(dataToDisplay.byDateTimeOFF, 4, dt2, 0, dt2.Length);
				text = convertDateByteArrayToString(dt2, en_DateFormat.DD_MM_YY) + "  " + 
									convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
				int colorIdx1 = colorIdx5;
				Rectangle TextRect9 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
				SimpleTextEntity textEntity9 = new SimpleTextEntity(TextRect9.Left, TextRect9.Top, text, m_FontDrawer, colorIdx1, 6, 103);
				this.Drawer.Draw(textEntity9);

				abbrRect = new Rectangle(208, abbrRect.Y, 107, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				// The 8 bytes of the OFF stamp are read as one Int64. All zero means no fall time,
				// so no duration is drawn.
				if (BitConverter.ToInt64(dataToDisplay.byDateTimeOFF, 0) != 0)
				{
					// Example: ON at 10:15:30 and OFF at 12:20:10 on the same day give 02:04:40,
					// drawn with seconds.
					byte[] diff = calcTimeDiff(dataToDisplay.byDateTimeOFF, dataToDisplay.byDateTimeON);
					Array.Copy(diff, 0, dt1, 0, dt1.Length);
					Array.Copy(diff, 4, dt2, 0, dt2.Length);
					text = convertDateByteArrayToString(dt2, en_DateFormat.DD_MM_YY) + "  " +
													convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
					// Under a day, that is when the day and month differences are both zero, the
					// duration is drawn as a time with seconds.
					if( diff[4] == 0 && diff[5]==0)
					{
						Array.Copy(diff,0,dt1,0,dt1.Length);
						text = convertTimeByteArrayToString(dt1,en_TimeFormat.HH_MM_SS);
					}
					Rectangle TextRect11 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
					SimpleTextEntity textEntity12 = new SimpleTextEntity(TextRect11.Left, TextRect11.Top, text, m_FontDrawer, colorIdx1, 6, 103);
					this.Drawer.Draw(textEntity12);

				}
				// Rows below the fall row are 23 pixels apart.
				top += height;


				abbrRect = new Rectangle(0, top + 2, 85, height + 1);
				text = "";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispAckTimeStrID, out text, out colorIdx1, Plc);
				Rectangle TextRect15 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
				TextRect15.X = 4;
				SimpleTextEntity textEntity16 = new SimpleTextEntity(TextRect15.Left, TextRect15.Top, text, m_FontDrawer, colorIdx1, 6, 103);
				this.Drawer.Draw(textEntity16);

				abbrRect = new Rectangle(88, abbrRect.Y, 119, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				Array.Copy(dataToDisplay.byDateTimeACK, 0, dt1, 0, dt1.Length);
				Array.Copy(dataToDisplay.byDateTimeACK, 4, dt2, 0, dt2.Length);
				text = convertDateByteArrayToString(dt2, en_DateFormat.DD_MM_YY) + "  " + 
									convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
				Rectangle TextRect16 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
				SimpleTextEntity textEntity17 = new SimpleTextEntity(TextRect16.Left, TextRect16.Top, text, m_FontDrawer, colorIdx1, 6, 103);
				this.Drawer.Draw(textEntity17);

				abbrRect = new Rectangle(208, abbrRect.Y, 107, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				if (BitConverter.ToInt64(dataToDisplay.byDateTimeACK, 0) != 0)
				{
					byte[] diff = calcTimeDiff(dataToDisplay.byDateTimeACK, dataToDisplay.byDateTimeON);
					Array.Copy(diff, 0, dt1, 0, dt1.Length);
					Array.Copy(diff, 4, dt2, 0, dt2.Length);
					text = convertDateByteArrayToString(dt2, en_DateFormat.DD_MM_YY) + "  " +
													convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
					if( diff[4] == 0 && diff[5]==0 )
					{
						Array.Copy(diff,0,dt1,0,dt1.Length);
						text = convertTimeByteArrayToString(dt1,en_TimeFormat.HH_MM_SS);
					}
					Rectangle TextRect18 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
					SimpleTextEntity textEntity18 = new SimpleTextEntity(TextRect18.Left, TextRect18.Top, text, m_FontDrawer, colorIdx1, 6, 103);
					this.Drawer.Draw(textEntity18);

				}

				top += height;


				abbrRect = new Rectangle(0, top + 2, 85, height + 1);
				text = "";
				Utils.ReadStorageStringParamsFromPlc(m_AlarmsDluStruct.tADS.iHistDispRstTimeStrID, out text, out colorIdx1, Plc);
				Rectangle TextRect17 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
				TextRect17.X = 4;
				SimpleTextEntity textEntity19 = new SimpleTextEntity(TextRect17.Left, TextRect17.Top, text, m_FontDrawer, colorIdx1, 6, 103);
				this.Drawer.Draw(textEntity19);

				abbrRect = new Rectangle(88, abbrRect.Y, 119, abbrRect.Height);
				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);

				Array.Copy(dataToDisplay.byDateTimeRST, 0, dt1, 0, dt1.Length);
				Array.Copy(dataToDisplay.byDateTimeRST, 4, dt2, 0, dt2.Length);
				text = convertDateByteArrayToString(dt2, en_DateFormat.DD_MM_YY) + "  " +
									 convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
				Rectangle TextRect19 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
				SimpleTextEntity textEntity20 = new SimpleTextEntity(TextRect19.Left, TextRect19.Top, text, m_FontDrawer, colorIdx1, 6, 103);
				this.Drawer.Draw(textEntity20);

				abbrRect = new Rectangle(208, abbrRect.Y, 107, abbrRect.Height);

				headlineRect = new GradientRectangleEntity()
				{
					Left = abbrRect.Left,
					Top = abbrRect.Top,
					Width = abbrRect.Width,
					Height = abbrRect.Height,
					ButtonState = DrawingUtils.en_ButtonState.Pressed,
					GradientPivotColors = DrawingUtils.en_GradientPivotColors.SkinFrame
				};
				this.Drawer.Draw(headlineRect);
				if (BitConverter.ToInt64(dataToDisplay.byDateTimeRST, 0) != 0)
				{
					byte[] diff = calcTimeDiff(dataToDisplay.byDateTimeRST, dataToDisplay.byDateTimeON);
					Array.Copy(diff, 0, dt1, 0, dt1.Length);
					Array.Copy(diff, 4, dt2, 0, dt2.Length);
					text = convertDateByteArrayToString(dt2, en_DateFormat.DD_MM_YY) + "  " +
													convertTimeByteArrayToString(dt1, en_TimeFormat.HH_MM);
					if( diff[4] == 0 && diff[5]==0 )
					{
						Array.Copy(diff,0,dt1,0,dt1.Length);
						text = convertTimeByteArrayToString(dt1,en_TimeFormat.HH_MM_SS);
					}
					Rectangle TextRect20 = m_FontDrawer.CalculateTextPosition(abbrRect, FontDrawer.en_TextAlignment.MiddleCenter, text, colorIdx1);
					SimpleTextEntity textEntity21 = new SimpleTextEntity(TextRect20.Left, TextRect20.Top, text, m_FontDrawer, colorIdx1, 6, 103);
					this.Drawer.Draw(textEntity21);

				}
			}
			return;
		}

		/// <summary>
		/// Returns endTime minus startTime in the same 8-byte layout, with weekday and byte 7 left
		/// at 0. An end earlier than the start returns all zeros. Borrows are written into endTime
		/// itself, so the caller's array changes.
		/// </summary>
		private byte[] calcTimeDiff(byte[] endTime, byte[] startTime)
		{
			byte[] result = new byte[8];

			// date & time format : Sec - Min - Hour - DayOfWeek - Day - Month - year
			//						0   - 1   - 2	 -		3		  - 4   - 5     - 6

			if (endTime[6] < startTime[6])
				return result;

			// Fields are compared from year down to seconds, and equal fields fall through to the
			// next smaller one. The weekday byte 3 is never compared.
			if (endTime[6] == startTime[6])
			{
				if (endTime[5] < startTime[5])
					return result;

				if (endTime[5] == startTime[5])
				{
					if (endTime[4] < startTime[4])
						return result;

					if (endTime[4] == startTime[4])
					{
						if (endTime[2] < startTime[2])
							return result;

						if (endTime[2] == startTime[2])
						{
							if (endTime[1] < startTime[1])
								return result;

							if (endTime[1] == startTime[1])
								if (endTime[0] < startTime[0])
									return result;
						}
					}
				}
			}

			//  DIFF CALC

			int daysInMonth = getDaysInMonth(startTime[5], startTime[6]);

			// seconds
			if (startTime[0] > endTime[0])
			{
				// Seconds borrow a minute. Example: an end of 10 and a start of 30 become 70 - 30
				// = 40, and the end minute drops by one.
				endTime[0] += 60;
				endTime[1]--;
			}

			result[0] = (byte)(endTime[0] - startTime[0]);

			// minutes
			if (startTime[1] > endTime[1])
			{
				endTime[1] += 60;
				endTime[2]--;
			}

			result[1] = (byte)(endTime[1] - startTime[1]);

			// hours
			if (startTime[2] > endTime[2])
			{
				endTime[2] += 24;
				endTime[4]--;
			}

			result[2] = (byte)(endTime[2] - startTime[2]);

			// day
			if (startTime[4] > endTime[4])
			{
				// Days borrow a month using the length of the start month from getDaysInMonth.
				endTime[4] += (byte)daysInMonth;
				endTime[5]--;
			}

			result[4] = (byte)(endTime[4] - startTime[4]);

			// month
			if (startTime[5] > endTime[5])
			{
				// Months borrow a year as 12 months; the year byte is then the plain difference.
				endTime[5] += 12;
				endTime[6]--;
			}

			result[5] = (byte)(endTime[5] - startTime[5]);

			result[6] = (byte)(endTime[6] - startTime[6]);

			return result;

		}

		/// <summary>
		/// Returns 30 for months 4, 6, 9 and 11. February gets 29 or 28 by the 4/100/400 rule, so
		/// 2000 gives 29 and 1900 gives 28. Any other value returns 31, including numbers outside 1
		/// to 12.
		/// </summary>
		private int getDaysInMonth(int month, int year)
		{
			switch (month)
			{
				case 4:  // Apr, Jun, Sept, Nov  (30 Days)
				case 6:
				case 9:
				case 11:
					return 30;

				case 2:  // Feb (28/29 Days)

					if ((year % 4 == 0 && year % 100 != 0 || year % 400 == 0))  // leap year
						return 29;

					return 28;
				default:
					return 31;  // other months
			}
		}

		/// <summary>
		/// tmpSecond, tmpMinute and tmpHour hold bytes 0, 1 and 2, which the callers fill with day,
		/// month and year, or with their differences. Each is zero-padded to two digits and joined
		/// by slashes. DD formats put byte 0 first and MM formats byte 1 first.
		/// </summary>
		private string convertDateByteArrayToString(byte[] binTime, en_DateFormat dateFormat)
		{
			string tmpSecond, tmpMinute, tmpHour;
			string result="";

			tmpSecond = binTime[0].ToString().PadLeft(2, '0');
			tmpMinute = binTime[1].ToString().PadLeft(2, '0');
			tmpHour = binTime[2].ToString().PadLeft(2, '0');

			switch (dateFormat)
			{
				case en_DateFormat.DD_MM:
					result = tmpSecond + "/" + tmpMinute;
					break;
				case en_DateFormat.MM_DD:
					result = tmpMinute + "/" + tmpSecond;
					break;

				case en_DateFormat.DD_MM_YY:
					result = tmpSecond + "/" + tmpMinute + "/" + tmpHour;
					break;

				case en_DateFormat.MM_DD_YY:
					result = tmpMinute + "/" + tmpSecond + "/" + tmpHour;
					break;
			}
            return result;
		}

		/// <summary>
		/// Byte 0 is seconds, 1 minutes, 2 hours and 3 the weekday, from 1 for Sun to 7 for Sat;
		/// other weekday values give an empty string. AM/PM examples: hour 13 gives 01 PM, hour 12
		/// gives 12 PM, and hour 0 gives 00 AM.
		/// </summary>
		private string convertTimeByteArrayToString(byte[] binTime, en_TimeFormat timeFormat)
		{
			string tmpSecond, tmpMinute, tmpHour;
			string result="";
			string tmpAmPm = "";

			tmpSecond = binTime[0].ToString().PadLeft(2, '0');

			tmpMinute = binTime[1].ToString().PadLeft(2, '0');

			tmpHour = binTime[2].ToString().PadLeft(2, '0');

			const string Sun = "Sun";
			const string Mon = "Mon";
			const string Tue = "Tue";
			const string Wed = "Wed";
			const string Thu = "Thu";
			const string Fri = "Fri";
			const string Sat = "Sat";

			const string Monday = "Monday";
			const string Tuesday = "Tuesday";
			const string Wednesday = "Wednesday";
			const string Thursday = "Thursday";
			const string Friday = "Friday";
			const string Saturday = "Saturday";
			const string Sunday = "Sunday";

			switch (timeFormat)
			{
				case en_TimeFormat.HH_MM:
					result = tmpHour + ":" + tmpMinute;
					break;
				case en_TimeFormat.HH_MM_SS:
					result = tmpHour + ":" + tmpMinute + ":" + tmpSecond;
					break;
				case en_TimeFormat.DDD:

					switch (binTime[3])
					{
						case 1:
							result = Sun;
							break;
						case 2:
							result = Mon;
							break;
						case 3:
							result = Tue;
							break;
						case 4:
							result = Wed;
							break;
						case 5:
							result = Thu;
							break;
						case 6:
							result = Fri;
							break;
						case 7:
							result = Sat;
							break;
					}
					break;

				case en_TimeFormat.DDDDDDDDD:


					switch (binTime[3])
					{
						case 1:
							result = Sunday;
							break;
						case 2:
							result = Monday;
							break;
						case 3:
							result = Tuesday;
							break;
						case 4:
							result = Wednesday;
							break;
						case 5:
							result = Thursday;
							break;
						case 6:
							result = Friday;
							break;
						case 7:
							result = Saturday;
							break;
					}
					break;

				case en_TimeFormat.HH_MM_AM_PM:
				case en_TimeFormat.HH_MM_SS_AM_PM:

					if (binTime[2] >= 12)
					{
						if (binTime[2] > 12)
						{
							int hours = binTime[2] - 12;
							tmpHour = hours.ToString().PadLeft(2, '0');
						}

						tmpAmPm = "PM";
					}
					else
					{
						tmpAmPm = "AM";

					}

					result = tmpHour + ":" + tmpMinute + " " + tmpAmPm;

					if (timeFormat == en_TimeFormat.HH_MM_SS_AM_PM)
						result = tmpHour + ":" + tmpMinute + ":" + tmpSecond + " " + tmpAmPm;

					break;
			}

			return result;

		}

		/// <summary>
		/// Turns BCD bytes into plain values by printing each byte as hex and parsing the digits as
		/// decimal, so 0x59 gives 59. A byte with a digit from A to F fails to parse, and its
		/// output stays 0.
		/// </summary>
		private byte[] convertHexTimeBytesToDec(byte[] hexTime)
		{
			byte[] dec = new byte[hexTime.Length];
			for (int i = 0; i < hexTime.Length; i++)
			{
				try
				{
					dec[i] = Convert.ToByte(hexTime[i].ToString("X"));
				}
				catch { }
			}

			return dec;
		}

		/// <summary>
		/// Draws the static group list, then parses the command 33 reply: a header, which must have
		/// byType 11, followed by byNumOfItems group records drawn from Y 68. With no data, only
		/// the static parts appear; a wrong type also skips the bottom buttons.
		/// </summary>
		private void handleAlarmGroupsListDisplay()
		{
			this.drawGroupsListDisplayStaticElements();
			int recordStart;
			byte[] alarmDisplayData = new byte[0];
			readAlarmsDisplayData(en_ScreenStatus.AlarmGroupList, ref alarmDisplayData);
			if (alarmDisplayData.Length == 0)
			{
				return;
			}

			recordStart = 68;
			int index = 0;

			byte[] bTemp = new byte[Utils.AlarmDataHeader.GetSize()];

			Array.Copy(alarmDisplayData, index, bTemp, 0, bTemp.Length);
			Utils.AlarmDataHeader header = new Utils.AlarmDataHeader(bTemp);
			index += bTemp.Length;
			if (header.byType != 11)
				return;

			for (int i = 0; i < header.byNumOfItems; i++)
			{
				bTemp = new byte[Utils.AlarmGroupRecord.GetSize()];
				Array.Copy(alarmDisplayData, index, bTemp, 0, bTemp.Length);
				Utils.AlarmGroupRecord groupRecord = new Utils.AlarmGroupRecord(bTemp);
				index += bTemp.Length;
				drawSingleGroupRecord(ref recordStart, groupRecord);
			}

			drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmGroupList);

		}

		/// <summary>
		/// Same pattern for the alarm list, with byType 12. The first record's group ID fills the
		/// header box at 80; prevGroup is set only once, so later records do not change it.
		/// </summary>
		private void handleAlarmAlarmsListDisplay()
		{
			drawAlarmsListDisplayStaticElements();

			byte[] alarmDisplayData = new byte[0];
			readAlarmsDisplayData(en_ScreenStatus.AlarmsList, ref alarmDisplayData);
			if (alarmDisplayData.Length == 0)
			{
				return;
			}

			int recordStart = 68;
			int index = 0;

			byte[] bTemp = new byte[Utils.AlarmDataHeader.GetSize()];
			Array.Copy(alarmDisplayData, index, bTemp, 0, bTemp.Length);
			Utils.AlarmDataHeader header = new Utils.AlarmDataHeader(bTemp);
			index += bTemp.Length;
			if (header.byType != 12)
				return;
			string prevGroup = "";
			for (int i = 1; i <= header.byNumOfItems; i++)
			{

				bTemp = new byte[Utils.AlarmRecord.GetSize()];
				Array.Copy(alarmDisplayData, index, bTemp, 0, bTemp.Length);
				Utils.AlarmRecord groupRecord = new Utils.AlarmRecord(bTemp);
				index += bTemp.Length;


				if (prevGroup == "")
				{
					prevGroup = groupRecord.byGroupID.ToString().PadLeft(2, '0');

					Rectangle boxRect = new Rectangle();
					boxRect.X = 80;
					boxRect.Y = 4;
					boxRect.Width = 34;
					boxRect.Height = 28;

					Rectangle textRect = m_FontDrawer.CalculateTextPosition(boxRect, FontDrawer.en_TextAlignment.MiddleCenter, prevGroup, 1);
					SimpleTextEntity textEntity = new SimpleTextEntity(textRect.X, textRect.Y, prevGroup, m_FontDrawer, 1, 6, 103);
					this.Drawer.Draw(textEntity);
				}
				{
					// Each record's time is BCD-decoded before drawSingleAlarmRecord formats it.
					byte[] time;
					time = convertHexTimeBytesToDec(groupRecord.byTimeOn);
					groupRecord.byTimeOn = time;
				}
				this.drawSingleAlarmRecord(ref recordStart, groupRecord);


			}

			drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmsList);

		}

		/// <summary>
		/// Draws the background first, then reads the command 35 reply: a header with byType 13 and
		/// one AlarmDetails record. The record's date and time are BCD-decoded before drawing, and
		/// the bottom buttons follow from the header's screen byte.
		/// </summary>
		private void handleAlarmDetailsDisplay()
		{
			FlatRectangleEntity wholeScreenBackground = new FlatRectangleEntity();

			wholeScreenBackground.Left = 0;
			wholeScreenBackground.Top = 0;
			wholeScreenBackground.Width = RemotePLC.DisplayWidth;
			wholeScreenBackground.Height = RemotePLC.DisplayHeight;
			wholeScreenBackground.FlatColorIndex = 104;
			this.Drawer.Draw(wholeScreenBackground);

			byte[] alarmDisplayData = new byte[0];

			readAlarmsDisplayData(en_ScreenStatus.AlarmDetails, ref alarmDisplayData);
			if (alarmDisplayData.Length == 0)
			{
				return;
			}

			int dataOffset = 0;
			byte[] bTemp = new byte[Utils.AlarmDataHeader.GetSize()];
			Array.Copy(alarmDisplayData, dataOffset, bTemp, 0, bTemp.Length);
			Utils.AlarmDataHeader header = new Utils.AlarmDataHeader(bTemp);
			dataOffset += bTemp.Length;
			if (header.byType != 13)
				return;

			bTemp = new byte[Utils.AlarmDetails.GetSize()];

			Array.Copy(alarmDisplayData, dataOffset, bTemp, 0, bTemp.Length);
			Utils.AlarmDetails groupRecord = new Utils.AlarmDetails(bTemp);

			{
				byte[] time;
				time = convertHexTimeBytesToDec(groupRecord.byDateTime);

				groupRecord.byDateTime = time;
			}

			drawAlarmDetailsDisplayElement(groupRecord);

			drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmDetails);

		}

		/// <summary>
		/// Same pattern for history, with byType 14. All four stamps of the single record are
		/// BCD-decoded before drawing, because calcTimeDiff and the formatters work on plain
		/// values.
		/// </summary>
		private void handleAlarmsHistoryDisplay()
		{
			{
				FlatRectangleEntity wholeScreenBackgroundRect = new FlatRectangleEntity()
				{
					Left = 0,
					Top = 0,
					Width = RemotePLC.DisplayWidth,
					Height = RemotePLC.DisplayHeight,
					FlatColorIndex = 104
				};
				this.Drawer.Draw(wholeScreenBackgroundRect);

			}

			byte[] alarmHistoryDisplayData = new byte[0];

			readAlarmsDisplayData(en_ScreenStatus.AlarmsHistory, ref alarmHistoryDisplayData);

			if (alarmHistoryDisplayData.Length == 0)
			{
				return;
			}


			int dataOffset = 0;
			byte[] dt1 = new byte[Utils.AlarmDataHeader.GetSize()];
			Array.Copy(alarmHistoryDisplayData, dataOffset, dt1, 0, dt1.Length);
			Utils.AlarmDataHeader header = new Utils.AlarmDataHeader(dt1);
			dataOffset += dt1.Length;
			if (header.byType != 14)
				return;

			byte[] bTemp = new byte[Utils.AlarmHistoryRecord.GetSize()];
			Array.Copy(alarmHistoryDisplayData, dataOffset, bTemp, 0, bTemp.Length);
			Utils.AlarmHistoryRecord groupRecord = new Utils.AlarmHistoryRecord(bTemp);
			dataOffset += bTemp.Length;
			{
				byte[] time;
				time = convertHexTimeBytesToDec(groupRecord.byDateTimeACK);
				groupRecord.byDateTimeACK = time;
				time = convertHexTimeBytesToDec(groupRecord.byDateTimeOFF);
				groupRecord.byDateTimeOFF = time;
				time = convertHexTimeBytesToDec(groupRecord.byDateTimeON);
				groupRecord.byDateTimeON = time;
				time = convertHexTimeBytesToDec(groupRecord.byDateTimeRST);
				groupRecord.byDateTimeRST = time;
			}

			drawAlarmHistoryDisplay(groupRecord);

			drawConditionalAlarmScreenElements(header.byScreenData, en_ScreenStatus.AlarmsHistory);

		}


	}
}
