/*
 * Runs a blocking TCP listener for HTTP POSTs pushed by a device and handles one connection at a
 * time on a background thread, turning each into an onPushCaptureData event. Start binds the
 * socket and launches Recieve; Stop clears _isRun and closes the socket, which ends the accept
 * loop. Recieve reads until the JSON braces balance and then dispatches on the request line. POST
 * /Auth bodies become feature, image and card data, with eye bitmaps flipped row-wise in place.
 * POST /requestME raises the event with null, and anything else is passed on as raw text. Requests
 * processed without an exception get a fixed HTTP 200 JSON reply.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using AlraTo.Client.Events;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Security.Cryptography;

using System.Drawing;
using Bitmap = System.Drawing.Bitmap;
using System.Linq;
using System;
using Newtonsoft.Json;
using AlraTo.Client.Packets;

namespace AlraTo.Client
{
    /// <summary>Device Server Push Manager</summary>
    class ServerPushManager
    {
        internal delegate void PushCaptureDataEventHandler(PushCaptureDataEventArgs captureDataEventArgs);
        /// <summary>
        /// Raised on the listener thread, not the caller's. Args are null both for POST /requestME
        /// and for a connection that sent nothing, so handlers must accept null.
        /// </summary>
        internal event PushCaptureDataEventHandler onPushCaptureData;

        /// <summary>
        /// The listening socket. It is null while stopped, and Start refuses to run while it is
        /// set.
        /// </summary>
        private Socket _server;
        private Thread _thread;

        /// <summary>
        /// Loop flag for Recieve. Start and Stop write it from other threads.
        /// </summary>
        private bool _isRun = true;

        /// <summary>Start Server Manger</summary>
        /// <param name="port">Server Port</param>
        /// <return>
        ///     true : success to start Server.
        ///     false : fail to start Server.
        /// </return>
        public bool Start(int port) 
        {
            // Already started: returns false without touching the existing listener.
            if (_server != null)
            {
                return false;
            }

            var address = IPAddress.Any;
            var endpoint = new IPEndPoint(address, port);
            // Listens on IPv4 only, on all local addresses.
            _server = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                _server.Bind(endpoint);
                _server.Listen(20);
            }
            catch
            {
                // If bind or listen fails, for example when the port is already in use, the socket
                // is closed and cleared so a later Start can retry. The exception still reaches
                // the caller.
                _server.Close();
                _server = null;
                throw;
            }

            _isRun = true;
            // A thread still alive from an earlier run is kept. It reads _server on each pass, so
            // it picks up the new socket.
            if (_thread == null || !_thread.IsAlive)
            {
                _thread = new Thread(Recieve);
                _thread.Start();
            }
      
            return true;
        }

        public bool Stop()
        {
            if (_thread != null)
            {
                // Cleared only if a thread was ever started.
                _isRun = false;
            }

            if (_server == null)
            {
                return false;
            }

            // Closing the listener makes a blocked Accept throw. The catch logs it, and the loop
            // then sees _isRun false and exits.
            _server.Close();
            _server = null;
            return true;
        }

        private void Recieve()
        {
            while (_isRun)
            {
                // Stop may have cleared the socket between passes, which ends the thread.
                if (_server == null)
                    return;

                Socket recieveSocket = null;

                try
                {
                    // Blocks until a device connects. Each connection is fully handled and closed
                    // before the next Accept.
                    recieveSocket = _server.Accept();
                    // If a sender stalls, Receive throws after 5000 ms. The request is then logged
                    // and dropped, with no event and no reply.
                    recieveSocket.ReceiveTimeout = 5000;
                    string content = "";
                    byte[] bytes = new byte[1024];
                    bool closed = false;

                    while (true)
                    {
                        int recieveSize = recieveSocket.Receive(bytes);
                        // A return of 0 means the peer closed the connection. What was read so far
                        // is used untrimmed.
                        if (recieveSize <= 0)
                        {
                            closed = true;
                            break;
                        }
                        string recieveContents = Encoding.Default.GetString(bytes, 0, recieveSize);
                        content += recieveContents;
                        // Stops once a '{' appears after the first character, since the request
                        // line comes first, and the '{' and '}' counts match. Example: headers
                        // plus {"macAddr":"…" give 1 against 0 and reading continues; when the
                        // final } arrives it is 1 against 1 and reading stops. A body without
                        // braces is read until the peer closes or the timeout fires.
                        if ((content.IndexOf("{")) > 0 && content.Count(c => c == '{') == content.Count(c => c == '}'))
                            break;
                    }
                    if (!closed)
                    {
                        // Reaching this point without a close means the braces balanced, so a '}'
                        // exists. Anything after the last one, such as a trailing CRLF, is cut
                        // off.
                        int jsonendpos = content.LastIndexOf("}");
                        if (content.Length > jsonendpos + 1)
                        {
                            content = content.Remove(jsonendpos + 1);
                        }
                    }

                    if (!String.IsNullOrEmpty(content))
                    {
                        // The char array splits on every '\r' and every '\n' separately, so each
                        // CRLF leaves an empty entry. Data[0] is the request line, and the JSON
                        // body must be a single line to be parsed whole.
                        var Data = content.Split("\r\n".ToCharArray());
                        // The whole request line must match exactly, including the HTTP version.
                        if (Data[0] == "POST /Auth HTTP/1.1")
                        {
                            foreach (var strItem in Data)
                            {
                                // The body is the first line containing macAddr after its first
                                // character. The break after raising the event means only one
                                // event is raised per request.
                                if (strItem.IndexOf("macAddr") > 0)
                                {
                                    ServerPushData packetData = JsonConvert.DeserializeObject<ServerPushData>(strItem);
                              
                                    PushCaptureDataEventArgs args = new PushCaptureDataEventArgs();
                                    args.MacAddress = packetData.macAddr;
                                    args.OperationMode = packetData.operationMode;
                                    args.IdentifyKind = packetData.identifyKind;

                                    //Feature Data 
                                    args.FeatureData = new PushCaptureFeatureData();
                                    // Convert.FromBase64String throws on null or malformed input,
                                    // so both features and both eye images are required. If one is
                                    // missing, the request is abandoned at the catch with no event
                                    // and no reply.
                                    args.FeatureData.LeftFeature = Convert.FromBase64String(packetData.leftFeature);
                                    args.FeatureData.RightFeature = Convert.FromBase64String(packetData.rightFeature);


                                    //Image Data
                                    args.ImageData = new PushCaptureImgData();
                                    // The face image is optional and is converted only when
                                    // present.
                                    if (!String.IsNullOrEmpty(packetData.capturedFaceImgData))
                                    {
                                        args.ImageData.CapturedFaceImage = CALTANORConverter.GetImage(Convert.FromBase64String(packetData.capturedFaceImgData));
                                    }

                                    args.ImageData.IrisCapturedFaceImgHeight = packetData.capturedFaceImgHeight;
                                    args.ImageData.IrisCapturedFaceImgWidth = packetData.capturedFaceImgWidth;
                                    args.ImageData.IrisCapturedFaceImgSize = packetData.capturedFaceImgSize;

                                    args.ImageData.LeftEye8bitBmpByteArray = Convert.FromBase64String(packetData.leftImgData);
                                    args.ImageData.RightEye8bitBmpByteArray = Convert.FromBase64String(packetData.rightImgData);
                                    // Both eye bitmaps are flipped in place before the event sees
                                    // them.
                                    doVerticalFlip(ref args.ImageData.LeftEye8bitBmpByteArray);
                                    doVerticalFlip(ref args.ImageData.RightEye8bitBmpByteArray);
                                    args.ImageData.LeftImgHeight = packetData.leftImgHeight;
                                    args.ImageData.LeftImgWidth = packetData.leftImgWidth;
                                    args.ImageData.LeftIrisCenterX = packetData.leftIrisCenterX;
                                    args.ImageData.LeftIrisCenterY = packetData.leftIrisCenterY;
                                    args.ImageData.LeftIrisRadius = packetData.leftIrisRadius;
                                    args.ImageData.LeftPupilRadius = packetData.leftPupilRadius;

                                    args.ImageData.RightImgHeight = packetData.rightImgHeight;
                                    args.ImageData.RightImgWidth = packetData.rightImgWidth;
                                    args.ImageData.RightIrisCenterX = packetData.rightIrisCenterX;
                                    args.ImageData.RightIrisCenterY = packetData.rightIrisCenterY;
                                    args.ImageData.RightIrisRadius = packetData.rightIrisRadius;
                                    args.ImageData.RightPupilRadius = packetData.rightPupilRadius;
                                    
                                    //ETC info
                                    args.SerialNo = packetData.serialNo;
                                    args.ServerMatchingKey = packetData.serverMatchKey;

                                    // Card Data Info
                                    args.CardData = new PushCardData();
                                    args.CardData.Card = packetData.card;
                                    args.CardData.Type = packetData.type;


                                    // Handlers run synchronously here. An exception from a handler
                                    // is caught below and skips the reply.
                                    if (onPushCaptureData != null)
                                        onPushCaptureData(args);
     
                                    break;
                                }
                            }
                        }
                        else if (Data[0] == "POST /requestME HTTP/1.1")
                        {
                            if (onPushCaptureData != null)
                                onPushCaptureData(null);
                        }
                        else
                        {
                            // Any other request line is handed over untouched in Remarks.
                            PushCaptureDataEventArgs args = new PushCaptureDataEventArgs();
                            args.Remarks = content;
                            if (onPushCaptureData != null)
                                onPushCaptureData(args);
                        }

                        // The reply goes out only after the event handlers have returned.
                        SendResponse(recieveSocket);
                    }
                    else
                    {
                        // Nothing was received: the event fires with null and no reply is sent.
                        if (onPushCaptureData != null)
                            onPushCaptureData(null);
                    }


                }
                catch (Exception e)
                {
                    // Every failure is only written to the console, and the loop moves on to the
                    // next Accept.
                    System.Console.WriteLine(e.Message);
                }
                finally
                {
                    // Runs on every path. In the reply path SendResponse has already closed the
                    // socket.
                    if (recieveSocket != null)
                        recieveSocket.Close();
                }
            }
        }

        private void SendResponse(Socket client)
        {
            // Fixed body. Its keys match ResResult's properties, and it is sent whatever the
            // request contained.
            string response = "{\"resultCode\":200, \"resultMsg\":\"OK\"}";
            byte[] responseControlEntitys = CALTANORConverter.GetBytes(response);
            if (client != null)
            {
                client.Send(CALTANORConverter.GetBytes("HTTP/1.1 200 OK \r\n"));
                client.Send(CALTANORConverter.GetBytes("Content-Type: text/html;charset=utf-8\r\n"));
                // The length is taken from the converted body bytes, so it counts bytes, not
                // characters.
                client.Send(CALTANORConverter.GetBytes("Content-Length: " + responseControlEntitys.Length + "\r\n"));
                client.Send(CALTANORConverter.GetBytes("\r\n"));
                client.Send(responseControlEntitys);
                client.Send(CALTANORConverter.GetBytes("\r\n"));
                client.Close();
            }
        }

        public byte[] AES256Decrypt(byte[] Input)
        {
            RijndaelManaged aes256 = new RijndaelManaged();
            aes256.KeySize = 256;
            aes256.BlockSize = 128;
            aes256.Mode = CipherMode.CBC;
            aes256.Padding = PaddingMode.PKCS7;

            aes256.Key = Encoding.UTF8.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
            aes256.IV = CALTANORConverter.GetBytes("IV_PLACEHOLDER__");

            var decrypt = aes256.CreateDecryptor();
            byte[] Results = null;
            
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, decrypt, CryptoStreamMode.Write))
                {
                    var toEncrypt = Input;
                    cs.Write(toEncrypt, 0, toEncrypt.Length);
                }
                Results = ms.ToArray();
            }

            return Results;
        }

        /// <summary>
        /// Mirrors a BMP top to bottom inside the same array. It reads the little-endian header
        /// fields for pixel data offset, width, height and bits per pixel. If any check fails, the
        /// array is returned untouched.
        /// </summary>
        private void doVerticalFlip(ref byte[] tmp)
        {
            // Thirty bytes are needed so that the header reads at offsets 10 through 29 stay in
            // range.
            if (tmp == null || tmp.Length < 30) return;

            int dataOffset = 0;
            // Offset of the pixel array, bytes 10 to 13.
            dataOffset = tmp[10] + tmp[11] * 256 + tmp[12] * 256 * 256 + tmp[13] * 256 * 256 * 256;

            int dataWidth = 0;
            // Width from bytes 18 to 21. Height follows from bytes 22 to 25.
            dataWidth = tmp[18] + tmp[19] * 256 + tmp[20] * 256 * 256 + tmp[21] * 256 * 256 * 256;

            int dataHeight = 0;
            dataHeight = tmp[22] + tmp[23] * 256 + tmp[24] * 256 * 256 + tmp[25] * 256 * 256 * 256;

            ushort dataBitperPix = 0;
            dataBitperPix = (ushort)(tmp[28] + tmp[29] * 256);

            // Used only in the check below: formats under 8 bits per pixel give 0 and are left
            // alone.
            int pixSize = dataBitperPix / 8;

            // A negative or zero height, as in top-down BMPs, is also skipped.
            if (dataOffset < 0 || dataWidth <= 0 || dataHeight <= 0 || pixSize <= 0)
                return;

            // Each BMP row is padded to a multiple of 4 bytes.
            long rowBytes = ((long)dataWidth * dataBitperPix + 31) / 32 * 4;
            // Example: width 641 at 8 bpp gives (5128 + 31) / 32 * 4 = 644 bytes per row. Offset
            // plus 644 times height must fit inside the array, or nothing is changed.
            if ((long)dataOffset + rowBytes * dataHeight > tmp.Length)
                return;

            // Swaps row i with row height - 1 - i. For a height of 5, rows 0↔4 and 1↔3 swap and
            // row 2 stays put.
            for (int i = 0; i < dataHeight / 2; i++)
            {
                for (int j = 0; j < rowBytes; j++)
                {
                    byte temp = tmp[dataOffset + j + (dataHeight - i - 1) * rowBytes];
                    tmp[dataOffset + j + (dataHeight - i - 1) * rowBytes] = tmp[dataOffset + j + i * rowBytes];
                    tmp[dataOffset + j + i * rowBytes] = temp;
                }
            }
        }

        private Bitmap HorizontalFlip(Bitmap img)
        {
            int width = img.Width;
            int height = img.Height;

            System.Drawing.Imaging.BitmapData srcInfo = img.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            int bufSize = srcInfo.Stride * srcInfo.Height;
            byte[] srcBuf = new byte[bufSize];
            byte[] dstBuf = new byte[bufSize];
            System.Runtime.InteropServices.Marshal.Copy(srcInfo.Scan0, srcBuf, 0, bufSize);

            img.UnlockBits(srcInfo);

            int srcIdx;
            int dstIdx = 0;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    srcIdx = i * srcInfo.Stride + j * 4;
                    dstIdx = i * srcInfo.Stride + (width - 1 - j) * 4;
                    for (int k = 0; k < 3; k++)
                    {
                        dstBuf[dstIdx + k] = srcBuf[srcIdx + k];
                    }
                    dstBuf[dstIdx + 3] = 255;
                }
            }

            Bitmap dstImg = new Bitmap(width, height);
            System.Drawing.Imaging.BitmapData resultInfo = dstImg.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            System.Runtime.InteropServices.Marshal.Copy(dstBuf, 0, resultInfo.Scan0, bufSize);
            dstImg.UnlockBits(resultInfo);

            return dstImg;
        }
    }
}
