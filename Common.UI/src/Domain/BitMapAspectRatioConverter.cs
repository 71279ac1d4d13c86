/*
 * WPF value converter that turns a System.Drawing Bitmap into a BitmapImage for binding. A square
 * bitmap is re-encoded as JPEG at its own size. Any other shape is scaled to fit a 224 by 224
 * white canvas and centred there, keeping its aspect ratio and never enlarged. Input that is not a
 * Bitmap, or any exception, gives null, and converting back throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Common.UI.Domain
{
    public class BitMapAspectRatioConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                Bitmap originalBitmap = value as Bitmap;

                if (originalBitmap == null)
                {
                    return null;
                }

                var actualWidth = originalBitmap.Width;
                var actualHeight = originalBitmap.Height;

                int maxWidth;
                int maxHeight;

                // A square image skips resizing entirely, so a 1000x1000 input comes out at
                // 1000x1000 rather than 224x224.
                if (originalBitmap.Height == originalBitmap.Width)
                {
                    using (var ms = new MemoryStream())
                    {
                        originalBitmap.Save(ms, ImageFormat.Jpeg);
                        ms.Position = 0;
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = ms;
                        // OnLoad makes the BitmapImage read the whole stream during EndInit, which
                        // is why the MemoryStream can be disposed when the using block exits.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        return image;
                    }
                }
                else
                {
                    maxWidth = 224;
                    maxHeight = 224;

                    try
                    {
                        // Capping each limit at the image's own size keeps both ratios at or below
                        // 1, so a small image is centred at its original size instead of being
                        // scaled up.
                        maxWidth = (maxWidth > actualWidth) ? actualWidth : maxWidth;
                        maxHeight = (maxHeight > actualHeight) ? actualHeight : maxHeight;

                        using (var bitmap = new Bitmap(224, 224))
                        using (var graphics = Graphics.FromImage(bitmap))
                        {
                        graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                        var widthRation = maxWidth / (double)actualWidth;
                        var heightRatio = maxHeight / (double)actualHeight;
                        // Taking the smaller ratio makes the longer side fit. For example, a
                        // 448x224 image gives ratios 0.5 and 1, so 0.5 wins and it is drawn at
                        // 224x112 with left 0 and top 56.
                        var scaleFactor = (widthRation < heightRatio) ? widthRation : heightRatio;

                        var newHeight = System.Convert.ToInt32(actualHeight * scaleFactor);
                        var newWidth = System.Convert.ToInt32(actualWidth * scaleFactor);

                        var left = System.Convert.ToInt32(((224 - actualWidth * scaleFactor) / 2));
                        var top = System.Convert.ToInt32(((224 - actualHeight * scaleFactor) / 2));
                        // The white fill shows as bars around the centred image, since the JPEG
                        // output has no transparency.
                        graphics.Clear(Color.White);
                        graphics.DrawImage(originalBitmap, left, top, newWidth, newHeight);

                        // convert bitmap to bitmap image
                        using (var ms = new MemoryStream())
                        {
                            bitmap.Save(ms, ImageFormat.Jpeg);
                            ms.Position = 0;
                            var image = new BitmapImage();
                            image.BeginInit();
                            image.StreamSource = ms;
                            image.CacheOption = BitmapCacheOption.OnLoad;
                            image.EndInit();
                            return image;
                        }
                        }
                    }
                    catch (Exception)
                    {
                        // A failure while scaling or encoding yields null, so the binding target
                        // shows no image rather than the exception reaching the binding.
                        return null;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
