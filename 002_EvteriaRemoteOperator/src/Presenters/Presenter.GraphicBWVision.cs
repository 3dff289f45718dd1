/*
 * Mirrors a monochrome PLC display on the PC. Each Redraw polls the PLC's screen status, turns it
 * into queued memory reads of screen regions, and draws a region once all of its reads are done.
 * handleScreenStatus reduces the status word to one mode. The build methods then queue lists of
 * Request chunks in m_Requests, keyed so that one region is not queued twice at once. readRequests
 * sends one chunk per Redraw, gathering bytes in imageBytes and the covered area in
 * imageEntityRect. createRequest converts pixel rectangles into PLC addresses for the two screen
 * memory layouts, and getSplittedRequests cuts them to fit the PLC buffer. Keyboards are drawn
 * from bitmap resources, and a cache file matching the PLC's CRC can supply whole pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Resources;

using Evteria.ComDriver.Messages.DataRequest;
using Evteria.RemoteOperator.Resources;
using RemoteEvteriaPLC = Evteria.RemoteOperator.RemotePLC;

using Evteria.ComDriver;
using System.IO;

namespace Evteria.RemoteOperator.Presenters
{
    internal class GraphicBWVisionPresenter : Presenter
    {
        public GraphicBWVisionPresenter()
        {
            m_CurrentRequest = new List<Request>();
            m_Requests = new OrderedDictionary();
            imageBytes = new List<byte>();
            imageEntityRect = new Rect();
        }

        #region Fields

        /// <summary>
        /// Queue of pending regions, each a List&lt;Request&gt; stored under a "VarIndex"+n key. -1
        /// is the full screen, 96 the symbols screen, 97 the info variable, 98 and 99 the keyboard
        /// value and name areas, and 0 upward the screen variables. Insertion order is read order.
        /// </summary>
        private OrderedDictionary m_Requests;
        /// <summary>
        /// Chunks of the region now being read. readRequests removes one per call and pulls the
        /// next region from m_Requests once this list is empty.
        /// </summary>
        private List<Request> m_CurrentRequest;
        private bool m_FirstTimeRun = true;
        private bool m_FirstScreenUpdate = true;
        /// <summary>
        /// When set, the next Redraw ignores the PLC status flags and queues a full-screen read.
        /// Keyboard and info modes clear it so their bitmaps are not overwritten.
        /// </summary>
        private bool m_ForceRefresh = true;
        /// <summary>
        /// Byte capacity of one PLC transfer, read once in firstTimeRun; getSplittedRequests sizes
        /// chunks from it.
        /// </summary>
        private int m_PlcBufferSize;
        /// <summary>
        /// Upper bound on rows per chunk, even when the buffer could hold more.
        /// </summary>
        private const int MAX_NUM_OF_ROWS = 20;
        private bool m_LastInfoMode = false;
        private bool m_LastAlNumericVkb = false;
        private bool m_LastNumericVkb = false;

        /// <summary>
        /// Processed pixel bytes of the region being read. They are appended chunk by chunk and
        /// cleared after drawing or cancelling.
        /// </summary>
        private List<byte> imageBytes;
        /// <summary>
        /// Pixel rectangle covered by imageBytes. Zero Width and Height mark that no chunk of the
        /// current region has been read yet.
        /// </summary>
        private Rect imageEntityRect;
        /// <summary>
        /// Pixel rectangles of the current screen's variables as parsed by readVars, indexed like
        /// the variable flags of the status word.
        /// </summary>
        private Rect[] m_Vars = new Rect[0];
        /// <summary>
        /// Last alphanumeric keyboard key seen. -1 makes the keyboard bitmap be drawn again on the
        /// next entry.
        /// </summary>
        private int m_LastAlphaNumericKbKey = -1;

        /// <summary>
        /// Bytes of the cache file loaded by getUserCacheFile, or null when none matched. Its first
        /// byte bounds the page number, bytes 6–7 give the page size, and pages start at offset
        /// 0x14.
        /// </summary>
        private byte[] m_PagesFile;

        /// <summary>
        /// One PLC read. StartAddress and RowSize are in memory units of the active layout,
        /// ElementSize is the units read per row, and NumOfRows is the rows read.
        /// </summary>
        private struct Request
        {
            public int StartAddress;
            public int ElementSize;
            public int RowSize;
            public int NumOfRows;
        }
        /// <summary>
        /// Pixel rectangle; createRequest converts it into PLC units.
        /// </summary>
        private struct Rect
        {
            public int Top;
            public int Left;
            public int Width;
            public int Height;
        }
        /// <summary>
        /// Result of classifying the PLC status word; handleScreenStatus yields exactly one value
        /// per Redraw.
        /// </summary>
        private enum en_ScreenStatus
        {
            None,
            InfoMode,
            ScreenChanged,
            VarChanged,
            InTouchSettings,
            InNumericKeyboard,
            InInfoKeyboard,
            InSymbolsScreen,
            InAlphaNumericKeyboard,
        }
        #endregion Fields

        #region Methodes

        #region Public methodes
        /// <summary>
        /// Each call makes at most one image read, so a region split into several chunks needs that
        /// many calls before it is drawn. The builders run before readRequests, so a region queued
        /// in this frame can start reading at once. The keyboard and info builders run before
        /// isNewDisplay: clearing m_ForceRefresh suppresses a full-screen read, and setting it on
        /// leaving a mode queues one in the same frame.
        /// </summary>
        public override void Redraw()
        {
            if (m_FirstTimeRun)
            {
                firstTimeRun();
            }

            uint screenStatusFromPLC;
            byte alphaNumericKey;
            int pageNumber;
            readScreenStatus(out screenStatusFromPLC, out alphaNumericKey, out pageNumber);

            en_ScreenStatus screenStatus = en_ScreenStatus.None;
            // handleScreenStatus may zero screenStatusFromPLC, so buildVarChangedRequest receives
            // only the variable flags.
            handleScreenStatus(ref screenStatus, ref screenStatusFromPLC);

            var inInfoMode = false;
            if (screenStatus == en_ScreenStatus.InInfoKeyboard ||
                screenStatus == en_ScreenStatus.InfoMode)
            {
                inInfoMode = true;
            }

            // These checks also hold on the first frame after leaving the mode, so the builders
            // can reset their flags and set m_ForceRefresh.
            if (isNumericVirtualKB(screenStatus))
            {
                buildNumericVirtualKBRequests(screenStatus);
            }

            if (isAlphaNumericVirtualKB(screenStatus))
            {
                buildAlphaNumericVirtualKB(screenStatus, alphaNumericKey);
            }

            if (screenStatus == en_ScreenStatus.InTouchSettings)
            {
                buildTouchAdjustmentRequests();
            }

            if (isInfoScreen(inInfoMode))
            {
                buildInfoRequests(screenStatus);
            }

            if (screenStatus == en_ScreenStatus.InSymbolsScreen)
            {
                buildSymbolsScreenRequests();
            }

            if (screenStatus == en_ScreenStatus.InNumericKeyboard || screenStatus == en_ScreenStatus.InAlphaNumericKeyboard)
            {
                m_ForceRefresh = false;
            }

            if (isNewDisplay(screenStatus))
            {
                buildNewDisplayRequests(screenStatus, pageNumber);
            }

            if (screenStatus == en_ScreenStatus.VarChanged)
            {
                buildVarChangedRequest(screenStatusFromPLC);
            }

            // True only when the last chunk of a region has been read. Rect and bytes are reset
            // afterwards so the next region starts fresh.
            if (readRequests(ref imageBytes))
            {
                var image = getImageEntity();
                if (image != null)
                {
                    Drawer.Draw(image);
                    image.Dispose();
                }
                imageEntityRect = new Rect();
                imageBytes.Clear();
            }

            // Called on every frame, whether or not anything was drawn.
            Drawer.NotifyOnNewFrame();
        }

        public override void Dispose()
        {

        }

        /// <summary>
        /// Always throws RemoteDisplayException with InvalidAction.
        /// </summary>
        public override void CreateCacheFileFromPLC(string outputFilePath, ProgressStatusChangedDelegate del)
        {
            throw new RemoteDisplayException("Cache file creation from PLC is not valid for this type of PLC Model.", eRemotePlcException.InvalidAction);
        }

        /// <summary>
        /// Returns an empty dictionary. The PLC query used for cache matching is the private
        /// getCRCFromPLC.
        /// </summary>
        public override Dictionary<string, int> GetCRCFromPLC()
        {
            return new Dictionary<string, int>();            
        }

        /// <summary>
        /// Takes effect on the next Redraw, which then ignores the status flags and rereads the
        /// whole screen.
        /// </summary>
        public override void RefreshScreen()
        {
            m_ForceRefresh = true;
        }

        #endregion Public methodes

        #region Private methodes

        /// <summary>
        /// Sends command 0x06 for 512 elements and takes the cache CRC from reply bytes 184–187,
        /// combined by BitConverter.ToInt32 in machine byte order. The dictionary holds that one
        /// entry under CacheDisplaysCrcAttribute.
        /// </summary>
        private Dictionary<string, int> getCRCFromPLC()
        {
            var dicOfCrcFromPlc = new Dictionary<string, int>();

            var commandRequest = new BinaryRequest()
            {
                CommandCode = 0x06,
                ElementsCount = 512,
            };
            var requests = new ReadWriteRequest[] { commandRequest };
            Plc.ReadWrite(ref requests);

            var cacheCRCFromPLC = BitConverter.ToInt32(new byte[] { commandRequest.IncomingBuffer[184], commandRequest.IncomingBuffer[185], commandRequest.IncomingBuffer[186], commandRequest.IncomingBuffer[187] }, 0);
            dicOfCrcFromPlc.Add(Utils.XmlElements.CacheDisplaysCrcAttribute, cacheCRCFromPLC);
            return dicOfCrcFromPlc;
        }

        /// <summary>
        /// Wraps the bytes and rectangle gathered by readRequests as a one-bit-per-pixel image in
        /// the PLC's default colours.
        /// </summary>
        private ImageEntity getImageEntity()
        {
            ImageEntity image = null;

            if (RemotePLC.ScreenMemType == RemoteEvteriaPLC.en_ScreenMemType.LayingBytes)
            {
                image = new ImageEntity
                {
                    Left = imageEntityRect.Left,
                    Top = imageEntityRect.Top,
                    Width = imageEntityRect.Width,
                    Height = imageEntityRect.Height,
                    BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                    ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                    ImageType = ImageEntity.en_ImageType.OneBitPerPixel,
                };

                image.ImageStream = imageBytes.ToArray();
            }
            else
            {
                image = new ImageEntity
                {
                    Left = imageEntityRect.Left,
                    Top = imageEntityRect.Top,
                    Width = imageEntityRect.Width,
                    Height = imageEntityRect.Height,
                    BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                    ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                    ImageType = ImageEntity.en_ImageType.OneBitPerPixel,
                };

                image.ImageStream = imageBytes.ToArray();            
            }

            return image;
        }

        /// <summary>
        /// Queues the symbols-screen area from the PLC settings under key 96.
        /// </summary>
        private void buildSymbolsScreenRequests()
        {
            var rect = getSymbolsScreenRect();
            var request = createRequest(rect);
            addListOfRequests(request, 96);
        }

        /// <summary>
        /// Queues the whole display under key -1.
        /// </summary>
        private void buildTouchAdjustmentRequests()
        {
            var rect = new Rect
            {
                Left = 0,
                Top = 0,
                Height = RemotePLC.DisplayHeight,
                Width = RemotePLC.DisplayWidth,
            };
            var request = createRequest(rect);
            addListOfRequests(request, -1);
        }

        private void buildVarChangedRequest(uint screenStatusFromPLC)
        {            
            createVarsRequests(screenStatusFromPLC);
        }

        /// <summary>
        /// Runs while the alphanumeric keyboard is shown and once after it closes. A new key
        /// cancels all pending reads, then either draws that key's bitmap and queues the name area
        /// (99), or, when no bitmap exists, queues the whole display (-1). The value area (98) is
        /// requested every frame, but addListOfRequests skips it while still pending.
        /// </summary>
        private void buildAlphaNumericVirtualKB(en_ScreenStatus screenStatus, byte alphaNumericKey)
        {
            if (screenStatus == en_ScreenStatus.InAlphaNumericKeyboard)
            {
                int varIndex;
                if (m_LastAlphaNumericKbKey != alphaNumericKey)
                {
                    varIndex = 99;
                    m_LastAlphaNumericKbKey = alphaNumericKey;
                    cancelAllRequests();
                    List<Request> requests = null;
                    if (isAlKbKeyExist(alphaNumericKey))
                    {
                        var image = new ImageEntity
                        {
                            ImageBitmap = loadResPicture("VKB_ALNUM_KEY" + alphaNumericKey.ToString()),
                            Left = 0,
                            Top = 0,
                            BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                            ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                            ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                        };
                        Drawer.Draw(image);
                        image.Dispose();

                        var varNameRect = getVkbVarNameRect();
                        requests = createRequest(varNameRect);
                        addListOfRequests(requests, varIndex);
                    }
                    else
                    {
                        var rect = new Rect
                        {
                            Left = 0,
                            Top = 0,
                            Height = RemotePLC.DisplayHeight,
                            Width = RemotePLC.DisplayWidth,
                        };
                        varIndex = -1;
                        requests = createRequest(rect);
                        addListOfRequests(requests, varIndex);
                    }
                }
                m_ForceRefresh = false;
                m_LastAlNumericVkb = true;
                var alNumRect = getAlNumericVkbVarValueRect();
                var alNumReq = createRequest(alNumRect);
                varIndex = 98;
                addListOfRequests(alNumReq, varIndex);
            }

            // Leaving the keyboard forces a full redraw and resets the key, so that reentering
            // draws the bitmap again.
            if (screenStatus != en_ScreenStatus.InAlphaNumericKeyboard && m_LastAlNumericVkb)
            {
                m_LastAlNumericVkb = false;
                m_ForceRefresh = true;
                m_LastAlphaNumericKbKey = -1;
            }
        }

        /// <summary>
        /// Entering info mode clears the surface and queues one full-screen read. After that, only
        /// m_Vars[0] is polled under key 97, when readVars returned at least one variable.
        /// </summary>
        private void buildInfoRequests(en_ScreenStatus screenStatus)
        {
            int varIndex;
            if (screenStatus == en_ScreenStatus.InfoMode || screenStatus == en_ScreenStatus.InInfoKeyboard)
            {
                // Only on the first frame in info mode. readVars refreshes m_Vars before
                // cancelAllRequests drops the previous screen's queue.
                if (!m_LastInfoMode)
                {
                    Drawer.ClearDrawingSurface();

                    m_LastInfoMode = true;
                    readVars();
                    cancelAllRequests();
                    if (screenStatus == en_ScreenStatus.InInfoKeyboard)
                    {
                        var image = new ImageEntity
                        {
                            ImageBitmap = loadResPicture("VKB_INFO"),
                            Left = 0,
                            Top = 0,
                            BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                            ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                            ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                        };
                        Drawer.Draw(image);
                        image.Dispose();                        
                    }

                    var rect = new Rect
                    {
                        Top = 0,
                        Left = 0,
                        Width = RemotePLC.DisplayWidth,
                        Height = RemotePLC.DisplayHeight,
                    };
                    varIndex = -1;
                    var request = createRequest(rect);
                    addListOfRequests(request, varIndex);
                }
            }

            if (screenStatus == en_ScreenStatus.InfoMode || screenStatus == en_ScreenStatus.InInfoKeyboard)
            {
                m_ForceRefresh = false;
                varIndex = 97;
                if (m_Vars.Length > 0)
                {
                    var requests = createRequest(m_Vars[0]);
                    addListOfRequests(requests, varIndex);
                }
            }

            // Any other status means info mode has ended. m_LastInfoMode makes this happen once
            // and forces a full redraw.
            switch (screenStatus)
            {
                case en_ScreenStatus.InfoMode:
                    break;
                case en_ScreenStatus.InInfoKeyboard:
                    break;
                default:
                    if (m_LastInfoMode)
                    {
                        m_LastInfoMode = false;
                        m_ForceRefresh = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Same pattern as the alphanumeric keyboard, but with one bitmap for all keys. The bitmap
        /// and name area (99) are handled only on entry, while the value area (98) is requested
        /// each frame.
        /// </summary>
        private void buildNumericVirtualKBRequests(en_ScreenStatus screenStatus)
        {
            if (screenStatus == en_ScreenStatus.InNumericKeyboard)
            {
                if (!m_LastNumericVkb)
                {
                    m_LastNumericVkb = true;
                    cancelAllRequests();

                    var image = new ImageEntity
                    {
                        ImageBitmap = loadResPicture("VKB_NUMERIC"),
                        Left = 0,
                        Top = 0,
                        BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                        ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                        ImageType = ImageEntity.en_ImageType.TrueImageBitmap,
                    };
                    Drawer.Draw(image);

                    var varNameRect = getVkbVarNameRect();
                    var varNameRequest = createRequest(varNameRect);
                    var varIndex = 99;
                    addListOfRequests(varNameRequest, varIndex);
                }

                m_ForceRefresh = false;
                var rect = getNumericVkbVarValueRect();
                var request = createRequest(rect);
                var varIndx = 98;
                addListOfRequests(request, varIndx);
            }

            if (screenStatus != en_ScreenStatus.InNumericKeyboard && m_LastNumericVkb)
            {
                m_LastNumericVkb = false;
                m_ForceRefresh = true;
            }
        }

        /// <summary>
        /// Reached on a screen change or a forced refresh. The variable layout is reread and
        /// pending reads dropped first, so variable indexes match the new screen. With a cache
        /// file, a screen change or the first update draws the page from the file. Otherwise the
        /// whole display is queued for reading.
        /// </summary>
        private void buildNewDisplayRequests(en_ScreenStatus screenStatus, int pageNumber)
        {
            var varIndex = -1;

            readVars();
            m_ForceRefresh = false;
            cancelAllRequests();

            if (pagesFileExist())
            {
                if (screenStatus == en_ScreenStatus.ScreenChanged || m_FirstScreenUpdate)
                {
                    usePagesFile(pageNumber);
                    return;
                }
            }

            var rect = new Rect
            {
                Top = 0,
                Left = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight
            };
            var request = createRequest(rect);
            addListOfRequests(request, varIndex);
        }

        /// <summary>
        /// Throws when pageNumber is beyond the first file byte minus one: with 5 there, pages 0–4
        /// pass and 5 throws. Page size comes from bytes 6–7 through BitConverter, zero-padded to
        /// four bytes. Pages follow a 0x14-byte header, so with a size of 9600, page 2 starts at 20
        /// + 2 × 9600 = 19220.
        /// </summary>
        private void usePagesFile(int pageNumber)
        {
            if (m_PagesFile[0] - 1 < pageNumber)
            {
                throw new RemoteDisplayException("Wrong pages count", eRemotePlcException.UnexpectedError);
            }

            uint screenStatus = 0xFFFFFF;
            byte[] pageData;
            // 0xFFFFFF sets every variable flag, so each variable area is queued and read live
            // over the cached page.
            createVarsRequests(screenStatus);
            var directoriesSize = 0x14;
            var pageSize = BitConverter.ToInt32(new byte[] { m_PagesFile[6], m_PagesFile[7], 0x0, 0x0 }, 0);
            var pageIndex = directoriesSize + pageNumber * pageSize;
            pageData = new byte[pageSize];
            Array.Copy(m_PagesFile, pageIndex, pageData, 0, pageSize);
            var tmpRect = new Rect
            {
                Height = RemotePLC.DisplayHeight,
                Width = RemotePLC.DisplayWidth,
                Top = 0,
                Left = 0,
            };

            drawPageFromFile(pageData, tmpRect);
        }

        /// <summary>
        /// Draws the page at once, outside the request queue. Fore and back colours are assigned
        /// the other way round from getImageEntity.
        /// </summary>
        private void drawPageFromFile(byte[] pageData, Rect tmpRect)
        {
            var image = new ImageEntity
            {
                Left = tmpRect.Left,
                Top = tmpRect.Top,
                Width = tmpRect.Width,
                Height = tmpRect.Height,
                BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                ImageType = ImageEntity.en_ImageType.OneBitPerPixel,
            };
            image.ImageStream = pageData;

            Drawer.Draw(image);
            image.Dispose();
        }

        private bool pagesFileExist()
        {
            return m_PagesFile != null;
        }

        private void setPagesFile(byte[] file)
        {
            m_PagesFile = file;
        }

        private void unsetPagesFile()
        {
            m_PagesFile = null;
        }

        /// <summary>
        /// Queues the area of each variable whose flag at the same index in the status word is set,
        /// keyed by that index. Flags at indexes past m_Vars.Length are ignored. With flags 0 and 3
        /// set and four variables, VarIndex0 and VarIndex3 are queued.
        /// </summary>
        private void createVarsRequests(uint screenStatusFromPlc)
        {
            var screenState = new UIntBits(screenStatusFromPlc);

            for (int varIndex = 0; varIndex < m_Vars.Length; varIndex++)
            {
                if (screenState[varIndex] != 0)
                {
                    var request = createRequest(m_Vars[varIndex]);
                    addListOfRequests(request, varIndex);                    
                }
            }

        }

        private bool isAlphaNumericVirtualKB(en_ScreenStatus screenStatus) 
        {
            return (screenStatus == en_ScreenStatus.InAlphaNumericKeyboard) ||
                   (screenStatus != en_ScreenStatus.InAlphaNumericKeyboard && m_LastAlNumericVkb);
        }

        /// <summary>
        /// Returns false when the resource is missing or loading it throws.
        /// </summary>
        private bool isAlKbKeyExist(byte alphaNumericKey)
        {
            try
            {
                if (loadResPicture("VKB_ALNUM_KEY" + alphaNumericKey.ToString()) == null)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        private bool isInfoScreen(bool inInfoMode)
        {
            return (inInfoMode || m_LastInfoMode);
        }

        private bool isNumericVirtualKB(en_ScreenStatus screenStatus)
        {
            return (screenStatus == en_ScreenStatus.InNumericKeyboard) ||
                           (screenStatus != en_ScreenStatus.InNumericKeyboard && m_LastNumericVkb);
        }

        private bool isNewDisplay(en_ScreenStatus screenStatus)
        {
            return screenStatus == en_ScreenStatus.ScreenChanged || m_ForceRefresh;
        }

        /// <summary>
        /// ResourceManager.GetObject returns null for an unknown name, which casts to a null
        /// Bitmap. An object of another type makes the cast throw, which isAlKbKeyExist catches.
        /// </summary>
        private Bitmap loadResPicture(string pictureName)
        {
            object obj = Resources.RemoteAccessResource.ResourceManager.GetObject(pictureName, Resources.RemoteAccessResource.Culture);
            return (Bitmap)obj;
        }

        /// <summary>
        /// Sends one chunk per call. When the current list is empty, the oldest queued region
        /// becomes current. The outgoing buffer holds element size and row count as Int16, row size
        /// as Int32, then 0x18 zero bytes, sent with command 0x08 at the chunk's start address.
        /// Returns true only after the chunk that empties the list.
        /// </summary>
        private bool readRequests(ref List<byte> imageBytes)
        {
            if (m_CurrentRequest.Count() == 0)
            {
                if (m_Requests.Count > 0)
                {
                    m_CurrentRequest = (List<Request>)m_Requests[0];
                    m_Requests.RemoveAt(0);
                }
            }

            if (m_CurrentRequest == null)
            {
                m_CurrentRequest = new List<Request>();
                return false;
            }

            if (m_CurrentRequest.Count() == 0)
            {
                return false;
            }
            
            var request = m_CurrentRequest[0];
            var buffer = new List<byte>();
            buffer.AddRange(BitConverter.GetBytes((Int16)request.ElementSize));
            buffer.AddRange(BitConverter.GetBytes((Int16)request.NumOfRows));
            buffer.AddRange(BitConverter.GetBytes((Int32)request.RowSize));
            buffer.AddRange(new byte[0x18]);

            var commandRequest = new BinaryRequest
            {
                CommandCode = 0x08,
                Address = request.StartAddress,
                OutgoingBuffer = buffer.ToArray(),
            };
            var requests = new ReadWriteRequest[] { commandRequest };
            Plc.ReadWrite(ref requests);

            // Pixel size for processing: LayingBytes units are 16 pixels wide with one pixel line
            // per row. StandingBytes units are 2 pixels wide, and each row is BITS_IN_BYTE pixel
            // lines high.
            if (RemotePLC.ScreenMemType == RemoteEvteriaPLC.en_ScreenMemType.LayingBytes)
            {
                imageBytes.AddRange(processImageBytes(commandRequest.IncomingBuffer, request.ElementSize * 16, request.NumOfRows));
            }
            else
            {
                imageBytes.AddRange(processImageBytes(commandRequest.IncomingBuffer, request.ElementSize * 2, request.NumOfRows * DrawingUtils.BITS_IN_BYTE));
            }

            // The first chunk of a region fixes its position and width; later chunks only add
            // height, as chunks of one region are consecutive rows. LayingBytes StartAddress 151,
            // RowSize 15, ElementSize 3 gives Left (151 % 15) × 16 = 16, Top 10 and Width 48.
            if (imageEntityRect.Width == 0 && imageEntityRect.Height == 0)
            {
                imageEntityRect = new Rect();


                if (RemotePLC.ScreenMemType == RemoteEvteriaPLC.en_ScreenMemType.LayingBytes)
                {
                    imageEntityRect.Left = (request.StartAddress % request.RowSize) * 16;
                    imageEntityRect.Top = (request.StartAddress / request.RowSize);
                    imageEntityRect.Width = request.ElementSize * 16;
                    imageEntityRect.Height = imageEntityRect.Height + request.NumOfRows;
                }
                else
                {
                    imageEntityRect.Left = (request.StartAddress % request.RowSize) * 2;
                    imageEntityRect.Top = (request.StartAddress / request.RowSize) * DrawingUtils.BITS_IN_BYTE;
                    imageEntityRect.Width = request.ElementSize * 2;
                    imageEntityRect.Height = request.NumOfRows * DrawingUtils.BITS_IN_BYTE;
                }
            }
            else
            {
                imageEntityRect.Height = imageEntityRect.Height + (RemotePLC.ScreenMemType == RemoteEvteriaPLC.en_ScreenMemType.LayingBytes ? request.NumOfRows : request.NumOfRows * DrawingUtils.BITS_IN_BYTE);
            }

            m_CurrentRequest.Remove(request);

            if (m_CurrentRequest.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works on a copy of the reply and applies the PLC's routines in list order, each fed the
        /// previous result. With no routines the copy is returned as is.
        /// </summary>
        private byte[] processImageBytes(byte[] imageBytes, int width, int height)
        {
            var result = (byte[])imageBytes.Clone();

            foreach (var routine in RemotePLC.ImageProcessingRoutines)
            {
                switch (routine)
                {
                    case RemoteEvteriaPLC.en_ImageProcessingRoutines.V130ImageFlipping:
                        result = DrawingUtils.FlipScreenBytesToPcFormat(result, width, height);
                        break;
                    case RemoteEvteriaPLC.en_ImageProcessingRoutines.V230ImageFlipping:
                        result = DrawingUtils.ShiftBitsFromPLC230ToPCDirection(result, width, height);
                        break;
                    case RemoteEvteriaPLC.en_ImageProcessingRoutines.AddEmptyBytes:
                        result = DrawingUtils.AddEmptyBytes(result, width, height);
                        break;
                    case RemoteEvteriaPLC.en_ImageProcessingRoutines.ByteInverse:
                        result = DrawingUtils.InvertBytes(result);
                        break;
                    case RemoteEvteriaPLC.en_ImageProcessingRoutines.ByteMirroring:
                        result = DrawingUtils.Flip8Bits(result);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Fixed pixel areas within the keyboard bitmaps, used regardless of display size.
        /// </summary>
        private Rect getVkbVarNameRect()
        {
            var alNumRect = new Rect
            {
                Left = 7,
                Top = 8,
                Width = 305,
                Height = 34,
            };
            return alNumRect;
        }

        private Rect getNumericVkbVarValueRect()
        {
            var rect = new Rect
            {
                Left = 6,
                Top = 80,
                Width = 139,
                Height = 30,
            };
            return rect;
        }

        private Rect getAlNumericVkbVarValueRect()
        {
            var rect = new Rect
            {
                Left = 6,
                Top = 46,
                Width = 308,
                Height = 54,
            };
            return rect;
        }

        private Rect getSymbolsScreenRect()
        {
            var rect = new Rect
            {
                Height = RemotePLC.SymbolsScreenRect.Height,
                Left = RemotePLC.SymbolsScreenRect.Left,
                Top = RemotePLC.SymbolsScreenRect.Top,
                Width = RemotePLC.SymbolsScreenRect.Width,
            };
            return rect;
        }

        /// <summary>
        /// Must run before any request is built, because chunk sizes depend on m_PlcBufferSize. It
        /// also loads a cache file when RemoteDisplayUseCacheFile is set.
        /// </summary>
        private void firstTimeRun()
        {
            m_PlcBufferSize = Plc.Version.PlcBuffer;
            m_FirstTimeRun = false;
            m_ForceRefresh = true;
            m_FirstScreenUpdate = true;

            if (RemoteDisplayUseCacheFile)
            {
                getUserCacheFile();
            }
        }

        /// <summary>
        /// Loads the first candidate path that exists and whose stored CRC matches the PLC's. If
        /// none matches, m_PagesFile stays null and pages are read from the PLC.
        /// </summary>
        private void getUserCacheFile()
        {
            var dictionaryOfCrcFromPlc = getCRCFromPLC();
            var prefixesStringList = Utils.GetCacheFilePath(dictionaryOfCrcFromPlc);
            for (var crcIndex = 0; crcIndex < prefixesStringList.Count; crcIndex++)
            {
                if (File.Exists(prefixesStringList[crcIndex]) && Utils.CheckCRC(dictionaryOfCrcFromPlc, prefixesStringList[crcIndex]))
                {
                    m_PagesFile = File.ReadAllBytes(prefixesStringList[crcIndex]);
                    return;
                }
            }
        }

        /// <summary>
        /// Compares crc with the value Utils.GetCRCsFromFile returns for path under
        /// CacheDisplaysCrcAttribute.
        /// </summary>
        private bool checkCRC(int crc, string path)
        {
            int crcFromFile = Utils.GetCRCsFromFile(path)[Utils.XmlElements.CacheDisplaysCrcAttribute];
            return crc == crcFromFile;
        }

        /// <summary>
        /// A key that is still queued is skipped, so requesting the same area each frame does not
        /// grow the queue. Once readRequests has taken it, the key can be queued again.
        /// </summary>
        private void addListOfRequests(List<Request> requests, int varIndex)
        {
            if (!m_Requests.Contains("VarIndex" + varIndex.ToString()))
            {
                m_Requests.Add("VarIndex" + varIndex.ToString(), requests);
            }
        }

        /// <summary>
        /// Drops queued and in-progress reads along with any partly read image, so a half-read
        /// region from the previous screen is never drawn.
        /// </summary>
        private void cancelAllRequests()
        {
            m_Requests = new OrderedDictionary();
            if (m_CurrentRequest == null)
            {
                m_CurrentRequest = new List<Request>();
            }
            else
            {
                m_CurrentRequest.Clear();
            }
            imageEntityRect = new Rect();
            imageBytes.Clear();
        }

        private List<Request> createRequest(Rect rect)
        {
            int top;
            int height;
            int left;
            int width;
            int rowCount;

            List<Request> requests;

            // LayingBytes: each unit is 16 horizontal pixels and each row one pixel line. Left is
            // rounded down to a unit and width rounded up to cover the rect. With DisplayWidth
            // 240, Left 20, Width 30, Top 10 and Height 5: left 1, width (4 + 30 + 15) / 16 = 3,
            // RowSize 15, StartAddress 15 × 10 + 1 = 151.
            if (RemotePLC.ScreenMemType == RemoteEvteriaPLC.en_ScreenMemType.LayingBytes)
            {
                top = rect.Top;
                height = rect.Height;
                left = rect.Left / 16;
                width = (((rect.Left % 16) + rect.Width + 15) / 16);
                rowCount = RemotePLC.DisplayWidth / 16;
                var request = new Request
                {
                    StartAddress = rowCount * top + left,
                    ElementSize = width,
                    RowSize = rowCount,
                    NumOfRows = height,
                };

                requests = getSplittedRequests(request);
            }
            else
            {
                // StandingBytes: a row is BITS_IN_BYTE pixel lines and a unit is two columns. Top
                // is rounded down to a row, height up, and left and width made even. Taking
                // BITS_IN_BYTE as 8 with DisplayWidth 240, Left 5, Width 10, Top 10, Height 12:
                // top 1, height (2 + 12 + 7) / 8 = 2, left 4, width 12, StartAddress (240 + 4) / 2
                // = 122, ElementSize 6, RowSize 120.
                left = rect.Left;
                width = rect.Width;
                top = rect.Top / DrawingUtils.BITS_IN_BYTE;
                height = ((rect.Top % DrawingUtils.BITS_IN_BYTE) + rect.Height + DrawingUtils.BITS_IN_BYTE - 1) / DrawingUtils.BITS_IN_BYTE;
                if ((left % 2) != 0)
                {
                    left--;
                    width++;
                }

                if ((width % 2) != 0)
                {
                    width++;
                }
                rowCount = RemotePLC.DisplayWidth;
                var request = new Request
                {
                    StartAddress = (rowCount * top + left) / 2,
                    ElementSize = width / 2,
                    RowSize = rowCount / 2,
                    NumOfRows = height,
                };
                requests = getSplittedRequests(request);
            }

            return requests;
        }

        /// <summary>
        /// Keeps the request whole when ElementSize × NumOfRows × 2 bytes fits m_PlcBufferSize.
        /// Otherwise it cuts it into runs of whole rows, at most MAX_NUM_OF_ROWS each, advancing
        /// StartAddress by rows × RowSize. With a 512 buffer, ElementSize 15 and 64 rows: 1920 &gt;
        /// 512, and 512 / 2 / 15 = 17 rows per chunk, giving 17, 17, 17 and 13.
        /// </summary>
        private List<Request> getSplittedRequests(Request request)
        {
            var requests = new List<Request>();

            if ((request.ElementSize * request.NumOfRows * 2) > m_PlcBufferSize)
            {
                var rowsCountInRequest = (m_PlcBufferSize) / 2 / request.ElementSize;
                
                if (rowsCountInRequest > MAX_NUM_OF_ROWS)
                {
                    rowsCountInRequest = MAX_NUM_OF_ROWS;
                }
                
                var rowsCountInImage = request.NumOfRows;
                var startAddress = request.StartAddress;
                
                while (rowsCountInImage > rowsCountInRequest)
                {
                    var rqst = new Request
                    {
                        StartAddress = startAddress,
                        RowSize = request.RowSize,
                        NumOfRows = rowsCountInRequest,
                        ElementSize = request.ElementSize
                    };
                    requests.Add(rqst);

                    startAddress = startAddress + (rowsCountInRequest * request.RowSize);
                    rowsCountInImage = rowsCountInImage - rowsCountInRequest;
                }

                if (rowsCountInImage > 0)
                {
                    var rqst = new Request
                    {
                        StartAddress = startAddress,
                        RowSize = request.RowSize,
                        NumOfRows = rowsCountInImage,
                        ElementSize = request.ElementSize
                    };
                    requests.Add(rqst);
                }
            }
            else
            {
                requests.Add(request);
            }

            return requests;
        }

        /// <summary>
        /// Sends the fixed 12-byte buffer with command 0x4D and two elements. The reply is read as
        /// the page number (UInt16 at 0), the status word (UInt32 at 2) and the alphanumeric key
        /// (byte 9).
        /// </summary>
        private void readScreenStatus(out uint screenStatusFromPLC, out byte alphaNumericKey, out int pageNumber)
        {
            var buffer = new byte[0x0c];

            buffer[0x0] = 0x01;
            buffer[0x01] = 0x0;
            buffer[0x02] = 0x84;
            buffer[0x03] = 0xff;
            buffer[0x04] = 0xfc;
            buffer[0x05] = 0x0;
            buffer[0x06] = 0x02;
            buffer[0x07] = 0x0;
            buffer[0x08] = 0x91;
            buffer[0x09] = 0xff;
            buffer[0x0a] = 0x0b;
            buffer[0x0b] = 0x0;
            var commandRequest = new BinaryRequest
            {
                CommandCode = 0x4D,
                ElementsCount = 2,
                OutgoingBuffer = buffer,
            };
            var requests = new ReadWriteRequest[] { commandRequest };
            Plc.ReadWrite(ref requests);
            pageNumber = BitConverter.ToUInt16(commandRequest.IncomingBuffer, 0);
            screenStatusFromPLC = BitConverter.ToUInt32(commandRequest.IncomingBuffer, 0x2);
            alphaNumericKey = commandRequest.IncomingBuffer[0x09];
        }

        /// <summary>
        /// A forced refresh zeroes the word first, giving None. Mode flags are tested in the order
        /// 28, 27, 26, 29, 31, 30, 25, and each match zeroes the word, so the first set flag in
        /// that order wins: with 27 and 30 set, the result is InInfoKeyboard. VarChanged results
        /// only when no mode flag matched and some of the low 24 bits are set; the word is then
        /// left intact for createVarsRequests.
        /// </summary>
        private void handleScreenStatus(ref en_ScreenStatus screenStatus, ref uint screenStatusFromPLC)
        {
            if (m_ForceRefresh)
            {
                screenStatusFromPLC = 0x0;
            }

            var screenStatusFromPlc = new UIntBits(screenStatusFromPLC);

            if (screenStatusFromPlc[28] != 0)
            {
                screenStatus = en_ScreenStatus.InNumericKeyboard;
                screenStatusFromPLC = 0x0;
                screenStatusFromPlc.Value = 0x0;
            }

            if (screenStatusFromPlc[27] != 0)
            {
                screenStatus = en_ScreenStatus.InInfoKeyboard;
                screenStatusFromPLC = 0x0;
                screenStatusFromPlc.Value = 0x0;
            }

            if (screenStatusFromPlc[26] != 0)
            {
                screenStatus = en_ScreenStatus.InAlphaNumericKeyboard;
                screenStatusFromPLC = 0x0;
                screenStatusFromPlc.Value = 0x0;
            }

            if (screenStatusFromPlc[29] != 0)
            {
                screenStatus = en_ScreenStatus.InTouchSettings;
                screenStatusFromPLC = 0x0;
                screenStatusFromPlc.Value = 0x0;
            }

            if (screenStatusFromPlc[31] != 0)
            {
                screenStatus = en_ScreenStatus.InfoMode;
                screenStatusFromPLC = 0x0;
                screenStatusFromPlc.Value = 0x0;
            }

            if (screenStatusFromPlc[30] != 0)
            {
                screenStatus = en_ScreenStatus.ScreenChanged;
                screenStatusFromPLC = 0x0;
                screenStatusFromPlc.Value = 0x0;
            }

            if (screenStatusFromPlc[25] != 0)
            {
                screenStatus = en_ScreenStatus.InSymbolsScreen;
                screenStatusFromPLC = 0x0;
                screenStatusFromPlc.Value = 0x0;
            }

            if ((screenStatusFromPLC & 0xffffff) != 0x0)
            {
                screenStatus = en_ScreenStatus.VarChanged;
            }
        }

        /// <summary>
        /// Sends command 0x9 and parses 10-byte records: Left and Width as Int16 at offsets 2 and
        /// 4, Top and Height as single bytes at 6 and 7. Bytes short of a full record are ignored,
        /// so a 25-byte reply gives two variables and fewer than 10 bytes give none.
        /// </summary>
        private void readVars()
        {
            var commandRequest = new BinaryRequest()
            {
                CommandCode = 0x9,
                SubCommand = 0x0
            };
            var requests = new ReadWriteRequest[] { commandRequest };
            Plc.ReadWrite(ref requests);
            var varInfoBuffer = commandRequest.IncomingBuffer;

            int numOfVars = varInfoBuffer.Length / 10;
            if (numOfVars == 0)
            {
                m_Vars = new Rect[0];
                return;
            }

            var currentIndex = 0x0;
            m_Vars = new Rect[numOfVars];

            for (int i = 0; i < numOfVars; i++)
            {
                m_Vars[i].Left = BitConverter.ToInt16(varInfoBuffer, currentIndex + 2);
                m_Vars[i].Width = BitConverter.ToInt16(varInfoBuffer, currentIndex + 4);
                m_Vars[i].Top = varInfoBuffer[currentIndex + 6];
                m_Vars[i].Height = varInfoBuffer[currentIndex + 7];
                currentIndex = currentIndex + 0x0a;
            }
        }

        /// <summary>
        /// Returns pSrc in every case. For StandingBytes, pSrc is first passed to
        /// ShiftBitsFromPLC230ToPCDirection.
        /// </summary>
        private byte[] shiftBitsFromPLCToPCDirection(byte[] pSrc, int pWidth, int pHeight)
        {
            switch (RemotePLC.ScreenMemType)
            {
                case RemoteEvteriaPLC.en_ScreenMemType.StandingBytes:
                    DrawingUtils.ShiftBitsFromPLC230ToPCDirection(pSrc, pWidth, pHeight);
                    break;
                case RemoteEvteriaPLC.en_ScreenMemType.LayingBytes:
                    return pSrc;
            }
            return pSrc;
        }
        #endregion Private methodes
        #endregion Methodes
    }
}
