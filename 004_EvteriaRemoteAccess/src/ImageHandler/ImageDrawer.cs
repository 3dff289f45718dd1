/*
 * Draws cached images onto a page bitmap at positions taken from display-memory addresses. Both
 * public paths look the image up by CRC through the DAL cache file and convert its 32-bit pixel
 * buffer with DrawingUtils.BytesOf32BppToBmp. GetImage returns that bitmap. DrawImage reads an
 * image record and composites the picture with optional colour-key transparency. When the lookup
 * fails or yields no usable pixels, it draws a red placeholder with an X instead. The display
 * width given to the constructor turns addresses into coordinates.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;

namespace Evteria.RemoteAccess.ImageHandler
{
    internal class ImageDrawer
    {
        DAL m_Dal;

        /// <summary>
        /// The displayed width, which determines the relative position in Display Memory.
        /// </summary>
        int m_DisplayWidth;

        public ImageDrawer(DAL dal, int displayWidth)
        {
            m_Dal = dal;
            m_DisplayWidth = displayWidth;
        }

        public void DrawImage(byte[] imageStructure, Bitmap bitmap, int backColorIndex, int width, int height)
        {
            // Passing -1 makes the full overload take the transparency key from the image's first
            // pixel.
            DrawImage(imageStructure, bitmap, backColorIndex, width, height, -1);
        }

        public Bitmap GetImage(int imageCrc)
        {
            int imageWidth;
            int imageHeight;
            byte[] pixals32BPP;
            int recordSize;
            int recordOffset;

            // The result is null if the lookup fails, if width or height is -1 or height is 0, or
            // if there is no pixel buffer. A width of 0 is not rejected. The caller receives the
            // bitmap, and this class keeps no reference to it.
            bool success = m_Dal.GetImageFromCacheFile(imageCrc, out imageWidth, out imageHeight, out pixals32BPP, out recordSize, out recordOffset);

            if (success)
            {
                if (imageWidth != -1 && imageHeight != -1 && imageHeight != 0)
                {
                    if (pixals32BPP != null)
                    {
                        byte[] pixalsFromDB = pixals32BPP;

                        Bitmap originalImage = DrawingUtils.BytesOf32BppToBmp(pixalsFromDB, recordSize, recordOffset);

                        return originalImage;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public void DrawImage(byte[] imageStructure, Bitmap bitmap, int backColorIndex, int width, int height, int transparencyColorARGB)
        {
            int imageLeft;
            int imageTop;

            // Record layout: display address at 0, back-colour/transparency flag at 4, border
            // width at 6, border colour index at 7, image CRC at 10.
            int displayAddress = BitConverter.ToInt32(imageStructure, 0);
            DrawingUtils.GetPositionFromDisplayAddress(displayAddress, out imageLeft, out imageTop, m_DisplayWidth);

            int needToShowBackColorOrTransparency = imageStructure[4];

            int borderWidth = imageStructure[6];
            // A value of 255 becomes -1, meaning unset, for border width, border colour and back
            // colour. The back-colour fill below tests these with > -1.
            if (borderWidth == 255)
                borderWidth = -1;
            int borderColorIndex = imageStructure[7];
            if (borderColorIndex == 255)
                borderColorIndex = -1;

            if (backColorIndex == 255)
                backColorIndex = -1;

            int imageCrc = BitConverter.ToInt32(imageStructure, 10);

            int imageWidth;
            int imageHeight;
            byte[] pixals32BPP;
            int recordSize;
            int recordOffset;

            bool success = m_Dal.GetImageFromCacheFile(imageCrc, out imageWidth, out imageHeight, out pixals32BPP, out recordSize, out recordOffset);

            if (success)
            {
                if (imageWidth != -1 && imageHeight != -1 && imageHeight != 0)
                {
                    if (pixals32BPP != null)
                    {
                        byte[] pixalsFromDB = pixals32BPP;

                        byte[] realTransparentColorRGB;
                        if (transparencyColorARGB == -1)
                        {
                            // Example: first-pixel bytes 10, 20, 30, 0 become 10, 20, 30, 255. On
                            // a little-endian machine they read as 0xFF1E140A: alpha 255, red 30,
                            // green 20, blue 10.
                            realTransparentColorRGB = pixals32BPP.Take(4).ToArray();
                            realTransparentColorRGB[3] = 255;//Setting alpha channel to opaque.
                            int argb = BitConverter.ToInt32(realTransparentColorRGB, 0);
                            transparencyColorARGB = argb;
                        }

                        Graphics offBitmapGraphics = Graphics.FromImage(bitmap);

                        Bitmap originalImage = DrawingUtils.BytesOf32BppToBmp(pixalsFromDB, recordSize, recordOffset);

                        if (needToShowBackColorOrTransparency != 0)
                        {//Draw an Empty rectangle behind image with required color
                            // The back colour is filled only when both border colour and back
                            // colour are set. The fill uses recordSize and recordOffset as its
                            // width and height.
                            if (borderColorIndex > -1 && backColorIndex > -1)
                            {
                                DrawingUtils.DrawFlatRectangle(imageLeft, imageTop, recordSize, recordOffset, backColorIndex, bitmap);
                            }

                            ImageAttributes transparencyAttributes = new ImageAttributes();
                            // The low and high keys are the same colour, so only pixels matching
                            // it exactly are left out.
                            transparencyAttributes.SetColorKey(Color.FromArgb(transparencyColorARGB), Color.FromArgb(transparencyColorARGB));
                            // Despite its name, this is the destination rectangle. It sits at the
                            // image position with the image's own size, so the picture is not
                            // scaled.
                            Rectangle srcRect = new Rectangle(imageLeft, imageTop, originalImage.Width, originalImage.Height);
                            offBitmapGraphics.DrawImage(originalImage, srcRect, 0, 0, originalImage.Width, originalImage.Height, GraphicsUnit.Pixel, transparencyAttributes);
                            transparencyAttributes.Dispose();
                        }
                        else
                        {
                            // Without the flag, the image is drawn opaque at its own size and the
                            // key colour is ignored.
                            offBitmapGraphics.DrawImage(originalImage, imageLeft, imageTop);
                        }

                        offBitmapGraphics.Dispose();
                        originalImage.Dispose();
                    }
                    else
                    {
                        // The width and height arguments are used only for this placeholder; a
                        // found image is drawn at its own size.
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

        private void drawMissingPicture(int left, int top, int width, int height, Bitmap bitmap)
        {
            // The placeholder is a red gradient frame over the element area, with the RedX
            // resource drawn 5 pixels right of and 4 pixels below its top-left corner.
            DrawingUtils.DrawRectangleWithGradientEdges(left, top, width, height, DrawingUtils.en_GradientPivotColors.Red,
                                                        DrawingUtils.en_ButtonState.Unpressed, bitmap);
            Bitmap redXBitmap = Resources.RemoteAccessResource.RedX;
            Graphics xBitmap = Graphics.FromImage(bitmap);
            xBitmap.DrawImage(redXBitmap, left + 5, top + 4, redXBitmap.Width, redXBitmap.Height);
            xBitmap.Dispose();
        }
    }
}
