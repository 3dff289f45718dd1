/*
 * A WinForms control that shows a live picture of a PLC's screen and passes mouse and keyboard
 * input back to it. Run asks PresenterFactory for a presenter suited to the assigned PLC, gives it
 * a Drawer sized to the control, and starts a timer. Each tick sends pending input on a
 * thread-pool delegate and, if no redraw is pending, starts an asynchronous redraw. The drawer's
 * NewFrame event repaints the control through OnPaint. Stopping is deferred: Stop, or a failure in
 * either async call, only sets a flag, and a later tick with no redraw pending tears the presenter
 * down and raises OnStop.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using Evteria.ComDriver;
using Xceed.Zip;
using Xceed.Compression.Formats;

namespace Evteria.RemoteAccess
{
    [ToolboxBitmap(typeof(resfinder), "Evteria.RemoteAccess.Resources.ToolboxBitmap.ToolboxBitmap.png")]
    public class RemoteDisplay : UserControl
    {
        /// <summary>
        /// Signature of OnStop; the args carry a StopReason and, for failures, the exception that
        /// caused the stop.
        /// </summary>
        public delegate void RemoteDisplayStopDelegate(Object Sender, RemoteDisplayStopEventArgs e);

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer timerRemoteDisplay;

        protected override void Dispose(bool disposing)
        {
            // The timer is created on the components container, so disposing the container also
            // disposes the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// DoubleBuffered is turned on here because the control is invalidated for every new frame.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerRemoteDisplay = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            // timerRemoteDisplay
            //
            this.timerRemoteDisplay.Tick += new System.EventHandler(this.timerRemoteDisplay_Tick);
            //
            // RemoteDisplay
            //			
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.DoubleBuffered = true;
            this.Name = "RemoteDisplay";
            this.Size = new System.Drawing.Size(128, 64);
            this.MouseLeave += new System.EventHandler(this.RemoteDisplay_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.RemoteDisplay_MouseMove);
            this.BackColorChanged += new System.EventHandler(this.RemoteDisplay_BackColorChanged);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.RemoteDisplay_KeyUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RemoteDisplay_MouseDown);
            this.Resize += new System.EventHandler(this.RemoteDisplay_Resize);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.RemoteDisplay_MouseUp);
            this.ResumeLayout(false);
        }
        #endregion

        #region class properties

        /// <summary>
        /// Raised from a timer tick, and so on the UI thread, after the presenter has been cleared
        /// and set to null.
        /// </summary>
        public event RemoteDisplayStopDelegate OnStop;

        /// <summary>
        /// With no live drawer the value is only stored; Run passes it to the next Drawer it
        /// creates.
        /// </summary>
        public en_ViewMode ViewMode
        {
            get { return m_ViewMode; }
            set
            {
                m_ViewMode = value;
                if ((m_Presenter != null) && (m_Presenter.Drawer != null))
                    m_Presenter.Drawer.ViewMode = m_ViewMode;
            }
        }

        /// <summary>
        /// Defaults to NearestNeighbor; as with ViewMode, a running drawer is updated at once and a
        /// new one gets it at Run.
        /// </summary>
        public System.Drawing.Drawing2D.InterpolationMode InterpolationMode
        {
            get { return m_InterpolationMode; }
            set
            {
                m_InterpolationMode = value;
                if ((m_Presenter != null) && (m_Presenter.Drawer != null))
                    m_Presenter.Drawer.InterpolationMode = value;
            }
        }

        /// <summary>
        /// Hidden from the property grid, so it has to be set in code before Run, otherwise
        /// getPresenter throws.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public PLC Plc
        {
            get { return m_Plc; }
            set { m_Plc = value; }
        }

        /// <summary>
        /// Copied into the presenter only inside Run, so a change made while running takes effect
        /// at the next Run.
        /// </summary>
        public bool UseCacheFile { get; set; }

        #endregion

        private System.Drawing.Drawing2D.InterpolationMode m_InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
        /// <summary>
        /// Shows a key's tooltip while the mouse is over a case key in DisplayWithCase mode; each
        /// tip closes after 1000 ms.
        /// </summary>
        private System.Windows.Forms.ToolTip m_Tooltip = new System.Windows.Forms.ToolTip();

        public RemoteDisplay()
        {
            InitializeComponent();
            PLCFactory.ActivationService("Evteria");

            Xceed.Zip.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
            Xceed.Compression.Formats.Licenser.LicenseKey = "XXXXX-XXXXX-XXXXX-XXXX";
            m_Tooltip.AutoPopDelay = 1000;
            // Builds the shared color table in DrawingUtils before any drawer exists.
            DrawingUtils.CreateColorTable();
        }

        /// <summary>
        /// Calling Run again replaces the presenter; getPresenter first unhooks the old drawer's
        /// NewFrame handler, so the old drawer no longer repaints this control.
        /// </summary>
        public void Run()
        {
            m_NeedToBeStopped = false;

            // create our Presenter based on the plc
            getPresenter();

            // create new drawer
            m_Presenter.Drawer = new Drawer(m_Presenter.RemotePLC, Size, m_ViewMode, m_InterpolationMode);
            // Later BackColor changes reach the drawer through RemoteDisplay_BackColorChanged.
            m_Presenter.Drawer.SurfaceBackgroundColor = BackColor;

            if ((m_Presenter != null) && (m_Presenter.Drawer != null))
                m_Presenter.Drawer.NewFrame += new EventHandler(newFrame);
            // Forces a first paint; OnPaint draws nothing until the drawer returns an image.
            Invalidate();

            // InitializeComponent does not set Interval, so the WinForms default of 100 ms
            // applies.
            timerRemoteDisplay.Start();
        }

        /// <summary>
        /// Only requests the stop; teardown and OnStop happen on a later tick once no redraw is
        /// pending, with StopReason.UserStop.
        /// </summary>
        public void Stop()
        {
            m_NeedToBeStopped = true;

            rdStopEventArgs = new RemoteDisplayStopEventArgs { Exception = null, StopReason = StopReason.UserStop };
        }

        /// <summary>
        /// A missing file throws RemoteDisplayException with MissingFile; otherwise the file's CRCs
        /// are computed and recorded in the XML cache details through Utils.
        /// </summary>
        public void AddCacheFile(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
                throw new RemoteDisplayException("File " + filePath + " doesn't exist", eRemotePlcException.MissingFile);

            var ht = Utils.GetCRCsFromFile(filePath);
            Utils.AddCacheDetailsToXML(filePath, ht);
        }

        /// <summary>
        /// Marks the arrow keys as input keys, so they reach KeyUp instead of moving focus to
        /// another control, and handleKeyPress can map them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Right:
                case Keys.Left:
                case Keys.Up:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }

        #region Local Variables

        Evteria.ComDriver.PLC m_Plc;
        /// <summary>
        /// Written by Stop and by the async callbacks, and read by the timer tick, which does the
        /// actual teardown.
        /// </summary>
        bool m_NeedToBeStopped;
        /// <summary>
        /// Keeps one redraw at a time: set when a redraw starts, cleared by newFrame or by the
        /// redraw callback.
        /// </summary>
        bool m_RedrawActive;
        en_ViewMode m_ViewMode = en_ViewMode.DisplayAndLeds;
        Presenter m_Presenter;
        /// <summary>
        /// Key last found under the mouse; MouseMove hit-tests it first to avoid searching every
        /// key on each move.
        /// </summary>
        Key m_CurrentKey;
        Bitmap m_LastPicture;
        private RemoteDisplayStopEventArgs rdStopEventArgs;

        #endregion

        /// <summary>
        /// timer event - every tick checks if need to stop and get a new bitmap from the screen
        /// </summary>
        private void timerRemoteDisplay_Tick(object sender, EventArgs e)
        {
            // send the inputs
            MethodInvoker invokeMethodSendInputs = m_Presenter.SendInputEvents;
            // BeginInvoke runs SendInputEvents on a thread-pool thread; its exceptions surface
            // only in the callback through EndInvoke.
            invokeMethodSendInputs.BeginInvoke(new AsyncCallback(SendInputsFinishedCallBackFunction), null);

            // Input is still sent while a redraw is pending, but a stop request waits until no
            // redraw is running.
            if (m_RedrawActive)
                return;

            if (m_NeedToBeStopped)
            {
                timerRemoteDisplay.Stop();
                // Clear runs before the handler is removed and the reference dropped.
                m_Presenter.Clear();
                if ((m_Presenter != null) && (m_Presenter.Drawer != null))
                    m_Presenter.Drawer.NewFrame -= new EventHandler(newFrame);
                m_Presenter = null;
                // Reset so a later Run starts from a clean state.
                m_NeedToBeStopped = false;

                if (OnStop != null)
                    OnStop(this, rdStopEventArgs);
                return;
            }

            // Set before the redraw starts, so the next tick cannot start a second one.
            m_RedrawActive = true;
            MethodInvoker invokeMethod = m_Presenter.Redraw;
            invokeMethod.BeginInvoke(new AsyncCallback(RedrawFinishedCallbackFunction), null);
        }

        /// <summary>
        /// Event Handler for when the new picture has been created
        /// </summary>
        private void newFrame(object sender, EventArgs e)
        {
            // Repaints with the drawer's latest image and lets the next tick start another redraw.
            Invalidate();
            m_RedrawActive = false;
        }

        /// <summary>
        /// mouse up event
        /// </summary>
        private void RemoteDisplay_MouseUp(object sender, MouseEventArgs e)
        {
            if (m_Presenter == null)
                return;

            // Touch goes only to touchable PLCs and only inside the display area; the X and Y
            // recorded at MouseDown are left in place for the release.
            if (m_Presenter.IsOverDisplay(e.X, e.Y) && m_Presenter.RemotePLC.IsTouchable)
            {
                m_Presenter.MouseEvent.ButtonStatus = Utils.en_MouseEvent.MouseUp;
            }

            // In the case view, releasing the mouse over a case key queues that key's ID on the
            // presenter's KeyEvent.
            if ((m_Presenter != null) && (m_Presenter.Drawer != null) && (m_Presenter.Drawer.ViewMode == en_ViewMode.DisplayWithCase))
            {
                //Mark the key that was pressed to be sent to the PLC in the next redraw
                Key currentKey = m_Presenter.GetKey(e.X, e.Y);
                if (currentKey != null)
                {
                    m_Presenter.KeyEvent.NeedToBeSent = true;
                    m_Presenter.KeyEvent.KeyID = currentKey.KeyID;
                }
            }
        }

        /// <summary>
        /// mouse down event
        /// </summary>
        private void RemoteDisplay_MouseDown(object sender, MouseEventArgs e)
        {
            if (m_Presenter == null)
                return;

            if (m_Presenter.IsOverDisplay(e.X, e.Y) && m_Presenter.RemotePLC.IsTouchable)
            {
                int transformedX, transformedY;
                // Turns control pixel coordinates into the PLC display's own coordinates before
                // storing them.
                m_Presenter.GetTransformedDisplayCoordinates(e.X, e.Y, out transformedX, out transformedY);
                m_Presenter.MouseEvent.X = transformedX;
                m_Presenter.MouseEvent.Y = transformedY;
                m_Presenter.MouseEvent.ButtonStatus = Utils.en_MouseEvent.MouseDown;
            }
        }

        /// <summary>
        /// Resize Event - Change drawer display size
        /// </summary>
        private void RemoteDisplay_Resize(object sender, EventArgs e)
        {
            if ((m_Presenter != null) && (m_Presenter.Drawer != null))
            {
                // The drawer takes the control's size, and the repaint draws the next image at
                // that size.
                m_Presenter.Drawer.SurfaceSize = Size;
                Invalidate();
            }
        }

        /// <summary>
        /// Back Color Property Change Event - Change drawer background color
        /// </summary>
        private void RemoteDisplay_BackColorChanged(object sender, EventArgs e)
        {
            // The handler is attached to this control's own event, so the sender is this instance.
            RemoteDisplay rd = sender as RemoteDisplay;
            if ((m_Presenter != null) && (m_Presenter.Drawer != null))
            {
                {
                    m_Presenter.Drawer.SurfaceBackgroundColor = rd.BackColor;
                }
            }
        }

        private void RemoteDisplay_MouseMove(object sender, MouseEventArgs e)
        {
            if ((m_Presenter != null) && (m_Presenter.Drawer != null))
            {
                // Over a touchable display the hand cursor is shown and the return skips the
                // case-key lookup.
                if (m_Presenter.IsOverDisplay(e.X, e.Y) && m_Presenter.RemotePLC.IsTouchable)
                {
                    this.Cursor = Cursors.Hand;
                    return;
                }

                this.Cursor = Cursors.Default;

                // Uses the stored m_ViewMode rather than the drawer's value; key hit-testing
                // happens only in DisplayWithCase.
                if (m_ViewMode == en_ViewMode.DisplayWithCase)
                {
                    if (m_CurrentKey == null)
                    {
                        m_CurrentKey = m_Presenter.GetKey(e.X, e.Y);
                    }
                    else
                    {
                        //if mouse in current key dont check
                        int caseX, caseY;
                        // If the mouse is still inside the cached key, no new search is made; only
                        // when it leaves is GetKey asked again.
                        m_Presenter.GetTransformedCaseCoordinates(e.X, e.Y, out caseX, out caseY);

                        if (!m_CurrentKey.HitTest(caseX, caseY))
                        {
                            m_CurrentKey = m_Presenter.GetKey(e.X, e.Y);
                        }
                    }

                    if (m_CurrentKey != null)
                    {
                        this.Cursor = Cursors.Hand;

                        // show the tooltip
                        m_Tooltip.SetToolTip(this, m_CurrentKey.GetToolTip());
                        return;
                    }

                    this.Cursor = Cursors.Default;
                    // When no key is under the mouse, the cursor goes back to the default and any
                    // visible tooltip is hidden.
                    m_Tooltip.Hide(this);
                }
            }
        }

        private void RemoteDisplay_MouseLeave(object sender, EventArgs e)
        {
            // Errors while resetting the cursor or tooltip are ignored.
            try
            {
                this.Cursor = Cursors.Default;
                m_Tooltip.SetToolTip(this, "");
            }
            catch { }
        } // void MouseLeave

        /// <summary>
        /// Keyboard Event Handler
        /// </summary>
        private void RemoteDisplay_KeyUp(object sender, KeyEventArgs e)
        {
            if (m_Presenter == null)
                return;

            // Handled on KeyUp, so each physical key release sends at most one key.
            handleKeyPress(e.KeyCode);
        }

        /// <summary>
        /// Callback that is called from m_Presenter.SendInputEvents method - to handle exceptions during invokation
        /// </summary>
        /// <param name="res"></param>
        private void SendInputsFinishedCallBackFunction(IAsyncResult res)
        {
            // Runs on a thread-pool thread; EndInvoke rethrows whatever SendInputEvents threw.
            try
            {
                AsyncResult ar = (AsyncResult)res;
                MethodInvoker invokeMethodC = (MethodInvoker)ar.AsyncDelegate;
                invokeMethodC.EndInvoke(res);
            }
            catch (Exception ex)
            {
                // Only the flag and args are set here; the timer tick performs the stop on the UI
                // thread.
                m_NeedToBeStopped = true;
                // Exact type comparison: these two types pass through as they are; anything else,
                // subclasses included, is wrapped as UnexpectedError carrying only the message.
                if (ex.GetType() == typeof(RemoteDisplayException) ||
                    ex.GetType() == typeof(ComDriver.ComDriveExceptions))
                {
                    rdStopEventArgs = new RemoteDisplayStopEventArgs { Exception = ex, StopReason = StopReason.Exception };
                }
                else
                {
                    RemoteDisplayException rdException =  new RemoteDisplayException(ex.Message, eRemotePlcException.UnexpectedError);
                    rdStopEventArgs = new RemoteDisplayStopEventArgs { Exception = rdException, StopReason = StopReason.Exception };
                }        
               
            }
        }

        /// <summary>
        /// calback that is called from m_Presenter.Redraw method - to handle exceptions during invokation
        /// </summary>
        /// <param name="res"></param>
        private void RedrawFinishedCallbackFunction(IAsyncResult res)
        {
            // Same handling as SendInputsFinishedCallBackFunction, plus a finally that frees the
            // redraw gate.
            try
            {
                try
                {
                    AsyncResult ar = (AsyncResult)res;
                    MethodInvoker invokeMethodC = (MethodInvoker)ar.AsyncDelegate;
                    invokeMethodC.EndInvoke(res);
                }
                catch (Exception ex)
                {
                    m_NeedToBeStopped = true;
                    if (ex.GetType() == typeof(RemoteDisplayException) ||
                        ex.GetType() == typeof(ComDriver.ComDriveExceptions))
                    {
                        rdStopEventArgs = new RemoteDisplayStopEventArgs { Exception = ex, StopReason = StopReason.Exception };
                    }
                    else
                    {
                        RemoteDisplayException rdException = new RemoteDisplayException(ex.Message, eRemotePlcException.UnexpectedError);
                        rdStopEventArgs = new RemoteDisplayStopEventArgs { Exception = rdException, StopReason = StopReason.Exception };
                    }   
                    
                } //exception
            }
            finally
            {
                // Cleared even when Redraw threw, so a pending stop request can be handled on the
                // next tick.
                m_RedrawActive = false;
            }
        }

        /// <summary>
        /// draws our bitmap on the screen
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The image is drawn unscaled at the origin, since the drawer was already given the
            // control's size.
            Graphics g = pe.Graphics;
            if ((m_Presenter != null) && (m_Presenter.Drawer != null))
            {
                Bitmap curPicture = m_Presenter.Drawer.GetImage();
                if (curPicture != null)
                {
                    g.DrawImage(curPicture, 0, 0); 
                    
                    // A focused control gets a one-pixel highlight border just inside its edges,
                    // so the border stays visible.
                    if (this.Focused)
                        g.DrawRectangle(new Pen(SystemColors.Highlight), 0, 0, this.Width - 1, this.Height - 1);
                }
            } 
            // Runs last so Paint subscribers draw over the PLC image.
            base.OnPaint(pe);
        }

        private void getPresenter()
        {

            // get our version of plc PLC
            if (m_Plc == null)
                throw new RemoteDisplayException("PLC object cannot be null.\r\n Please make sure you set the PLC object in the Remote Access Usercontrol before calling Run.", eRemotePlcException.GeneralException);
            var version = m_Plc.Version;

            // Remove event listener from the older PLC (when ViewMode changed)
            if ((m_Presenter != null) && (m_Presenter.Drawer != null))
                m_Presenter.Drawer.NewFrame -= new EventHandler(newFrame);

            // The factory picks the presenter type from the PLC; the PLC and cache setting are
            // then copied into it.
            m_Presenter = PresenterFactory.getPresenter(m_Plc);
            m_Presenter.Plc = m_Plc;
            m_Presenter.RemoteDisplayUseCacheFile = UseCacheFile;
        }

        /// <summary>
        /// Handle the keyboard events
        /// </summary>
        private void handleKeyPress(Keys keyCode)
        {
            // Maps a key to an index and sends index + 40 as the key ID. For example, F3 gives 18
            // + 2 = 20, so ID 60; NumPad5 gives 5, so ID 45. Keys not listed return without
            // sending anything.
            int keyIndex;
            switch (keyCode)
            {
                case Keys.D0:
                    keyIndex = 0;
                    break;
                case Keys.D1:
                    keyIndex = 1;
                    break;
                case Keys.D2:
                    keyIndex = 2;
                    break;
                case Keys.D3:
                    keyIndex = 3;
                    break;
                case Keys.D4:
                    keyIndex = 4;
                    break;
                case Keys.D5:
                    keyIndex = 5;
                    break;
                case Keys.D6:
                    keyIndex = 6;
                    break;
                case Keys.D7:
                    keyIndex = 7;
                    break;
                case Keys.D8:
                    keyIndex = 8;
                    break;
                case Keys.D9:
                    keyIndex = 9;
                    break;
                case Keys.Add:
                    keyIndex = 10;
                    break;
                case Keys.Subtract:
                    keyIndex = 10;
                    break;
                case Keys.OemQuestion://Otherwise Keys.Divide
                    keyIndex = 10;
                    break;
                case Keys.Return:
                    keyIndex = 13;
                    break;
                case Keys.I:
                    keyIndex = 14;
                    break;
                case Keys.E:
                    keyIndex = 17;
                    break;
                case Keys.Back:
                case Keys.Left:
                    keyIndex = 11;
                    break;
                case Keys.Right:
                    keyIndex = 12;
                    break;
                case Keys.Up:
                    // The up and down indices come from the remote PLC rather than fixed values.
                    keyIndex = m_Presenter.RemotePLC.KeyUpValue;
                    break;
                case Keys.Down:
                    keyIndex = m_Presenter.RemotePLC.KeyDownValue;
                    break;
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
                    // F1 to F12 are consecutive in the Keys enum, so the offset gives 0 to 11 and
                    // indices 18 to 29.
                    keyIndex = 18 + (int)(keyCode - Keys.F1);
                    break;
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
                    // NumPad0 to NumPad9 are consecutive, giving indices 0 to 9, the same as the
                    // top-row digits.
                    keyIndex = (int)(keyCode - Keys.NumPad0);
                    break;
                default:
                    return;
            }

            int keyID = keyIndex + 40;
            // An ID outside 0 to MaxKeyID is dropped silently.
            if (keyID >= 0 && keyID <= m_Presenter.RemotePLC.MaxKeyID)
                m_Presenter.SendKey(keyID);
        }
    }
}
