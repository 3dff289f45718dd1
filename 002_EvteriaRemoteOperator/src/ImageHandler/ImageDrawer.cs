/*
 * Turns images cached by the DAL into Bitmaps, or paints them onto a display bitmap. Lookups go by
 * CRC or by index and convert the stored 32-bpp bytes, and GetSystemImage retries a failed CRC
 * lookup through a fixed CRC-to-CRC table. DrawImage reads position, flags and CRC from a packed
 * image structure, can fill a background first, and draws the picture with a color key for
 * transparency. When the image cannot be fetched, it draws a red placeholder instead.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Evteria.RemoteOperator.Presenters;
using Evteria.RemoteOperator.Resources;

namespace Evteria.RemoteOperator.ImageHandler
{
    internal class ImageDrawer
    {
        private DAL m_Dal;
        /// <summary>
        /// Passed to DrawingUtils.GetPositionFromDisplayAddress to split a display address into
        /// left and top.
        /// </summary>
        private int m_DisplayWidth;

        #region Ctor

        public ImageDrawer(DAL dal, int displayWidth)
        {
            m_Dal = dal;
            m_DisplayWidth = displayWidth;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// -1 tells the full overload to take the transparency color from the image's top-left
        /// pixel.
        /// </summary>
        public void DrawImage(byte[] imageStructure, Bitmap bitmap, int backColorIndex, int width, int height)
        {
            DrawImage(imageStructure, bitmap, backColorIndex, width, height, -1);
        }

        public Bitmap GetImageByIndex(GraphicColorVisionPresenter.SystemImages systemImage)
        {
            return GetImageByIndex((int)systemImage);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns null when the DAL lookup fails, a size is -1, the uncompressed size is 0 or no
        /// bytes come back. Otherwise the 32-bpp bytes become a new Bitmap.
        /// </summary>
        public Bitmap GetImageByIndex(int imageIndex)
        {
            int imageWidth;
            int imageHeight;
            byte[] imageBytes;

            int compressedSize;
            int uncompressedSize;

            if (m_Dal.GetImageFromCacheFileByIndex(imageIndex, out compressedSize, out uncompressedSize, out imageBytes, out imageWidth, out imageHeight))
            {
                if ((compressedSize == -1) || (uncompressedSize == -1) || (uncompressedSize == 0))
                {
                    return null;
                }

                if (imageBytes != null)
                {
                    return DrawingUtils.BytesOf32BppToBmp(imageBytes, imageWidth, imageHeight);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Same checks as GetImageByIndex, but the DAL looks the image up by CRC.
        /// </summary>
        public Bitmap GetImage(int imageCrc)
        {
            int imageWidth;
            int imageHeight;
            byte[] imageBytes;

            int compressedSize;
            int uncompressedSize;

            if (m_Dal.GetImageFromCacheFile(imageCrc, out compressedSize, out uncompressedSize, out imageBytes, out imageWidth, out imageHeight))
            {
                if ((compressedSize == -1) || (uncompressedSize == -1) || (uncompressedSize == 0))
                {
                    return null;
                }

                if (imageBytes != null)
                {
                    return DrawingUtils.BytesOf32BppToBmp(imageBytes, imageWidth, imageHeight);
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// Only a null result triggers the table lookup, and a table result of 0 means there is no
        /// alternative, so null is returned.
        /// </summary>
        public Bitmap GetSystemImage(int imageCrc)
        {
            Bitmap ImageForCRC = GetImage(imageCrc); // try to search for that image in the current DLU.
            if (ImageForCRC == null)
            {// if its not found in the current DLU, it may be that the DLU uses 16 bit-color images which are mixed up with 32 bit-colored images.
                // so, in this case, we need to look up for the 16-bit representation of that image.

                int representingImageCRC = getImage16bppCRC(imageCrc);
                if (representingImageCRC != 0)
                {
                    ImageForCRC = GetImage(representingImageCRC);
                }
            }
            return ImageForCRC;
        }

        /// <summary>
        /// Fixed pairs of CRCs; any CRC not listed returns 0.
        /// </summary>
        private int getImage16bppCRC(int imageCrc)
        {
            switch (imageCrc)
            {
                case 277698850:
                    return 1865415640;
                case -2107517213:
                    return 1939019417;
                case -576873733:
                    return 493984774;
                case 92718333:
                    return -742617261;
                case -755000326:
                    return 1629908944;
                case -1515080940:
                    return -1690298473;
                case -639478981:
                    return -1315790193;
                case -687547828:
                    return -6731556;
                case -314660852:
                    return 872124036;
                case -536378542:
                    return -805027431;
                case 171572859:
                    return -956282733;
                case 1244103312:
                    return 361066088;
                case 1348084616:
                    return -1737243683;
                case 640005614:
                    return 363411532;
                case 779118936:
                    return 2014349727;
                case 2104719582:
                    return -1935429268;
                case 646256236:
                    return 646256236;
                case 2055305425:
                    return 1860792781;
                case 1517961004:
                    return -1536202465;
                case 1141083806:
                    return -1711784668;
                case 1307397392:
                    return -1470141137;
                case 1586124250:
                    return 1407690247;
                case 378234250:
                    return -905998949;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// imageStructure layout: Int32 display address at 0, background flag at 4, frame color
        /// index at 7, Int32 CRC at 10. width and height size only the missing-picture placeholder;
        /// a found image draws at its own size. A transparencyColorARGB of -1 means the key color
        /// is taken from the image.
        /// </summary>
        public void DrawImage(byte[] imageStructure, Bitmap bitmap, int backColorIndex /*-1= transparancy*/, int width, int height, int transparencyColorARGB)
        {
            int imageLeft;
            int imageTop;

            DrawingUtils.GetPositionFromDisplayAddress(BitConverter.ToInt32(imageStructure, 0), out imageLeft, out imageTop, m_DisplayWidth);

            int displayBackgroundColor = imageStructure[4];

            byte pixelBorderColor = imageStructure[6];

            int imageFrameColorIndex = imageStructure[7];

            // 0xff in either color index becomes -1, which the background fill below treats as no
            // color.
            if (imageFrameColorIndex == 0xff)
                imageFrameColorIndex = -1; // no background

            if (backColorIndex == 0xff)
                backColorIndex = -1; // no background

            // The CRC is the same cache key GetImage uses.
            var imageCrc = BitConverter.ToInt32(imageStructure, 10);

            int imageWidth;
            int imageHeight;
            byte[] imageBytes;

            int compressedSize;
            int uncompressedSize;

            if (m_Dal.GetImageFromCacheFile(imageCrc, out compressedSize, out uncompressedSize, out imageBytes, out imageWidth, out imageHeight))
            {
                if ((compressedSize != -1) && (uncompressedSize != -1) && (uncompressedSize != 0))
                {
                    if (imageBytes != null)
                    {
                        // compile a transparency scheme with the left corpner color...
                        var uncompSizedArray = imageBytes;

                        // BitConverter reads the first pixel's 4 bytes little-endian, so byte 3
                        // becomes the alpha byte, and forcing it to 255 makes an opaque key. Bytes
                        // {0x10, 0x20, 0x30, 0x00} give 0xFF302010: R 0x30, G 0x20, B 0x10.
                        if (transparencyColorARGB == -1)
                        {
                            var bt = imageBytes.Take(4).ToArray();
                            bt[3] = 255;// alpha all oprev we need just RGB
                            transparencyColorARGB = BitConverter.ToInt32(bt, 0); //always the left upper corner
                        }

                        // the most important thing is the transparency flag...
                        var gr = Graphics.FromImage(bitmap);
                        var image = DrawingUtils.BytesOf32BppToBmp(uncompSizedArray, imageWidth, imageHeight);

                        // A nonzero flag draws with the color key; 0 draws every pixel as stored.
                        if (displayBackgroundColor != 0) //ignore 0xff transparency
                        {
                            // The back color is filled under the image only when both the frame
                            // and back indexes are set, so keyed-out pixels show that color.
                            if( imageFrameColorIndex > -1 && backColorIndex > -1)
                                DrawingUtils.DrawFlatRectangle(imageLeft, imageTop, imageWidth, imageHeight, backColorIndex, bitmap);
                            //set the background color the 16 bit Transparency color.
                            var imageAttributes = new ImageAttributes();
                            // Only pixels exactly equal to the key color are skipped.
                            imageAttributes.SetColorKey(Color.FromArgb(transparencyColorARGB), Color.FromArgb(transparencyColorARGB));
                            var rectangle = new Rectangle(imageLeft, imageTop, image.Width, image.Height);
                            gr.DrawImage(image, rectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imageAttributes);
                            imageAttributes.Dispose();
                        }
                        else
                        {
                            gr.DrawImage(image, imageLeft, imageTop);
                        }
                        // The Graphics and the converted image are disposed here, while the target
                        // bitmap stays with the caller.
                        gr.Dispose();
                        image.Dispose();
                    }
                    else
                    {
                        drawMissingPicture(imageLeft, imageTop, width, height, bitmap);
                    }
                }
                else
                {
                    drawMissingPicture(imageLeft, imageTop, width, height, bitmap);
                }
            }
            else
            {
                drawMissingPicture(imageLeft, imageTop, width, height, bitmap);
            }
        }

        /// <summary>
        /// Placeholder: a red gradient rectangle of the requested size, with the RedX resource
        /// drawn 5 pixels in from the left and 4 pixels down from the top.
        /// </summary>
        private void drawMissingPicture(int left, int top, int width, int height, Bitmap bitmap)
        {
            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height,
                DrawingUtils.en_GradientPivotColors.Red, DrawingUtils.en_ButtonState.Unpressed, bitmap);
            Bitmap redX = RemoteAccessResource.RedX;
            Graphics g = Graphics.FromImage(bitmap);
            g.DrawImage(redX, left + 5, top + 4, redX.Width, redX.Height);
            g.Dispose();
        }

        #endregion
    }
}
