/*
 * Helpers for a client that shows a PLC's screens remotely, gathered in one static class. It
 * parses fixed-size binary alarm records, reads from the PLC through PLC.ReadWrite, decodes text
 * structures and formats numbers for display. It also keeps a Cache.xml index that maps CRC values
 * to local cache file paths. Every cache path is AssemblyPath() plus a relative Paths constant, so
 * the index sits in a Resources folder beside the assembly. GetCRCsFromFile keys its CRC
 * dictionaries by XmlElements attribute names, which lets AddCacheDetailsToXML write them as
 * attributes and lets GetCacheFilePath and CheckCRC compare them back.
 */
namespace Evteria.RemoteAccess
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Evteria.ComDriver;
    using Evteria.ComDriver.Messages.DataRequest;

    using Evteria.RemoteAccess.Fonts;
    using Xceed.Compression.Formats;
    using Xceed.Zip;
    using System.Linq;

    #endregion

    /// <summary>
    /// Holds only static members. The state shared between calls is Cache.xml on disk, the PLC
    /// object each method is given and the TemplateExtracted flag.
    /// </summary>
    public static class Utils
    {
        internal static bool TemplateExtracted { get; set; }

        /// <summary>
        /// Each value is set explicitly, so reordering the members does not change their numbers.
        /// </summary>
        public enum en_PresenterType
        {
            GraphicBWVisionPresenter = 0,
            GraphicColorVisionPresenter = 1,
            AlphaNumericPresenter = 2,
            GraphicalV130Presenter = 3
        }

        /// <summary>
        /// Paths relative to the folder that AssemblyPath() returns. They are joined to it by plain
        /// concatenation, so they use backslashes and have no leading separator.
        /// </summary>
        internal static class Paths
        {
            internal static string ResourcesFolderName = "Resources";
            internal static string Images = ResourcesFolderName + "\\Images";
            internal static string XML = ResourcesFolderName + "\\XML";
            /// <summary>
            /// The index of cache files that the cache functions read and write. Its folder is
            /// created when missing, just before saving.
            /// </summary>
            internal static string CacheXML = ResourcesFolderName + @"\Cache.xml";
            internal static string PlcModels = Paths.XML + @"\RemoteAccessPlcModels.xml";

            internal static string TemplatesRATemp = @"Templates\RA_Temp.urc";
            internal static string TemplatesFolderName = "Templates";
            internal static string RA_TempUrcFileZip = TemplatesFolderName + @"\RA_Temp.zip";
        }

        /// <summary>
        /// Names used in Cache.xml: a CacheFiles root holds CacheFile elements, and each element
        /// has a Path attribute plus one attribute per CRC. The CRC attribute names are also the
        /// keys of the dictionaries that GetCRCsFromFile returns, so those dictionaries can be
        /// written as attributes and compared back without any translation.
        /// </summary>
        internal static class XmlElements
        {
            internal static string CacheRootElement = "CacheFiles";
            internal static string CacheElement = "CacheFile";
            internal static string CacheDisplaysCrcAttribute = "DisplaysCRC";
            internal static string CacheFontsCrcAttribute = "FontsCRC";
            internal static string CacheImagesCrcAttribute = "ImagesCRC";
            internal static string CachePathAttribute = "Path";

            internal static string PlcModelsPLCElement = "PLC";
            internal static string PlcModelAttribute = "Model";

            internal static string PlcModelsXmlFileName = "xmlFileName";
            internal static string PlcConfigRootElement = "PLCConfig";
            internal static string PlcConfigPresenterName = "PresenterName";
        }

        /// <summary>
        /// Member names must match the cache file extension text exactly. GetCRCsFromFile parses
        /// the text after the last dot with Enum.Parse.
        /// </summary>
        internal enum en_CacheFileExtensions
        {
            ura = 0,
            urc
        }

        /// <summary>
        /// Field names looked up in a .urc file's template info through DAL. DoneWith32bpp is
        /// written with the value "1" once the project images have been converted.
        /// </summary>
        internal static class TemplateInfoFieldName
        {
            internal static string DoneWith32bpp = "DoneWith32bpp";
            internal static string FontsCRC = "FontsCRC";
            internal static string ImagesCRC = "ImagesCRC";                        
            internal static string PrimaryKeys = "PrimaryKeys";
        }

        internal static class ProjectImagesColumns
        {
            internal static string Data8bpp = "Data8bpp";
            internal static string Dx = "Dx";
            internal static string Dy = "Dy";            
            internal static string Data8bppORG = "Data8bppORG";
        }

        internal static class Tables
        {
            internal static string SystemImages = "SystemImages";
            internal static string ProjectImages = "ProjectImages";
            internal static string SystemFonts = "SystemFonts";
            internal static string TblFonts = "tblFonts";
        }

        #region DLU Data

        /// <summary>
        /// Prefix of an OLE DB connection string for the Jet provider. The database file path is
        /// appended directly after Data Source=.
        /// </summary>
        internal static string OleDbConnectionStringProvider = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";

        /// <summary>
        /// One entry of a batched read. Address and Length are inputs, and MultiMemoryRead replaces
        /// ResultBuffer with exactly Length bytes read from that address.
        /// </summary>
        internal class MultiReadStruct
        {
            internal int Address;
            internal UInt16 Length;
            internal byte[] ResultBuffer;
        }

        /// <summary>
        /// A 76-byte block of 38 Int16 values, read in field order. GetSize must equal the number
        /// of bytes SetBytes consumes, because MainDluInfoData uses it to slice its input.
        /// </summary>
        internal class AlarmDisplaysStrings
        {
            public AlarmDisplaysStrings(byte[] binData)
            {
                this.SetBytes(binData);
            }

            /// <summary>
            /// BinaryReader reads little-endian on every platform. A buffer shorter than 76 bytes
            /// throws EndOfStreamException part-way through, after the earlier fields have already
            /// been set.
            /// </summary>
            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                this.iSSAlarmFirstDisplayTitle = br.ReadInt16();
                this.iSSEsc = br.ReadInt16();
                this.iSSAlarmFirstDisplayID = br.ReadInt16();
                this.iSSAlarmFirstDisplayRes = br.ReadInt16();
                this.iSSAlarmFirstDisplayCount = br.ReadInt16();
                this.iSSAlarmFirstDisplayGroupName = br.ReadInt16();
                this.iSSAlarmFirstDisplayDetails = br.ReadInt16();
                this.iSSAlarmFirstDisplayReset = br.ReadInt16();
                this.iSSAlarmFirstDisplayRefresh = br.ReadInt16();
                this.iSSAlarmFirstDisplayBackward = br.ReadInt16();
                this.iSSAlarmFirstDisplayForeward = br.ReadInt16();
                this.iSSAlarmSecDisplayGroupID = br.ReadInt16();
                this.iSSAlarmSecActiveAlarms = br.ReadInt16();
                this.iSSAlarmSecDisplayID = br.ReadInt16();
                this.iSSAlarmSecDisplayTimeOn = br.ReadInt16();
                this.iSSAlarmSecDisplayAck = br.ReadInt16();
                this.iSSAlarmSecDisplayAlarmName = br.ReadInt16();
                this.iSSAlarmSecDisplayDetails = br.ReadInt16();
                this.iSSAlarmThirdDisplayPriority = br.ReadInt16();
                this.iSSAlarmThirdDisplayAlarm = br.ReadInt16();
                this.iSSAlarmThirdDisplayGroup = br.ReadInt16();
                this.iSSAlarmThirdDisplayID = br.ReadInt16();
                this.iSSAlarmThirdDisplayDate = br.ReadInt16();
                this.iSSAlarmThirdDisplayCount = br.ReadInt16();
                this.iSSAlarmThirdDisplayAck = br.ReadInt16();
                this.iSSAlarmThirdDisplayActive = br.ReadInt16();
                this.iAckYesStrID = br.ReadInt16();
                this.iAckNoStrID = br.ReadInt16();
                this.iPriorityCriStrID = br.ReadInt16();
                this.iPriorityHiStrID = br.ReadInt16();
                this.iPriorityMedStrID = br.ReadInt16();
                this.iPriorityLowStrID = br.ReadInt16();
                this.iHistDispTitleStrID = br.ReadInt16();
                this.iHistDispTrgRiseStrID = br.ReadInt16();
                this.iHistDispTrgFallStrID = br.ReadInt16();
                this.iHistDispAckTimeStrID = br.ReadInt16();
                this.iHistDispRstTimeStrID = br.ReadInt16();
                this.iHistDispDurationStrID = br.ReadInt16();
            }

            public static int GetSize()
            {
                return 76;
            }

            public Int16 iSSAlarmFirstDisplayTitle;
            public Int16 iSSEsc;
            public Int16 iSSAlarmFirstDisplayID;
            public Int16 iSSAlarmFirstDisplayRes;
            public Int16 iSSAlarmFirstDisplayCount;
            public Int16 iSSAlarmFirstDisplayGroupName;
            public Int16 iSSAlarmFirstDisplayDetails;
            public Int16 iSSAlarmFirstDisplayReset;
            public Int16 iSSAlarmFirstDisplayRefresh;
            public Int16 iSSAlarmFirstDisplayBackward;
            public Int16 iSSAlarmFirstDisplayForeward;
            public Int16 iSSAlarmSecDisplayGroupID;
            public Int16 iSSAlarmSecActiveAlarms;
            public Int16 iSSAlarmSecDisplayID;
            public Int16 iSSAlarmSecDisplayTimeOn;
            public Int16 iSSAlarmSecDisplayAck;
            public Int16 iSSAlarmSecDisplayAlarmName;
            public Int16 iSSAlarmSecDisplayDetails;
            public Int16 iSSAlarmThirdDisplayPriority;
            public Int16 iSSAlarmThirdDisplayAlarm;
            public Int16 iSSAlarmThirdDisplayGroup;
            public Int16 iSSAlarmThirdDisplayID;
            public Int16 iSSAlarmThirdDisplayDate;
            public Int16 iSSAlarmThirdDisplayCount;
            public Int16 iSSAlarmThirdDisplayAck;
            public Int16 iSSAlarmThirdDisplayActive;
            public Int16 iAckYesStrID;
            public Int16 iAckNoStrID;
            public Int16 iPriorityCriStrID;
            public Int16 iPriorityHiStrID;
            public Int16 iPriorityMedStrID;
            public Int16 iPriorityLowStrID;
            public Int16 iHistDispTitleStrID;
            public Int16 iHistDispTrgRiseStrID;
            public Int16 iHistDispTrgFallStrID;
            public Int16 iHistDispAckTimeStrID;
            public Int16 iHistDispRstTimeStrID;
            public Int16 iHistDispDurationStrID;
        }

        /// <summary>
        /// A 49-byte block: eight raw 6-byte fields followed by one date-format byte (8 × 6 + 1 =
        /// 49).
        /// </summary>
        internal class AlarmGlobalProps
        {
            public AlarmGlobalProps(byte[] binData)
            {
                this.SetBytes(binData);
            }

            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                // ReadBytes returns a shorter array instead of throwing when the data runs out. A
                // truncated buffer therefore gives short arrays, and only the final ReadByte
                // throws.
                this.byInOpPause = br.ReadBytes(6);
                this.byOutOpNumOfAct = br.ReadBytes(6);
                this.byOutOpIsAct = br.ReadBytes(6);
                this.byOutOpViewPend = br.ReadBytes(6);
                this.byOutOpAckPend = br.ReadBytes(6);
                this.byOutOpRstPend = br.ReadBytes(6);
                this.byOutOpIsPend = br.ReadBytes(6);
                this.byInClearAllAlarms = br.ReadBytes(6);

                this.byDateFormat = br.ReadByte();
            }

            public static int GetSize()
            {
                return 49;
            }

            /// <summary>
            /// SetBytes replaces these initial arrays; it does not fill them in place.
            /// </summary>
            public byte[] byInOpPause = new byte[6];
            public byte[] byOutOpNumOfAct = new byte[6];
            public byte[] byOutOpIsAct = new byte[6];
            public byte[] byOutOpViewPend = new byte[6];
            public byte[] byOutOpAckPend = new byte[6];
            public byte[] byOutOpRstPend = new byte[6];
            public byte[] byOutOpIsPend = new byte[6];
            public byte[] byInClearAllAlarms = new byte[6];
            public byte byDateFormat;
        }

        /// <summary>
        /// The top-level 136-byte block: a 2-byte header, four Int16 values (8 bytes), the 76-byte
        /// AlarmDisplaysStrings block, the 49-byte AlarmGlobalProps block and one spare byte, so 2
        /// + 8 + 76 + 49 + 1 = 136.
        /// </summary>
        internal class MainDluInfoData
        {
            public MainDluInfoData(byte[] binData)
            {
                this.SetBytes(binData);
            }

            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                // The byte order on the wire is the order of these reads, not the order in which
                // the fields are declared below. byHeader is declared last but read first.
                this.byHeader = br.ReadBytes(2);
                this.iVersion = br.ReadInt16();
                this.iNumOfAlarms = br.ReadInt16();
                this.iNumOfGroups = br.ReadInt16();
                this.iAdditionalDluGUID = br.ReadInt16();

                // Each nested block is copied out using its GetSize and parsed from its own
                // stream. The outer reader therefore moves past exactly that many bytes before it
                // reads the next field.
                byte[] bytes = br.ReadBytes(AlarmDisplaysStrings.GetSize());
                this.tADS = new AlarmDisplaysStrings(bytes);

                bytes = br.ReadBytes(AlarmGlobalProps.GetSize());
                this.tAGP = new AlarmGlobalProps(bytes);

                this.bySpare1 = br.ReadByte();
            }

            public static int GetSize()
            {
                return 136;
            }
            public Int16 iVersion;
            public Int16 iNumOfAlarms;
            public Int16 iNumOfGroups;
            public Int16 iAdditionalDluGUID;
            public AlarmDisplaysStrings tADS;
            public AlarmGlobalProps tAGP;
            public byte bySpare1;
            public byte[] byHeader = new byte[2];
        }

        /// <summary>
        /// Four bytes, one per field, read in declaration order.
        /// </summary>
        internal class AlarmDataHeader
        {
            public AlarmDataHeader(byte[] binData)
            {
                this.SetBytes(binData);
            }

            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                this.byType = br.ReadByte();
                this.byNumOfItems = br.ReadByte();
                this.byScreenData = br.ReadByte();
                this.byVersion = br.ReadByte();
            }

            public static int GetSize()
            {
                return 4;
            }

            public byte byType;
            public byte byNumOfItems;
            public byte byScreenData;
            public byte byVersion;
        }

        /// <summary>
        /// An 18-byte record: six single bytes, two Int16 values (4 bytes) and an 8-byte time value
        /// that is kept as raw bytes.
        /// </summary>
        internal class AlarmRecord
        {
            public AlarmRecord(byte[] binData)
            {
                this.SetBytes(binData);
            }

            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                this.byGroupID = br.ReadByte();
                this.byAckStatus = br.ReadByte();
                this.byPriority = br.ReadByte();
                this.byColorFore = br.ReadByte();
                this.byColorBack = br.ReadByte();
                this.bySpare01 = br.ReadByte();
                this.iID = br.ReadInt16();
                this.iStrID = br.ReadInt16();
                this.byTimeOn = br.ReadBytes(8);
            }

            public static int GetSize()
            {
                return 18;
            }

            public byte byGroupID;
            public byte byAckStatus;
            public byte byPriority;
            public byte byColorFore;
            public byte byColorBack;
            public byte bySpare01;
            public Int16 iID;
            public Int16 iStrID;
            public byte[] byTimeOn = new byte[8];
        }

        /// <summary>
        /// An 8-byte record: four single bytes followed by two Int16 values.
        /// </summary>
        internal class AlarmGroupRecord
        {
            public AlarmGroupRecord(byte[] binData)
            {
                this.SetBytes(binData);
            }

            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                this.byID = br.ReadByte();
                this.byRstBtn = br.ReadByte();
                this.byIsCritic = br.ReadByte();
                this.bySpate01 = br.ReadByte();
                this.iCount = br.ReadInt16();
                this.iStrID = br.ReadInt16();
            }

            public static int GetSize()
            {
                return 8;
            }

            public byte byID;
            public byte byRstBtn;
            public byte byIsCritic;
            public byte bySpate01;
            public Int16 iCount;
            public Int16 iStrID;
        }

        /// <summary>
        /// A 22-byte record: 1 + 1 + 2 + 2 + 2 + 2 + 1 + 1 + 2 + 8 bytes, ending in a raw 8-byte
        /// date/time.
        /// </summary>
        internal class AlarmDetails
        {
            public AlarmDetails(byte[] binData)
            {
                this.SetBytes(binData);
            }

            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                this.byPriority = br.ReadByte();
                this.byGroupID = br.ReadByte();
                this.iGroupStrID = br.ReadInt16();
                this.iAlarmID = br.ReadInt16();
                this.iAlarmStrID = br.ReadInt16();
                this.iCount = br.ReadInt16();
                this.byActive = br.ReadByte();
                this.byBitmap = br.ReadByte();
                this.iInfoStrID = br.ReadInt16();
                this.byDateTime = br.ReadBytes(8);
            }

            public static int GetSize()
            {
                return 22;
            }

            public byte byPriority;
            public byte byGroupID;
            public Int16 iGroupStrID;
            public Int16 iAlarmID;
            public Int16 iAlarmStrID;
            public Int16 iCount;
            public byte byActive;
            public byte byBitmap;
            public Int16 iInfoStrID;
            public byte[] byDateTime = new byte[8];
        }

        /// <summary>
        /// A 40-byte record: two bytes, three Int16 values (6 bytes) and four raw 8-byte time
        /// stamps (32 bytes).
        /// </summary>
        internal class AlarmHistoryRecord
        {
            public AlarmHistoryRecord(byte[] binData)
            {
                this.SetBytes(binData);
            }

            public void SetBytes(byte[] binData)
            {
                MemoryStream ms = new MemoryStream(binData);
                BinaryReader br = new BinaryReader(ms);

                this.byPriority = br.ReadByte();
                this.byGroupID = br.ReadByte();
                this.iGrpNameStrID = br.ReadInt16();
                this.iAlarmID = br.ReadInt16();
                this.iAlarmNameStrID = br.ReadInt16();
                this.byDateTimeON = br.ReadBytes(8);
                this.byDateTimeOFF = br.ReadBytes(8);
                this.byDateTimeACK = br.ReadBytes(8);
                this.byDateTimeRST = br.ReadBytes(8);
            }

            public static int GetSize()
            {
                return 40;
            }

            public byte byPriority;
            public byte byGroupID;
            public Int16 iGrpNameStrID;
            public Int16 iAlarmID;
            public Int16 iAlarmNameStrID;
            public byte[] byDateTimeON = new byte[8];
            public byte[] byDateTimeOFF = new byte[8];
            public byte[] byDateTimeACK = new byte[8];
            public byte[] byDateTimeRST = new byte[8];
        }


        internal enum en_MouseEvent
        {
            None = 0,
            MouseUp,
            MouseDown
        }

        #endregion

        /// <summary>
        /// GetOperandStructValue casts the first byte of an operand structure straight to this
        /// enum, so the explicit values must match that byte. The explicit values leave gaps: 13,
        /// 14, 18, 33 and 47 to 59 have no member. A byte in one of those gaps becomes an unnamed
        /// value and takes the default branch there.
        /// </summary>
        internal enum en_OperandTypes
        {
            Undefined = 0,

            MemoryBit = 1,
            SystemBit,

            MemoryInt,
            SystemInt,

            MemoryLong,
            SystemLong,

            MemoryFloat,
            SystemFloat,

            INPUT,
            OUTPUT,
            TIMER,
            Counter,
            
            ConstFloat = 15,
            DW,

            RTC,
            HOUR = 19,
            DAY_OF_THE_WEEK,
            DAY_OF_THE_MONTH,
            MONTH,
            YEAR,

            LADDER_BIT,
            LADDER_INT,
            NETWORK_SYSTEM_BIT,
            NETWORK_INPUT,
            NETWORK_SYSTEM_INT,

            JumpToLabel,
            JumpToHmiPage,
            CallSub,
            Return,

            ConstSigned = 34,
            ConstUnsigned,
            SystemDW,
            DirectSignedConst,
            DirectUnsignedConst,
            Timer_Preset,
            Util,
            FunctionBlock,
            FunctionBlockEx,
            UtilExtended,
            Timer_Current,
            Counter_Current,
            Counter_Preset,

            RloUtil = 60,

            // Fast access read / write (direct) operands
            FastBit = 64,
            FastInt = 65,
            FastLong = 66,
            FastDW = 67
        }

        #region Methods

        /// <summary>
        /// Makes two round trips to the PLC. Command 0x16 with a 4-byte search block returns an
        /// Int32 address at offset 2 and an Int32 length at offset 6 of its reply. Command
        /// 0x01/0x04 then reads that many elements from that address. The guid is sent low byte
        /// first, so guid 300 gives bytes 44 and 1. The address and length are also returned
        /// through the out parameters.
        /// </summary>
        internal static byte[] GetDluDataByGuid(int guid, PLC plc, out int address, out int length)
        {
            byte[] serachData = new byte[4];

            serachData[0] = 100;
            serachData[1] = 0;
            serachData[2] = (byte)(guid % 256);
            serachData[3] = (byte)(guid / 256);

            BinaryRequest reqGetGuid;

            ReadWriteRequest[] requestArr = new BinaryRequest[] { reqGetGuid = new BinaryRequest{CommandCode = 0x16, OutgoingBuffer = serachData} };
            plc.ReadWrite(ref requestArr);
            address = BitConverter.ToInt32(reqGetGuid.IncomingBuffer, 2);
            length = BitConverter.ToInt32(reqGetGuid.IncomingBuffer, 6);

            // The variable is reused, so the buffer returned at the end is the reply to the data
            // read, not the reply to the lookup.
            reqGetGuid = new BinaryRequest{ CommandCode = 0x01, SubCommand = 0x04, Address = address, ElementsCount = length, ChunkSizeAlignment = 0x02 };

            requestArr = new BinaryRequest[] { reqGetGuid };
            plc.ReadWrite(ref requestArr);

            return reqGetGuid.IncomingBuffer;
        }

        /// <summary>
        /// Reads many address ranges in as few PLC calls as it can. Entries are packed into 'MR'
        /// requests (command 0x19): each entry adds a 4-byte address and a 2-byte length after the
        /// 4-byte header. A batch is sent once the expected reply would pass plcBufferSize - 27. An
        /// entry too large for any batch is read on its own with command 0x01/0x04. All replies are
        /// appended in list order and then cut back into each entry's ResultBuffer.
        /// </summary>
        internal static void MultiMemoryRead(ref List<MultiReadStruct> multiReadList, int plcBufferSize, PLC plc)
        {
            // buffer_pos counts the 4 header bytes plus the reply bytes requested so far, not the
            // size of the outgoing buffer. A value of 4 therefore means the current batch is
            // empty.
            int buffer_pos = 4;
            int all_needed_bytes = 0;
            int words = 0;
            byte[] headerRequest = new byte[4];
            List<byte> buffer = new List<byte>();

            headerRequest[0] = (byte)'M';
            headerRequest[1] = (byte)'R';
            // Byte 3 is a placeholder. Just before each batch is sent, it is overwritten with the
            // number of entries in that batch.
            headerRequest[2] = 100;
            headerRequest[3] = 0;

            buffer.AddRange(headerRequest);
            List<byte> retBufferList = new List<byte>();

            foreach (MultiReadStruct multiReadStruct in multiReadList)
            {
                // Every entry reached is reset to an empty array here. It receives real data only
                // in the split loop at the end, and only after the total length check passes.
                multiReadStruct.ResultBuffer = new byte[0];
                // Example with plcBufferSize 500, so the limit is 473, and lengths 200, 200 and
                // 100. The first two fit (4 + 200 = 204, then 404). The third would reach 504, so
                // the batch of two is sent, and the third starts a new batch at 104 that is sent
                // after the loop.
                if ((buffer_pos + multiReadStruct.Length) > plcBufferSize - 27)
                {
                    if (buffer_pos > 4)
                    {
                        BinaryRequest reqMr = new BinaryRequest { CommandCode = 0x19 };
                        byte[] bufferArr = buffer.ToArray();
                        
                        // The number of entries in this batch, stored in a single byte.
                        bufferArr[3] = (byte)words;
                        reqMr.OutgoingBuffer = bufferArr;

                        ReadWriteRequest[] requestArr = new BinaryRequest[] { reqMr };
                        plc.ReadWrite(ref requestArr);

                        retBufferList.AddRange(reqMr.IncomingBuffer);

                        buffer = new List<byte>(); 
                        buffer.AddRange(headerRequest);
                        buffer_pos = 4;
                        words = 0;

                        // After the flush, the entry either opens the new batch or, if it alone is
                        // over the limit, is read directly. A direct reply is appended right away.
                        // Reply order still equals list order, because the earlier batch's reply
                        // was appended first.
                        if (multiReadStruct.Length <= (plcBufferSize - 27))
                        {
                            buffer.AddRange(BitConverter.GetBytes(multiReadStruct.Address));
                            buffer.AddRange(BitConverter.GetBytes(multiReadStruct.Length));
                            buffer_pos += multiReadStruct.Length;
                            all_needed_bytes += multiReadStruct.Length;
                            words++;
                        }
                        else
                        {
                            BinaryRequest reqNextBulk;
                            ReadWriteRequest[] requestArr2 = new BinaryRequest[] { reqNextBulk = new BinaryRequest { CommandCode = 0x01, SubCommand = 0x04, Address = multiReadStruct.Address, ElementsCount = multiReadStruct.Length, ChunkSizeAlignment = 0x02 } };
                            plc.ReadWrite(ref requestArr2);

                            retBufferList.AddRange(reqNextBulk.IncomingBuffer);
                            all_needed_bytes += multiReadStruct.Length;
                        }
                    }
                    else
                    {
                        // The batch is empty and the entry still does not fit, so it is read
                        // directly instead of through an MR request.
                        BinaryRequest reqNextBulk;
                        ReadWriteRequest[] requestArr = new BinaryRequest[] { reqNextBulk = new BinaryRequest { CommandCode = 0x01, SubCommand = 0x04, Address = multiReadStruct.Address, ElementsCount = multiReadStruct.Length, ChunkSizeAlignment = 0x02 } };
                        plc.ReadWrite(ref requestArr);

                        retBufferList.AddRange(reqNextBulk.IncomingBuffer);
                        all_needed_bytes += multiReadStruct.Length;
                    }
                }
                else
                {
                    buffer.AddRange(BitConverter.GetBytes(multiReadStruct.Address));
                    buffer.AddRange(BitConverter.GetBytes(multiReadStruct.Length));
                    buffer_pos += multiReadStruct.Length;
                    all_needed_bytes += multiReadStruct.Length;
                    words++;
                }
            }

            // Sends the last, partly filled batch. This is skipped when the list is empty or when
            // every entry was read directly.
            if (buffer_pos > 4)
            {
                BinaryRequest reqMr;
                ReadWriteRequest[] requestArr = new BinaryRequest[] { reqMr = new BinaryRequest { CommandCode = 0x19 } };
                byte[] bufferArr = buffer.ToArray();
                bufferArr[3] = (byte)words;
                reqMr.OutgoingBuffer = bufferArr;
                plc.ReadWrite(ref requestArr);

                retBufferList.AddRange(reqMr.IncomingBuffer);
            }

            byte[] returnBuffer = retBufferList.ToArray();
            // The concatenated replies must add up to the sum of all lengths. Any other total
            // aborts before any ResultBuffer is filled.
            if (returnBuffer.Length != (all_needed_bytes))
                throw new RemoteDisplayException("MR Command has encountered an unexpected problem.", eRemotePlcException.UnexpectedError);

            // Replies follow list order, so each entry takes the next Length bytes. With lengths
            // 200, 200 and 100, the entries start at offsets 0, 200 and 400.
            int sittingPointer = 0;
            foreach (MultiReadStruct multiReadStruct in multiReadList)
            {
                multiReadStruct.ResultBuffer = new byte[multiReadStruct.Length];
                Array.Copy(returnBuffer, sittingPointer, multiReadStruct.ResultBuffer, 0, multiReadStruct.Length);
                sittingPointer += multiReadStruct.Length;
            }
        }

        #region Cache functions

        /// <summary>
        /// Returns CRCs keyed by XmlElements attribute names, chosen by the text after the last
        /// dot. A .ura file gives only DisplaysCRC, the Int32 read little-endian from bytes 8 to 11
        /// of the file. A .urc file gives FontsCRC and ImagesCRC when its template info holds them.
        /// Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
        /// member.
        /// </summary>
        internal static Dictionary<string, int> GetCRCsFromFile(string filePath)
        {
            Dictionary<string, int> crcsList = new Dictionary<string, int>();

            // A path containing no dot at all is rejected with a RemoteDisplayException.
            if (filePath.Contains("."))
            {       
                Int32 dotLastIndex = filePath.LastIndexOf('.');   
                en_CacheFileExtensions filesExtension = (en_CacheFileExtensions)Enum.Parse(typeof(en_CacheFileExtensions), filePath.Substring(dotLastIndex + 1));

                switch (filesExtension)
                {
                    case en_CacheFileExtensions.ura:
                        {
                            byte[] CrcData = File.ReadAllBytes(filePath);

                            // A file shorter than 12 bytes fails here with
                            // IndexOutOfRangeException.
                            int displaysCRC = BitConverter.ToInt32(new byte[] { CrcData[8], CrcData[9], CrcData[10], CrcData[11] }, 0);
                            crcsList.Add(XmlElements.CacheDisplaysCrcAttribute, displaysCRC);
                            break;
                        }
                    case en_CacheFileExtensions.urc:
                        {
                            crcsList = getUrcFileCrcs(filePath);
                            break;
                        }
                    default:
                        throw new RemoteDisplayException("Invalid Cache file extension", eRemotePlcException.GeneralException);
                }
            }
            else
            {
                throw new RemoteDisplayException("Invalid Cache Path", eRemotePlcException.GeneralException);
            }            

            return crcsList;
        }

        /// <summary>
        /// Creates Cache.xml with a single entry when the file does not exist; otherwise it adds
        /// the entry for cacheFilePath or replaces the existing one. In both cases the dictionary
        /// keys become attribute names.
        /// </summary>
        internal static void AddCacheDetailsToXML(string cacheFilePath, Dictionary<string, int> crcsList)
        {
            if (!File.Exists(Utils.AssemblyPath() + Paths.CacheXML))
            {
                buildCacheXML(cacheFilePath, crcsList);
            }
            else
            {
                appendCacheToXML(cacheFilePath, crcsList);
            }
        }

        /// <summary>
        /// Finds cache files by displays CRC alone. If Cache.xml is missing, an empty one is
        /// created first, so the first call returns an empty list and leaves the file on disk. Each
        /// CacheFile element is expected to carry DisplaysCRC and Path attributes, because their
        /// values are read without a null check.
        /// </summary>
        internal static List<string> GetCacheFilePath(int crc)
        {
            if (!File.Exists(Utils.AssemblyPath() + Paths.CacheXML))
            {
                createCacheXML();
            }

            List<string> cachFilePaths = new List<string>();
            XDocument doc = XDocument.Load(Utils.AssemblyPath() + Paths.CacheXML);            
            
            // DisplaysCRC is parsed back with Convert.ToInt32 and compared as a number. Several
            // entries may share a CRC, so every matching path is returned, in document order.
            var selector =    from val in doc.Element(XmlElements.CacheRootElement).Elements()
                                    where Convert.ToInt32(val.Attribute(XmlElements.CacheDisplaysCrcAttribute).Value) == crc
                                        select val.Attribute(XmlElements.CachePathAttribute).Value;


            cachFilePaths = (from str in selector 
                             select str).ToList<string>();

            return cachFilePaths;
        }

        /// <summary>
        /// Returns true when every CRC found in the file at path is also in crcFromPLC with the
        /// same value; extra PLC keys are ignored. Example: a PLC set {DisplaysCRC: 5, FontsCRC: 7}
        /// and a .ura file giving {DisplaysCRC: 5} match, since 1 == 1. A file that yields no CRCs
        /// matches any PLC set, because zero matches equals a count of zero.
        /// </summary>
        internal static bool CheckCRC(Dictionary<string, int> crcFromPLC, string path)
        {            
            Dictionary<string, int> crcTmp = GetCRCsFromFile(path);
            return (crcFromPLC.Keys.Where(k => crcTmp.ContainsKey(k) && (crcFromPLC[k] == crcTmp[k])).Count() == crcTmp.Count);
        }

        #endregion

        #region Parser functions

        /// <summary>
        /// Decodes a multi-line text structure. Bytes 0-1 hold the font index, byte 2 the color
        /// index and byte 3 the line count, and from offset 6 there is one 6-byte record per line.
        /// Each record holds a 4-byte display address, which
        /// DrawingUtils.GetPositionFromDisplayAddress turns into left/top. It also holds a 2-byte
        /// offset, counted from the record's own start, to a zero-terminated string. Example: a
        /// second record at offset 12 with offset value 20 reads its text from byte 32.
        /// </summary>
        internal static void GetTextStructParameters(byte[] binTextStruct, ref Int32 fontIndex, ref Int32 textColorIndex,
                                                     out Int32[] left, out Int32[] top, out string[] textLines,
                                                     Int32 displayWidth)
        {
            string txt = "";
            Int32 LineCount;
            Int32 Address;
            Int32 X, Y;
            
            // The incoming values of the two ref parameters are always overwritten.
            fontIndex = BitConverter.ToUInt16(binTextStruct, 0);
            textColorIndex = binTextStruct[2];
            LineCount = binTextStruct[3];

            if (LineCount > 0)
            {
                Int32 cntr = 6;

                left = new Int32[LineCount];
                top = new Int32[LineCount];

                for (Int32 i = 0; i < LineCount; i++)
                {
                    if (i > 0)
                    {
                        txt = txt + "\r\n";
                    }

                    Address = BitConverter.ToInt32(binTextStruct, cntr);

                    DrawingUtils.GetPositionFromDisplayAddress(Address, out X, out Y, displayWidth);

                    left[i] = X;
                    top[i] = Y;

                    Int32 txtpos = BitConverter.ToUInt16(binTextStruct, cntr + 4) + cntr;
                    // Each byte becomes one char directly, so the text is decoded as single bytes
                    // with no code page applied.
                    while (binTextStruct[txtpos] != 0x00)
                    {
                        txt = txt + (char)binTextStruct[txtpos];
                        txtpos++;
                    }

                    cntr = cntr + 6;
                }


                // StringSplitOptions.None keeps empty strings, so a line with no characters still
                // gets its own entry.
                textLines = txt.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            }
            else
            {
                // A line count of zero returns empty arrays rather than null.
                left = new Int32[0];
                top = new Int32[0];
                textLines = new string[0];
            }
        }

        /// <summary>
        /// Decodes a text structure whose string comes from PLC storage. Bytes 0-1 hold the font,
        /// byte 2 the color, byte 5 the alignment and bytes 10-11 a storage id, and from offset 12
        /// there is a table of 4-byte display addresses. Indirect mode takes the storage id from
        /// operandLinkValue and places the text at 0,0. Direct mode uses the structure's own
        /// storage id and picks the position from the table. Both modes return exactly one line.
        /// </summary>
        internal static void GetStorageTextStructParameters(byte[] binTextStruct,
                                                     ref Int32 fontIndex, ref Int32 textColorIndex,
                                                     out Int32[] left, out Int32[] top, out string[] textLines, out Fonts.FontDrawer.en_TextAlignment textAlignment,
                                                     Boolean isIndirect, Int32 operandLinkValue, Int32 displayWidth, Int32 osVersion, PLC plc)
        {
            Int32 Address;
            Int32 X, Y;

            // In both branches this font index is replaced by the one
            // ReadStorageStringParamsFromPlc returns, which is 0 when the PLC reply holds no
            // string.
            fontIndex = BitConverter.ToUInt16(binTextStruct, 0);
            textColorIndex = binTextStruct[2];
            UInt16 storageId = BitConverter.ToUInt16(binTextStruct, 10);

            // The alignment byte is read only for OS version 200200 and above; older versions get
            // None.
            if (osVersion >= 200200)
            {
                textAlignment = convertFromRtTextAlighmentToPcEnum(binTextStruct[5]);
            }
            else
            {
                textAlignment = Fonts.FontDrawer.en_TextAlignment.None;
            }

            if (isIndirect)
            {
                left = new Int32[1];
                top = new Int32[1];
                textLines = new String[1];

                ReadStorageStringParamsFromPlc(operandLinkValue, out textLines[0], out fontIndex, plc);
                left[0] = 0;
                top[0] = 0;
            }
            else
            {
                Int32 indexInPlc;
                string txt;

                left = new Int32[1];
                top = new Int32[1];
                textLines = new String[1];

                ReadStorageStringParamsFromPlc(storageId, out txt, out fontIndex, plc);
                // Timer operand 1003 is read as a 1-based index into the address table. Index 1
                // uses offset 12, and index 3 uses 12 + 2 × 4 = 20.
                ReadOperands reqOperand = new ReadOperands{ NumberOfOperands = 1, OperandType = OperandTypes.TIMER, StartAddress = 1003 } ;
                ReadWriteRequest[] requestArr = new ReadWriteRequest[] { reqOperand };
                plc.ReadWrite(ref requestArr);
                indexInPlc = Convert.ToInt16(reqOperand.ResponseValues[0]);

                Address = BitConverter.ToInt32(binTextStruct, 12 + (indexInPlc - 1) * 4);

                DrawingUtils.GetPositionFromDisplayAddress(Address, out X, out Y, displayWidth);
                left[0] = X;
                top[0] = Y;
                textLines[0] = txt;
            }
        }

        /// <summary>
        /// Sends command 0x1B with a 4-byte request: byte 0 is 1, byte 1 is zero, and bytes 2-3
        /// hold the storage id as a little-endian Int16. Values outside the Int16 range wrap when
        /// cast.
        /// </summary>
        internal static void ReadStorageStringParamsFromPlc(Int32 storageId, out string textLine, out Int32 fontIndex, PLC plc)
        {
            textLine = "";
            fontIndex = 0;
            byte[] outgoingBuffer = new byte[4];
            outgoingBuffer[0] = 1;
            Array.Copy(BitConverter.GetBytes((Int16)storageId), 0, outgoingBuffer, 2, 2);
            BinaryRequest reqGetStorageString = new BinaryRequest{ OutgoingBuffer = outgoingBuffer , CommandCode = 0x1B};
            ReadWriteRequest[] requestArr = new BinaryRequest[] { reqGetStorageString };
            plc.ReadWrite(ref requestArr);

            // A reply whose byte 1 is 1 carries the font index in byte 2 and a zero-terminated
            // single-byte string from offset 4. Any other status leaves textLine empty and
            // fontIndex at 0.
            if (reqGetStorageString.IncomingBuffer[1] == 0x01)
            {
                Int32 position;
                fontIndex = reqGetStorageString.IncomingBuffer[2];
                position = 4;
                while (reqGetStorageString.IncomingBuffer[position] != 0x00)
                {
                    textLine = textLine + (char)reqGetStorageString.IncomingBuffer[position];
                    position++;
                }
            }
        }

        #endregion

        #region Convertion functions

        /// <summary>
        /// Formats an integer as upper-case hex sized for the operand. Positive values are not
        /// zero-padded, so 255 gives FF. Operand types outside the three groups give an empty
        /// string.
        /// </summary>
        internal static string ConvertNumericToHex(long number, en_OperandTypes operandType)
        {
            int numOfChars = 0;
            string res = "";
            switch (operandType)
            {
                case Utils.en_OperandTypes.MemoryInt:
                case Utils.en_OperandTypes.SystemInt:
                case Utils.en_OperandTypes.FastInt:
                    numOfChars = 4;                                     
                    if (number < 0)
                    {
                        // convert to two's complement
                        res = number.ToString("X").PadLeft(numOfChars, 'F');
                        // long.ToString("X") of a negative number already has 16 digits, so
                        // PadLeft adds nothing and the Substring does the trimming. For an Int
                        // operand, -2 gives FFFFFFFFFFFFFFFE and then FFFE.
                        res = res.Substring(res.Length - numOfChars, numOfChars);
                    }
                    else
                    {
                        res = number.ToString("X");
                    }
                    break;
                case Utils.en_OperandTypes.MemoryLong:
                case Utils.en_OperandTypes.SystemLong:
                case Utils.en_OperandTypes.FastLong:
                    numOfChars = 8;
                    if (number < 0)
                    {
                        // convert to two's complement
                        res = number.ToString("X").PadLeft(numOfChars, 'F');
                        res = res.Substring(res.Length - numOfChars, numOfChars);
                    }
                    else
                    {
                        res = number.ToString("X");
                    }
                    break;
                // There is no sign handling in this group; the value is formatted exactly as
                // passed.
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.FastDW:
                    numOfChars = 8;
                    res = number.ToString("X");
                    break;
            }

            return res;
        }

        /// <summary>
        /// Formats an integer in base 2 with Convert.ToString. Positive values come back without
        /// padding, so 5 gives 101. For a negative value, the 64-bit two's complement text is cut
        /// to its low 16 or 32 bits, so -1 gives sixteen 1s for an Int operand.
        /// </summary>
        internal static string ConvertNumericToBinary(long number, en_OperandTypes operandType)
        {
            int numOfBits = 0;

            string res = Convert.ToString(number, 2);
            switch (operandType)
            {
                case Utils.en_OperandTypes.MemoryInt:
                case Utils.en_OperandTypes.SystemInt:
                case Utils.en_OperandTypes.FastInt:
                    numOfBits = 16;
                    break;
                case Utils.en_OperandTypes.MemoryLong:
                case Utils.en_OperandTypes.SystemLong:                
                case Utils.en_OperandTypes.DW:
                case Utils.en_OperandTypes.SystemDW:
                case Utils.en_OperandTypes.FastLong:
                case Utils.en_OperandTypes.FastDW:
                    numOfBits = 32;
                    break;
            }

            // With an operand type outside the listed groups numOfBits stays 0, so a negative
            // value yields an empty string.
            if (number < 0)
            {
                res.PadLeft(numOfBits, '1');
                res = res.Substring(res.Length - numOfBits, numOfBits);
            }
            
            return res;
        }

        /// <summary>
        /// Reinterprets the low 32 bits of number as a float with its two 16-bit words swapped: the
        /// long's bytes 0-1 become the float's high word. Example: 16256 (0x3F80) gives bytes 80 3F
        /// 00 00, reordered to 00 00 80 3F, which is 1.0f and prints as "1". ToString uses the
        /// current culture.
        /// </summary>
        internal static string ConvertNumericToFloat(long number)
        {
            byte[] byteRes = BitConverter.GetBytes(number);
            float floatRes = BitConverter.ToSingle(new byte[] { byteRes[2], byteRes[3], byteRes[0], byteRes[1] }, 0);

            return floatRes.ToString();
        }

        /// <summary>
        /// Maps value from the range minX..maxX onto minY..maxY, with rounding. It adds half the X
        /// span to (maxY - minY) × (value - minX), divides by the X span and adds minY. Example: 50
        /// in 0..100 mapped onto 0..1000 gives (50000 + 50) / 100 = 500.5, which is truncated to
        /// 500. A zero X span returns -1 instead of dividing.
        /// </summary>
        internal static long GetLinearizedValue(long value, long minX, long maxX, long minY, long maxY)
        {
            float mom = (float)(maxY - minY) * (float)(value - minX);
            // The half span is divided as a long before it becomes a float, so an odd span rounds
            // down: a span of 101 gives 50.
            float round = (maxX - minX) / 2;
            float denom = maxX - minX;
            long res;

            if (denom == 0)
                return -1;

            try
            {
                res = (long)((mom + round) / denom + minY);
            }
            catch
            {
                res = -1;
            }
            return res;
        }

        /// <summary>
        /// Maps a Windows font charset number to a code page. Unlisted charsets fall back to 1252,
        /// and charset 1 returns 0.
        /// </summary>
        internal static Int32 getCodePageByCharset(Int32 charset)
        {
            switch (charset)
            {
                case 0: //152 Windows ANSI 1252
                    return 1252;
                case 1: //151 DEFAULT_CHARSET
                    return 0;
                case 2: // 150 SYMBOL_CHARSET
                    return 42;
                case 77: // 149 Mac Roman 10000
                    return 10000 ;
                case 78: // 148 Mac Shift Jis 10001
                    return 10001;
                case 79: // 147 Mac Hangel 10003
                    return 10003;
                case 80: // 146 Mac GB2312 10008
                    return 10008;
                case 81: // 145 Mac Big5 10002
                    return 10002;
                case 83: // 143 Mac Hebrew 10005
                    return 10005;
                case 84: // 142 Mac Arabic 10004
                    return 10004;
                case 85: // 141 Mac Greek 10006
                    return 10006;
                case 86: // 140 Mac Cyrillic 10081
                    return 10081;
                case 87: // 139 Mac Thai 10021
                    return 10021;
                case 88: // 138 10029 - Latin 2 (Eastern Europe)
                    return 10029;                    
                case 89: // 137 Mac Icelandic 10007
                    return 10007;
                case 128: // 136 Windows Shift Jis 932
                    return 932;
                case 129: // 135 Hangel 949
                    return 949;
                case 130: // 134 Johab 1361
                    return 1361;
                case 134: // 132 Windows GB2312 936
                    return 936;
                case 136: // 130 Windows Big5 950
                    return 950;
                case 161: // 129 Windows Greek 1253
                    return 1253;
                case 162: // 128 Windows Turkish 1254
                    return 1254;
                case 163: // 127 Windows Vietnamese 1258
                    return 1258;
                case 177: // 121 Windows Hebrew 1255
                    return 1255;
                case 178: // 120 Windows Arabic 1256
                    return 1256;
                case 186: // 126 Windows Baltic 1257
                    return 1257;
                case 204: // 124 Windows Cyrillic 1251
                    return 1251;
                case 222: // 122 Windows Thai 874
                    return 874;
                case 238: // 122 Windows Eastern Europe 1250
                    return 1250;
                case 254: // 126 IBM EBCDIC Hebrew 037, United States 037, Canada 037 (Bilingual French), Latin-1 (Western Europe) many countries 037.
                    return 437;
                case 255: // 1 OEM / DEFAULT_CHARSET / Mac Latin 1 10000
                    return 850;
                default:
                    return 1252;
            }
        }

        #endregion

        /// <summary>
        /// Decodes the runtime alignment byte. The high nibble picks the row (0 up, 1 center, 2
        /// bottom) and the low nibble the column (0 left, 1 middle, 2 right), so 0x21 is
        /// MiddleBottom. Any other byte falls back to RightBottom.
        /// </summary>
        static FontDrawer.en_TextAlignment convertFromRtTextAlighmentToPcEnum(byte rtTextAlignment)
        {
            switch (rtTextAlignment)
            {
                case 0:
                    return FontDrawer.en_TextAlignment.LeftUp;
                case 1:
                    return FontDrawer.en_TextAlignment.MiddleUp;
                case 2:
                    return FontDrawer.en_TextAlignment.RightUp;

                case 0x10:
                    return FontDrawer.en_TextAlignment.LeftCenter;
                case 0x11:
                    return FontDrawer.en_TextAlignment.MiddleCenter;
                case 0x12:
                   return FontDrawer.en_TextAlignment.RightCenter;

                case 0x20:
                    return FontDrawer.en_TextAlignment.LeftBottom;
                case 0x21:
                    return FontDrawer.en_TextAlignment.MiddleBottom;
                case 0x22:
                    return FontDrawer.en_TextAlignment.RightBottom;
                
                default:
                    return FontDrawer.en_TextAlignment.RightBottom;
            }
        }

        /// <summary>
        /// Reads the CRCs stored in a .urc file through DAL. As a side effect, the first read
        /// converts the file's project images to 32 bpp and writes the DoneWith32bpp marker, so
        /// later reads skip the conversion. Missing CRC fields are simply left out of the
        /// dictionary. Fields that are present must parse as int, or int.Parse throws.
        /// </summary>
        private static Dictionary<string, int> getUrcFileCrcs(string filePath)
        {
            DAL dal = new DAL();
            dal.OpenConnectionToFile(filePath);
            dal.SetPrimaryKeys();

            Dictionary<string, int> crcsList = new Dictionary<string, int>();
            string IsDoneWith32bpp = dal.GetFieldDataForFieldName(TemplateInfoFieldName.DoneWith32bpp);
            string fontCRC = dal.GetFieldDataForFieldName(TemplateInfoFieldName.FontsCRC);
            string imagesCRC = dal.GetFieldDataForFieldName(TemplateInfoFieldName.ImagesCRC);

            // A null value means the marker was never written; its content is not checked.
            if (IsDoneWith32bpp == null)
            {
                convertAllProjectImagesTo32Bpp(dal);                
            }

            if (fontCRC != null)
            {
                crcsList.Add(XmlElements.CacheFontsCrcAttribute, int.Parse(fontCRC));
            }

            if (imagesCRC != null)
            {
                crcsList.Add(XmlElements.CacheImagesCrcAttribute, int.Parse(imagesCRC));
            }        
            
            dal.CloseConnection();
            dal = null;
            
            return crcsList;
        }

        /// <summary>
        /// Original 8bpp data is cleared, then the images are converted, and only then is the
        /// marker inserted. A conversion that is interrupted therefore leaves no marker and runs
        /// again on the next read.
        /// </summary>
        private static void convertAllProjectImagesTo32Bpp(DAL dal)
        {
            dal.ClearProjectImagesData8bppORG();
            dal.ConvertProjectImagesTo32Bpp();
            dal.InsertIntoTemplateInfo(TemplateInfoFieldName.DoneWith32bpp, "1");
        }

        /// <summary>
        /// Rewrites Cache.xml with the entry for cacheFilePath first, followed by every existing
        /// entry whose Path differs. Adding a path that is already listed therefore replaces its
        /// CRCs and moves it to the front.
        /// </summary>
        private static void appendCacheToXML(string cacheFilePath, Dictionary<string, int> crcsList)
        {
            XDocument doc = XDocument.Load(Utils.AssemblyPath() + Paths.CacheXML);

            XElement root = new XElement(XmlElements.CacheRootElement);

            
            var selector = from s in doc.Element(XmlElements.CacheRootElement).Elements()
                           where s.Attribute(XmlElements.CachePathAttribute).Value != cacheFilePath
                           select s;

            List<XElement> elements = selector.ToList<XElement>();
            
            // Slot 0 holds Path and slots 1 to Count hold the CRCs, in the dictionary's
            // enumeration order. {FontsCRC: 12, ImagesCRC: 34} gives Path, FontsCRC="12" and
            // ImagesCRC="34".
            XAttribute[] arr = new XAttribute[crcsList.Count() + 1];

            arr[0] = new XAttribute(XmlElements.CachePathAttribute, cacheFilePath);
            for (Int32 i = 1; i <= crcsList.Count(); i++)
            {
                arr[i] = new XAttribute(crcsList.ElementAt(i - 1).Key, crcsList.ElementAt(i - 1).Value);
            }

            XElement newElement = new XElement(XmlElements.CacheElement, arr);

            root.Add(newElement);        
            root.Add(elements);

            root.Save(Utils.AssemblyPath() + Paths.CacheXML);
        }

        /// <summary>
        /// Writes an empty CacheFiles root. The Resources folder is created first, because saving
        /// into a folder that does not exist fails.
        /// </summary>
        private static void createCacheXML()
        {
            XElement root = new XElement(XmlElements.CacheRootElement);
            if (!Directory.Exists(Utils.AssemblyPath() + Paths.ResourcesFolderName))
            {
                Directory.CreateDirectory(Utils.AssemblyPath() + Paths.ResourcesFolderName);
            }
            root.Save(Utils.AssemblyPath() + Paths.CacheXML);
        }

        /// <summary>
        /// Uses the same entry layout as appendCacheToXML, but starts a new document that holds
        /// only this entry. AddCacheDetailsToXML calls it only when Cache.xml is missing.
        /// </summary>
        private static void buildCacheXML(string cacheFilePath, Dictionary<string, int> crcsList)
        {
            XElement root = new XElement(XmlElements.CacheRootElement);

            XAttribute[] arr = new XAttribute[crcsList.Count() + 1];
            
            arr[0] = new XAttribute(XmlElements.CachePathAttribute, cacheFilePath);
            for (Int32 i = 1; i <= crcsList.Count(); i++)
            {
                arr[i] = new XAttribute(crcsList.ElementAt(i - 1).Key, crcsList.ElementAt(i - 1).Value);
            }

            XElement newElement = new XElement(XmlElements.CacheElement, arr);

            root.Add(newElement);
            if (!Directory.Exists(Utils.AssemblyPath() + Paths.ResourcesFolderName))
            {
                Directory.CreateDirectory(Utils.AssemblyPath() + Paths.ResourcesFolderName);
            }
            root.Save(Utils.AssemblyPath() + Paths.CacheXML);           
        }

        /// <summary>
        /// Decompresses a whole byte array in memory with Xceed's compressed-stream helper.
        /// </summary>
        internal static byte[] UnCompressData(byte[] src)
        {
            byte[] data = XceedCompressedStreamEx.Decompress(src);
            return data;
        }

        /// <summary>
        /// Reads a single operand.
        /// </summary>
        internal static OperandRequest GetOperandStructValue(byte[] binOperand, PLC plc)
        {
            return Utils.GetOperandStructValue(binOperand, (UInt16)1, plc);
        }

        /// <summary>
        /// Decodes an operand structure: byte 0 is the operand type, and the bytes from offset 2
        /// hold either a constant or an address. Signed and unsigned constants are read in place as
        /// 4-byte values with no PLC call. Any other type reads length operands through the PLC,
        /// starting at the UInt16 address. Values holds the results as objects.
        /// </summary>
        internal static OperandRequest GetOperandStructValue(byte[] binOperand, UInt16 length, PLC plc)
        {
            en_OperandTypes operandType = (en_OperandTypes)(binOperand[0]);
            OperandRequest res = new OperandRequest();

            switch (operandType)
            {
                case en_OperandTypes.DirectSignedConst:
                case en_OperandTypes.ConstSigned:
                    {
                        res.OperandType = operandType;
                        res.Values = new object[1];
                        res.Values[0] = BitConverter.ToInt32(binOperand, 2);
                        break;
                    }
                case en_OperandTypes.DirectUnsignedConst:
                case en_OperandTypes.ConstUnsigned:
                    {
                        // OperandType and OperandAddress are not assigned in this branch.
                        res.Values = new object[1];
                        res.Values[0] = BitConverter.ToUInt32(binOperand, 2);
                        break;
                    }
                default:
                    {
                        UInt16 operandAddress = BitConverter.ToUInt16(binOperand, 2);
                        // The raw type byte is translated through the driver's own table, so the
                        // driver's OperandTypes comes from that table and not from en_OperandTypes
                        // numbering.
                        ReadOperands reqRead = new ReadOperands { NumberOfOperands = length, OperandType = Utils.GetOperandTypeFromInt(binOperand[0]), StartAddress = operandAddress };
                        ReadWriteRequest[] requestArr = new ReadWriteRequest[] { reqRead };
                        plc.ReadWrite(ref requestArr);

                        object[] arr = reqRead.ResponseValues;
                        res.OperandType = operandType;
                        res.OperandAddress = operandAddress;
                        res.Values = arr;
                        break;
                    }
            }

            return res;
        }

        /// <summary>
        /// Searches the driver's binary operand table for the entry whose ByteValue equals
        /// operandType and parses that entry's name as an OperandTypes member. Single throws when
        /// no entry or more than one entry matches, and Enum.Parse throws when the name is not a
        /// member.
        /// </summary>
        internal static OperandTypes GetOperandTypeFromInt(int operandType)
        {
            KeyValuePair<string, Evteria.ComDriver.Messages.OperandType> pair = Evteria.ComDriver.Utils.FullBinaryOperandTypes.Single(dr => dr.Value.ByteValue == operandType);
            return (OperandTypes)Enum.Parse(typeof(OperandTypes), pair.Key);
        }

        #endregion

        #region PathHandle

        internal static string AssemblyPath()
        {
            string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase.Replace(@"file:///", ""));
            // The separator is added only when missing, because for a drive root GetDirectoryName
            // already returns a path such as C:\.
            if (path.Substring(path.Length - 1) != Path.DirectorySeparatorChar.ToString())
            {
                path = path + Path.DirectorySeparatorChar;
            }            

            return path;
        }

        #endregion

        /// <summary>
        /// Finds cache entries that match every CRC in crcsList. An element matches when each key
        /// exists as an attribute whose text equals the number's ToString. Extra attributes on the
        /// element are ignored, and an empty crcsList matches every element. Unlike the int
        /// overload, a missing Cache.xml yields an empty list without creating the file.
        /// </summary>
        internal static List<string> GetCacheFilePath(Dictionary<string, int> crcsList)
        {
            if (!File.Exists(Utils.AssemblyPath() + Paths.CacheXML))
            {
                return new List<string>();
            }

            List<string> cachFilePaths = new List<string>();
            XDocument doc = XDocument.Load(Utils.AssemblyPath() + Paths.CacheXML);

            // The comparison is by string, so an attribute stored as "012" would not equal 12.
            // Values written by this class come from int formatting, so they compare equal.
            Func<XElement, bool> fun = el => (crcsList.Keys.Where(k => ((el.Attribute(k) != null) && (crcsList[k].ToString() == el.Attribute(k).Value))).Count() == crcsList.Count());

            var selector = from e in doc.Element(XmlElements.CacheRootElement).Elements().Where(fun)
                                    select e.Attribute(XmlElements.CachePathAttribute).Value;


            cachFilePaths = (from p in selector select p).ToList<string>();

            return cachFilePaths;
        }

        /// <summary>
        /// Extracts every entry of the zip archive (mask *.*) into destinationFolder using Xceed's
        /// QuickZip.
        /// </summary>
        internal static void DecompressZipFile(string filePath, string destinationFolder)
        {
            QuickZip.Unzip(filePath, destinationFolder, "*.*");            
        }
    }
}
