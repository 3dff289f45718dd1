/*
 * Draws an image onto the target bitmap at Left/Top from one of three sources chosen by ImageType:
 * a packed one-bit byte stream built with the entity's colors, an encoded image stream, or a ready
 * Bitmap. For 1-bpp indexed images, palette entries 0 and 1 become ForeColor and BackColor.
 * ThirtyTwoBitPerPixel has no case, so nothing is drawn for it. Temporary bitmaps and streams are
 * disposed after drawing, but ImageBitmap is not.
 */
namespace Evteria.RemoteAccess
{
    class ImageEntity : DisplayEntity
    {
        public byte[] ImageStream { get; set; }
        public System.Drawing.Bitmap ImageBitmap { get; set; }
        public en_ImageType ImageType { get; set; }
        public override void Draw(System.Drawing.Bitmap p_Bitmap)
        {
            System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(p_Bitmap);
            System.Drawing.Bitmap bmp;
            switch (ImageType)
            {
                case en_ImageType.OneBitPerPixel:
                    // A null stream draws nothing for this type.
                    if (ImageStream != null)
                    {
                        bmp = DrawingUtils.BytesToBmp(ImageStream, Width, Height, BackColor, ForeColor);
                        graphics.DrawImage(bmp, new System.Drawing.Point(Left, Top));
                        bmp.Dispose();
                    }
                    break;
                case en_ImageType.TrueImageStream:
                    // The stream must hold a decodable image; otherwise the Bitmap constructor
                    // throws and graphics is not disposed.
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(ImageStream);
                    bmp = new System.Drawing.Bitmap(ms);
                    if (bmp.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                    {
                        System.Drawing.Imaging.ColorPalette cp = bmp.Palette;
                        cp.Entries[0] = this.ForeColor;
                        cp.Entries[1] = this.BackColor;
                        bmp.Palette = cp;
                    }
                    graphics.DrawImage(bmp, new System.Drawing.Point(Left, Top));
                    bmp.Dispose();
                    ms.Dispose();
                    break;
                case en_ImageType.TrueImageBitmap:
                    //in one case palette was not properly set, so replacing color which looks reasonable
                    if (ImageBitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
                    {
                        // This changes the palette of the stored ImageBitmap itself, so the new
                        // colors remain for later draws.
                        System.Drawing.Imaging.ColorPalette cp = ImageBitmap.Palette;
                        cp.Entries[0] = this.ForeColor;
                        cp.Entries[1] = this.BackColor;
                        ImageBitmap.Palette = cp;
                    }
                    graphics.DrawImage(ImageBitmap, new System.Drawing.Point(Left, Top));
                    break;
            }

            graphics.Dispose();
        }

        internal enum en_ImageType
        {
            OneBitPerPixel,
            ThirtyTwoBitPerPixel,
            TrueImageStream,
            TrueImageBitmap
        }
    }
}
