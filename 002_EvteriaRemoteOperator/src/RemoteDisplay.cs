using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Runtime.Remoting.Messaging;
using Evteria.ComDriver;
using System.Collections.Generic;
using System.Xml.Linq;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using Xceed.Zip;
using System.IO;

namespace Evteria.RemoteOperator
{
    /// <summary>
    /// A public user control which allows showing the remote display from a Evteria device in a pc application (WinForms).
    /// </summary>
    [ToolboxBitmap(typeof(resfinder), "Evteria.RemoteOperator.Resources.ToolboxBitmap.ToolboxBitmap.png")]
    public partial class RemoteDisplay : UserControl
    {
        /// <summary>
        /// Signature of OnStop. The arguments carry the stop reason and, on failure, the exception.
        /// </summary>
        public delegate void RemoteDisplayStopDelegate(object Sender, RemoteDisplayStopEventArgs e);

        #region Constants

        /// <summary>
        /// Raised when a session ends. With no PLC set, the timer tick raises it; otherwise it is
        /// raised after the PLC abort completes, on the UI thread and before Disconnect.
        /// </summary>
        public event RemoteDisplayStopDelegate OnStop;
        #endregion

        #region Private members
        private const int WM_POINTERUPDATE = 0x0245;
        private const int WM_POINTERDOWN = 0x0246;
        private const int WM_POINTERUP = 0x0247;

        private Evteria.ComDriver.PLC m_Plc;
        private int m_PreviousKeyID = -1;
        private System.Drawing.Drawing2D.InterpolationMode m_InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        private ToolTip m_Tooltip = new ToolTip();
       
        private bool m_NeedToBeStopped;
        private bool m_RedrawActive;
        private volatile bool m_SendInputsActive;
        private en_ViewMode m_ViewMode;
        private Presenter m_Presenter;
        private Key m_CurrentKey;

        /// <summary>
        /// Filled by Stop or by a failure handler before the teardown. The last value written is
        /// the one passed to OnStop.
        /// </summary>
        private RemoteDisplayStopEventArgs rdStopEventArgs;

        //counter for screen refresh interval default value is 0
        private int screenRefreshIntervalCounter = 0;
        /// <summary>
        /// Milliseconds, compared against a counter that grows by 100 per tick.
        /// </summary>
        private int screenRefreshInterval = 100;

        public int Button1Position = 0;
        #endregion
        #region Events override

        /// <summary>
        /// Overridden to handle the touch pointer windows messages
        /// </summary>
        /// <param name="msg">Windows Message</param>
       
        protected override void WndProc(ref Message msg)
        {
            try
            {
                switch (msg.Msg)
                {
                    case WM_POINTERDOWN:
                        //Get X and Y of the pointer
                        int intLParamX = LOWORD(msg.LParam.ToInt32());
                        int intLParamY = HIWORD(msg.LParam.ToInt32());

                       
                        //Get the X and Y coordinates of the top left corner of the button
                        //and calculate the relative X and Y of the pointer
                        System.Drawing.Point pntAbsoluteLocation = this.PointToScreen(button1.Location);
                        int btnAbsoluteLocationX = pntAbsoluteLocation.X;
                        int btnAbsoluteLocationY = pntAbsoluteLocation.Y;

                        // The pointer lParam holds screen coordinates. button1 sits at (0,0), so
                        // subtracting its screen position gives client coordinates. A control at
                        // screen (300,200) touched at (350,260) yields (50,60).
                        int intRelativeClickX = intLParamX - btnAbsoluteLocationX;
                        int intRelativeClickY = intLParamY - btnAbsoluteLocationY;

                       
                        MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, intRelativeClickX, intRelativeClickY, 0);

                        // The touch is fed into the mouse handler, so touch and mouse share one
                        // path.
                        RemoteDisplay_MouseDown(this, e);



                        break;
                    case WM_POINTERUP:

                        // This is set before the handler, which sets it only over a touchable
                        // display. A touch release therefore always ends the press.
                        m_Presenter.MouseEvent.ButtonStatus = Utils.en_MouseEvent.MouseUp;


                        //Get X and Y of the pointer
                        int intLParamInVerseKeypressX = LOWORD(msg.LParam.ToInt32());
                        int intLParamInVerseKeypressY = HIWORD(msg.LParam.ToInt32());


                        //Get the X and Y coordinates of the top left corner of the button
                        //and calculate the relative X and Y of the pointer
                        System.Drawing.Point pntInVerseLocation = this.PointToScreen(button1.Location);
                        int btnInVerseLocationX = pntInVerseLocation.X;
                        int btnInVerseLocationY = pntInVerseLocation.Y;

                        int intInVerseRelativeClickX = intLParamInVerseKeypressX - btnInVerseLocationX;
                        int intInVerseRelativeClickY = intLParamInVerseKeypressY - btnInVerseLocationY;


                        MouseEventArgs eInverseMouseDown = new MouseEventArgs(MouseButtons.Left, 1, intInVerseRelativeClickX, intInVerseRelativeClickY, 0);

                        RemoteDisplay_MouseUp(this, eInverseMouseDown);







                        break;
                    // Pointer movement is not forwarded; only press and release reach the device.
                    case WM_POINTERUPDATE:
                        break;
                    default:

                        // Let the system handle any other messages

                        break;
                }

                // Call the parent WndProc after the derived WndProc has finished processing
                base.WndProc(ref msg);
            }
            catch
            {
                //No need to do anything here the OnStop will handle all disconnections
            }
        }

        public static int HIWORD(int n)
        {
            // For n = 0x00C80064, HIWORD gives 200 and LOWORD gives 100.
            return (n >> 16) & 0xFFFF;
        }

        public static int LOWORD(int n)
        {
            return n & 0xFFFF;
        }

        #endregion


        #region Protected Members
       

        /// <summary>
        /// Gets or sets the view mode.
        /// </summary>
        public en_ViewMode ViewMode
        {
            get
            {
                return m_ViewMode;
            }
            set
            {
                // The value is stored even when no session runs, and a later Run passes it to the
                // new Drawer.
                m_ViewMode = value;
                if (m_Presenter != null && m_Presenter.Drawer != null)
                {
                    m_Presenter.Drawer.ViewMode = m_ViewMode;
                }
            }
        }

        /// <summary>
        /// Gets or sets the interpolation mode.
        /// </summary>
        public System.Drawing.Drawing2D.InterpolationMode InterpolationMode
        {
            get
            {
                return m_InterpolationMode;
            }
            set
            {
                // As with ViewMode, the value reaches the current Drawer if there is one, and
                // otherwise the next Run.
                m_InterpolationMode = value;
                if (m_Presenter != null && m_Presenter.Drawer != null)
                {
                    m_Presenter.Drawer.InterpolationMode = value;
                }
            }
        }
        /// <summary>
        /// This object is all the core functionality of RemoteOperator
        /// It requires a Evteria PLC object so that it can connect to the PLC and retrieve information about it.
        /// </summary>
        [Browsable(false)]
        public Evteria.ComDriver.PLC Plc
        {
            get { return m_Plc; }
            set
            {
                // Moving the subscription along with the PLC means only the current PLC's abort
                // raises OnStop. Assigning null only unsubscribes.
                if (m_Plc != null)
                {
                    m_Plc.EventAbortCompleted -= M_Plc_EventAbortCompleted;
                }
                m_Plc = value;
                if (m_Plc != null)
                {
                    m_Plc.EventAbortCompleted += M_Plc_EventAbortCompleted;

                }
                
            }
        }

        /// <summary>
        /// This property gets or sets whether to use the cache file (if exists) when calling Run().
        /// </summary>
        public bool UseCacheFile { get; set; }
        #endregion

        public RemoteDisplay()   
        {
            InitializeComponent();

            PLCFactory.ActivationService("Evteria");
            Xceed.Zip.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
            Xceed.Compression.Formats.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
            DrawingUtils.CreateColorTable();

            
        }


        #region Public Methods
        /// <summary>
        /// This function can be used to run the remote display.
        /// </summary>
        public void Run()
        {
            m_NeedToBeStopped = false;
            screenRefreshIntervalCounter = 0;
           

            getPresenter();
            
            // Each run builds a new Drawer sized to the control at this moment; later size changes
            // reach it through Resize.
            m_Presenter.Drawer = new Drawer(m_Presenter.RemotePLC, Size, m_ViewMode, m_InterpolationMode);
            // BackColorChanged only updates an existing drawer, so the colour is copied here.
            m_Presenter.Drawer.SurfaceBackgroundColor = BackColor;
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                m_Presenter.Drawer.NewFrame += newFrame;
            }
            Invalidate();
            // Preloading the counter makes the first tick reach the threshold, so the first screen
            // is requested at once instead of after a full interval.
            screenRefreshIntervalCounter = screenRefreshInterval;
            timerRemoteDisplay.Start();
        }

        /// <summary>
        /// Async method to run the remote display control, running this function causes the class to redraw the Remote display on the screen, 
        /// which results in seeing the display of the device on screen..
        /// <para/>The method can be stopped by using the <see cref="Stop">Stop</see> method.
        /// </summary>
        /// <exception cref="Evteria.RemoteOperator.RemoteDisplayException">This exception is thrown if an error occurred while trying to connect.</exception>
        public async Task RunAsync()
        {

            m_NeedToBeStopped = false;
            screenRefreshIntervalCounter = 0;
            getPresenter();
            m_Presenter.Drawer = new Drawer(m_Presenter.RemotePLC, Size, m_ViewMode, m_InterpolationMode);
            m_Presenter.Drawer.SurfaceBackgroundColor = BackColor;
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                m_Presenter.Drawer.NewFrame += newFrame;
            }
            Invalidate();
            screenRefreshIntervalCounter = screenRefreshInterval;
            timerRemoteDisplay.Start();
        }
        /// <summary>
        /// Sets the auto refresh interval. The default value is 100 ms
        /// </summary>
        /// <param name="interval">How long to wait before asking for a new screen(in ms)</param>
        public void SetAutoRefreshInterval(int interval)
        {
            // Takes effect on the next tick without a restart. The counter steps in 100 ms, so
            // values between the steps round up to the next multiple of 100.
            screenRefreshInterval = interval;
        }

        /// <summary>
        /// Stops the remote display.
        /// </summary>
        public void Stop()
        {
            // This only sets the flag. The timer tick tears the session down once any running
            // redraw finishes, and then OnStop reports UserStop.
            m_NeedToBeStopped = true;
            rdStopEventArgs = new RemoteDisplayStopEventArgs() { Exception = null, StopReason = StopReason.UserStop };
        }
        /// <summary>
        /// Gets a bitmap of the remote display screen.
        /// </summary>
        /// <param name="getOriginalSize">Not used, the returned bitmap is always in the original size of the remote display screen.</param>
        /// <returns></returns>
        public Bitmap GetImage(bool getOriginalSize = false)
        {
            // Returns null when no session is running.
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                return m_Presenter.Drawer.GetUnscaledImage();
            }
            return null;
        }
        /// <summary>
        /// This function is used to import a cache file the device cache files directory
        /// </summary>
        /// <param name="filePath">The file path to import</param>
        /// <param name="overwrite">Whether to overwrite the file if already in the directory</param>
        /// <param name="throwIfNoOverwrite">Whether to throw an exception if the file already exists and it is opted to not overwrite</param>
        public void ImportCacheFile(string filePath, bool overwrite, bool throwIfNoOverwrite = true)
        {
            Dictionary<string, int> crcDics;
            //check the input file exists
            if (!File.Exists(filePath))
            {
                throw new RemoteDisplayException("File " + filePath + " doesn't exist", eRemotePlcException.MissingFile);
            }
            // Errors while creating the folders are rethrown as GeneralException.
            try
            {
                //create any missing directories
                if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.ResourcesFolderName))
                {
                    Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.ResourcesFolderName);
                }
                if (!Directory.Exists(Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder))
                {
                    Directory.CreateDirectory(Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder);
                }
            }
            catch (Exception e)
            {
                throw new RemoteDisplayException(e.Message, eRemotePlcException.GeneralException);
            }
            //get the file name
            string fileName = Path.GetFileName(filePath);
            //check if the input path is the cache file directory
            if (filePath.ToLower() == (Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder + Path.DirectorySeparatorChar + fileName).ToLower())
            {
                // The file already lies in the cache folder, so it is only registered. Copying it
                // onto itself would throw.
                crcDics = Utils.GetCRCsFromFile(Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder + Path.DirectorySeparatorChar + fileName);
                Utils.AddCacheDetailsToXML(fileName, crcDics);
                return;
            }
            //check if we didnt choose to overwrite if file already exists
            if (File.Exists(Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder + Path.DirectorySeparatorChar + fileName))
            {
                // An existing cache file is replaced only when overwrite is set. Otherwise the
                // call throws CannotCreateFile, or returns without any change when
                // throwIfNoOverwrite is false.
                if (overwrite)
                {
                    try
                    {
                        File.Copy(filePath, Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder + Path.DirectorySeparatorChar + fileName, true);
                        crcDics = Utils.GetCRCsFromFile(Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder + Path.DirectorySeparatorChar + fileName);
                        // The CRCs are read from the copied file and recorded under its name in
                        // the cache XML. Copy and registration errors become UnexpectedError.
                        Utils.AddCacheDetailsToXML(fileName, crcDics);
                    }
                    catch (Exception e)
                    {
                        throw new RemoteDisplayException(e.Message, eRemotePlcException.UnexpectedError);
                    }
                }
                else if (throwIfNoOverwrite)
                {
                    throw new RemoteDisplayException("Cache file already exists in cache files directory, cannot overwrite file.", eRemotePlcException.CannotCreateFile);
                }
            }
            else
            {
                try
                {
                    File.Copy(filePath, Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder + Path.DirectorySeparatorChar + fileName);
                    crcDics = Utils.GetCRCsFromFile(Utils.AssemblyPath() + Utils.Paths.CacheFilesFolder + Path.DirectorySeparatorChar + fileName);
                    Utils.AddCacheDetailsToXML(fileName, crcDics);
                }
                catch (Exception e)
                {
                    throw new RemoteDisplayException(e.Message, eRemotePlcException.UnexpectedError);
                }
            }
            
        }
        /// <summary>
        /// This function creates a cache file from the specified PLC in the given output file path.
        /// </summary>
        /// <param name="plc">PLC object we want to create a file from</param>
        /// <param name="outputFilePath">Output path of the cache file. ending with the desired cache file name but without the extension</param>
        /// <param name="del">Progress status changed delegate which when given will update with the progress of the cache file download </param>
        /// <exception cref="Evteria.RemoteOperator.RemoteDisplayException">This exception is thrown if an error occurred.</exception>
        public void CreateCacheFileFromPLC(Evteria.ComDriver.PLC plc, string outputFilePath, Evteria.ComDriver.ProgressStatusChangedDelegate del)
        {
            if(plc == null)
            {
                throw new RemoteDisplayException("PLC object cannot be null.\r\n Please use a valid PLC object when calling this function", eRemotePlcException.GeneralException);
            }
            var devVer = plc.Version;
            // This uses its own presenter, so neither the running display nor the Plc property is
            // touched.
            Presenter tmpPresenter = PresenterFactory.getPresenter(plc);
            tmpPresenter.Plc = plc;
            tmpPresenter.CreateCacheFileFromPLC(outputFilePath, del);
        }
        /// <summary>
        /// This function gets the current CRCs of the connected PLC.
        /// </summary>
        /// <returns>A dictionary of current CRC values of the PLC we are connected to.</returns>
        public async Task<Dictionary<string, int>> GetCRCFromPLCAsync()
        {
            // This throws when Plc is unset and uses its own presenter, so the running display is
            // left untouched. The CRC query then runs on a thread-pool thread.
            Presenter presenter = newPresenter();
            return await Task.Run(() => { return presenter.GetCRCFromPLC();});
        }
        /// <summary>
        /// A function that asks the device for a new screen.
        /// This function is useful if you want to show the user a new screen right away and not wait for the next screen refresh.
        /// </summary>
        public void RefreshScreen()
        {
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                // Does nothing unless a session is running.
                m_Presenter.RefreshScreen();
            }
        }

        #endregion

        /// <summary>
        /// Treats the arrow keys as input keys so that they reach the key handlers.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        #region Private Callback
        private void timerRemoteDisplay_Tick(object sender, EventArgs e) 
        {
            // This runs on a thread-pool thread through the delegate's BeginInvoke. Any exception
            // surfaces in SendInputsFinishedCallBackFunction, which turns it into a stop.
            // A new send starts only when the previous one has finished and no stop is pending.
            if (!m_SendInputsActive && !m_NeedToBeStopped)
            {
                m_SendInputsActive = true;
                new System.Windows.Forms.MethodInvoker(m_Presenter.SendInputEvents).BeginInvoke(new AsyncCallback(SendInputsFinishedCallBackFunction), null);
            }

            // While a redraw is in flight the tick does nothing else. Redraws therefore never
            // overlap, and a pending stop waits until the redraw and any input send end. Input
            // events are still sent on each tick while no earlier send is running.
            if (m_RedrawActive)
            {
                return;
            }
            if (m_NeedToBeStopped)
            {
                if (m_SendInputsActive)
                {
                    return;
                }
                timerRemoteDisplay.Stop();
                m_Presenter.Clear();
                // When a PLC is set, OnStop is raised by M_Plc_EventAbortCompleted after the abort
                // completes. This flag keeps the tick from raising it a second time. Without a PLC
                // the tick raises OnStop itself.
                bool bStopedByAbortCompleted = false;
                if (m_Plc != null)
                {
                    m_Plc.PLCChannel.AbortAll();
                    bStopedByAbortCompleted = true;
                    m_Plc.Abort();
                }

                if (m_Presenter != null && m_Presenter.Drawer != null)
                {
                    m_Presenter.Drawer.NewFrame -= newFrame;
                }
                m_Presenter.Drawer.Dispose();
                m_Presenter = null;
                //raise OnStop
                m_NeedToBeStopped = false;
                if (!bStopedByAbortCompleted && OnStop != null)
                {
                    OnStop.Invoke(this, rdStopEventArgs);
                }
            }
            else
            {
                // The tick adds 100 because the timer keeps the Windows Forms default interval of
                // 100 ms. With an interval of 250 the counter reads 100, 200, 300, so a redraw
                // starts on every third tick. Any interval of 100 or less redraws on every tick.
                screenRefreshIntervalCounter += 100;
                if (screenRefreshIntervalCounter >= screenRefreshInterval)
                {
                    // This is set before the redraw is queued. It is cleared by newFrame or by
                    // RedrawFinishedCallbackFunction, whichever comes first.
                    m_RedrawActive = true;
                    screenRefreshIntervalCounter = 0;
                    (new System.Windows.Forms.MethodInvoker(m_Presenter.Redraw)).BeginInvoke(new AsyncCallback(RedrawFinishedCallbackFunction), null);
                }
            }
        }
        private void M_Plc_EventAbortCompleted()
        {
            System.Windows.Forms.MethodInvoker handler =
                                new System.Windows.Forms.MethodInvoker(delegate
                                {
                                    if (OnStop != null)
                                    {
                                        //raise OnStop
                                        OnStop(this, rdStopEventArgs);
                                    }
                                    if (m_Plc != null)
                                    {
                                        m_Plc.Disconnect();
                                    }
                                }
                                );
            // The event may arrive on any thread. Invoke runs OnStop subscribers on the UI thread
            // and waits for them, and Disconnect always follows OnStop.
            if (InvokeRequired)
            {
                Invoke(handler);
            }
            else
            {
                handler();
            }
        }
#endregion
        #region Private Events Callback

        /// <summary>
        /// Repaints with the new frame and lets the next tick start another redraw.
        /// </summary>
        private void newFrame(object sender, EventArgs e)
        {
            Invalidate();
            m_RedrawActive = false;
        }

        private void RemoteDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_Presenter == null || m_Presenter.Drawer == null)
            {
                return;
            }
            if (m_Presenter.RemotePLC.IsTouchable)
            {
                m_Presenter.MouseEvent.ButtonStatus = Utils.en_MouseEvent.MouseUp;
            }
            if (m_Presenter != null && m_Presenter.Drawer != null && m_Presenter.Drawer.ViewMode == en_ViewMode.DisplayWithCase)
            {
                // In DisplayWithCase mode, a release over a drawn case key queues that key for the
                // next input send.
                Key key = m_Presenter.GetKey(e.X, e.Y);
                if (key != null)
                {
                    m_Presenter.KeyEvent.NeedToBeSent = true;
                    m_Presenter.KeyEvent.KeyID = key.KeyID;
                }
            }
        }

        private void RemoteDisplay_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_Presenter == null || m_Presenter.Drawer == null)
            {
                return;
            }
            if (m_Presenter.IsOverDisplay(e.X, e.Y) && m_Presenter.RemotePLC.IsTouchable)
            {
                int destinationX;
                int destinationY;
                // Control coordinates are converted to device display coordinates before being
                // queued.
                m_Presenter.GetTransformedDisplayCoordinates(e.X, e.Y, out destinationX, out destinationY);
                m_Presenter.MouseEvent.X = destinationX;
                m_Presenter.MouseEvent.Y = destinationY;
                m_Presenter.MouseEvent.ButtonStatus = Utils.en_MouseEvent.MouseDown;
            }
        }

        private void RemoteDisplay_Resize(object sender, EventArgs e)
        {
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                m_Presenter.Drawer.SurfaceSize = this.Size;
                Invalidate();
            }
        }

        private void RemoteDisplay_BackColorChanged(object sender, EventArgs e)
        {
            RemoteDisplay control = sender as RemoteDisplay;
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                m_Presenter.Drawer.SurfaceBackgroundColor = control.BackColor;
            }
        }

        private void RemoteDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                if (m_Presenter.IsOverDisplay(e.X, e.Y) && m_Presenter.RemotePLC.IsTouchable)
                {
                    Cursor = Cursors.Hand;
                    return;
                }
                if (m_ViewMode == en_ViewMode.DisplayWithCase)
                {
                    // The found key is cached. It is looked up again only when the pointer leaves
                    // that key's hit area, which is tested in case coordinates.
                    if (m_CurrentKey == null)
                    {
                        m_CurrentKey = m_Presenter.GetKey(e.X, e.Y);
                    }
                    else
                    {
                        int transformedX;
                        int transformedY;
                        m_Presenter.GetTransformedCaseCoordinates(e.X, e.Y, out transformedX, out transformedY);
                        if (!m_CurrentKey.HitTest(transformedX, transformedY))
                        {
                            m_CurrentKey = m_Presenter.GetKey(e.X, e.Y);
                        }
                    }
                    if (m_CurrentKey != null)
                    {
                        // The tooltip is shown only when the key changes, so moving within one key
                        // does not reshow it. It stays up to 25 s, placed below and left of the
                        // pointer.
                        if (m_PreviousKeyID != m_CurrentKey.KeyID)
                        {
                            Cursor = Cursors.Hand;
                            m_Tooltip.Show(m_CurrentKey.GetToolTip(), this, e.X - 30, e.Y + 24, 25000);
                            m_PreviousKeyID = m_CurrentKey.KeyID;
                        }
                    }
                    else
                    {
                        // -1 means no key is under the pointer and no tooltip is shown.
                        if (m_PreviousKeyID != -1)
                        {
                            Cursor = Cursors.Default;
                            m_Tooltip.Hide(this);
                        }
                        m_PreviousKeyID = -1;
                    }
                    return;
                }
                Cursor = Cursors.Default;
            }
        }

        private void RemoteDisplay_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                Cursor = Cursors.Default;
                m_Tooltip.Hide(this);
                // Reset so that re-entering over the same key shows its tooltip again.
                m_PreviousKeyID = -1;
            }
            catch
            {
                //Ignore, action not important
            }
        }

        private void RemoteDisplay_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_Presenter == null)
            {
                return;
            }
            // Keys are forwarded on release, so holding a key down sends it once.
            handleKeyPress(e.KeyCode);
        }

        private void SendInputsFinishedCallBackFunction(IAsyncResult res)
        {
            try
            {
                ((System.Windows.Forms.MethodInvoker)((AsyncResult)res).AsyncDelegate).EndInvoke(res);

            }
            catch (Exception e)
            {
                m_NeedToBeStopped = true;
                // The type test is exact, so a subclass of either exception is wrapped as
                // UnexpectedError like any other error. This runs off the UI thread and only
                // records the stop; the next timer tick carries it out.
                if (e.GetType() == typeof(RemoteDisplayException) || e.GetType() == typeof(ComDriveExceptions))
                    rdStopEventArgs = new RemoteDisplayStopEventArgs() { Exception = e, StopReason = StopReason.Exception };

                else
                {
                    RemoteDisplayException exception = new RemoteDisplayException(e.Message, eRemotePlcException.UnexpectedError);
                    rdStopEventArgs = new RemoteDisplayStopEventArgs() { Exception = exception, StopReason = StopReason.Exception};
                   
                }


            }
            finally
            {
                m_SendInputsActive = false;
            }
        }

        private void RedrawFinishedCallbackFunction(IAsyncResult res)
        {
            try
            {
                ((System.Windows.Forms.MethodInvoker)((AsyncResult)res).AsyncDelegate).EndInvoke(res);
            }
            catch (Exception e)
            {

                m_NeedToBeStopped = true;
                // This is handled the same way as a failed input send. The finally block clears
                // m_RedrawActive, so a failed redraw never blocks later ticks or a pending stop.
                if (e.GetType() == typeof(RemoteDisplayException) || e.GetType() == typeof(ComDriveExceptions))
                    rdStopEventArgs = new RemoteDisplayStopEventArgs() { Exception = e, StopReason = StopReason.Exception };

                else
                {
                    RemoteDisplayException exception = new RemoteDisplayException(e.Message, eRemotePlcException.UnexpectedError);
                    rdStopEventArgs = new RemoteDisplayStopEventArgs() { Exception = exception, StopReason = StopReason.Exception };

                }


            }
            finally
            {
                m_RedrawActive = false;
            }
        }
#endregion

        #region Private and protected methods

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                Bitmap bitmap = m_Presenter.Drawer.GetImage();
                if(bitmap != null)
                {
                    // The frame is scaled to the control size, and both images are disposed after
                    // drawing.
                    var img = bitmap.GetThumbnailImage(Size.Width, Size.Height, null, IntPtr.Zero);
                    g.DrawImage(img, 0, 0);
                    bitmap.Dispose();
                    img.Dispose();
                    if (Focused)
                    {
                        Pen scrPen = new Pen(SystemColors.Highlight);
                        // Width - 1 and Height - 1 keep the border inside the control, because
                        // DrawRectangle covers one pixel more than the given size.
                        g.DrawRectangle(scrPen, 0, 0, Width - 1, Height - 1);
                        scrPen.Dispose();
                    }
                }
                
            }
            base.OnPaint(pe);
            
        }

        private void getPresenter()
        {
            Presenter presenter = newPresenter();
            if (m_Presenter != null && m_Presenter.Drawer != null)
            {
                // Unhooks the old drawer so that, once replaced, it can no longer invalidate this
                // control.
                m_Presenter.Drawer.NewFrame -= newFrame;
            }

            m_Presenter = presenter;
        }
        /// <summary>
        /// A presenter for the PLC's model; throws when Plc is unset.
        /// </summary>
        private Presenter newPresenter()
        {
            if(m_Plc == null)
            {
                throw new RemoteDisplayException("PLC object cannot be null.\r\n Please make sure you set the PLC object in the Remote Access Usercontrol before calling Run.", eRemotePlcException.GeneralException);
            }
            var devVer = m_Plc.Version;
            Presenter presenter = PresenterFactory.getPresenter(m_Plc);
            presenter.Plc = m_Plc;
            // UseCacheFile is copied here, so a change takes effect at the next Run.
            presenter.RemoteDisplayUseCacheFile = UseCacheFile;
            return presenter;
        }
        private void handleKeyPress(Keys keyCode)
        {
            int value;
            switch (keyCode)
            {
                case Keys.D0:
                case Keys.D1:
                case Keys.D2:
                case Keys.D3:
                case Keys.D4:
                case Keys.D5:
                case Keys.D6:
                case Keys.D7:
                case Keys.D8:
                case Keys.D9:
                    {
                        // Keys.D0 is 48, so D0 to D9 give 0 to 9. The digit 7 is then sent as 47.
                        value = (int)keyCode - 48;
                        break;
                    }
                case Keys.NumPad0:
                case Keys.NumPad1:
                case Keys.NumPad2:
                case Keys.NumPad3:
                case Keys.NumPad4:
                case Keys.NumPad5:
                case Keys.NumPad6:
                case Keys.NumPad7:
                case Keys.NumPad8:
                case Keys.NumPad9:
                    {
                        // Keys.NumPad0 is 96, so the keypad digits give the same 0 to 9 as the top
                        // row.
                        value = (int)keyCode - 96;
                        break;
                    }
                case Keys.Enter:
                    {
                        value = 13;
                        break;
                    }
                case Keys.E:
                    {
                        value = 17;
                        break;
                    }
                case Keys.I:
                    {
                        value = 14;
                        break;
                    }
                case Keys.OemPeriod:
                case Keys.OemQuestion:
                case Keys.Add:
                case Keys.Subtract:
                    {
                        value = 10;
                        break;
                    }
                case Keys.Back:
                case Keys.Left:
                    {
                        value = 11;
                        break;
                    }
                case Keys.Right:
                    {
                        value = 12;
                        break;
                    }
                case Keys.Up:
                    {
                        // Up and Down come from the device configuration, and they still receive
                        // the offset of 40.
                        value = m_Presenter.RemotePLC.KeyUpValue;
                        break;
                    }
                case Keys.Down:
                    {
                        value = m_Presenter.RemotePLC.KeyDownValue;
                        break;
                    }
                case Keys.F1:
                case Keys.F2:
                case Keys.F3:
                case Keys.F4:
                case Keys.F5:
                case Keys.F6:
                case Keys.F7:
                case Keys.F8:
                case Keys.F9:
                case Keys.F10:
                case Keys.F11:
                case Keys.F12:
                    {
                        // F1 to F12 give 18 to 29, which are sent as 58 to 69.
                        value = (int)keyCode - (int)Keys.F1 + 18;
                        break;
                    }
                //Not supported keys:
                case Keys.Multiply:
                case Keys.Divide:
                case Keys.Decimal:
                case Keys.Separator:
                case Keys.Execute:
                case Keys.Select:
                case Keys.Print:
                case Keys.Help:
                case Keys.Insert:
                case Keys.Delete:
                case Keys.Snapshot:
                // Any key not listed above sends nothing.
                default:
                    {
                        return;
                    }
            }
            try
            {
                // Every value is shifted by 40 into the device's key IDs. IDs above MaxKeyID are
                // dropped without error; for example, with MaxKeyID 60, F1 to F3 are sent and F4
                // to F12 send nothing.
                if (((value + 40) >= 0) && ((value + 40) <= m_Presenter.RemotePLC.MaxKeyID))
                {
                    m_Presenter.SendKey(value + 40);
                }
            }
            catch(Exception e)
            {
                // A failed send ends the session the same way a background failure does, through
                // the next timer tick.
                m_NeedToBeStopped = true;
                if (e.GetType() == typeof(RemoteDisplayException) || e.GetType() == typeof(ComDriveExceptions))
                    rdStopEventArgs = new RemoteDisplayStopEventArgs() { Exception = e, StopReason = StopReason.Exception };

                else
                {
                    RemoteDisplayException exception = new RemoteDisplayException(e.Message, eRemotePlcException.UnexpectedError);
                    rdStopEventArgs = new RemoteDisplayStopEventArgs() { Exception = exception, StopReason = StopReason.Exception };

                }
            }
        }

#endregion
    }
}
