/*
 * Keeps an off-screen bitmap the size of the remote display, lets display entities paint onto it,
 * and turns it into a viewable image. Entities paint onto the working bitmap through Draw.
 * NotifyOnNewFrame then snapshots that bitmap as the last frame and raises NewFrame. GetImage
 * scales the last frame by Zoom, optionally over a case background, and centres it on a surface of
 * SurfaceSize filled with the background colour; GetUnscaledImage returns the frame without that
 * scaling. Zoom is recomputed whenever SurfaceSize or ViewMode is set, and lock(this) guards both
 * bitmaps against concurrent drawing and reading.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Evteria.RemoteOperator.Properties;

namespace Evteria.RemoteOperator
{
    internal class Drawer : IDisposable
    {

        #region Fields

        /// <summary>
        /// Working surface that entities paint into, sized to the remote display in the
        /// constructor; it is read only by cloning in NotifyOnNewFrame.
        /// </summary>
        private Bitmap m_Bitmap;
        /// <summary>
        /// Snapshot of m_Bitmap taken at the last NotifyOnNewFrame. It is null until the first
        /// frame, and the image methods then show a blank display instead.
        /// </summary>
        private Bitmap m_LastFrame;
        private RemotePLC m_RemotePLC;
        private Size m_SurfaceSize;
        private en_ViewMode m_ViewMode;
        private Color m_SurfaceBackgroundColor;
        private InterpolationMode m_InterpolationMode;
        /// <summary>
        /// Factor that fits the display, or the case image, inside SurfaceSize; only
        /// recalculateZoom writes it.
        /// </summary>
        private float m_Zoom;

        #endregion

        #region Public Events

        public event EventHandler NewFrame;

        #endregion

        #region Ctor

        public Drawer(RemotePLC remotePLC, Size surfaceSize, en_ViewMode viewMode, InterpolationMode interpolationMode)
        {
            // Assigned first because the ViewMode and SurfaceSize setters both call
            // recalculateZoom, which reads m_RemotePLC.
            m_RemotePLC = remotePLC;
            ViewMode = viewMode;
            m_InterpolationMode = interpolationMode;
            // Setting ViewMode first computes Zoom against a still-zero surface size, so this
            // assignment is the one that leaves Zoom valid.
            SurfaceSize = surfaceSize;

            m_Bitmap = new Bitmap(remotePLC.DisplayWidth, remotePLC.DisplayHeight);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Draws the specified DisplayEntity.
        /// </summary>
        /// <param name="displayEntity"></param>
        public void Draw(DisplayEntity displayEntity)
        {
            // The lock stops an entity from painting while NotifyOnNewFrame clones or
            // ClearDrawingSurface clears the same bitmap.
            lock (this)
            {
                displayEntity.Draw(m_Bitmap);
            }
        }

        /// <summary>
        /// Notify that a new frame was recorded
        /// </summary>
        public void NotifyOnNewFrame()
        {
            lock (this)
            {
                // The previous snapshot is disposed before it is replaced so its GDI+ resources
                // are released. Cloning gives viewers a copy that later drawing into m_Bitmap does
                // not change.
                if (m_LastFrame != null)
                {
                    m_LastFrame.Dispose();
                }
                m_LastFrame = (Bitmap)m_Bitmap.Clone();
            }

            // Raised after the lock is released, once the new snapshot is fully in place.
            if (NewFrame != null)
            {
                NewFrame(this, new EventArgs());
            }
        }

        /// <summary>
        /// Gets the unscaled image
        /// </summary>
        /// <returns>Unscaled image</returns>
        public Bitmap GetUnscaledImage()
        {
            Bitmap image = null;

            // The cleared surface is not used here; only the call's lock and allocation take
            // place, and the surface is released at once.
            getClearedSurface().Dispose();

            lock (this)
            {
                switch (ViewMode)
                {
                    case en_ViewMode.DisplayOnly:
                        {
                            if (m_LastFrame != null)
                            {
                                // A clone is returned so the caller owns it and may dispose it
                                // without affecting m_LastFrame.
                                return (Bitmap)m_LastFrame.Clone();
                            }
                            // No frame yet: a blank bitmap of display size is returned.
                            return new Bitmap(m_RemotePLC.DisplayWidth, m_RemotePLC.DisplayHeight);
                        }
                    case en_ViewMode.DisplayWithCase:
                        {
                            Metafile caseImage;

                            // The shared case background is locked only long enough to clone it,
                            // the same lock recalculateZoom takes. The cast requires
                            // BackgroundImage to be a Metafile, or it throws InvalidCastException.
                            lock (m_RemotePLC.Case.BackgroundImage)
                            {
                                caseImage = (Metafile)m_RemotePLC.Case.BackgroundImage.Clone();
                            }
                            // A zoom fixed at 1 with high-quality interpolation keeps the result
                            // at the case image's own pixel size, whatever the current Zoom is.
                            float zoom = 1;
                            InterpolationMode interpolationMode = InterpolationMode.High;

                            image = new Bitmap(Math.Max((int)(caseImage.Width * zoom), 1), Math.Max((int)(caseImage.Height * zoom), 1));
                            Graphics newGraphics = Graphics.FromImage(image);
                            newGraphics.InterpolationMode = interpolationMode;
                            newGraphics.DrawImage(caseImage, 0, 0, image.Width, image.Height);
                            caseImage.Dispose();

                            if (m_LastFrame != null)
                            {
                                // The frame is placed at the case's display offset, so display
                                // pixel (0,0) lands at (DisplayLeft, DisplayTop) within the case
                                // image.
                                newGraphics.DrawImage(m_LastFrame, (int)(m_RemotePLC.Case.DisplayLeft * zoom), (int)(m_RemotePLC.Case.DisplayTop * zoom), (int)(m_RemotePLC.DisplayWidth * zoom), (int)(m_RemotePLC.DisplayHeight * zoom));
                            }
                            else
                            {
                                // An empty display-sized bitmap is drawn in place of the missing
                                // frame.
                                Bitmap bmp = new Bitmap(m_RemotePLC.DisplayWidth, m_RemotePLC.DisplayHeight);
                                newGraphics.DrawImage(bmp, (int)(m_RemotePLC.Case.DisplayLeft * zoom), (int)(m_RemotePLC.Case.DisplayTop * zoom), (int)(m_RemotePLC.DisplayWidth * zoom), (int)(m_RemotePLC.DisplayHeight * zoom));
                                bmp.Dispose();
                            }

                            newGraphics.Dispose();
                            break;
                        }
                    default:
                        // Any other view mode yields a blank display-sized bitmap.
                        return new Bitmap(m_RemotePLC.DisplayWidth, m_RemotePLC.DisplayHeight);
                }

                return image;
            }
        }

        /// <summary>
        /// Gets the scaled image.
        /// </summary>
        /// <returns>Scaled image</returns>
        public Bitmap GetImage()
        {
            Bitmap image = null;

            // The result always has SurfaceSize and is filled with SurfaceBackgroundColor,
            // whatever size the scaled content has.
            Bitmap finalImage = getClearedSurface();

            lock (this)
            {
                switch (ViewMode)
                {
                    case en_ViewMode.DisplayOnly:
                        {
                            // Example: a 240x128 display at Zoom 3.333 (on an 800x600 surface)
                            // gives an 800x426 image. Math.Max keeps each side at least 1, because
                            // Bitmap construction throws for a zero width or height.
                            image = new Bitmap(Math.Max((int)(m_RemotePLC.DisplayWidth * Zoom), 1), Math.Max((int)(m_RemotePLC.DisplayHeight * Zoom), 1));
                            Graphics newGraphics = Graphics.FromImage(image);
                            // Uses the configurable m_InterpolationMode, unlike GetUnscaledImage.
                            newGraphics.InterpolationMode = m_InterpolationMode;
                            if (m_LastFrame != null)
                            {
                                newGraphics.DrawImage(m_LastFrame, 0, 0, (int)(m_RemotePLC.DisplayWidth * Zoom), (int)(m_RemotePLC.DisplayHeight * Zoom));
                            }
                            else
                            {
                                Bitmap bmp = new Bitmap(m_RemotePLC.DisplayWidth, m_RemotePLC.DisplayHeight);
                                newGraphics.DrawImage(bmp, 0, 0, (int)(m_RemotePLC.DisplayWidth * Zoom), (int)(m_RemotePLC.DisplayHeight * Zoom));
                                bmp.Dispose();
                            }
                            newGraphics.Dispose();
                            break;
                        }
                    case en_ViewMode.DisplayWithCase:
                        {
                            Metafile caseImage;

                            lock (m_RemotePLC.Case.BackgroundImage)
                            {
                                caseImage = (Metafile)m_RemotePLC.Case.BackgroundImage.Clone();
                            }

                            // The case image is scaled by Zoom to form the backdrop. The frame is
                            // then drawn with the same Zoom at the scaled display offset, so the
                            // two stay aligned.
                            image = new Bitmap(Math.Max((int)(caseImage.Width * Zoom), 1), Math.Max((int)(caseImage.Height * Zoom), 1));
                            Graphics newGraphics = Graphics.FromImage(image);
                            newGraphics.InterpolationMode = m_InterpolationMode;
                            newGraphics.DrawImage(caseImage, 0, 0, image.Width, image.Height);
                            caseImage.Dispose();

                            if (m_LastFrame != null)
                            {
                                newGraphics.DrawImage(m_LastFrame, (int)(m_RemotePLC.Case.DisplayLeft * Zoom), (int)(m_RemotePLC.Case.DisplayTop * Zoom), (int)(m_RemotePLC.DisplayWidth * Zoom), (int)(m_RemotePLC.DisplayHeight * Zoom));
                            }
                            else
                            {
                                Bitmap bmp = new Bitmap(m_RemotePLC.DisplayWidth, m_RemotePLC.DisplayHeight);
                                newGraphics.DrawImage(bmp, (int)(m_RemotePLC.Case.DisplayLeft * Zoom), (int)(m_RemotePLC.Case.DisplayTop * Zoom), (int)(m_RemotePLC.DisplayWidth * Zoom), (int)(m_RemotePLC.DisplayHeight * Zoom));
                                bmp.Dispose();
                            }
                            newGraphics.Dispose();
                            break;
                        }
                }
            }

            Graphics finalCase = Graphics.FromImage(finalImage);
            // Nearest-neighbour is enough because the image is drawn at its own size, so no
            // resampling takes place.
            finalCase.InterpolationMode = InterpolationMode.NearestNeighbor;
            // Centres the scaled image. Continuing the example, the offset is (800-800)/2 = 0
            // across and (600-426)/2 = 87 down.
            finalCase.DrawImage(image, ((float)m_SurfaceSize.Width - (float)image.Width) / 2, ((float)m_SurfaceSize.Height - (float)image.Height) / 2, image.Width, image.Height);

            image.Dispose();
            finalCase.Dispose();

            return finalImage;
        }

        /// <summary>
        /// Clears the display.
        /// </summary>
        public void Clear()
        {
            // Only an existing last frame is blanked, and m_Bitmap keeps its contents. NewFrame is
            // raised so viewers repaint the cleared frame.
            if (m_LastFrame != null)
            {
                lock (this)
                {
                    Graphics gr = Graphics.FromImage(m_LastFrame);
                    gr.Clear(this.m_SurfaceBackgroundColor);
                    gr.Dispose();

                    if (NewFrame != null)
                    {
                        NewFrame(this, new EventArgs());
                    }

                }
            }
        }

        /// <summary>
        /// Clears the internal drawing surface.
        /// </summary>
        internal void ClearDrawingSurface()
        {
            lock (this)
            {
                // Blanks the working bitmap without touching m_LastFrame or raising NewFrame, so
                // viewers keep the previous frame until the next NotifyOnNewFrame.
                Graphics gr = Graphics.FromImage(m_Bitmap);
                gr.Clear(this.m_SurfaceBackgroundColor);
                gr.Dispose();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets a clearead drawing surface, in other words: a blank image created from a drawing surface filled with SurfaceBackgroundColor
        /// </summary>
        /// <returns></returns>
        private Bitmap getClearedSurface()
        {
            lock (this)
            {
                // The surface is at least 1x1 because the SurfaceSize setter clamps both sides.
                Bitmap surface = new Bitmap(SurfaceSize.Width, SurfaceSize.Height);
                Graphics gr = Graphics.FromImage(surface);
                gr.Clear(this.m_SurfaceBackgroundColor);
                gr.Dispose();
                return surface;
            }
        }

        /// <summary>
        /// Recalculates Zoom.
        /// </summary>
        private void recalculateZoom()
        {
            switch (ViewMode)
            {
                case en_ViewMode.DisplayOnly:
                    // Takes the smaller ratio so the whole display fits without distortion.
                    // Example: an 800x600 surface and a 240x128 display give min(3.333, 4.6875) =
                    // 3.333, so width is the limit.
                    this.m_Zoom = Math.Min(((float)this.m_SurfaceSize.Width / (float)this.m_RemotePLC.DisplayWidth), ((float)this.m_SurfaceSize.Height / (float)this.m_RemotePLC.DisplayHeight));
                    break;
                case en_ViewMode.DisplayWithCase:
                    lock (m_RemotePLC.Case.BackgroundImage)
                    {
                        // Same fit rule measured against the case background's size, read under
                        // the lock the rendering methods also take. Any other view mode leaves
                        // m_Zoom unchanged.
                        this.m_Zoom = Math.Min(((float)this.m_SurfaceSize.Width / (float)this.m_RemotePLC.Case.BackgroundImage.Width), ((float)this.m_SurfaceSize.Height / (float)this.m_RemotePLC.Case.BackgroundImage.Height));
                    }
                    break;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets surface size for the image to be drawn.
        /// </summary>
        public Size SurfaceSize
        {
            get
            {
                return m_SurfaceSize;
            }
            set
            {
                Size size = value;
                // Non-positive sizes are raised to 1 so that Bitmap creation and the zoom ratios
                // never see a zero.
                if (size.Width <= 0)
                {
                    size.Width = 1;
                }
                if (size.Height <= 0)
                {
                    size.Height = 1;
                }
                m_SurfaceSize = size;
                // Zoom must follow every size change because Presenter's coordinate transforms
                // read it.
                recalculateZoom();
            }
        }

        internal float Zoom
        {
            get
            {
                return this.m_Zoom;
            }
        }

        /// <summary>
        /// Gets or sets view mode.
        /// </summary>
        internal en_ViewMode ViewMode
        {
            get
            {
                return m_ViewMode;
            }
            set
            {
                m_ViewMode = value;
                // Switching mode changes what Zoom fits to, the display or the case, so Zoom is
                // recomputed.
                recalculateZoom();
            }
        }

        /// <summary>
        /// Gets or sets image interpolation mode.
        /// </summary>
        public InterpolationMode InterpolationMode
        {
            get
            {
                return m_InterpolationMode;
            }
            set
            {
                // Takes effect on the next GetImage call; GetUnscaledImage always uses High.
                m_InterpolationMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the surface background color.
        /// </summary>
        internal Color SurfaceBackgroundColor
        {
            get
            {
                return m_SurfaceBackgroundColor;
            }
            set
            {
                // Used by later clears and new surfaces; images already produced keep their
                // colour.
                m_SurfaceBackgroundColor = value;
            }
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            lock (this)
            {
                if (m_Bitmap != null)
                {
                    // Disposal errors are swallowed so a failure on one bitmap does not stop the
                    // other from being released.
                    try
                    {
                        m_Bitmap.Dispose();
                    }
                    catch
                    {
                    }
                }
                if (m_LastFrame != null)
                {
                    try
                    {
                        m_LastFrame.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion


    }
}
