/*
 * Draws one image onto the display bitmap at (Left, Top), taking its pixels from a byte array or a
 * ready Bitmap depending on ImageType. One-bit data goes through DrawingUtils.BytesToBmp with the
 * entity's size and colours. Encoded streams and Bitmap objects are drawn as they are, except that
 * one-bit indexed images are first recoloured through their palette.
 */
using System;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace Evteria.RemoteOperator
{
    internal class ImageEntity : DisplayEntity, IDisposable
    {
        internal enum en_ImageType
        {
            /// <summary>
            /// One bit per pixel.
            /// </summary>
            OneBitPerPixel = 0,
            /// <summary>
            /// 32 bits per pixel.
            /// </summary>
            ThirtyTwoBitPerPixel = 1,
            /// <summary>
            /// True image stream
            /// </summary>
            TrueImageStream = 2,
            /// <summary>
            /// True image Bitmap object
            /// </summary>
            TrueImageBitmap = 3
        }

        public byte[] ImageStream
        {
            get;
            set;
        }

        public Bitmap ImageBitmap
        {
            get;
            set;
        }

        /// <summary>
        /// Selects whether Draw reads ImageStream or ImageBitmap.
        /// </summary>
        public en_ImageType ImageType { get; set; }

        public override void Draw(Bitmap p_Bitmap)
        {

            Graphics newGraphics = Graphics.FromImage(p_Bitmap);


            switch (ImageType)
            {
                case en_ImageType.OneBitPerPixel:
                    // A null stream draws nothing for this type.
                    if (ImageStream != null)
                    {
                        Bitmap bmp = DrawingUtils.BytesToBmp(ImageStream, Width, Height, BackColor, ForeColor);
                        newGraphics.DrawImage(bmp, new Point(Left, Top));
                        bmp.Dispose();
                    }
                    break;
                case en_ImageType.TrueImageStream:
                    // The bytes must hold an image format GDI+ can decode; the decoded bitmap is
                    // disposed after drawing.
                    using (Bitmap drawn = new Bitmap(new MemoryStream(ImageStream)))
                    {
                        if (drawn.PixelFormat == PixelFormat.Format1bppIndexed)
                        {
                            ColorPalette loPalette = drawn.Palette;
                            // Palette index 0 takes ForeColor and index 1 takes BackColor. The
                            // palette getter returns a copy, so it must be assigned back to take
                            // effect.
                            loPalette.Entries[0] = this.ForeColor;
                            loPalette.Entries[1] = this.BackColor;

                            drawn.Palette = loPalette;
                        }
                        newGraphics.DrawImage(drawn, new Point(Left, Top));
                    }
                    break;
                case en_ImageType.TrueImageBitmap:
                    // The palette change is made on ImageBitmap itself, so the recolouring stays
                    // in place for later draws.
                    if (this.ImageBitmap.PixelFormat == PixelFormat.Format1bppIndexed)
                    {
                        ColorPalette loPalette = this.ImageBitmap.Palette;
                        loPalette.Entries[0] = this.ForeColor;
                        loPalette.Entries[1] = this.BackColor;
                        this.ImageBitmap.Palette = loPalette;
                    }
                    newGraphics.DrawImage(this.ImageBitmap, new Point(Left, Top));
                    break;
            }

            newGraphics.Dispose();
        }

        public void Dispose()
        {
            // Only ImageBitmap is released, and any exception from disposing it is ignored.
            if (ImageBitmap != null)
            {
                try
                {
                    ImageBitmap.Dispose();
                }
                catch { }
            }
        }
    }
}
