/*
 * Converts between raw bytes and strings, images, integers and marshalled structs, and turns
 * camera frames into BMP data. GetByteFromBase64 is the frame path: it decodes Base64, then
 * CheckYUVSub2AndGenerateBmp rebuilds a YUV frame that carries a trailing header as a 24-bit BMP
 * via RotateLeftYUVSub2toBMP24_PC, keeps a buffer already starting with 'BM', or nulls anything
 * else; VerticalFlip then reverses the BMP rows in place. The sized GetBytes(string, int) writes a
 * zero-padded UTF-8 field and GetString reads one back up to the first zero byte. The class holds
 * no state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing.Imaging;

namespace AlraTo.Client
{
    public class CALTANORConverter
    {
        /// <summary>
        /// Text ends at the first 0 byte, or at the array end if there is none. E.g. {0x41, 0x42,
        /// 0x00, 0x43} gives "AB".
        /// </summary>
        static internal string GetString(byte[] buff)
        {
            int length = buff.Length;

            int sublength = Array.IndexOf(buff, (byte)0, 0);
            if (sublength >= 0)
                length = sublength;

            return Encoding.UTF8.GetString(buff, 0, length);
        }

        /// <summary>
        /// The returned image is created from a stream that stays open for the image's lifetime.
        /// </summary>
        static internal Image GetImage(byte[] arr)
        {
            if (arr == null) return null;
            var ms = new MemoryStream(arr);
            return Image.FromStream(ms);
        }

        static internal Image ToImage(byte[] arr)
        {
            ImageConverter ic = new ImageConverter();
            Image img = (Image)ic.ConvertFrom(arr);

            return img;
        }

        /// <summary>
        /// Null or empty text gives null, and malformed Base64 makes FromBase64String throw
        /// FormatException. As with GetImage(byte[]), the stream stays open for the image's life.
        /// </summary>
        static internal Image GetImage(string base64)
        {
            if (string.IsNullOrEmpty(base64)) return null;
            var ms = new MemoryStream(System.Convert.FromBase64String(base64));
            return Image.FromStream(ms);
        }

        static internal byte[] GetBytes(string str)
        {
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Encodes in the bitmap's RawFormat, the format it was loaded in, so a bitmap read from
        /// JPEG comes back as JPEG bytes. A null bitmap is reported on the console and gives null.
        /// </summary>
        static internal byte[] GetBytes(Bitmap bitmap)
        {
            byte[] data = null;
            if (bitmap != null)
            {
                MemoryStream ms = new MemoryStream();
                bitmap.Save(ms, bitmap.RawFormat);
                data = ms.ToArray();
            }
            else
            {
                Console.WriteLine("Bitmap is null.");
            }
            return data;
        }

        static internal byte[] ToBytes(Image img)
        {
            using (var ms = new MemoryStream())
            {
                img.Save(ms, img.RawFormat);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// For len 0 an empty array comes back without ptr being read.
        /// </summary>
        static internal byte[] GetBytes(IntPtr ptr, int len)
        {
            byte[] buff = new byte[len];
            if (len == 0)
                return buff;

            Marshal.Copy(ptr, buff, 0, len);
            return buff;
        }

        /// <summary>
        /// Builds a size-byte field with the UTF-8 text at the front and zeros after: "AB" with
        /// size 4 gives 41 42 00 00, and null or empty text gives all zeros. If the encoding needs
        /// more than size bytes, Encoding.GetBytes throws ArgumentException; text filling exactly
        /// size bytes leaves no zero, so GetString reads to the array end.
        /// </summary>
        static public byte[] GetBytes(string str, int size)
        {
            byte[] buff = new byte[size];
            if (string.IsNullOrEmpty(str))
                return buff;

            Encoding.UTF8.GetBytes(str, 0, str.Length, buff, 0);
            return buff;
        }

        /// <summary>
        /// Writes value in BitConverter's machine byte order (little-endian on x86/x64), truncated
        /// or zero-padded to len: 0x01020304 with len 2 gives 04 03, and with len 6 gives 04 03 02
        /// 01 00 00.
        /// </summary>
        static public byte[] GetBytes(int value, int len)
        {
            byte[] buff = new byte[len];
            if (len == 0)
                return buff;

            byte[] src = System.BitConverter.GetBytes(value);
            Buffer.BlockCopy(src, 0, buff, 0, (src.Length > len) ? len : src.Length);
            return buff;
        }

        /// <summary>
        /// VerticalFlip reads BMP header fields, so it has to run after the conversion step. A
        /// buffer nulled by a rejected frame passes through VerticalFlip unchanged and comes back
        /// as null.
        /// </summary>
        public static byte[] GetByteFromBase64(string base64, bool checkYUVSub2 = false, bool verticalFilip = false)
        {
            if (string.IsNullOrEmpty(base64)) return null;
            byte[] arr = System.Convert.FromBase64String(base64);
            if (checkYUVSub2) CheckYUVSub2AndGenerateBmp(ref arr);
            if (verticalFilip) VerticalFlip(ref arr);
            return arr;
        }

        /// <summary>
        /// A byte count other than Marshal.SizeOf(type) gives null before any memory is allocated.
        /// The unmanaged copy is freed right after PtrToStructure, because the result is a separate
        /// managed object.
        /// </summary>
        static internal object ByteToStructure(byte[] data, Type type)
        {
            if (Marshal.SizeOf(type) != data.Length)
                return null;
            IntPtr buff = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, buff, data.Length);
            object obj = Marshal.PtrToStructure(buff, type);
            Marshal.FreeHGlobal(buff);

            if (Marshal.SizeOf(obj) != data.Length)
            {
                return null;
            }
            return obj;
        }

        /// <summary>
        /// fDeleteOld is false because the block has just been allocated and holds no earlier
        /// structure to release.
        /// </summary>
        static public byte[] StructureToByte(object obj)
        {
            int size = Marshal.SizeOf(obj);
            IntPtr buff = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(obj, buff, false);
            byte[] destByte = new byte[size];
            Marshal.Copy(buff, destByte, 0, size);
            Marshal.FreeHGlobal(buff);
            return destByte;
        }
        // CameraModule3.0の場合処理
        static internal void CheckYUVSub2AndGenerateBmp(ref byte[] tmp)
        {

            // A buffer ending in the two marker bytes is converted, one starting with 'B','M' is
            // left as is, and any other buffer is set to null.
            if (tmp == null) return;
            if ((tmp[tmp.Length - 2] == 0x59) && (tmp[tmp.Length - 1] == 0x55))  // 0x5955 : YUY2 '5' 'Y' '5' 'U' '5'
            {
                // Width and height are read at 0x12 and 0x16 within the last 56 bytes, the same
                // offsets VerticalFlip uses in a BMP header.
                int offset = tmp.Length - 56;
                // Little-endian assembly: bytes D0 02 00 00 give 0xD0 + 2*256 = 720. A top byte of
                // 0x80 or more wraps the int negative, which the range test rejects.
                int width = tmp[offset + 0x12] + (tmp[offset + 0x12 + 1] * 256) + (tmp[offset + 0x12 + 2] * 256 * 256) + (tmp[offset + 0x12 + 3] * 256 * 256 * 256);
                int height = tmp[offset + 0x16] + (tmp[offset + 0x16 + 1] * 256) + (tmp[offset + 0x16 + 2] * 256 * 256) + (tmp[offset + 0x16 + 3] * 256 * 256 * 256);
                // The limits cap the output at 54 + 720*960*3 = 2,073,654 bytes.
                if (width < 0 || width > 720 || height < 0 || height > 960)
                {
                    tmp = null;
                    return;
                }
                // The output is a 54-byte header plus 3 bytes per pixel, with rows packed at
                // exactly 3*width bytes, the layout RotateLeftYUVSub2toBMP24_PC writes.
                byte[] ret = new byte[54 + width * height * 3];
                RotateLeftYUVSub2toBMP24_PC(tmp, ret, width, height);
                tmp = ret;
            }
            else if ((tmp[0] == 'B') && (tmp[1] == 'M'))  // BMP file
            {
            }
            else
                tmp = null;
        }
        // CameraModule3.0の場合処理
        static internal void VerticalFlip(ref byte[] tmp)
        {
            // Swaps rows in place: row j with row height-1-j. Each row holds its 4-byte BMP padding.
            if (tmp == null) return;
            // Pixel data starts at the bfOffBits value stored at 0x0A.
            int off_bits = tmp[0x0A] + tmp[0x0A + 1] * 256 + tmp[0x0A + 2] * 256 * 256 + tmp[0x0A + 3] * 256 * 256 * 256;
            int width = tmp[0x12] + tmp[0x12 + 1] * 256 + tmp[0x12 + 2] * 256 * 256 + tmp[0x12 + 3] * 256 * 256 * 256;
            int height = tmp[0x16] + tmp[0x16 + 1] * 256 + tmp[0x16 + 2] * 256 * 256 + tmp[0x16 + 3] * 256 * 256 * 256;
            // biBitCount at 0x1C: a row is width times bits per pixel, rounded up to 4 bytes.
            ushort bitCnt = (ushort)(tmp[0x1c] + tmp[0x1c + 1] * 256);
            int byteCntPerLine;
            // E.g. width 5 at 24 bits gives (120 + 31) / 32 * 4 = 16 bytes per row: 15 bytes of
            // pixels and 1 byte of padding.
            byteCntPerLine = (width * bitCnt + 31) / 32 * 4;
            // With an odd height the middle row stays in place, and a negative height (top-down
            // BMP) runs no iterations.
            for (int j = 0; j < height / 2; j++)
            {
                for (int i = 0; i < byteCntPerLine; i++)
                {
                    byte temp;
                    temp = tmp[off_bits + i + (height - j - 1) * byteCntPerLine];
                    tmp[off_bits + i + (height - j - 1) * byteCntPerLine] = tmp[off_bits + i + (j * byteCntPerLine)];
                    tmp[off_bits + i + (j * byteCntPerLine)] = temp;

                }
            }

        }

        /// <summary>
        /// Builds 24-bit pixels in toBuffer after 54 header bytes copied from image. Each source
        /// line becomes one destination column. toBuffer must hold 54 + targetW*targetH*3 bytes.
        /// Null arrays give false, and nothing else is checked.
        /// </summary>
        static internal bool RotateLeftYUVSub2toBMP24_PC(byte[] image, byte[] toBuffer, int targetW, int targetH)
        {
            if (image == null || toBuffer == null) return false;
            const int HEADER_SIZE = 54;
            // The source is targetW/2 lines of targetH pixels at 2 bytes each, which is
            // targetW*targetH bytes, so the header is read right after them.
            int toOffsetHeader = targetW * targetH;
            for (int p = 0; p < HEADER_SIZE; p++)
            {
                toBuffer[p] = image[toOffsetHeader + p];
            }
            int dstH = targetH;
            int dstW = targetW / 2;

            int y1, u1, v1;
            int r, g, b;
            int fmSize = 3 * targetW;
            // The source line starting at byte i*targetH fills column i. Only even columns are
            // written here; the second pass fills the odd ones.
            for (int i = 0; i < targetW; i += 2)
            {
                int srcX = i * dstH;
                for (int j = 0; j < targetH; j += 2)
                {
                    int toRow = j;
                    int toCol = i;
                    int toOffset = toRow * fmSize + toCol * 3;
                    int toOffset2 = toOffset + fmSize;

                    // Each 4-byte group is read as U, Y, V, Y. Its two pixels share U and V: the
                    // first goes to row j and the second to row j+1 of the same column.
                    int srcPos = srcX + (j << 1);
                    y1 = image[srcPos + 1] - 16;
                    u1 = image[srcPos] - 128;
                    v1 = image[srcPos + 2] - 128;
                    // Integer BT.601 conversion with rounding (+128, >>8), then clamped to 0..255.
                    // E.g. Y=235, U=V=128 gives y1=219 and r=(298*219+128)>>8=255, with g and b
                    // also 255. Y=16 gives black.
                    r = (298 * y1 + 409 * v1 + 128) >> 8;
                    g = (298 * y1 - 100 * u1 - 208 * v1 + 128) >> 8;
                    b = (298 * y1 + 516 * u1 + 128) >> 8;
                    if (r < 0) r = 0;
                    else if (r > 255) r = 255;
                    if (g < 0) g = 0;
                    else if (g > 255) g = 255;
                    if (b < 0) b = 0;
                    else if (b > 255) b = 255;
                    // Pixels are stored blue, green, red, the byte order of 24-bit BMP data.
                    toBuffer[HEADER_SIZE + toOffset] = (byte)b;
                    toBuffer[HEADER_SIZE + toOffset + 1] = (byte)g;
                    toBuffer[HEADER_SIZE + toOffset + 2] = (byte)r;

                    y1 = image[srcPos + 3] - 16;
                    r = (298 * y1 + 409 * v1 + 128) >> 8;
                    g = (298 * y1 - 100 * u1 - 208 * v1 + 128) >> 8;
                    b = (298 * y1 + 516 * u1 + 128) >> 8;
                    if (r < 0) r = 0;
                    else if (r > 255) r = 255;
                    if (g < 0) g = 0;
                    else if (g > 255) g = 255;
                    if (b < 0) b = 0;
                    else if (b > 255) b = 255;
                    toBuffer[HEADER_SIZE + toOffset2] = (byte)b;
                    toBuffer[HEADER_SIZE + toOffset2 + 1] = (byte)g;
                    toBuffer[HEADER_SIZE + toOffset2 + 2] = (byte)r;
                }
            }
            // Each odd column becomes the average of its left and right neighbours per channel,
            // rounded down. With targetW 4, column 1 is the average of columns 0 and 2. The
            // even-width branch copies column 2 into column 3, which has no right neighbour.
            for (int i = 0; i < targetH; i++)
            {
                int srcX = i * fmSize;
                for (int j = 1; j < targetW - 1; j += 2)
                {
                    int p = j * 3;
                    toBuffer[HEADER_SIZE + srcX + p] = (byte)((toBuffer[HEADER_SIZE + srcX + p - (1 * 3)] + toBuffer[HEADER_SIZE + srcX + p + (1 * 3)]) >> 1);
                    toBuffer[HEADER_SIZE + srcX + p + 1] = (byte)((toBuffer[HEADER_SIZE + srcX + p + 1 - (1 * 3)] + toBuffer[HEADER_SIZE + srcX + p + 1 + (1 * 3)]) >> 1);
                    toBuffer[HEADER_SIZE + srcX + p + 2] = (byte)((toBuffer[HEADER_SIZE + srcX + p + 2 - (1 * 3)] + toBuffer[HEADER_SIZE + srcX + p + 2 + (1 * 3)]) >> 1);

                }
                if (targetW % 2 == 0)
                {
                    int p = (targetW - 1) * 3;
                    toBuffer[HEADER_SIZE + srcX + p] = toBuffer[HEADER_SIZE + srcX + p - (1 * 3)];
                    toBuffer[HEADER_SIZE + srcX + p + 1] = toBuffer[HEADER_SIZE + srcX + p + 1 - (1 * 3)];
                    toBuffer[HEADER_SIZE + srcX + p + 2] = toBuffer[HEADER_SIZE + srcX + p + 2 - (1 * 3)];
                }
            }
            return true;
        }

        /// <summary>
        /// Mirrors the image into a new 32bpp ARGB bitmap, copying blue, green and red and setting
        /// alpha to 255. With width 4, source column 0 lands in column 3. Both bitmaps have stride
        /// width*4, so byte_size fits both.
        /// </summary>
        Bitmap HorizontalFlip(Bitmap img)
        {
            int bmp_width = img.Width;
            int bmp_height = img.Height;

            // 画像1の色情報取得
            BitmapData bmpData = img.LockBits(
                new Rectangle(0, 0, bmp_width, bmp_height),
                ImageLockMode.ReadWrite,
                PixelFormat.Format32bppArgb);
            int byte_size = bmpData.Stride * bmpData.Height;
            byte[] pixelValues = new byte[byte_size];
            byte[] newpixelValues = new byte[byte_size];
            System.Runtime.InteropServices.Marshal.Copy(bmpData.Scan0, pixelValues, 0, byte_size);
            img.UnlockBits(bmpData);

            // 画像1を左右反転させて、画像2に入れる
            for (int y = 0; y < bmp_height; y++)
            {
                for (int x = 0; x < bmp_width; x++)
                {
                    // 画像1
                    int num = y * bmpData.Stride + (x * 4);
                    // 画像2
                    int num2 = y * bmpData.Stride + ((bmp_width - 1 - x) * 4);
                    // 画像2に入れる
                    for (int i = 0; i < 3; i++)
                        newpixelValues[num2 + i] = pixelValues[num + i];
                    newpixelValues[num2 + 3] = 255;
                }
            }
            Bitmap newbmp = new Bitmap(bmp_width, bmp_height);
            // 画像2色情報の取得
            BitmapData newbmpData = newbmp.LockBits(
                new Rectangle(0, 0, bmp_width, bmp_height),
                ImageLockMode.WriteOnly,
                PixelFormat.Format32bppArgb);
            System.Runtime.InteropServices.Marshal.Copy(newpixelValues, 0, newbmpData.Scan0, byte_size);
            newbmp.UnlockBits(newbmpData);
            return newbmp;
        }

        // Bitmapのピクセル領域をRGB→BGR予定なら、仮変数＋３で対応


        public static unsafe void RGBtoBGR(Bitmap bmp)
        {
            // Steps 3 bytes at a time over the pixel bytes of each row, skipping stride
            // padding, so channels are swapped only when the pixels are 3 bytes each.
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, bmp.PixelFormat);
            // Stride is negative for bottom-up bitmaps, hence Math.Abs here; Scan0 + y * Stride
            // still reaches row y.
            int num = Math.Min(bmp.Width * 3, Math.Abs(data.Stride));
            for (int y = 0; y < bmp.Height; y++)
            {
                byte* pixel = (byte*)((void*)data.Scan0) + y * data.Stride;
                for (int i = 0; i + 2 < num; i += 3)
                {
                    byte b = pixel[i];
                    pixel[i] = pixel[i + 2];
                    pixel[i + 2] = b;
                }
            }
            bmp.UnlockBits(data);
        }


        public static byte[] ReadFile(string filePath)
        {
            // ファイル開く
            FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            try
            {
                // FileStreamのLengthはファイルサイズを表すプロパティ
                int len = (int)fileStream.Length;

                byte[] bs = new byte[len];

                // The write offset Length - len equals the count read so far. If Read returns 0
                // early, the rest of the array stays zero. The finally block closes the file even
                // when a read throws.
                int rByte = 0;

                // 一度に全部読み込めない場合があるので、全部読み込むまで繰り返す
                while (len > 0 && (rByte = fileStream.Read(bs, (int)fileStream.Length - len, len)) > 0)
                {
                    len -= rByte;
                }
                return bs;
            }
            finally
            {
                fileStream.Close();
            }

        }

    }
}
