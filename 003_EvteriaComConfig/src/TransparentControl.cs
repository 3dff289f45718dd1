namespace Evteria.ComConfig
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Threading;
    using System.Windows.Forms;

    /// <summary>
    /// This custom control class allows transperent 
    /// pictures to be updated on moving  
    /// </summary>
    internal class TransparentControl : Control
    {
        // used for animating the displayed picture 
        private readonly System.Threading.Timer refresher;

        // Picture used to display 
        private Image _image;

        // index of currently displayed image frame  
        private int _frameIndex;

        // <summary> 
        //     Creates a new TransparentControl. 
        // </summary> 
        public TransparentControl()
        {
            // The timer callback runs on a thread-pool thread. It first fires after 100 ms and
            // then every 100 ms, which sets the animation rate to 10 frames per second.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            refresher = new System.Threading.Timer(TimerOnTick, null, 100, 100);
            _frameIndex = 0;
        }

        // Make control transparent Any background drawn to by this control  
        // will cause this control to have 'windowless' transparency with  
        // whatever is drawn below it.
        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                // 0x20 is the WS_EX_TRANSPARENT extended style. Windows below this control are
                // painted first, so they show through wherever this control draws nothing.
                cp.ExStyle |= 0x20; // make transparent
                return cp;
            }
        }

        // <summary> 
        //     Recreate the control when moving, so transparency works better. 
        // </summary> 
        // <param name="e">EventArgs.</param> 
        protected override void OnMove(EventArgs e)
        {
            // The background is never painted, so after a move the window would keep the pixels
            // from its old place. Recreating the handle forces a fresh paint over the new
            // backdrop.
            RecreateHandle();
        }

        // <summary> 
        //     Do the actual custom drawing for the control 
        // </summary> 
        // <param name="e">PaintEventArgs.</param> 
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
            {
                return;
            }

            drawImage(e.Graphics);
            if (Text != null)
            {
                var font = Font;
                var size = getStringSize(Text, font, e.Graphics);
                e.Graphics.DrawString(Text,
                    font,
                    new SolidBrush(ForeColor),
                    Width / 2 - size.Width / 2,
                    Height / 2 - size.Height / 2,
                    StringFormat.GenericTypographic);
            }
        }

        // <summary> 
        //     Don't draw background since this control is transparent 
        // </summary> 
        // <param name="e">PaintEventArgs.</param> 
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        #region public fuctions

        // <summary> 
        //     Redraw the control (removing the last image that was drawn) 
        // </summary> 
        public void Redraw()
        {
            RecreateHandle();
        }
        #endregion

        /// <summary>
        /// The index only grows here. drawImage wraps it back into the frame range on each paint.
        /// </summary>
        private void TimerOnTick(object source)
        {
            _frameIndex++;
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                refresher.Dispose();
            }
            base.Dispose(disposing);
        }

        // <summary> 
        //     Get/Set the Image used to draw this object 
        // </summary> 
        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                // Recreating the handle clears the previous image. Without it, the old picture
                // would stay visible under the new one.
                RecreateHandle();
            }
        }

        // <summary> 
        //     Draw the control's image centered within the control 
        // </summary> 
        // <param name="g">Graphics object on which to draw the image.</param> 
        private void drawImage(Graphics g)
        {
            if (_image != null)
            {
                //get an animated images to animate 
                var frameDimension = new FrameDimension(_image.FrameDimensionsList[0]);
                var frameNum = _image.GetFrameCount(frameDimension);
                // Example: with a 12-frame image and index 25, frame 1 is shown, and the stored
                // index becomes 1.
                _frameIndex %= frameNum;
                _image.SelectActiveFrame(frameDimension, _frameIndex);
                g.DrawImage(_image, Width / 2 - _image.Width / 2, Height / 2 - _image.Height / 2);
            }
        }

        // <summary> 
        //     Get the width needed to draw a string with the control's font 
        // </summary> 
        // <param name="text">String to measure.</param> 
        // <param name="font">Font used to draw the string.</param> 
        // <param name="g">Graphics object used to draw string.</param> 
        // <returns>The width required to render the string.</returns> 
        private Size getStringSize(string text, Font font, Graphics g)
        {
            var flags = TextFormatFlags.NoPadding;
            // The size limit is unbounded so the text is never wrapped. NoPadding makes the
            // measured size match the drawn glyphs, which keeps the text centred.
            var proposedSize = new Size(int.MaxValue, int.MaxValue);
            return TextRenderer.MeasureText(g, text, font, proposedSize, flags);
        }
    }
}
