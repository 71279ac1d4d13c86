/*
 * Makes thumbnails: the public ResizeImage maps a thumbnail size to a bounding box for the private
 * overload, which draws the image centred and scaled to fit on a white canvas, optionally clipped
 * to a circle. GetImageSize turns text such as "512x512" into a size value.
 */
using System.Drawing.Drawing2D;
using NCheck.Core.Model;

using System.Runtime.CompilerServices;
namespace NCheck.Core.Util
{
    using System;
    using System.Drawing;

    public static class ImageUtil
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap ResizeImage(Bitmap oriImage, EventlogThumbnailSize size, bool keepAspectRatio, bool clipCircle)
        {
            // SMALL and any size not listed below keep the 224 box; ORIGINAL uses the image's own
            // size, so it is redrawn at full scale.
            int maxWidth = 224, maxHeight = 224;
            switch (size)
            {
                case EventlogThumbnailSize.MEDIUM:
                    maxWidth = maxHeight = 512;
                    break;
                case EventlogThumbnailSize.ORIGINAL:
                    maxWidth = oriImage.Width;
                    maxHeight = oriImage.Height;
                    break;
            }

            return ResizeImage(oriImage, maxWidth, maxHeight, oriImage.Width, oriImage.Height, clipCircle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Bitmap ResizeImage(Bitmap bmpimg, int canvasWidth, int canvasHeight, int width, int height, bool clipCircle = false)
        {
            try
            {
                // Clamping the box to the image means images are never enlarged: a 100x80 image in
                // the 224 box gets a 100x80 canvas.
                canvasWidth = (canvasWidth > width) ? width : canvasWidth;
                canvasHeight = (canvasHeight > height) ? height : canvasHeight;
                Bitmap resizedImage = new Bitmap(canvasWidth, canvasHeight);
                Graphics graph = Graphics.FromImage(resizedImage);
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graph.SmoothingMode = SmoothingMode.HighQuality;
                graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graph.CompositingQuality = CompositingQuality.HighQuality;
                double ratio = (double)canvasWidth / width;
                double ratio1 = (double)canvasHeight / height;
                // The smaller ratio keeps the whole image inside the canvas; 1000x500 in 224x224
                // gives ratios 0.224 and 0.448, so it draws 224x112 at posY 56 with white bars
                // above and below.
                double str = (ratio < ratio1) ? ratio : ratio1;
                int newHeight = Convert.ToInt32(height * str);
                int newWidth = Convert.ToInt32(width * str);
                int posX = Convert.ToInt32((canvasWidth - (width * str)) / 2);
                int posY = Convert.ToInt32((canvasHeight - (height * str)) / 2);
                graph.Clear(Color.White);
                if (clipCircle)
                {
                    using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
                    {
                        // The ellipse covers the middle three-fifths of the canvas, and Clear has
                        // already painted everything white, so the area outside the circle stays
                        // white.
                        path.AddEllipse(canvasWidth / 5, canvasHeight / 5, (canvasWidth / 5) * 3, (canvasHeight / 5) * 3);
                        graph.SetClip(path);
                    }
                }
                graph.DrawImage(bmpimg, posX, posY, newWidth, newHeight);
                graph.Dispose();
                return (resizedImage);
            }
            catch (Exception)
            {
                // Any failure, such as a zero width making the Bitmap constructor throw, yields
                // null.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static EventlogThumbnailSize GetImageSize(string strSize)
        {
            EventlogThumbnailSize result = EventlogThumbnailSize.SMALL;
            if (string.IsNullOrEmpty(strSize))
            {
                return result;
            }

            // Only text that splits into two parts is compared, so "640x480" stays SMALL, while
            // text without exactly one 'x' becomes ORIGINAL.
            string[] strWH = strSize.Split('x');
            if (strWH != null && strWH.Length == 2)
            {
                if (strWH[0] == "224" && strWH[1] == "224")
                {
                    result = EventlogThumbnailSize.SMALL;
                }
                else if (strWH[0] == "512" && strWH[1] == "512")
                {
                    result = EventlogThumbnailSize.MEDIUM;
                }
            }
            else
            {
                result = EventlogThumbnailSize.ORIGINAL;
            }

            return result;
        }
    }
}
