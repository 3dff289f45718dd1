/*
 * A control that draws a possibly animated image and a line of text, both centered, over whatever
 * lies beneath it, with no background of its own. A thread-pool timer fires every 100 ms. Each
 * tick bumps the frame counter and invalidates the control, and OnPaint wraps that counter to the
 * image's frame count before drawing. Moving the control, setting Image or calling Redraw rebuilds
 * the native window.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

namespace Evteria.ComConfig.Lite
{
    internal class TransparentControl : Control
    {
        /// <summary>
        /// Starts ticking at construction. It is released only when Dispose runs with disposing
        /// true.
        /// </summary>
        private readonly System.Threading.Timer refresher;
        private Image _image;
        /// <summary>
        /// Grows by one per tick and is reduced only at paint time. With 3 frames, a count of 7
        /// becomes 7 % 3 = 1.
        /// </summary>
        private int _frameIndex;

        public TransparentControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            refresher = new System.Threading.Timer(TimerOnTick, null, 100, 100);
            _frameIndex = 0;
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // 0x20 is the Win32 WS_EX_TRANSPARENT extended style, so windows beneath paint
                // first and show through wherever this control draws nothing.
                cp.ExStyle |= 0x20;
                return cp;
            }
        }

        /// <summary>
        /// base.OnMove is not called, so the Move event is never raised for this control.
        /// </summary>
        protected override void OnMove(EventArgs e)
        {
            RecreateHandle();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (!Visible)
                return;
            drawImage(e.Graphics);
            if (Text != null)
            {
                var font = this.Font;
                var size = getStringSize(Text, font, e.Graphics);
                // Integer centering: a 100-pixel-wide control with 40-pixel text draws at x = 50 -
                // 20 = 30.
                e.Graphics.DrawString(Text, font, new SolidBrush(ForeColor), Width / 2 - size.Width / 2,
                                      Height / 2 - size.Height / 2, StringFormat.GenericTypographic);
            }
        }

        /// <summary>
        /// Left empty so no background is painted and the content underneath stays visible.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        public void Redraw()
        {
            RecreateHandle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                refresher.Dispose();
            base.Dispose(disposing);
        }

        private void TimerOnTick(object source)
        {
            _frameIndex++;
            Invalidate();
        }

        public Image Image
        {
            get { return _image; }
            set
            {
                _image = value;
                RecreateHandle();
            }
        }

        private void drawImage(Graphics g)
        {
            if (_image != null)
            {
                // Uses the first frame dimension, which holds a GIF's animation frames. A still
                // image has one frame, so the modulo keeps the index at 0.
                var dim = new FrameDimension(_image.FrameDimensionsList[0]);
                int numberOfFrames = _image.GetFrameCount(dim);
                _frameIndex %= numberOfFrames;
                _image.SelectActiveFrame(dim, _frameIndex);
                // A 60-pixel image in a 100-pixel control lands at x = 20. A larger image gets a
                // negative offset and is clipped on both sides.
                g.DrawImage(_image, Width / 2 - _image.Width / 2, Height / 2 - _image.Height / 2);

            }
        }

        private Size getStringSize(string text, Font font, Graphics g)
        {
            // NoPadding measures only the glyphs. The unbounded proposed size keeps the text from
            // wrapping.
            var flags = TextFormatFlags.NoPadding;
            var proposedSize = new Size(int.MaxValue, int.MaxValue);
            var textSize = TextRenderer.MeasureText(g, text, font, proposedSize, flags);
            return textSize;
        }
    }
}
