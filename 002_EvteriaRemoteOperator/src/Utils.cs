/*
 * Collects static helpers for talking to a PLC through driver requests, keeping a local cache of
 * application files, and decoding binary records read from the controller. PLC memory reads go
 * through MultiMemoryRead, which shrinks the buffer size, splits the address list into chunks that
 * fit both the request and the reply, sends one request per chunk, and copies the joined replies
 * back into each entry's ResultBuffer. Cache bookkeeping uses a single XML index under the
 * per-user folder from AssemblyPath. GetCRCsFromFile reads CRCs from a cache file,
 * AddCacheDetailsToXML records them, and GetCacheFilePath and CheckCRC match PLC CRCs against that
 * index. The other helpers format operand values, scale values linearly, expand run-length encoded
 * images, and parse fixed-size records whose GetSize must equal the bytes their SetBytes reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Xml.Linq;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Linq.Expressions;
using Evteria.RemoteOperator.Fonts;
using Evteria.ComDriver;
using Xceed.Compression.Formats;
using Evteria.ComDriver.Messages.DataRequest;

namespace Evteria.RemoteOperator
{
    public static class Utils 
    {
        /// <summary>
        /// Returns the cache folder under the per-user application folder, with no trailing
        /// separator, unlike AssemblyPath itself.
        /// </summary>
        public static string GetCacheFilesFolder()
        {
            return AssemblyPath() + Paths.CacheFilesFolder;
        }



        /// <summary>
        /// Relative paths that are appended to AssemblyPath. Static fields initialize in
        /// declaration order, so a field may only build on fields declared above it. For example,
        /// CacheXML relies on CacheFilesFolder, and RA_TempUrcFileZip relies on
        /// TemplatesFolderName.
        /// </summary>
        internal static class Paths
        {
            internal static string ResourcesFolderName = "Resources";
            internal static string CacheFilesFolder = ResourcesFolderName + Path.DirectorySeparatorChar + "Cache Files";
            internal static string Images = ResourcesFolderName + Path.DirectorySeparatorChar + "Images";
            internal static string XML = ResourcesFolderName + Path.DirectorySeparatorChar + "XML";
            /// <summary>
            /// The cache index file lives inside the cache folder itself, so any code that saves it
            /// needs that folder to exist first.
            /// </summary>
            internal static string CacheXML = CacheFilesFolder + Path.DirectorySeparatorChar + "Cache.xml";
            internal static string PlcModels = XML + Path.DirectorySeparatorChar + "RemoteAccessPlcModels.xml";
            internal static string TemplatesRATemp = "Templates" + Path.DirectorySeparatorChar + "RA_Temp.urc";
            internal static string TemplatesFolderName = "Templates";
            internal static string RA_TempUrcFileZip = TemplatesFolderName + Path.DirectorySeparatorChar + "RA_Temp.zip"; 
        }
        
        /// <summary>
        /// Member names must match cache file extensions exactly, because GetCRCsFromFile turns the
        /// extension text into this enum with a case-sensitive Enum.Parse.
        /// </summary>
        internal enum en_CacheFileExtensions
        {
            ura,
            urc
        }
        /// <summary>
        /// Element and attribute names for the cache index and the PLC model files. The three CRC
        /// attribute names are also the dictionary keys that GetCRCsFromFile returns, so one string
        /// serves as both a key and an XML attribute name.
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
        /// Field names looked up in a .urc file's template info through the data access layer.
        /// DoneWith32bpp works as a marker that the image conversion has already run on that file.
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
            internal static string Bits = "Bits";
        }
        internal static class Tables
        {
            internal static string SystemImages = "SystemImages";
            internal static string ProjectImages = "ProjectImages";
            internal static string SystemFonts = "SystemFonts";
            internal static string TblFonts = "tblFonts";
        }
        internal static bool TemplateExtracted { get; set; }

        /// <summary>
        /// Packs a dotted version "a.b.c" into one number, (a*1000 + b)*100 + c. For example,
        /// "2.2.0" gives (2000+2)*100 + 0 = 200200, the threshold GetStorageTextStructParameters
        /// compares against, and "3.5.12" gives 300512. Any exception, such as null input, fewer
        /// than three parts or a part that is not a number, is swallowed and 0 is returned.
        /// </summary>
        internal static int GetOsVersionFromString(string osVersion)
        {
            int x3;
            int x2;
            int x1;

            var retNo = 0;

            try
            {
                var arrVer = osVersion.Split('.');
                x3 = Convert.ToInt32(arrVer[0]) * 1000;
                x2 = Convert.ToInt32(arrVer[1]);
                x1 = Convert.ToInt32(arrVer[2]);
                retNo = (x3 + x2) * 100;
                retNo += x1;
            }
            catch
            {
            }

            return retNo;
        }

        /// <summary>
        /// Sends command 0x16 with a 4-byte payload and reads the reply as two little-endian Int32
        /// values, the address at offset 2 and the length at offset 6. The GUID goes into payload
        /// bytes 2 and 3, low byte first. For example, GUID 300 becomes 44 and 1.
        /// </summary>
        internal static void GetDluAddressAndLengthByGuid(int guid, PLC plc, out int address, out int length)
        {
            var req1Data = new byte[4];
            req1Data[0] = 0x64; // aplication 100
            req1Data[2] = (byte)(guid % 256);
            req1Data[3] = (byte)(guid / 256);

            var resp1 = new BinaryRequest { CommandCode = 0x16, OutgoingBuffer = req1Data };

            ReadWriteRequest[] requests = { resp1 }; // send the request.
            plc.ReadWrite(ref requests);

            address = BitConverter.ToInt32(resp1.IncomingBuffer, 2);
            length = BitConverter.ToInt32(resp1.IncomingBuffer, 6);
        }

        /// <summary>
        /// Does the same lookup as GetDluAddressAndLengthByGuid, then issues a second request that
        /// reads length elements starting at the returned address. The first reply must arrive
        /// before the second request can be built. The caller gets the raw bytes of the second
        /// reply together with the address and length.
        /// </summary>
        internal static byte[] GetDluDataByGuid(int guid, PLC plc, out int address, out int length)
        {
            var req1Data = new byte[4];
            req1Data[0] = 0x64; // aplication 100
            req1Data[2] = (byte)(guid % 256);
            req1Data[3] = (byte)(guid / 256);

            var resp1 = new BinaryRequest { CommandCode = 0x16, OutgoingBuffer = req1Data };

            ReadWriteRequest[] requests = { resp1 }; // send the request.
            plc.ReadWrite(ref requests);

            address = BitConverter.ToInt32(resp1.IncomingBuffer, 2);
            length = BitConverter.ToInt32(resp1.IncomingBuffer, 6);

            resp1 = new BinaryRequest // send the next request.
                        {
                            CommandCode = 1,
                            SubCommand = 4,
                            Address = address,
                            ElementsCount = length,
                            ChunkSizeAlignment = 2
                        };

            // The same one-element array is reused, and the new request replaces the first one
            // before sending.
            requests[0] = resp1;
            plc.ReadWrite(ref requests);
            return resp1.IncomingBuffer;
        }

        /// <summary>
        /// Takes 28 off the PLC buffer size before the split, so every chunk is planned against
        /// that smaller size. The list is not replaced; the results come back in each item's
        /// ResultBuffer.
        /// </summary>
        internal static void MultiMemoryRead(ref List<MultiReadStruct> multiReadList, int plcBufferSize, PLC plc)
        {
            SplitAndSendMultiMemoryReadRequests(multiReadList, plcBufferSize - 28, plc);
        }

        /// <summary>
        /// One read entry: a start address, a byte count of at most 65535, and the bytes read,
        /// which SplitAndSendMultiMemoryReadRequests fills in.
        /// </summary>
        internal class MultiReadStruct
        {
            internal Int32 Address;
            internal UInt16 Length;
            internal byte[] ResultBuffer;
        }

        internal class ColorVisionEntityMultiReadRequestsContainer
        {
            internal Int32 Address;
            internal UInt16 Length;
            internal List<MultiReadStruct> Requests;
        }


        /// <summary>
        /// Sends one command 0x19 for each chunk that splitMultiMemoryReadRequests produces. Each
        /// request is the 4 bytes 'M','R','d' and an entry count, followed by 6 bytes per entry: a
        /// 4-byte address and then a 2-byte length. The replies are joined in chunk order. Split
        /// pieces cover their item's addresses in order, so the joined bytes line up with the
        /// original items in sequence.
        /// </summary>
        internal static void SplitAndSendMultiMemoryReadRequests(this List<MultiReadStruct> multiReadList, int plcBufferSize, PLC plc)
        {
            var requestsList = splitMultiMemoryReadRequests(multiReadList, plcBufferSize);

            List<byte> responseList = new List<byte>();


            foreach (List<MultiReadStruct> requestsWithinBufferSize in requestsList)
            {
                // The splitter always starts with one chunk, so empty input produces an empty
                // chunk. Skipping it means no request is sent.
                if (requestsWithinBufferSize.Any())
                {
                    byte[] cmdData = new byte[4];
                    List<byte> tempBuffer = new List<byte>();

                    cmdData[0] = (byte)'M';
                    cmdData[1] = (byte)'R';
                    cmdData[2] = (byte)'d';
                    // Only the low byte of the entry count fits in this field.
                    cmdData[3] = (byte)requestsWithinBufferSize.Count();

                    tempBuffer.AddRange(cmdData);

                    foreach (MultiReadStruct mrss in requestsWithinBufferSize)
                    {
                        tempBuffer.AddRange(BitConverter.GetBytes(mrss.Address));
                        tempBuffer.AddRange(BitConverter.GetBytes(mrss.Length));
                    }

                    BinaryRequest tempRequest = new BinaryRequest { CommandCode = 0x19 };
                    var outgoingBuffer = tempBuffer.ToArray();
                    tempRequest.OutgoingBuffer = outgoingBuffer;
                    ReadWriteRequest[] req = { tempRequest };
                    plc.ReadWrite(ref req);

                    responseList.AddRange(tempRequest.IncomingBuffer);
                }
            }

            //sum all lengths from multiReadList
            int totalListLength = 0;
            foreach (MultiReadStruct mrs in multiReadList)
                totalListLength += mrs.Length;

            // The joined replies must hold exactly as many bytes as the original items asked for
            // in total. Any shortfall or excess throws before any ResultBuffer is touched.
            if (totalListLength != responseList.Count()) 
            {
                throw new RemoteDisplayException("MR Command has encountered an unexpected problem.", eRemotePlcException.UnexpectedError);
            }

            var responseArray = responseList.ToArray();

            //update resultBuffer in each MultiReadStruct
            int lastCopyIndex = 0;
            // Cuts the joined reply into consecutive slices, one per original item, in list order.
            // Split pieces are never written back; only the caller's objects get buffers.
            foreach (MultiReadStruct mrs in multiReadList)
            {
                mrs.ResultBuffer = new byte[mrs.Length];

                Array.Copy(responseArray, lastCopyIndex, mrs.ResultBuffer, 0, mrs.Length);
                lastCopyIndex += mrs.Length;
                
            }
            
        }


        /// <summary>
        /// Groups entries into chunks under two budgets. The reply budget, plcBufferSize, is
        /// reduced by each entry's Length. The request budget, plcBufferSize minus the 4-byte
        /// header, is reduced by 6 per entry. An item that does not fit the remaining reply budget
        /// is cut, and its remainder opens a new chunk with both budgets reset. Example with size
        /// 100 and lengths 60 and 70: chunk 1 holds 60 and the first 40 bytes of the second item,
        /// and chunk 2 holds the last 30.
        /// </summary>
        private static List<List<MultiReadStruct>> splitMultiMemoryReadRequests(List<MultiReadStruct> multiReadList, int plcBufferSize)
        {
            ushort currentInBufferSize = (ushort)plcBufferSize;
            ushort currentOutBufferSize = (ushort)(plcBufferSize - 4);

            List<MultiReadStruct> requestsWithinBufferSize = new List<MultiReadStruct>();
            List<List<MultiReadStruct>> listOfBufferSizedRequests = new List<List<MultiReadStruct>>();
            // The first chunk is registered before the loop, so the list is never empty even when
            // the input is.
            listOfBufferSizedRequests.Add(requestsWithinBufferSize);

            foreach (MultiReadStruct mrs in multiReadList)
            {
                var currentRequest = mrs;

                // This check runs only at the start of each item. Within the split loop, a new
                // chunk resets both budgets, so the request budget drops by at most 6 before the
                // next check.
                if (currentOutBufferSize < 6) //if there is no more room for the smallest possible request
                {
                    requestsWithinBufferSize = new List<MultiReadStruct>();
                    listOfBufferSizedRequests.Add(requestsWithinBufferSize);
                    currentInBufferSize = (ushort)plcBufferSize;
                    currentOutBufferSize = (ushort)(plcBufferSize - 4);
                }

                bool keepSplitting = true;
                // Loops because a remainder can still be larger than a whole fresh reply budget.
                // In that case it is cut again and again, one chunk at a time.
                while (keepSplitting)
                {
                    var splitRequests = splitSingleRequest(currentRequest, currentInBufferSize).ToList();

                    requestsWithinBufferSize.Add(splitRequests[0]);
                    currentOutBufferSize -= 6;
                    currentInBufferSize -= splitRequests[0].Length;

                    if (splitRequests.Count() == 1)
                    {
                        keepSplitting = false;
                    }
                    else
                    {
                        currentRequest = splitRequests[1];
                        requestsWithinBufferSize = new List<MultiReadStruct>();
                        listOfBufferSizedRequests.Add(requestsWithinBufferSize);

                        currentInBufferSize = (ushort)plcBufferSize;
                        currentOutBufferSize = (ushort)(plcBufferSize - 4);
                    }
                }
            }

            return listOfBufferSizedRequests;
        }

        /// <summary>
        /// Yields the request unchanged if it fits the remaining reply budget. Otherwise it yields
        /// two new entries: the first covers exactly the remaining budget, and the second starts
        /// that many bytes further on and covers the rest. For example, address 1000 with length 70
        /// and budget 40 gives (1000, 40) and (1040, 30).
        /// </summary>
        private static IEnumerable<MultiReadStruct> splitSingleRequest(MultiReadStruct request, ushort currentInBufferSize)
        {
            if (request.Length <= currentInBufferSize)
            {
                yield return request;
            }
            else
            {
                yield return new MultiReadStruct { Address = request.Address, Length = currentInBufferSize };
                yield return new MultiReadStruct { Address = request.Address + currentInBufferSize, Length = (UInt16)(request.Length - currentInBufferSize) };
            }
        }

        /// <summary>
        /// Returns the CRCs stored in a cache file, keyed by the CRC attribute names. The extension
        /// after the last dot chooses the format. A name without a dot throws a display exception.
        /// An extension that names no member makes Enum.Parse throw before the switch, so the
        /// default case is reached only by a numeric extension.
        /// </summary>
        internal static Dictionary<string, int> GetCRCsFromFile(string filePath)
        {
            Dictionary<string, int> crcResultsList = new Dictionary<string, int>();
            if (filePath.Contains('.')==false)
                throw new RemoteDisplayException("Invalid Cache Path", eRemotePlcException.GeneralException);

            int startIndex = filePath.LastIndexOf('.');
            en_CacheFileExtensions fileExtension = (en_CacheFileExtensions)Enum.Parse(typeof(en_CacheFileExtensions), filePath.Substring(startIndex + 1));

            switch (fileExtension)
            {
                case en_CacheFileExtensions.ura:
                    var cacheBytes = File.ReadAllBytes(filePath);
                    // A .ura file carries one display CRC in bytes 8 to 11, read with
                    // BitConverter. A file shorter than 12 bytes throws.
                    int crc = BitConverter.ToInt32(new Byte[] { cacheBytes[8], cacheBytes[9], cacheBytes[10], cacheBytes[11] }, 0);
                    crcResultsList.Add(XmlElements.CacheDisplaysCrcAttribute, crc);

                    break;
                case en_CacheFileExtensions.urc:
                    return getUrcFileCrcs(filePath);
                default:
                    throw new RemoteDisplayException("Invalid Cache file extension", eRemotePlcException.GeneralException);
            }

            return crcResultsList;
        }

        /// <summary>
        ///568.47 - Solution for application cache when app is converted to 32bit.
        /// </summary>
        private static Dictionary<string, int> getUrcFileCrcs(string filePath)
        {
            // Opens the .urc file as a database, reads the three template info fields, and may
            // convert the file's images before returning. Reading CRCs can therefore change the
            // file. Each CRC is added only when its field exists, so the result may hold zero, one
            // or two entries. A value that is not an integer makes int.Parse throw.
            var db = new DAL();
            db.OpenConnectionToFile(filePath);
            db.SetPrimaryKeys();

            var retList = new Dictionary<string, int>();
            var done = db.GetFieldDataForFieldName(TemplateInfoFieldName.DoneWith32bpp);
            var fontsCRC = db.GetFieldDataForFieldName(TemplateInfoFieldName.FontsCRC);
            var imagesCRC = db.GetFieldDataForFieldName(TemplateInfoFieldName.ImagesCRC);

            // A missing DoneWith32bpp field triggers the conversion, and the conversion writes
            // that field. Later reads of the same file skip the conversion.
            if (done == null)
                convertAllProjectImagesTo32Bpp(db);

            if (fontsCRC != null)
                retList.Add(XmlElements.CacheFontsCrcAttribute, int.Parse(fontsCRC));
            if( imagesCRC != null)
                retList.Add(XmlElements.CacheImagesCrcAttribute, int.Parse(imagesCRC));
           
            db.CloseConnection();
            db = null;

            return retList;
        }

        /// <summary>
        ///568.47 - Solution for application cache when app is converted to 32bit.
        /// </summary>
        private static void convertAllProjectImagesTo32Bpp(DAL dal)
        {
            // The done marker is written last. If clearing or conversion throws, the file stays
            // unmarked and the conversion runs again on the next getUrcFileCrcs call.
            dal.ClearProjectImagesData8bppORG();
            dal.ConvertProjectImagesTo32Bpp();
            dal.InsertIntoTemplateInfo(TemplateInfoFieldName.DoneWith32bpp, "1");

        }

        /// <summary>
        /// Creates the index file if it is missing, otherwise merges in the entry. Either way the
        /// file ends up with an entry whose Path is cacheFilePath and that has one attribute per
        /// CRC key, for example Path="x.urc" FontsCRC="5" ImagesCRC="7".
        /// </summary>
        internal static void AddCacheDetailsToXML(string cacheFilePath, Dictionary<string, int> crcsList)
        {
            if (!File.Exists(AssemblyPath() + Paths.CacheXML))
            {
                buildCacheXML(cacheFilePath, crcsList);
            }
            else
            {
                appendCacheToXML(cacheFilePath, crcsList);
            }
        }

        /// <summary>
        /// Finds index entries whose DisplaysCRC attribute equals crc, creating an empty index
        /// first if none exists. Stored Path values are treated as names relative to the cache
        /// folder, so each match comes back as a full path. A DisplaysCRC that is not a number
        /// makes Convert.ToInt32 throw.
        /// </summary>
        internal static List<string> GetCacheFilePath(int crc)
        {
            if (!File.Exists(AssemblyPath() + Paths.CacheXML))
                createCacheXML();

            var xdoc = XDocument.Load(AssemblyPath() + Paths.CacheXML);

            List<string> selectedCacheFilePath = (from el in xdoc.Element(XmlElements.CacheRootElement).Elements()
                                                  where el.Attribute(XmlElements.CacheDisplaysCrcAttribute) != null
                                                        && Convert.ToInt32(el.Attribute(XmlElements.CacheDisplaysCrcAttribute).Value) == crc
                                                  select el.Attribute(XmlElements.CachePathAttribute).Value).ToList();
            for (int i = 0; i < selectedCacheFilePath.Count(); i++)
            {
                selectedCacheFilePath[i] = AssemblyPath() + Paths.CacheFilesFolder + Path.DirectorySeparatorChar + selectedCacheFilePath[i];
            }
            return selectedCacheFilePath;
        }

        /// <summary>
        /// Returns true when every CRC stored in the file has the same key and value in crcFromPLC.
        /// Extra PLC keys are ignored. For example, file {FontsCRC:5, ImagesCRC:7} against PLC
        /// {FontsCRC:5, ImagesCRC:7, DisplaysCRC:9} counts 2 matches, which equals 2, so the result
        /// is true. A .urc with neither CRC field gives 0 == 0, which is also true.
        /// </summary>
        internal static bool CheckCRC(Dictionary<string, int> crcFromPLC, string path)
        {
            var crcFromFile = GetCRCsFromFile(path);
            return crcFromPLC.Keys.Count(k => crcFromFile.ContainsKey(k) && crcFromPLC[k] == crcFromFile[k]) == crcFromFile.Count;
        }

        /// <summary>
        /// Reads single-byte characters until the first zero byte or the end of the array. Each
        /// byte value becomes one char directly, with no code page applied, so bytes above 127 map
        /// to the matching Unicode code points.
        /// </summary>
        internal static string GetTextFromByteArray(byte[] binData)
        {
            string text = "";
            for (int i = 0; i < binData.Length && binData[i] != 0; i++)
                text += (char)binData[i];
            return text;
        }

        /// <summary>
        /// Parses a text struct with this layout: a UInt16 font index at 0, a colour byte at 2, a
        /// line count at 3, then one 6-byte record per line from offset 6. Each record holds an
        /// Int32 display address and a UInt16 text offset that counts from that record's own start.
        /// With zero lines, all three outputs are empty arrays.
        /// </summary>
        internal static void GetTextStructParameters(byte[] binTextStruct, ref int fontIndex, ref int textColorIndex, out int[] left, out int[] top, out string[] textLines, int displayWidth)
        {
            string text = "";
            fontIndex = BitConverter.ToUInt16(binTextStruct, 0);
            textColorIndex = binTextStruct[2];
            int linesCount = binTextStruct[3];
            int reserved = binTextStruct[4];

            if (linesCount > 0)
            {
                int lineOffset = 6;
                left = new int[linesCount];
                top = new int[linesCount];
                for (int line = 0; line < linesCount; line++)
                {
                    // Lines are joined with CR LF and split again at the end. textLines has one
                    // entry per line unless a line's own bytes contain CR LF.
                    if (line > 0)
                        text += "\r\n";

                    int x;
                    int y;
                    DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(binTextStruct, lineOffset), out x, out y, displayWidth);
                    left[line] = x;
                    top[line] = y;

                    // The offset is relative to the line record. For example, the record at 6 with
                    // offset 12 has its text at 18, and the record at 12 with offset 10 has its
                    // text at 22. The text must be zero-terminated inside the array, or indexing
                    // runs past its end.
                    int charIndex = BitConverter.ToUInt16(binTextStruct, lineOffset + 4) + lineOffset;
                    for (; binTextStruct[charIndex] != 0; charIndex++)
                        text += (char)binTextStruct[charIndex];

                    lineOffset += 6;
                }
                textLines = text.Split(new[] { "\r\n" }, StringSplitOptions.None);
                return;
            }

            left = new int[0];
            top = new int[0];
            textLines = new string[0];
        }

        /// <summary>
        /// Produces a single positioned line from a storage string on the PLC. The font index read
        /// from the struct is always replaced, because ReadStorageStringParamsFromPlc assigns
        /// fontIndex as an out value. An indirect struct reads the string whose id is
        /// operandLinkValue and places it at 0,0. A direct struct uses the storage id at offset 10
        /// and picks its position from a table of Int32 display addresses starting at offset 12.
        /// </summary>
        internal static void GetStorageTextStructParameters(byte[] binTextStruct, ref int fontIndex, ref int textColorIndex, out int[] left, out int[] top, out string[] textLines, out FontDrawer.en_TextAlignment textAlignment, bool isIndirect, int operandLinkValue, int displayWidth, int osVersion, PLC plc)
        {
            fontIndex = BitConverter.ToUInt16(binTextStruct, 0);
            textColorIndex = binTextStruct[2];
            int storageId = BitConverter.ToUInt16(binTextStruct, 10);

            // Alignment is taken from byte 5 only when the OS version is at least 200200, which is
            // "2.2.0" as packed by GetOsVersionFromString. Below that, the alignment is None.
            if (osVersion >= 200200)
                textAlignment = convertFromRtTextAlighmentToPcEnum(binTextStruct[5]);
            else
                textAlignment = FontDrawer.en_TextAlignment.None;

            left = new int[1];
            top = new int[1];
            textLines = new string[1];
            string textLine;

            if (isIndirect)
            {
                ReadStorageStringParamsFromPlc(operandLinkValue, out textLine, out fontIndex, plc);
                left[0] = 0;
                top[0] = 0;
                textLines[0] = textLine;
                return;
            }

            ReadStorageStringParamsFromPlc(storageId, out textLine, out fontIndex, plc);

            // The MI operand at address 491 is read as a 1-based index into the position table.
            // For example, index 3 selects the Int32 at 12 + 2*4 = 20. An index of 0 or less would
            // point before offset 12.
            var positionRequest = new ReadOperands { NumberOfOperands = 1, OperandType = OperandTypes.MI, StartAddress = 491 };
            ReadWriteRequest[] requests = { positionRequest };
            plc.ReadWrite(ref requests);

            int positionIndex = Convert.ToInt16(((object[])positionRequest.ResponseValues)[0]);
            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(binTextStruct, 12 + (positionIndex - 1) * 4), out left[0], out top[0], displayWidth);
            textLines[0] = textLine;
        }

        /// <summary>
        /// Sends command 0x1B with payload 1, 0 and then the storage id as a little-endian Int16.
        /// Only when reply byte 1 equals 1 are the font (byte 2) and the text (from byte 4 up to a
        /// zero byte) taken. Otherwise the text is empty and the font is 0.
        /// </summary>
        internal static void ReadStorageStringParamsFromPlc(int storageId, out string textLine, out int fontIndex, PLC plc)
        {
            textLine = "";
            fontIndex = 0;

            var requestData = new byte[4];
            requestData[0] = 1;
            Array.Copy(BitConverter.GetBytes((short)storageId), 0, requestData, 2, 2);

            var request = new BinaryRequest { CommandCode = 0x1B, OutgoingBuffer = requestData };
            ReadWriteRequest[] requests = { request };
            plc.ReadWrite(ref requests);

            if (request.IncomingBuffer[1] == 1)
            {
                fontIndex = request.IncomingBuffer[2];
                for (int i = 4; request.IncomingBuffer[i] != 0; i++)
                    textLine += (char)request.IncomingBuffer[i];
            }
        }

        /// <summary>
        /// Formats an operand value in hex with no padding for non-negative values. For example,
        /// 255 gives "FF". Negative long values print as 16 two's-complement digits, and the code
        /// keeps the last 4 digits for int types or the last 8 for long types. For example, -2 as
        /// MemoryInt gives "FFFE". DW types print the raw long, and any other type returns an empty
        /// string.
        /// </summary>
        internal static string ConvertNumericToHex(long number, en_OperandTypes operandType)
        {
            int length = 0;
            string hex = "";

            switch (operandType)
            {
                case en_OperandTypes.MemoryInt:
                case en_OperandTypes.SystemInt:
                case en_OperandTypes.FastInt:
                    length = 4;
                    if (number < 0)
                    {
                        hex = number.ToString("X").PadLeft(length, 'F');
                        hex = hex.Substring(hex.Length - length, length);
                    }
                    else
                    {
                        hex = number.ToString("X");
                    }
                    break;
                case en_OperandTypes.MemoryLong:
                case en_OperandTypes.SystemLong:
                case en_OperandTypes.FastLong:
                    length = 8;
                    if (number < 0)
                    {
                        hex = number.ToString("X").PadLeft(length, 'F');
                        hex = hex.Substring(hex.Length - length, length);
                    }
                    else
                    {
                        hex = number.ToString("X");
                    }
                    break;
                case en_OperandTypes.DW:
                case en_OperandTypes.SystemDW:
                case en_OperandTypes.FastDW:
                    hex = number.ToString("X");
                    break;
            }

            return hex;
        }

        /// <summary>
        /// Formats an operand value in binary. Non-negative values keep their natural width, for
        /// example 5 gives "101". Negative values start as 64 two's-complement bits and are cut to
        /// the last 16 bits for int types or the last 32 bits for long and DW types. For example,
        /// -3 as MemoryInt gives "1111111111111101". A negative value of any other type has length
        /// 0 and becomes an empty string.
        /// </summary>
        internal static string ConvertNumericToBinary(long number, en_OperandTypes operandType)
        {
            int length = 0;
            string binary = Convert.ToString(number, 2);

            switch (operandType)
            {
                case en_OperandTypes.MemoryInt:
                case en_OperandTypes.SystemInt:
                case en_OperandTypes.FastInt:
                    length = 16;
                    break;
                case en_OperandTypes.MemoryLong:
                case en_OperandTypes.SystemLong:
                case en_OperandTypes.DW:
                case en_OperandTypes.SystemDW:
                case en_OperandTypes.FastLong:
                case en_OperandTypes.FastDW:
                    length = 32;
                    break;
            }

            if (number < 0)
            {
                binary = binary.PadLeft(length, '1');
                binary = binary.Substring(binary.Length - length, length);
            }

            return binary;
        }

        /// <summary>
        /// Rebuilds a float from the low four bytes of the long, swapping the two 16-bit halves.
        /// For example, 0x3F80 gives bytes 80 3F 00 00, which are reordered to 00 00 80 3F, the
        /// pattern for 1.0. The float's high word is expected in the low 16 bits of number.
        /// </summary>
        internal static string ConvertNumericToFloat(long number)
        {
            byte[] bytes = BitConverter.GetBytes(number);
            return BitConverter.ToSingle(new byte[] { bytes[2], bytes[3], bytes[0], bytes[1] }, 0).ToString();
        }

        /// <summary>
        /// Maps value from the range minX..maxX onto minY..maxY with integer maths, rounding to the
        /// nearest result. Equal Y bounds return minY before the X bounds are checked. Equal X
        /// bounds return -1.
        /// </summary>
        internal static long GetLinearizedValue(int value, int minX, int maxX, int minY, int maxY)
        {
            if (maxY == minY)
                return minY;
            if (maxX == minX)
                return -1;

            try
            {
                int numerator = (maxY - minY) * (value - minX);
                int rounding = (maxX - minX) / 2;
                // The half-divisor is pushed in the numerator's direction, because integer
                // division truncates toward zero. This makes ties round away from zero. For
                // example, with X 0..3 and Y 0..10, value 2 gives (20+1)/3 = 7, and value -2 gives
                // (-20-1)/3 = -7.
                rounding = (numerator ^ rounding) > 0 ? rounding : -rounding;
                int divisor = maxX - minX;
                if (divisor != 0)
                    return (numerator + rounding) / divisor + minY;
                return -1;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// The unsigned version of GetLinearizedValue, which always adds half the divisor. For
        /// example, value 3 with X 0..4 and Y 0..1000 gives (3000+2)/4 = 750. Equal Y bounds return
        /// dwMinY, and equal X bounds return uint.MaxValue. A product too large for uint makes
        /// Convert.ToUInt32 throw, which the catch turns into uint.MaxValue.
        /// </summary>
        internal static long GetLinearizedValueUnsigned(uint value, uint dwMinX, uint dwMaxX, uint dwMinY, uint dwMaxY)
        {
            if (dwMinY == dwMaxY)
                return dwMinY;
            if (dwMaxX == dwMinX)
                return uint.MaxValue;

            try
            {
                uint numerator = Convert.ToUInt32((long)(dwMaxY - dwMinY) * (long)(value - dwMinX));
                uint rounding = (dwMaxX - dwMinX) / 2;
                uint divisor = dwMaxX - dwMinX;
                if (divisor != 0)
                    return (numerator + rounding) / divisor + dwMinY;
                return uint.MaxValue;
            }
            catch
            {
                return uint.MaxValue;
            }
        }

        /// <summary>
        /// Maps a font charset number to a Windows code page number. Any charset not listed falls
        /// back to 1252, which is the same result as charset 0.
        /// </summary>
        internal static int getCodePageByCharset(int charset)
        {
            switch (charset)
            {
                case 0: return 1252;
                case 1: return 0;
                case 2: return 42;
                case 77: return 10000;
                case 78: return 10001;
                case 79: return 10003;
                case 80: return 10008;
                case 81: return 10002;
                case 83: return 10005;
                case 84: return 10004;
                case 85: return 10006;
                case 86: return 10081;
                case 87: return 10021;
                case 88: return 10029;
                case 89: return 10007;
                case 128: return 932;
                case 129: return 949;
                case 130: return 1361;
                case 134: return 936;
                case 136: return 950;
                case 161: return 1253;
                case 162: return 1254;
                case 163: return 1258;
                case 177: return 1255;
                case 178: return 1256;
                case 186: return 1257;
                case 204: return 1251;
                case 222: return 874;
                case 238: return 1250;
                case 254: return 437;
                case 255: return 850;
                default: return 1252;
            }
        }

        /// <summary>
        /// The high nibble selects the row (0 top, 1 centre, 2 bottom) and the low nibble selects
        /// the column (0 left, 1 middle, 2 right). Any other byte falls back to RightBottom, the
        /// same result as 0x22.
        /// </summary>
        private static FontDrawer.en_TextAlignment convertFromRtTextAlighmentToPcEnum(byte rtTextAlignment)
        {
            switch (rtTextAlignment)
            {
                case 0x00: return FontDrawer.en_TextAlignment.LeftUp;
                case 0x01: return FontDrawer.en_TextAlignment.MiddleUp;
                case 0x02: return FontDrawer.en_TextAlignment.RightUp;
                case 0x10: return FontDrawer.en_TextAlignment.LeftCenter;
                case 0x11: return FontDrawer.en_TextAlignment.MiddleCenter;
                case 0x12: return FontDrawer.en_TextAlignment.RightCenter;
                case 0x20: return FontDrawer.en_TextAlignment.LeftBottom;
                case 0x21: return FontDrawer.en_TextAlignment.MiddleBottom;
                case 0x22: return FontDrawer.en_TextAlignment.RightBottom;
                default: return FontDrawer.en_TextAlignment.RightBottom;
            }
        }

        /// <summary>
        /// Rewrites the whole index. Every existing entry whose Path equals cacheFilePath is
        /// dropped, so each path appears at most once. The new entry goes first and the remaining
        /// entries keep their order after it. Every existing entry must have a Path attribute, or
        /// the filter throws.
        /// </summary>
        private static void appendCacheToXML(string cacheFilePath, Dictionary<string, int> crcsList)
        {
            var xmlDoc = XDocument.Load(AssemblyPath() + Paths.CacheXML);

            XElement elRoot = new XElement(XmlElements.CacheRootElement);

            var valuesFromOldElements = (from el in xmlDoc.Element(XmlElements.CacheRootElement).Elements() where el.Attribute(XmlElements.CachePathAttribute).Value != cacheFilePath select el).ToList();

            // Path always comes first, and each CRC key becomes one attribute holding its integer
            // value. A key repeated in the dictionary cannot happen, so attribute names stay
            // unique.
            var attrs = new XAttribute[crcsList.Count() + 1];
            attrs[0] = new XAttribute(XmlElements.CachePathAttribute, cacheFilePath);
            for (int i = 1; i <= crcsList.Count(); i++)
            {
                attrs[i] = new XAttribute(crcsList.ElementAt(i - 1).Key, crcsList.ElementAt(i - 1).Value);
            }

            XElement elCache = new XElement(XmlElements.CacheElement, attrs);
          
            elRoot.Add(elCache);

            elRoot.Add(valuesFromOldElements);

            elRoot.Save(AssemblyPath() + Paths.CacheXML);
        }

        /// <summary>
        /// Creates the resources folder and the cache folder if they are missing, then saves an
        /// index that has only its root element.
        /// </summary>
        private static void createCacheXML()
        {
            XElement elRoot = new XElement(XmlElements.CacheRootElement);
            if (!Directory.Exists(AssemblyPath() + Paths.ResourcesFolderName))
            {
                Directory.CreateDirectory(AssemblyPath() + Paths.ResourcesFolderName);
            }
           
            if (!Directory.Exists(AssemblyPath() + Paths.CacheFilesFolder))
            {
                Directory.CreateDirectory(AssemblyPath() + Paths.CacheFilesFolder);
            }
            elRoot.Save(AssemblyPath() + Paths.CacheXML);


        }

        /// <summary>
        /// Writes a fresh index holding a single entry built the same way as in appendCacheToXML.
        /// Any previous index file is overwritten.
        /// </summary>
        private static void buildCacheXML(string cacheFilePath, Dictionary<string, int> crcsList)
        {
            XElement elRoot = new XElement(XmlElements.CacheRootElement);
            var attrs = new XAttribute[crcsList.Count() + 1];
            attrs[0] = new XAttribute(XmlElements.CachePathAttribute, cacheFilePath);
            for (int i = 1; i <= crcsList.Count(); i++)
            {
                attrs[i] = new XAttribute(crcsList.ElementAt(i - 1).Key, crcsList.ElementAt(i - 1).Value);
            }


            XElement elCache = new XElement(XmlElements.CacheElement, attrs);
              
            elRoot.Add(elCache);

            if (!Directory.Exists(AssemblyPath() + Paths.ResourcesFolderName))
            {
                Directory.CreateDirectory(AssemblyPath() + Paths.ResourcesFolderName);
            }

            elRoot.Save(AssemblyPath() + Paths.CacheXML);


        }

        /// <summary>
        /// Thin wrappers over the compression library, so callers never touch its stream types
        /// directly.
        /// </summary>
        internal static byte[] UnCompressData(byte[] src)
        {
            return XceedCompressedStreamEx.Decompress(src);
        }

        internal static byte[] CompressData(byte[] src)
        {
            return XceedCompressedStreamEx.Compress(src);
        }

        /// <summary>
        /// Computes a CRC-32 over the whole array, starting from 0.
        /// </summary>
        internal static int CalcCrc(byte[] src)
        {
            return ChecksumStream.CalculateCrc32(src, 0, src.Length, 0);
        }


        /// <summary>
        /// Expands 8-bit run-length data. A control byte above 128 copies the next (n-128) bytes
        /// literally. A control byte of 128 or less repeats the following byte n times. For
        /// example, 83 A B C 04 X gives A B C X X X X. Input that ends partway through a run throws
        /// an index exception.
        /// </summary>
        internal static byte[] UnCompressDataRlc(byte[] src)
        {
            List<byte> imageBuffer = new List<byte>();

            int i = 0;

            while (i < src.Length)
            {
                int segmentLength = src[i++];
                if (segmentLength > 128)
                {
                    segmentLength -= 128;
                    for (int j = 1; j <= segmentLength; j++)
                    {
                        imageBuffer.Add(src[i++]);
                    }
                }
                else
                {
                    //read one byte and repeate
                    int readByte = src[i++];
                    for (int j = 1; j <= segmentLength; j++)
                    {
                        imageBuffer.Add((byte)readByte);
                    }
                }
            }

            return imageBuffer.ToArray();
        }

        /// <summary>
        ///  2 bytes inside have to be used
        /// </summary>
        internal static byte[] UnCompressDataRlcFor16Bpp(byte[] src)
        {
            List<short> imageBuffer = new List<short>();

            int i = 0;

            while (i < src.Length)
            {
                int segmentLength = BitConverter.ToUInt16(src, i);
                i += 2;
                if (segmentLength > 32768)
                {
                    segmentLength -= 32768;
                    for (int j = 1; j <= segmentLength; j++)
                    {
                        var b = BitConverter.ToInt16(src, i);
                        imageBuffer.Add(b);
                        i += 2;
                    }
                }
                else
                {
                    //read one byte and repeate
                    int readByte = BitConverter.ToInt16(src, i);
                    i += 2;

                    for (int j = 1; j <= segmentLength; j++)
                    {
                        imageBuffer.Add((short)readByte);
                    }
                }
            }

            // The collected words are copied back to bytes in memory order, two bytes per word.
            var ret = new byte[imageBuffer.Count * 2];
            Buffer.BlockCopy(imageBuffer.ToArray(), 0, ret, 0, ret.Length);
            return ret;
        }

        /// <summary>
        /// Reads a single operand, the common case.
        /// </summary>
        internal static OperandRequest GetOperandStructValue(byte[] binOperand, PLC plc) { return GetOperandStructValue(binOperand, 1, plc); }

        /// <summary>
        /// Decodes a binary operand whose type is byte 0. Signed and unsigned constants are read
        /// straight from offset 2 as Int32 or UInt32, with no PLC traffic. Any other type treats
        /// offset 2 as a UInt16 start address and reads length operands of that type from the PLC.
        /// For those types, Values holds one element per operand read.
        /// </summary>
        internal static OperandRequest GetOperandStructValue(byte[] binOperand, ushort length, PLC plc)
        {
            en_OperandTypes opType = (en_OperandTypes)binOperand[0];

            OperandRequest oResult;
            oResult = new OperandRequest();

            switch (opType)
            {
                case en_OperandTypes.ConstSigned:
                case en_OperandTypes.DirectSignedConst:
                    oResult.OperandType = opType;
                    oResult.Values = new object[1];
                    oResult.Values[0] = BitConverter.ToInt32(binOperand, 2);
                    break;
                case en_OperandTypes.ConstUnsigned:
                case en_OperandTypes.DirectUnsignedConst:
                    oResult.Values = new object[1];
                    oResult.Values[0] = BitConverter.ToUInt32(binOperand, 2);
                    break;
                default:
                    ushort nStartAddr = BitConverter.ToUInt16(binOperand, 2);

                    ReadOperands req = new ReadOperands();

                    req.NumberOfOperands = length;
                    req.OperandType = GetOperandTypeFromInt(binOperand[0]);
                    req.StartAddress = nStartAddr;

                    ReadWriteRequest[] requests = { req };
                    plc.ReadWrite(ref requests);

                    object[] ret = (object[])req.ResponseValues;

                    oResult.OperandType = opType;
                    oResult.OperandAddress = nStartAddr;
                    oResult.Values = ret;
                    break;
            }

            return oResult;
        }


        /// <summary>
        /// Looks up the driver's operand table for the single entry whose ByteValue equals
        /// operandType, then parses its key name as an OperandTypes member. Single throws if no
        /// entry matches, or if more than one does.
        /// </summary>
        internal static OperandTypes GetOperandTypeFromInt(int operandType)
        {
            var item = (Evteria.ComDriver.Utils.FullBinaryOperandTypes.Single(dr => dr.Value.ByteValue == operandType));
            return (OperandTypes)Enum.Parse(typeof(OperandTypes), item.Key); 
        }

        /// <summary>
        /// Returns the program's per-user folder under local application data, always ending with a
        /// separator. Every cache path in this class is appended to it directly.
        /// </summary>
        internal static string AssemblyPath()
        {
            string path = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Evteria"), "Remote Operator");
            if (path.Substring(path.Length - 1) != Path.DirectorySeparatorChar.ToString())
                path += Path.DirectorySeparatorChar.ToString();
            return path;
        }
       
    
        /// <summary>
        /// Returns full paths of index entries that carry every key in crcsList with the same
        /// value, compared as strings. Extra attributes on an entry do not matter. An empty
        /// dictionary therefore matches every entry. Unlike the int overload, a missing index
        /// returns an empty list and no file is created.
        /// </summary>
        internal static List<string> GetCacheFilePath(Dictionary<string, int> crcsList)
        {
            if (!File.Exists(AssemblyPath() + Paths.CacheXML))
                return new List<string>();

            var xdoc = XDocument.Load(AssemblyPath() + Paths.CacheXML);

            Func<XElement, bool> selector = el =>
                crcsList.Keys.Where(k => el.Attribute(k) != null && crcsList[k].ToString() == el.Attribute(k).Value).Count() == crcsList.Count;

            List<string> selectedCacheFilePath = (from el in xdoc.Element(XmlElements.CacheRootElement).Elements().Where(selector) select el.Attribute(XmlElements.CachePathAttribute).Value).ToList();
            for (int i = 0; i < selectedCacheFilePath.Count(); i++)
            {
                selectedCacheFilePath[i] = AssemblyPath() + Paths.CacheFilesFolder + Path.DirectorySeparatorChar + selectedCacheFilePath[i];
            }
            return selectedCacheFilePath;
        }


        /// <summary>
        /// Extracts every file in the archive into destinationFolder.
        /// </summary>
        internal static void DecompressZipFile(string filePath, string destinationFolder)
        {
            Xceed.Zip.QuickZip.Unzip(filePath, destinationFolder,"*.*");
        }

        /// <summary>
        /// Prefix for a Jet OLE DB connection string; the data file path is appended directly after
        /// the equals sign.
        /// </summary>
        internal static string OleDbConnectionStringProvider = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=";
  
        /// <summary>
        /// Thirty-eight Int16 string ids read in field order from a little-endian buffer. GetSize
        /// returns 38*2 = 76, and MainDluInfoData uses it to slice out exactly these bytes. A field
        /// added or removed must change both SetBytes and GetSize.
        /// </summary>
        internal class AlarmDisplaysStrings
        {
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

            public AlarmDisplaysStrings(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));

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

            public static int GetSize() { return 38 * 2; }
        }

        /// <summary>
        /// Eight 6-byte operand descriptors plus one date format byte, 8*6 + 1 = 49 bytes. ReadByte
        /// throws if the buffer ends before the last byte.
        /// </summary>
        internal class AlarmGlobalProps
        {
            public Byte[] byInOpPause = new Byte[6];
            public Byte[] byOutOpNumOfAct = new Byte[6];
            public Byte[] byOutOpIsAct = new Byte[6];
            public Byte[] byOutOpViewPend = new Byte[6];
            public Byte[] byOutOpAckPend = new Byte[6];
            public Byte[] byOutOpRstPend = new Byte[6];
            public Byte[] byOutOpIsPend = new Byte[6];
            public Byte[] byInClearAllAlarms = new Byte[6];
            public Byte byDateFormat;

            public AlarmGlobalProps(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));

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

            public static int GetSize() { return 49; }
        }

        /// <summary>
        /// Image header of 4+4+2+2+4+1+1+2+4 = 24 bytes, read in order with BinaryReader's
        /// little-endian integers.
        /// </summary>
        internal class ImageHeader
        {
            public Int32 Crc; //      unsigned long  	Crc;
            public Int32 ImgLengthInWords;	// unsigned long	ImgLengthInWords;
            public Int16 Dx;	// unsigned short	Dx;
            public Int16 Dy;//unsigned short	Dy;
            public Int32 ImgAddrInFlash;	//unsigned long	ImgAddrInFlash;
            public Byte ImageType;//unsigned char	ImageType;
            public Byte CompressionType;	//unsigned char	CompressionType;
            public Int16 spare_int_for_alignment;// unsigned short	spare_int_for_alignment;		
            public Int32 NumOfBytesInFlash;	//unsigned long	NumOfBytesInFlash;

            public ImageHeader(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
                this.Crc = br.ReadInt32();
                this.ImgLengthInWords = br.ReadInt32();
                this.Dx = br.ReadInt16();
                this.Dy = br.ReadInt16();
                this.ImgAddrInFlash = br.ReadInt32(); ;
                this.ImageType = br.ReadByte(); ;
                this.CompressionType = br.ReadByte();
                this.spare_int_for_alignment = br.ReadInt16();
                this.NumOfBytesInFlash = br.ReadInt32();
            }

            public static int GetSize() { return 24; }
        }

        /// <summary>
        /// Image library header of 4 single bytes, 2 Int32 values, a 16-byte name, 2 Int16 values
        /// and an Int32, which totals 36 bytes.
        /// </summary>
        internal class ImageLibraryHeader
        {
            public Byte byte_I;// unsigned char	byte_I; 	// "I"	
            public Byte byte_T;// unsigned char	byte_T; 	// "T"
            public Byte Version; // unsigned char	Version;	// 0
            public Byte spare;	// unsigned char	spare;		// 0
            public Int32 Crc;//unsigned long	Crc;
            public Int32 Checksum; //	unsigned long	Checksum;
            public Byte[] LibName; //unsigned char	LibName[16];
            public Int16 NumImages; //unsigned short	NumImages;
            public Int16 spare_int_for_alignment; //unsigned short	spare_int_for_alignment;		
            public Int32 LibLenInBytes; // unsigned long	LibLenInBytes;

            public ImageLibraryHeader(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
                this.byte_I = br.ReadByte();
                this.byte_T = br.ReadByte();
                this.Version = br.ReadByte();
                this.spare = br.ReadByte();
                this.Crc = br.ReadInt32();
                this.Checksum = br.ReadInt32();
                this.LibName = br.ReadBytes(16);
                this.NumImages = br.ReadInt16();
                this.spare_int_for_alignment = br.ReadInt16();
                this.LibLenInBytes = br.ReadInt32();
            }

            public static int GetSize() { return 36; }
        }

        /// <summary>
        /// Main info block: five 2-byte fields (10 bytes), then the 76-byte strings block, the
        /// 49-byte global props block and a spare byte, 136 bytes in all.
        /// </summary>
        internal class MainDluInfoData
        {
            public Byte[] byHeader = new Byte[2];//unsigned char		byHeader[2];
            public Int16 iVersion;        // unsigned short	iVersion;
            public Int16 iNumOfAlarms;        //unsigned short	iNumOfAlarms;
            public Int16 iNumOfGroups;        //unsigned short	iNumOfGroups; 
            public Int16 iAdditionalDluGUID;        //unsigned short	iAdditionalDluGUID;
            public AlarmDisplaysStrings tADS;        // tAlarmDisplaysStrings	tADS;	// Alarm Displays strings
            public AlarmGlobalProps tAGP;        //tAlarmGlobalProps	tAGP;
            public Byte bySpare1;        //unsigned char		bySpare1;

            public MainDluInfoData(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
                this.byHeader = br.ReadBytes(2);
                this.iVersion = br.ReadInt16();
                this.iNumOfAlarms = br.ReadInt16();
                this.iNumOfGroups = br.ReadInt16();
                this.iAdditionalDluGUID = br.ReadInt16();

                // Each nested block gets exactly its own GetSize bytes, so the reader stays
                // aligned for the fields that follow.
                byte[] extractedData = br.ReadBytes(AlarmDisplaysStrings.GetSize());
                tADS = new AlarmDisplaysStrings(extractedData);

                extractedData = br.ReadBytes(AlarmGlobalProps.GetSize());
                tAGP = new AlarmGlobalProps(extractedData);

                this.bySpare1 = br.ReadByte();
            }

            public static int GetSize() { return 136; }
        }

        /// <summary>
        /// Four single-byte header fields, 4 bytes in all.
        /// </summary>
        internal class AlarmDataHeader
        {
            public Byte byType;
            public Byte byNumOfItems;
            public Byte byScreenData;
            public Byte byVersion;

            public AlarmDataHeader(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
                this.byType = br.ReadByte();
                this.byNumOfItems = br.ReadByte();
                this.byScreenData = br.ReadByte();
                this.byVersion = br.ReadByte();
            }

            public static int GetSize() { return 4; }
        }

        /// <summary>
        /// Six single bytes, two Int16 ids and an 8-byte time stamp, 6 + 4 + 8 = 18 bytes.
        /// </summary>
        internal class AlarmRecord
        {
            public Byte byGroupID;
            public Byte byAckStatus;
            public Byte byPriority;
            public Byte byColorFore;
            public Byte byColorBack;
            public Byte bySpare01;

            public Int16 iID;
            public Int16 iStrID;

            public Byte[] byTimeOn = new Byte[8];

            public AlarmRecord(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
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

            public static int GetSize() { return 18; }
        }

        /// <summary>
        /// Four single bytes followed by two Int16 fields, 8 bytes in all.
        /// </summary>
        internal class AlarmGroupRecord
        {
            public Byte byID;
            public Byte byRstBtn;
            public Byte byIsCritic;
            public Byte bySpate01;

            public Int16 iCount;
            public Int16 iStrID;

            public AlarmGroupRecord(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
                this.byID = br.ReadByte();
                this.byRstBtn = br.ReadByte();
                this.byIsCritic = br.ReadByte();
                this.bySpate01 = br.ReadByte();

                this.iCount = br.ReadInt16();
                this.iStrID = br.ReadInt16();
            }

            public static int GetSize() { return 8; }
        }

        /// <summary>
        /// Fields total 1+1+2+2+2+2+1+1+2+8 = 22 bytes, the value GetSize returns.
        /// </summary>
        internal class AlarmDetails
        {
            public Byte byPriority;
            public Byte byGroupID;
            public Int16 iGroupStrID;
            public Int16 iAlarmID;
            public Int16 iAlarmStrID;
            public Int16 iCount;
            public Byte byActive;
            public Byte byBitmap;
            public Int16 iInfoStrID;
            public Byte[] byDateTime = new Byte[8];

            public AlarmDetails(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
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

            public static int GetSize() { return 22; }
        }

        /// <summary>
        /// Two bytes, three Int16 ids and four 8-byte time stamps, 2 + 6 + 32 = 40 bytes.
        /// </summary>
        internal class AlarmHistoryRecord
        {
            public Byte byPriority;
            public Byte byGroupID;
            public Int16 iGrpNameStrID;
            public Int16 iAlarmID;
            public Int16 iAlarmNameStrID;

            public Byte[] byDateTimeON = new Byte[8];
            public Byte[] byDateTimeOFF = new Byte[8];
            public Byte[] byDateTimeACK = new Byte[8];
            public Byte[] byDateTimeRST = new Byte[8];

            public AlarmHistoryRecord(byte[] binData) { SetBytes(binData); }

            public void SetBytes(byte[] binData)
            {
                BinaryReader br = new BinaryReader(new MemoryStream(binData));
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

            public static int GetSize() { return 40; }
        }

        /// <summary>
        /// Numeric values are compared with byte 0 of a binary operand in GetOperandStructValue, so
        /// each member's number must stay as it is. Members without an explicit value continue from
        /// the previous one. For example, DW is 16, HOUR is 19 and Return is 32.
        /// </summary>
        internal enum en_OperandTypes
        {
            Undefined,
            MemoryBit,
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

            ConstSigned = 34,	// Value is 32 bit Signed

            ConstUnsigned = 35,	// Value is 32 bit Unsigned

            SystemDW = 36,

            DirectSignedConst = 37,	// Same as "ConstSigned", except that it is used during runtime, 
            // rather than for creating, or loading the application.

            DirectUnsignedConst = 38,	// Same as "ConstUnsigned", except that it is used during runtime, rather than, 
            // for creating, or loading the application.

            Timer_Preset = 39,	// V2.11.02 
            Util = 40,	// V2.11.02, refers to "UTIL" affiliated bits.
            FunctionBlock = 41,	// V2.11.09
            FunctionBlockEx = 42,	// V2.11.12

            UtilExtended = 43,
            Timer_Current,
            Counter_Current,
            Counter_Preset,

            // RLO-Related Operands:
            RloUtil = 60,

            //fast
            FastBit = 64,
            FastInt = 65,
            FastLong = 66,
            FastDW = 67
        }
        internal enum en_MouseEvent
        {
            None,
            MouseUp,
            MouseDown,
            MouseMove,
        }

        public enum en_PresenterType
        {
            GraphicBWVisionPresenter,
            GraphicColorVisionPresenter,
            AlphaNumericPresenter,
            GraphicalV130Presenter
        }
    }
}
