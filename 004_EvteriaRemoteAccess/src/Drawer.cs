/*
 * Keeps a working bitmap at the remote display's size that entities draw into, and publishes
 * snapshots of it for viewing. All access to the working bitmap and the snapshot happens under a
 * lock on the instance. NotifyOnNewFrame copies the working bitmap into the last-frame snapshot
 * and raises NewFrame. GetImage then scales that snapshot by Zoom, optionally over the case
 * background image, and centres it on a fresh surface of SurfaceSize filled with the background
 * colour. Zoom is recomputed in the SurfaceSize and ViewMode setters, and Clear and
 * ClearDrawingSurface reset the snapshot and the working bitmap separately.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;


namespace Evteria.RemoteAccess
{
    class Drawer
    {
        /// <summary>
        /// Working bitmap at the remote display's native size; DisplayEntity.Draw writes into it
        /// and ClearDrawingSurface resets it, always under lock(this).
        /// </summary>
        Bitmap m_Bitmap;
        /// <summary>
        /// Snapshot of m_Bitmap taken by NotifyOnNewFrame; GetImage reads only this copy, so
        /// drawing still in progress on m_Bitmap is not shown. It is null until the first snapshot.
        /// </summary>
        Bitmap m_LastFrame;
        RemotePLC m_RemotePLC;
        Size m_SurfaceSize;
        en_ViewMode m_ViewMode = default(en_ViewMode);
        Color m_SurfaceBackgroundColor = default(Color);
        InterpolationMode m_InterpolationMode = default(InterpolationMode);
        /// <summary>
        /// Scale factor from display or case-image pixels to surface pixels, written only by
        /// recalculateZoom.
        /// </summary>
        float m_Zoom = default(float);

        public event EventHandler NewFrame;

        /// <summary>
        /// Assignment order matters: m_RemotePLC must be set before ViewMode because its setter
        /// runs recalculateZoom, which reads the display or case size. SurfaceSize is set last so
        /// the final zoom uses the real surface size rather than the default 0x0.
        /// </summary>
        public Drawer(RemotePLC remotePLC, Size surfaceSize, en_ViewMode viewMode, InterpolationMode interpolationMode)
        {
            m_RemotePLC = remotePLC;
            ViewMode = viewMode;
            m_InterpolationMode = interpolationMode;
            SurfaceSize = surfaceSize;

            m_Bitmap = new Bitmap(remotePLC.DisplayWidth, remotePLC.DisplayHeight);
        }

        public void Draw(DisplayEntity displayEntity)
        {
            lock (this)
                displayEntity.Draw(m_Bitmap);
        }

        /// <summary>
        /// Clones under the lock so the snapshot is a consistent copy of the working bitmap; the
        /// previous snapshot is disposed first to release its GDI+ memory.
        /// </summary>
        public void NotifyOnNewFrame()
        {
            lock (this)
            {
                if (null != m_LastFrame)
                    m_LastFrame.Dispose();

                m_LastFrame = (Bitmap)m_Bitmap.Clone();
            }

            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invoke. Here the event is raised
            // after the lock is released.
            var newFrame = NewFrame;
            if (null != newFrame)
                newFrame(this, new EventArgs());
        }

        /// <summary>
        /// Returns a new bitmap, sized to SurfaceSize, that the caller owns. Example: for a
        /// 1000x600 surface and a 320x240 display, Zoom = min(1000/320, 600/240) = min(3.125, 2.5)
        /// = 2.5. The frame is therefore drawn at 800x600 and placed at ((1000-800)/2, (600-600)/2)
        /// = (100, 0).
        /// </summary>
        public Bitmap GetImage()
        {
            Bitmap bitmap = null;
            // getClearedSurface takes the same lock itself and is called before the main lock
            // here.
            var surface = getClearedSurface();
            lock (this)
            {
                switch (ViewMode)
                {
                    case en_ViewMode.DisplayOnly:
                        // Math.Max keeps each side at least 1 because the Bitmap constructor
                        // rejects a zero size. Example: a 1x1 surface and a 320x240 display give
                        // Zoom 1/320, so the height 240/320 = 0.75 truncates to 0 and is raised to
                        // 1.
                        bitmap = new Bitmap(
                            Math.Max((int)(m_RemotePLC.DisplayWidth * Zoom), 1),
                            Math.Max((int)(m_RemotePLC.DisplayHeight * Zoom), 1));

                        var graphics = Graphics.FromImage(bitmap);
                        graphics.InterpolationMode = m_InterpolationMode;

                        if (null != m_LastFrame)
                            graphics.DrawImage(m_LastFrame, 0, 0, (int)(m_RemotePLC.DisplayWidth * Zoom), (int)(m_RemotePLC.DisplayHeight * Zoom));
                        else
                        {
                            // With no snapshot yet, a new blank bitmap of display size is drawn in
                            // its place.
                            var clearedLastFrame = new Bitmap(m_RemotePLC.DisplayWidth, m_RemotePLC.DisplayHeight);
                            graphics.DrawImage(clearedLastFrame, 0, 0, (int)(m_RemotePLC.DisplayWidth * Zoom), (int)(m_RemotePLC.DisplayHeight * Zoom));

                        }

                        graphics.Dispose();
                        break;
                    case en_ViewMode.DisplayWithCase:
                        Metafile backgroundImage;
                        // The case background image is cloned while holding its own lock, so other
                        // code locking on the same image cannot change it mid-copy. The clone is
                        // then used and disposed without further locking. The lock order here is
                        // this, then the background image.
                        lock (m_RemotePLC.Case.BackgroundImage)
                            backgroundImage = (Metafile)m_RemotePLC.Case.BackgroundImage.Clone();

                        // In this mode the output size follows the case image, since Zoom was
                        // computed from the case image dimensions.
                        bitmap = new Bitmap(
                            Math.Max((int)(backgroundImage.Width * Zoom), 1),
                            Math.Max((int)(backgroundImage.Height * Zoom), 1));

                        graphics = Graphics.FromImage(bitmap);
                        graphics.InterpolationMode = m_InterpolationMode;

                        graphics.DrawImage(backgroundImage, 0, 0, bitmap.Width, bitmap.Height);
                        backgroundImage.Dispose();

                        // The frame is offset by the display's position within the case, scaled by
                        // the same Zoom as the background so they stay aligned. Example:
                        // DisplayLeft 40 at Zoom 2 places the frame at x = 80.
                        if (null != m_LastFrame)
                            graphics.DrawImage(
                                m_LastFrame,
                                (int)(m_RemotePLC.Case.DisplayLeft * Zoom),
                                (int)(m_RemotePLC.Case.DisplayTop * Zoom),
                                (int)(m_RemotePLC.DisplayWidth * Zoom),
                                (int)(m_RemotePLC.DisplayHeight * Zoom));
                        else
                        {
                            var clearedLastFrame = new Bitmap(m_RemotePLC.DisplayWidth, m_RemotePLC.DisplayHeight);
                            graphics.DrawImage(
                                clearedLastFrame,
                                (int)(m_RemotePLC.Case.DisplayLeft * Zoom),
                                (int)(m_RemotePLC.Case.DisplayTop * Zoom),
                                (int)(m_RemotePLC.DisplayWidth * Zoom),
                                (int)(m_RemotePLC.DisplayHeight * Zoom));
                        }

                        graphics.Dispose();
                        break;
                }
            }

            var surfaceGraphics = Graphics.FromImage(surface);
            // The composed bitmap is drawn at its own size, so no resampling happens here; the
            // quality chosen by m_InterpolationMode was applied when scaling above.
            surfaceGraphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            // Centres the image; any margin left on an axis keeps the background colour from
            // getClearedSurface.
            surfaceGraphics.DrawImage(
                bitmap,
                (m_SurfaceSize.Width - bitmap.Width) / 2f,
                (m_SurfaceSize.Height - bitmap.Height) / 2f,
                bitmap.Width,
                bitmap.Height);

            surfaceGraphics.Dispose();
            bitmap.Dispose();

            return surface;
        }

        /// <summary>
        /// Only the snapshot is cleared to the background colour, and NewFrame is raised while the
        /// lock is still held. Nothing happens before the first NotifyOnNewFrame because
        /// m_LastFrame is null then. The working bitmap keeps its contents, so the next
        /// NotifyOnNewFrame brings them back.
        /// </summary>
        public void Clear()
        {
            if (null != m_LastFrame)
                lock (this)
                {
                    var g = Graphics.FromImage(m_LastFrame);
                    g.Clear(m_SurfaceBackgroundColor);
                    g.Dispose();

                    var newFrame = NewFrame;
                    if (null != newFrame)
                        newFrame(this, new EventArgs());
                }
        }

        /// <summary>
        /// Resets the working bitmap only; viewers see the change after the next NotifyOnNewFrame
        /// copies it into the snapshot.
        /// </summary>
        internal void ClearDrawingSurface()
        {
            lock (this)
            {
                var g = Graphics.FromImage(m_Bitmap);
                g.Clear(m_SurfaceBackgroundColor);
                g.Dispose();
            }
        }

        Bitmap getClearedSurface()
        {
            lock (this)
            {
                var size = m_SurfaceSize;
                // m_SurfaceSize is kept at least 1x1 by the SurfaceSize setter, so this never
                // creates a zero-sized bitmap.
                var bitmap = new Bitmap(size.Width, m_SurfaceSize.Height);
                var g = Graphics.FromImage(bitmap);
                g.Clear(m_SurfaceBackgroundColor);
                g.Dispose();

                return bitmap;
            }
        }

        /// <summary>
        /// Takes the smaller of the width and height ratios so the whole display or case image fits
        /// without cropping and keeps its aspect ratio. Example: a 640x480 surface and a 320x120
        /// display give min(2, 4) = 2.
        /// </summary>
        void recalculateZoom()
        {
            switch (ViewMode)
            {
                case en_ViewMode.DisplayOnly:
                    m_Zoom = System.Math.Min((float)m_SurfaceSize.Width / (float)m_RemotePLC.DisplayWidth, (float)m_SurfaceSize.Height / (float)m_RemotePLC.DisplayHeight);
                    break;
                case en_ViewMode.DisplayWithCase:
                    // Reads the case image size under the image's own lock, as GetImage does.
                    lock (m_RemotePLC.Case.BackgroundImage)
                        m_Zoom = System.Math.Min((float)m_SurfaceSize.Width / (float)m_RemotePLC.Case.BackgroundImage.Width, (float)m_SurfaceSize.Height / (float)m_RemotePLC.Case.BackgroundImage.Height);
                    break;
            }
        }

        public Size SurfaceSize
        {
            get { return m_SurfaceSize; }
            // Non-positive sides become 1, so 0x300 is stored as 1x300. This way later bitmap
            // creation and the zoom ratios never see a zero surface side.
            set
            {
                var size = value;
                if (size.Width <= 0)
                    size.Width = 1;
                if (size.Height <= 0)
                    size.Height = 1;

                m_SurfaceSize = size;

                recalculateZoom();
            }
        }

        internal float Zoom
        {
            get { return m_Zoom; }
        }

        internal en_ViewMode ViewMode
        {
            get { return m_ViewMode; }
            // Changing the mode changes which dimensions Zoom is based on, so it is recomputed
            // immediately.
            set
            {
                m_ViewMode = value;
                recalculateZoom();
            }
        }

        public InterpolationMode InterpolationMode
        {
            get { return m_InterpolationMode; }
            set { m_InterpolationMode = value; }
        }

        internal Color SurfaceBackgroundColor
        {
            get { return m_SurfaceBackgroundColor; }
            set { m_SurfaceBackgroundColor = value; }
        }
    }
}
