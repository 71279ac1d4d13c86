/*
 * WPF value converter that decodes an encoded image byte array and re-encodes it as a JPEG
 * BitmapImage. Null input, a value that is not a byte array, or undecodable data all give null,
 * and converting back throws.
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
    public class ByteArrayToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value != null)
                {
                    // A non-byte-array value fails this cast and falls to the empty catch. The
                    // decoded image is copied into a new Bitmap before being saved as JPEG.
                    using (var ms = new MemoryStream((byte[])value))
                    using (var src = System.Drawing.Image.FromStream(ms))
                    using (var img = new Bitmap(src)) // fix image ARGB
                    using (var ms2 = new MemoryStream())
                    {
                        img.Save(ms2, ImageFormat.Jpeg);
                        ms2.Position = 0;
                        var image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = ms2;
                        // OnLoad reads the whole stream during EndInit, so every stream and bitmap
                        // above can be disposed when the using blocks end.
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        return image;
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
