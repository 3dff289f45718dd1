/*
 * Polls a controller's display each time Redraw is called and mirrors it on a drawing surface as
 * one-bit-per-pixel images. Each call reads a status word and turns its high bits into a single
 * screen state and its low 24 bits into changed-variable flags. It then queues rectangular reads
 * of screen memory in m_Requests, keyed by a variable index so a pending area is never queued
 * twice. At most one memory chunk is read per call; chunks accumulate in imageBytes and
 * imageEntityRect until a rectangle is complete and drawn. The m_Last* flags let keyboard and info
 * screens draw a resource picture once on entry and set m_ForceRefresh on exit, and an optional
 * cached pages file, matched by CRC, can supply whole pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.IO;
using Evteria.ComDriver.Messages;
using Evteria.ComDriver.Messages.DataRequest; 


using System.Drawing;
using System.Drawing.Drawing2D;
using Evteria.RemoteAccess.Resources;

namespace Evteria.RemoteAccess.Presenters
{
    /// <summary>
    /// Every image drawn from controller memory uses ImageType OneBitPerPixel; keyboard pictures
    /// come from embedded resources instead.
    /// </summary>
    internal class GraphicBWVisionPresenter : Presenter
    {
        /// <summary>
        /// Caps the rows per chunk in getSplittedRequests, and usePagesFile also uses it as the
        /// byte offset of the first page in m_PagesFile.
        /// </summary>
        private const int MAX_NUM_OF_ROWS = 20;
        private bool m_FirstTimeRun = true;
        /// <summary>
        /// While true, buildNewDisplayRequests takes a page from the pages file even when the state
        /// is not ScreenChanged.
        /// </summary>
        private bool m_FirstScreenUpdate = true;
        /// <summary>
        /// While true, handleScreenStatus discards the status bits and isNewDisplay returns true,
        /// so the next Redraw rebuilds the whole display. It is cleared by buildNewDisplayRequests
        /// and while a keyboard or info screen is shown.
        /// </summary>
        private bool m_ForceRefresh = true;
        /// <summary>
        /// Byte capacity of one controller transfer, set on the first Redraw; it is zero before
        /// that.
        /// </summary>
        private int m_PlcBufferSize;
        /// <summary>
        /// Maps "VarIndex" plus an index to a List&lt;Request&gt;, in insertion order. Indices used
        /// here: -1 full display, 0 to 23 variables, 96 symbols area, 97 info variable, 98 keyboard
        /// value, 99 keyboard name.
        /// </summary>
        private OrderedDictionary m_Requests;
        /// <summary>
        /// Chunks of the rectangle being read now; readRequests removes one chunk per call.
        /// </summary>
        private List<Request> m_CurrentRequest;
        private Bitmap partialImage;
 
        /// <summary>
        /// Variable rectangles in pixels from readVars; entry i matches status bit i in
        /// createVarsRequests. Null when the controller reports no variables.
        /// </summary>
        private Rect[] m_Vars;
        private bool m_LastInfoMode;
        private bool m_LastAlNumericVkb;
        private bool m_LastNumericVkb;
        /// <summary>
        /// -1 means no key picture is current, so any key byte from 0 to 255 differs from it and
        /// triggers a redraw.
        /// </summary>
        private int m_LastAlphaNumericKbKey = -1;
        /// <summary>
        /// Processed bytes of the rectangle being assembled, appended chunk by chunk.
        /// </summary>
        private List<byte> imageBytes;
        /// <summary>
        /// Pixel area covered by imageBytes; Width and Height both zero marks that no chunk has
        /// been read yet.
        /// </summary>
        private Rect imageEntityRect;
        /// <summary>
        /// Cached page images. usePagesFile compares byte 0 with the page number as a page count,
        /// reads bytes 6 and 7 as the page size, and takes pages from offset MAX_NUM_OF_ROWS.
        /// </summary>
        private byte[] m_PagesFile;

        /// <summary>
        /// One block read of screen memory. Each element is 2 bytes holding 16 pixels: a 16-pixel
        /// horizontal run with LayingBytes, otherwise 2 columns of an 8-row band. RowSize is the
        /// number of elements per memory row.
        /// </summary>
        private struct Request
        {
            public int StartAddress;
            public int ElementSize;
            public int RowSize;
            public int NumOfRows;
        }

        /// <summary>
        /// Single state chosen by handleScreenStatus for the current Redraw call.
        /// </summary>
        private enum en_ScreenStatus :int 
        {
            None = 0,
            InfoMode = 1,
            ScreenChanged = 2,
            VarChanged = 3,
            InTouchSettings = 4,
            InNumericKeyboard = 5,
            InInfoKeyboard = 6,
            InSymbolsScreen=7,
            InAlphaNumericKeyboard = 8
        }

        /// <summary>
        /// Pixel rectangle; readRequests and createRequest convert it to and from memory addresses.
        /// </summary>
        private struct Rect
        {
            public int Top;
            public int Left;
            public int Width;
            public int Height;
        }

        /// <summary>
        /// m_PlcBufferSize and the cache file are filled only by firstTimeRun on the first Redraw.
        /// </summary>
        public GraphicBWVisionPresenter()
        {
            m_CurrentRequest = new List<Request>();
            m_Requests = new OrderedDictionary();
            imageBytes = new List<byte>();
            imageEntityRect = new Rect();
        }

        #region override members
        public override void Redraw() 
        {


            
            // Must run before any request is built, since getSplittedRequests needs
            // m_PlcBufferSize.
            if (m_FirstTimeRun)
            {
                firstTimeRun();
            }
            
            //read screen status
            uint screenStatusFromPLC;
            byte alphaNumericKey;
            int pageNumber;
            
            // One controller exchange per call supplies the page number, the status word and the
            // key of the alphanumeric keyboard.
            readScreenStatus(out screenStatusFromPLC, out alphaNumericKey, out pageNumber);

            //Handle screen status
            en_ScreenStatus screenStatus = en_ScreenStatus.None;
            // May zero screenStatusFromPLC, so variable flags count only when no mode bit is set
            // and no refresh is forced.
            handleScreenStatus(ref screenStatus, ref screenStatusFromPLC);

            //decide if screen is in info mode
            bool isInInfoMode = false;
            // The info keyboard is treated as info mode, so both draw the info screen.
            if ((screenStatus == en_ScreenStatus.InInfoKeyboard) ||
                (screenStatus == en_ScreenStatus.InfoMode ))
            {
                isInInfoMode = true;
            }

            // isNumericVirtualKB stays true for one call after the keyboard is left, so the
            // builder can reset its flag and force a refresh.
            if (isNumericVirtualKB(screenStatus))
            {
                buildNumericVirtualKBRequests(screenStatus);
            }

            // Also true on the first call after the alphanumeric keyboard is left, so its exit
            // branch runs.
            if (isAlphaNumericVirtualKB(screenStatus))
            {
                buildAlphaNumericVirtualKB(screenStatus, alphaNumericKey);
            }

            if (screenStatus == en_ScreenStatus.InTouchSettings)
            {
               buildTouchAdjustmentRequests();
            }

            // True on the first call after leaving info mode as well, so buildInfoRequests can
            // clear m_LastInfoMode.
            if (isInfoScreen(isInInfoMode))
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

            // Checked after the mode builders: a builder that sees its mode end sets
            // m_ForceRefresh, and this same call then queues a full-display rebuild.
            if (isNewDisplay(screenStatus))
            {
                buildNewDisplayRequests(screenStatus, pageNumber);
            }

            // Queued after buildNewDisplayRequests, whose cancelAllRequests would otherwise drop
            // these variable reads.
            if (screenStatus == en_ScreenStatus.VarChanged)
            {
                buildVarChangedRequest(screenStatusFromPLC);
            }

            // Reads one chunk per call. It is true only when the last chunk of a rectangle
            // arrives, so a large area needs several calls before it is drawn.
            if (readRequests(ref imageBytes))
            {
                ImageEntity ie = getImageEntity();

                if (ie != null)
                {

                    Drawer.Draw(ie);
                }
                // An all-zero Rect makes readRequests treat the next chunk as the start of a new
                // rectangle.
                imageEntityRect = new Rect();
                imageBytes.Clear();
            }
            // Called on every Redraw, whether or not anything was drawn.
            Drawer.NotifyOnNewFrame();
        }

        public override void Dispose() 
        {

        }
        #endregion

        #region private functions

        /// <summary>
        /// Reads a 512-element block with command 6 and takes bytes 184 to 187 as an Int32 in
        /// BitConverter byte order. The value is returned under the cache-CRC key that
        /// Utils.GetCacheFilePath and Utils.CheckCRC take.
        /// </summary>
        private Dictionary<string, int> getCRCFromPLC()
        {
            Dictionary<string, int> toRet  = new Dictionary<string,int>();
            BinaryRequest req = new BinaryRequest() { CommandCode = 0x6, ElementsCount = 512 }; 
            ReadWriteRequest[] requests = new ReadWriteRequest[] { req };
            Plc.ReadWrite(ref requests); 
            byte[] crcBytes = new byte[4] { req.IncomingBuffer[184], req.IncomingBuffer[185],
                                            req.IncomingBuffer[186], req.IncomingBuffer[187] };
            int crc = BitConverter.ToInt32(crcBytes, 0);
            toRet.Add(Utils.XmlElements.CacheDisplaysCrcAttribute, crc);
            return toRet;

        }
        /// <summary>
        /// Wraps the assembled rectangle as a one-bit image. Both memory layouts build the same
        /// entity from imageEntityRect and imageBytes, so the result is not null.
        /// </summary>
        private ImageEntity getImageEntity()
        {
            ImageEntity toRet = null;
            if (RemotePLC.ScreenMemType == RemotePLC.en_ScreenMemType.LayingBytes)
            {
                toRet = new ImageEntity()
                {
                    Left = imageEntityRect.Left,
                    Top =  imageEntityRect.Top, 
                    Width = imageEntityRect.Width,
                    Height = imageEntityRect.Height, 
                    BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                    ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                    ImageType = ImageEntity.en_ImageType.OneBitPerPixel
                };
                toRet.ImageStream = imageBytes.ToArray();
            }
            else
            {
                toRet = new ImageEntity()
                {
                    Left = imageEntityRect.Left,
                    Top 
                    = imageEntityRect.Top, Width = imageEntityRect.Width,
                    Height = imageEntityRect.Height, BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                    ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                    ImageType = ImageEntity.en_ImageType.OneBitPerPixel
                };
                toRet.ImageStream = imageBytes.ToArray();
                
            }

            return toRet;
        }

        /// <summary>
        /// Reads the area given by RemotePLC.SymbolsScreenRect under index 96.
        /// </summary>
        private void buildSymbolsScreenRequests()
        {
            Rect r = getSymbolsScreenRect();
            List<Request> requests = createRequest(r);
            addListOfRequests(requests, 96);
        }
        
        /// <summary>
        /// Full display under index -1; while such a read is still queued, addListOfRequests
        /// ignores further calls.
        /// </summary>
        private void buildTouchAdjustmentRequests()
        {
            Rect r = new Rect() { Left = 0, Top = 0,
                                  Height = RemotePLC.DisplayHeight, Width = RemotePLC.DisplayWidth };
            List<Request> requests =  createRequest(r);
            addListOfRequests(requests, -1);
        }

        private void buildVarChangedRequest(uint screenStatusFromPLC)
        {
            createVarsRequests(screenStatusFromPLC);
        }

        /// <summary>
        /// On a new key byte it cancels all reads and draws the resource picture VKB_ALNUM_KEY plus
        /// the key, for key 5 "VKB_ALNUM_KEY5", then reads the name field. If no such picture
        /// exists, it reads the full display instead. On every call in this state the value field
        /// is queued under 98, and leaving the state resets the flags.
        /// </summary>
        private void buildAlphaNumericVirtualKB(en_ScreenStatus screenStatus, byte alphaNumericKey)
        {
            if (screenStatus == en_ScreenStatus.InAlphaNumericKeyboard)
                {
                    if (m_LastAlphaNumericKbKey != alphaNumericKey)
                    {
                        int varIndex = 99;
                        m_LastAlphaNumericKbKey = alphaNumericKey;
                        // Cancelled before drawing, so chunks still queued from the previous
                        // screen cannot paint over the new picture.
                        cancelAllRequests();
                        List<Request> requests = null;

                        if (isAlKbKeyExist(alphaNumericKey))
                        {
                            ImageEntity ieVkb = new ImageEntity()
                            {
                                ImageBitmap = loadResPicture("VKB_ALNUM_KEY" + alphaNumericKey),
                                Left = 0,
                                Top = 0,
                                BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                                ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                                ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                            };
                            // Drawn at once, not through the queue.
                            Drawer.Draw(ieVkb);
                           
                            
                            Rect vkbVarNameRec = getVkbVarNameRect();
                            requests = createRequest(vkbVarNameRec);
                            addListOfRequests(requests, varIndex);
                        }
                        else
                        {
                            // Without a picture, the whole display is read from the controller
                            // under index -1.
                            varIndex = -1;
                            Rect r = new Rect()
                            {
                                Left = 0,
                                Top = 0,
                                Height = RemotePLC.DisplayHeight,
                                Width = RemotePLC.DisplayWidth
                            };
                            requests = createRequest(r);
                            addListOfRequests(requests, varIndex);
                        }
                    }

                    // Keeps isNewDisplay from queuing a full-display read over the keyboard
                    // picture.
                    m_ForceRefresh = false;
                    m_LastAlNumericVkb = true;
                    {
                        Rect alNumericVkbValueRect = getAlNumericVkbVarValueRect();
                        {
                            List<Request> requests = createRequest(alNumericVkbValueRect);
                            int varIndex = 98;
                            // Queued on every call; while the previous value read is still
                            // pending, the duplicate key makes this a no-op.
                            addListOfRequests(requests, varIndex);
                        }
                    }
                }
            
                // Runs only on the first call after leaving the keyboard. It forces a full refresh
                // and resets the key to -1, so re-entering redraws the picture even for the same
                // key.
                if (screenStatus != en_ScreenStatus.InAlphaNumericKeyboard && m_LastAlNumericVkb)
                {
                    m_LastAlNumericVkb = false;
                    m_ForceRefresh = true;
                    m_LastAlphaNumericKbKey = -1;
                }
        }

        /// <summary>
        /// Entry into info mode or the info keyboard clears the surface, reloads m_Vars, cancels
        /// reads, draws VKB_INFO for the keyboard and queues the whole display. After that, every
        /// call re-reads only the first variable rectangle, and the first call in another state
        /// forces a refresh.
        /// </summary>
        private void buildInfoRequests(en_ScreenStatus screenStatus)
        {
            int varIndex;
            if ((screenStatus == en_ScreenStatus.InfoMode) ||
                (screenStatus == en_ScreenStatus.InInfoKeyboard))
            {
                if (!m_LastInfoMode)
                {
                    Drawer.ClearDrawingSurface();
                    m_LastInfoMode = true;
                    // Loaded before createRequest(m_Vars[0]) below, so the info variable's
                    // rectangle belongs to the current screen.
                    readVars();
                    cancelAllRequests();

                    if (screenStatus == en_ScreenStatus.InInfoKeyboard)
                    {
                        ImageEntity ieVkb = new ImageEntity()
                        {
                            ImageBitmap = loadResPicture("VKB_INFO"),
                            Left = 0,
                            Top = 0,
                            BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                            ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                            ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                        };
                        Drawer.Draw(ieVkb);
                        
                    }
                    
                    {
                        Rect r = new Rect()
                        {
                            Top = 0,
                            Left = 0,
                            Width = RemotePLC.DisplayWidth,
                            Height = RemotePLC.DisplayHeight
                        };
                        varIndex = -1;
                        List<Request> requests = createRequest(r);
                        addListOfRequests(requests, varIndex);             
                    }
                }
            }

            if ((screenStatus == en_ScreenStatus.InfoMode) ||
                (screenStatus == en_ScreenStatus.InInfoKeyboard))
            {
                m_ForceRefresh = false;
                varIndex = 97;
                // m_Vars is null when readVars found no records, and then no info variable is
                // read.
                if (m_Vars != null)
                {
                    List<Request> requests = createRequest(m_Vars[0]);
                    addListOfRequests(requests, varIndex);
                }
            }

            // Only the default branch acts. Any state other than the two info states ends info
            // mode once.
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
        /// Same pattern as the alphanumeric keyboard but with a single picture: it is drawn once on
        /// entry, the name field is queued under 99, the value field is queued under 98 on every
        /// call, and leaving forces a refresh.
        /// </summary>
        private void buildNumericVirtualKBRequests(en_ScreenStatus screenStatus)
        {
            if (screenStatus == en_ScreenStatus.InNumericKeyboard && !m_LastNumericVkb)
            {
                m_LastNumericVkb = true;
                cancelAllRequests();
               
                ImageEntity ieVkb = new ImageEntity() 
                { 
                    ImageBitmap = loadResPicture("VKB_NUMERIC"), 
                    Left = 0, 
                    Top = 0,
                    BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                    ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                    ImageType = ImageEntity.en_ImageType.TrueImageBitmap
                };
                Drawer.Draw(ieVkb);
                
                

                Rect vkbVarNameRec = getVkbVarNameRect();
                List<Request> requests = createRequest(vkbVarNameRec);
                addListOfRequests(requests, 99);
            }

            if (screenStatus == en_ScreenStatus.InNumericKeyboard)
            {
                m_ForceRefresh = false;
                Rect numericVkbValueRect = getNumericVkbVarValueRect();
                List<Request> requests = createRequest(numericVkbValueRect);
                addListOfRequests(requests, 98);
            }

            if (screenStatus != en_ScreenStatus.InNumericKeyboard && m_LastNumericVkb)
            {
                m_LastNumericVkb = false;
                m_ForceRefresh = true;
            }
        }

        /// <summary>
        /// Rebuilds the whole display. With a cached pages file and either a screen change or the
        /// first update, the page comes from the file. Otherwise one full-display read is queued
        /// under -1.
        /// </summary>
        private void buildNewDisplayRequests(en_ScreenStatus screenStatus, int pageNumber)
        {
            int varIndex = -1;
            // Reloads the variable rectangles, since createVarsRequests in usePagesFile and later
            // VarChanged calls index m_Vars by status bit.
            readVars();
            // Cleared here so the next call does not rebuild again unless something sets it.
            m_ForceRefresh = false;
            cancelAllRequests();

            if (pagesFileExist())
            {
                if (screenStatus == en_ScreenStatus.ScreenChanged ||
                    m_FirstScreenUpdate)
                {
                    usePagesFile(pageNumber);
                    // The page is drawn directly from the file, so no full-display read is queued.
                    return;
                }
            }

            Rect r = new Rect()
            {
                Top = 0,
                Left = 0,
                Width = RemotePLC.DisplayWidth,
                Height = RemotePLC.DisplayHeight
            };

            List<Request> requests = createRequest(r);
            addListOfRequests(requests, varIndex);
        }

        /// <summary>
        /// Valid page numbers run from 0 to one less than byte 0. With a count byte of 3, page 3
        /// gives 3 - 1 &lt; 3 and throws RemoteDisplayException.
        /// </summary>
        private void usePagesFile(int pageNumber)
        {
            if (m_PagesFile[0] - 1 < pageNumber)
            {
                throw new RemoteDisplayException("Wrong pages count", eRemotePlcException.UnexpectedError);
            }

            byte[] pageData;
            // Bits 0 to 23 set, so every variable rectangle up to index 23 is queued to refresh
            // the live values over the cached page.
            uint screenStatusFromPLC = 0xffffff; //elevate all vars flags
            createVarsRequests( screenStatusFromPLC);

            //Some light math
            int pageSize = BitConverter.ToInt32(new byte[4] { m_PagesFile[6], m_PagesFile[7], 0, 0 }, 0);
            // With a page size of 9600, page 2 starts at 20 + 2 * 9600 = 19220. Array.Copy throws
            // if the file ends before the page does.
            int offset = MAX_NUM_OF_ROWS + (pageNumber * pageSize);
            pageData = new byte[pageSize];
            Array.Copy(m_PagesFile, offset, pageData, 0, pageSize);
            
            Rect r = new Rect()
            {
                Height = RemotePLC.DisplayHeight,
                Width = RemotePLC.DisplayWidth,
                Top = 0,
                Left = 0
            };
            drawPageFromFile(pageData, r);
        }

        /// <summary>
        /// Draws a page at once with the default fore colour as background and the default back
        /// colour as foreground, the reverse of getImageEntity.
        /// </summary>
        private void drawPageFromFile(byte[] pageData, Rect tmpRect)
        {
            ImageEntity ie = new ImageEntity()
            {
                Left = tmpRect.Left,
                Top = tmpRect.Top,
                Width = tmpRect.Width,
                Height = tmpRect.Height,
                BackColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultForeColor),
                ForeColor = DrawingUtils.GetColorFromString(RemotePLC.DefaultBackColor),
                ImageType = ImageEntity.en_ImageType.OneBitPerPixel
            };
            ie.ImageStream = pageData;
            Drawer.Draw(ie);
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
        /// Bit i of the status word, read through UIntBits, selects m_Vars[i], queued under index
        /// i. A status of 0x5 queues variables 0 and 2, and bits beyond the length of m_Vars are
        /// ignored.
        /// </summary>
        private void createVarsRequests( uint screenStatusFromPlc)
        {
            UIntBits screenStatus = new UIntBits(screenStatusFromPlc);
            for (int i = 0; m_Vars != null && i < m_Vars.Length; i++)
            {
                if (screenStatus[i] != 0)
                {
                    addListOfRequests(createRequest(m_Vars[i]), i);
                }
            }
        }

        private bool isAlphaNumericVirtualKB(en_ScreenStatus screenStatus)
        {
            return screenStatus == en_ScreenStatus.InAlphaNumericKeyboard ||
                  (screenStatus != en_ScreenStatus.InAlphaNumericKeyboard && m_LastAlNumericVkb);
        }

        /// <summary>
        /// A resource lookup that throws or finds nothing counts as an absent key picture.
        /// </summary>
        private bool isAlKbKeyExist(byte alphaNumericKey)
        {
            try
            {
                if (loadResPicture("VKB_ALNUM_KEY" + alphaNumericKey) == null)
                {
                    return false;
                }
            }
            catch
            {
                return false ;
            }
            return true;
        }

        private bool isInfoScreen(bool inInfoMode)
        {
            return inInfoMode || m_LastInfoMode;
        }

        private bool isNumericVirtualKB(en_ScreenStatus screenStatus)
        {
            return screenStatus == en_ScreenStatus.InNumericKeyboard || m_LastNumericVkb;
        }

        private bool isNewDisplay(en_ScreenStatus screenStatus)
        {
            return screenStatus == en_ScreenStatus.ScreenChanged || m_ForceRefresh;
        }
        /// <summary>
        /// ResourceManager.GetObject returns null for a missing name, and the cast leaves it null;
        /// a resource that is not a Bitmap makes the cast throw.
        /// </summary>
        private Bitmap loadResPicture(string pictureName)
        {
            return (Bitmap)RemoteAccessResource.ResourceManager.GetObject(pictureName,
                            RemoteAccessResource.Culture);
        }

        /// <summary>
        /// If no chunks remain, it takes the oldest queued list. It then reads the first chunk with
        /// command 8 and processes the bytes. The first chunk of a rectangle fixes its pixel
        /// origin; later chunks extend its height. It returns true once the list is empty.
        /// </summary>
        private bool readRequests(ref List<byte> imageBytes)
        {

            if(m_CurrentRequest.Count() == 0 && m_Requests.Count > 0)
            {
                m_CurrentRequest = (List<Request>)m_Requests[0];
                m_Requests.RemoveAt(0);
            }

            // Replaces a null list with an empty one so later Count calls work, and reports
            // nothing ready.
            if (m_CurrentRequest == null)
            {
                m_CurrentRequest = new List<Request>();
                return false;
            }

            if (m_CurrentRequest.Count() == 0)
            {
                return false;
            }

            Request request = m_CurrentRequest[0];

            List<byte> headerBytes = new List<byte>();
            // Header layout: ElementSize as Int16, NumOfRows as Int16, RowSize as a four-byte
            // Int32, then 24 fixed bytes, all in BitConverter byte order.
            headerBytes.AddRange(BitConverter.GetBytes((Int16)request.ElementSize));
            headerBytes.AddRange(BitConverter.GetBytes((Int16)request.NumOfRows));
            headerBytes.AddRange(BitConverter.GetBytes(request.RowSize));
            headerBytes.AddRange(new byte[24] { //Repeated 3 times with next content: [1, 0, 0, 0, 0, 128, 0, 0 ]
                                                1, 0, 0, 0, 0, 128, 0, 0,
                                                1, 0, 0, 0, 0, 128, 0, 0,
                                                1, 0, 0, 0, 0, 128, 0, 0 });
            BinaryRequest bReq;
            bReq = new BinaryRequest() { CommandCode = 0x8, 
                                        Address = request.StartAddress, 
                                        OutgoingBuffer = headerBytes.ToArray() };

            ReadWriteRequest[] requests = new ReadWriteRequest[] { bReq };
            Plc.ReadWrite(ref requests);

             // Passes the chunk size in pixels: ElementSize * 16 wide by NumOfRows rows with
             // LayingBytes, otherwise ElementSize * 2 columns by NumOfRows * 8 pixel rows.
             if (RemotePLC.ScreenMemType == RemotePLC.en_ScreenMemType.LayingBytes)
             {
                 imageBytes.AddRange(processImageBytes(
                     bReq.IncomingBuffer, request.ElementSize * 16, request.NumOfRows));
               
             }
             else
             {
                 imageBytes.AddRange(processImageBytes(
                     bReq.IncomingBuffer, request.ElementSize * 2, request.NumOfRows * 8));//hardcod: actually num uf rows is value to be drawn and not readed
             }

            //handle added bytes object rectangle 
            if (imageEntityRect.Width == 0 &&
                imageEntityRect.Height == 0)//first loop
            {
                imageEntityRect = new Rect();
                if (RemotePLC.ScreenMemType == RemotePLC.en_ScreenMemType.LayingBytes)
                {
                    imageEntityRect.Left = (request.StartAddress % request.RowSize) * 16;
                    imageEntityRect.Top = (request.StartAddress / request.RowSize);
                    imageEntityRect.Width = request.ElementSize * 16;
                    // On the fresh Rect created above, this += has the same effect as an
                    // assignment.
                    imageEntityRect.Height += request.NumOfRows;//significant with ActualNum of rows
                }
                else
                {
                    imageEntityRect.Left = (request.StartAddress % request.RowSize) * 2;
                    imageEntityRect.Top = (request.StartAddress / request.RowSize) * 8;
                    imageEntityRect.Width = request.ElementSize * 2;
                    imageEntityRect.Height = request.NumOfRows * 8;//significant since we read 2 and not 16
                }
            }
            else
            {
                // Later chunks sit directly below the earlier ones, since getSplittedRequests
                // advances StartAddress by whole rows.
                imageEntityRect.Height += RemotePLC.ScreenMemType == RemotePLC.en_ScreenMemType.LayingBytes ? 
                                                request.NumOfRows : request.NumOfRows * 8;//significant since we read 2 and not 16
            }

            // Remove drops the first equal struct, which is the chunk at index 0 just read.
            m_CurrentRequest.Remove(request);
            if (m_CurrentRequest.Count == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works on a clone, so the controller's reply buffer is left as it is. The routines in
        /// RemotePLC.ImageProcessingRoutines run in list order, each taking the previous result,
        /// and unknown entries are skipped.
        /// </summary>
        private byte[] processImageBytes(byte[] imageBytes, int width, int height)
        {
            byte[] tmp = (byte[])imageBytes.Clone();
            foreach (RemotePLC.en_ImageProcessingRoutines imageProcRou in RemotePLC.ImageProcessingRoutines)
            {
                switch (imageProcRou)
                {
                    case RemotePLC.en_ImageProcessingRoutines.V130ImageFlipping:
                        tmp = DrawingUtils.FlipScreenBytesToPcFormat(tmp, width, height);
                        break;
                    case RemotePLC.en_ImageProcessingRoutines.V230ImageFlipping:
                        tmp = DrawingUtils.ShiftBitsFromPLC230ToPCDirection(tmp, width, height );
                        break;
                    case RemotePLC.en_ImageProcessingRoutines.AddEmptyBytes:
                        tmp = DrawingUtils.AddEmptyBytes(tmp, width, height);
                        break;
                    case RemotePLC.en_ImageProcessingRoutines.ByteInverse:
                        tmp = DrawingUtils.InvertBytes(tmp);
                        break;
                    case RemotePLC.en_ImageProcessingRoutines.ByteMirroring:
                        tmp = DrawingUtils.Flip8Bits(tmp);
                        break;
                    default:
                        break;
                }
            }
            return tmp;
        }

        /// <summary>
        /// Fixed pixel area read back over both keyboard pictures under index 99.
        /// </summary>
        private Rect getVkbVarNameRect()
        {
            Rect r = new Rect();
            r.Left = 7;
            r.Top = 8;
            r.Width = 305;
            r.Height = 34;

            return r;
        }

        /// <summary>
        /// Fixed value field of the numeric keyboard, queued under index 98.
        /// </summary>
        private Rect getNumericVkbVarValueRect()
        {
            Rect r = new Rect();
            r.Left = 6;
            r.Top = 80;
            r.Width = 139;
            r.Height = 30;

            return r;
        }

        /// <summary>
        /// Fixed value field of the alphanumeric keyboard, queued under index 98.
        /// </summary>
        private Rect getAlNumericVkbVarValueRect()
        {
            Rect r = new Rect();
            r.Left = 6;
            r.Top = 46;
            r.Width = 308;
            r.Height = 54;

            return r;
        }

        private Rect getSymbolsScreenRect()
        {
            Rect r = new Rect();
            r.Height = RemotePLC.SymbolsScreenRect.Height;
            r.Left = RemotePLC.SymbolsScreenRect.Left;
            r.Top = RemotePLC.SymbolsScreenRect.Top;
            r.Width = RemotePLC.SymbolsScreenRect.Width;
            return r;
        }
        /// <summary>
        /// m_FirstTimeRun is cleared before the cache file is loaded, so if getUserCacheFile
        /// throws, later calls do not try again.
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
        /// The first path that exists and passes Utils.CheckCRC is loaded. If none does,
        /// m_PagesFile stays null and every page comes from full-display reads.
        /// </summary>
        private void getUserCacheFile()
        { 
            Dictionary<string, int> crcs = getCRCFromPLC();
            List<string> paths = Utils.GetCacheFilePath(crcs);

            for(int i = 0 ; i < paths.Count ; i++)
            {
                if (File.Exists(paths[i]) && 
                    Utils.CheckCRC(crcs, paths[i]))
                {
                    m_PagesFile = File.ReadAllBytes(paths[i]);
                    return;
                }
               
            }

        }
        private bool checkCRC(int crc, string path)
        {
            int fileCrc = Utils.GetCRCsFromFile(path)[Utils.XmlElements.CacheDisplaysCrcAttribute];
            return crc == fileCrc;
        }

        /// <summary>
        /// The first list queued for a key is kept; later lists for that key are dropped until
        /// readRequests dequeues it.
        /// </summary>
        private void addListOfRequests(List<Request> requests , int varIndex)
        {
            if (!m_Requests.Contains("VarIndex" + varIndex))
            {
                m_Requests.Add("VarIndex" + varIndex, requests);
            }
        }

        /// <summary>
        /// Discards queued lists, the chunks in progress and any partly assembled image, so nothing
        /// stale is drawn after a mode change.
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

        /// <summary>
        /// Turns a pixel rectangle into aligned memory reads. LayingBytes example, display width
        /// 320, Left 20, Width 30, Top 10, Height 5: word 1, (4 + 30 + 15) / 16 = 3 words covering
        /// pixels 16 to 63, StartAddress 20 * 10 + 1 = 201. Other layout, display width 128, Left
        /// 7, Width 10, Top 13, Height 4: band 1, (5 + 4 + 7) / 8 = 2 bands, and columns widened to
        /// 6 to 17 give StartAddress (128 + 6) / 2 = 67 and ElementSize 6.
        /// </summary>
        private List<Request> createRequest(Rect rect)
        {
            int StartAddress;
            int ElementSize;
            int RowSize;
            int NumOfRows;

            Request req;
            if (RemotePLC.ScreenMemType == RemotePLC.en_ScreenMemType.LayingBytes)
            {
                ///Left = StartX / 16
                ///Right = StartX + Width / 16
                ///Width = Right - Left
                ///

                int top = (rect.Top);
                int height = rect.Height;
                int left = rect.Left / 16;
                int elementSize = (rect.Left % 16 + rect.Width + 15 ) /  16; 
                int screenWidth = RemotePLC.DisplayWidth / 16;

                req = new Request()
                {
                    StartAddress =screenWidth * top + left,
                    ElementSize = elementSize,
                    RowSize = screenWidth,
                    NumOfRows = height
                };
            }
            else
            {
                int left = rect.Left;
                int width = rect.Width;
                int top = rect.Top / 8;
                // Rounds the top down and the bottom up to whole 8-row bands.
                int height = (rect.Top % 8 + rect.Height + 7) / 8;

                // Column pairs share one element, so the left edge moves to an even column and the
                // width grows to an even count.
                if (left % 2 != 0)
                {
                    left--;
                    width++;
                }
                if (width % 2 != 0)
                {
                    width++;
                }
                int screenWidth = RemotePLC.DisplayWidth;

                req = new Request()
                {
                    StartAddress = (screenWidth * top + left)/2,
                    ElementSize = width/2,
                    RowSize = screenWidth/2,
                    NumOfRows = height
                };
            }

            return getSplittedRequests(req);
        }

        /// <summary>
        /// Splits reads larger than one transfer into runs of whole rows. Example: ElementSize 20
        /// and 240 rows need 9600 bytes; with a 1000-byte buffer that allows 1000 / 2 / 20 = 25
        /// rows, capped to 20, giving 12 chunks with StartAddress advancing by 20 * RowSize.
        /// </summary>
        private List<Request> getSplittedRequests(Request request)
        {
            List<Request> toRet = new List<Request>();

            int requestSize = request.ElementSize * request.NumOfRows * 2;
            if (requestSize > m_PlcBufferSize)
            {
                int actualNumOfRows = m_PlcBufferSize / 2 / request.ElementSize;
                if (actualNumOfRows > MAX_NUM_OF_ROWS)
                {
                    actualNumOfRows = MAX_NUM_OF_ROWS;
                }

                int remainRows = request.NumOfRows;
                int startAddress = request.StartAddress;
                while (remainRows > actualNumOfRows)
                {
                    Request req;
                    req = new Request()
                    {
                        StartAddress = startAddress,
                        RowSize = request.RowSize,
                        NumOfRows = actualNumOfRows,
                        ElementSize = request.ElementSize
                    };
                    toRet.Add(req);
                    startAddress += actualNumOfRows*request.RowSize;
                    remainRows -= actualNumOfRows;
                }
                if (remainRows > 0)
                {
                    Request req;
                    req = new Request()
                    {
                        StartAddress = startAddress,
                        RowSize = request.RowSize,
                        NumOfRows = remainRows,
                        ElementSize = request.ElementSize
                    };

                    toRet.Add(req);
                }
            }
            else
            {
                toRet.Add(request);
            }

            return toRet;
        }

        /// <summary>
        /// Sends a fixed 12-byte request with command 0x4d. The reply gives the page number in
        /// bytes 0 and 1, the status word in bytes 2 to 5 and the keyboard key in byte 9, in
        /// BitConverter byte order.
        /// </summary>
        private void readScreenStatus(out uint screenStatusFromPLC,
            out byte alphaNumericKey, out int pageNumber)
        {
            byte[] buf = new byte[12];
            buf[0] = 0x1;
            buf[1] = 0x0;
            buf[2] = 0x84;
            buf[3] = 0xff;
            buf[4] = 0xfc;
            buf[5] = 0x0;
            buf[6] = 0x2;
            buf[7] = 0x0;
            buf[8] = 0x91;
            buf[9] = 0xff;
            buf[10] = 0x0b;
            buf[11] = 0x0;
            BinaryRequest req = new BinaryRequest() { CommandCode = 0x4d, ElementsCount = 2, 
                OutgoingBuffer = buf };
            ReadWriteRequest[] requests = new ReadWriteRequest[] { req };
            Plc.ReadWrite(ref requests, null);

            pageNumber = BitConverter.ToUInt16(req.IncomingBuffer, 0);
            screenStatusFromPLC = BitConverter.ToUInt32(req.IncomingBuffer, 2);
            alphaNumericKey = req.IncomingBuffer[9];
        }

      

        /// <summary>
        /// Mode bits are tested in the order 28, 27, 26, 29, 31, 30, 25. Each match zeroes the raw
        /// word, so a mode always beats the variable flags. For example, 0x00000005 yields
        /// VarChanged, while 0x40000003 yields ScreenChanged and drops bits 0 and 1.
        /// </summary>
        private void handleScreenStatus(ref en_ScreenStatus screenStatus, ref uint screenStatusFromPLC)
        {
            if (m_ForceRefresh)
            {
                // A forced refresh ignores the status entirely, leaving the state None so that
                // isNewDisplay handles the call.
                screenStatusFromPLC = 0x00;
            }

            UIntBits screenStatus2 = new UIntBits(screenStatusFromPLC); 
            if (screenStatus2[28] != 0)//bit 28 is dec 268435456
            {
                screenStatus = en_ScreenStatus.InNumericKeyboard;
                screenStatusFromPLC = 0x00;
                screenStatus2.Value = 0x0;
            }

            if (screenStatus2[27] != 0)//bit 27 is dec 134217728
            {
                screenStatus = en_ScreenStatus.InInfoKeyboard; 
                screenStatusFromPLC = 0x00;
                screenStatus2.Value = 0x0;
            }

            if (screenStatus2[26] != 0)//bit 26 is dec 67108864
            {
                screenStatus = en_ScreenStatus.InAlphaNumericKeyboard; 
                screenStatusFromPLC = 0x00;
                screenStatus2.Value = 0x0;
            }

            if (screenStatus2[29] != 0)//bit 29 is dec 536870912 
            {
                screenStatus = en_ScreenStatus.InTouchSettings; 
                screenStatusFromPLC = 0x00;
                screenStatus2.Value = 0x0;
            }

            if (screenStatus2[31] != 0)//bit 31 is dec 2147483648
            {
                screenStatus = en_ScreenStatus.InfoMode;
                screenStatusFromPLC = 0x00;
                screenStatus2.Value = 0x0;
            }

            if (screenStatus2[30] != 0)//bit 30 is dec 1073741824
            {
                screenStatus = en_ScreenStatus.ScreenChanged;
                screenStatusFromPLC = 0x00;
                screenStatus2.Value = 0x0;
            }

            if (screenStatus2[25] != 0)//bit 25 is dec 33554432
            {
                screenStatus = en_ScreenStatus.InSymbolsScreen;
                screenStatusFromPLC = 0x00;
                screenStatus2.Value = 0x0;
            }
            
            uint tmpStatus = 0x00;
            // Only bits 0 to 23 are variable flags, matching the 0xffffff mask used in
            // usePagesFile.
            tmpStatus = screenStatusFromPLC & 0xFFFFFF;
            
            if (tmpStatus != 0x00)
            {
                screenStatus =  en_ScreenStatus.VarChanged; 
            }
             
        }

        /// <summary>
        /// Reads variable records of 10 bytes each. Left is bytes 2 and 3, Width bytes 4 and 5, Top
        /// byte 6 and Height byte 7; the other bytes are not read. A trailing partial record is
        /// ignored, so 25 bytes give 2 variables, and fewer than 10 give null.
        /// </summary>
        private void readVars()
        {
            BinaryRequest req = new BinaryRequest()
            {
                CommandCode = (int)OmronCommandCode.ReadMacro,
                SubCommand = (int)OmronCommandCode.ReadMacroVars
            };

            ReadWriteRequest[] requests = new ReadWriteRequest[] { req };
            Plc.ReadWrite(ref requests, null);

            List<byte> tmp = new List<byte>(req.IncomingBuffer);
            int numOfVars = tmp.Count / (2 + 2 + 1 + 1 + 4);//Left,Width, Top, Height, unused
            if (numOfVars == 0)
            {
                m_Vars = null;
                return;
            }
            int offset = 0;
            m_Vars = new Rect[numOfVars];
            UInt16 tmpVal;
            for (int i = 0; i < numOfVars; i++)
            {
                tmpVal = BitConverter.ToUInt16(tmp.Skip(offset + 2).Take(2).ToArray(), 0);
                m_Vars[i].Left = tmpVal;
                tmpVal = BitConverter.ToUInt16(tmp.Skip(offset + 4).Take(2).ToArray(), 0);
                m_Vars[i].Width = tmpVal;
                m_Vars[i].Top = tmp[offset + 6];
                m_Vars[i].Height = tmp[offset + 7];
                offset += (2 + 2 + 1 + 1 + 4);
            }

        }

        private byte[] shiftBitsFromPLCToPCDirection(byte[] pSrc, int pWidth, int pHeight)
        {
            switch (RemotePLC.ScreenMemType)
            {
                case RemotePLC.en_ScreenMemType.StandingBytes:
                    DrawingUtils.ShiftBitsFromPLC230ToPCDirection(pSrc, pWidth, pHeight);
                    break;
                case RemotePLC.en_ScreenMemType.LayingBytes:
                    return pSrc;
                default:
                    break;
            }
            return pSrc;
        }
        #endregion
    }
}
