/*
 * Saves camera images to disk for later inspection and reads numeric tuning values from a config
 * file. The constructor enables logging only when a command-line argument starting with "icao"
 * selects a directory. Callers hand images to EnqueImage, which keeps a bounded backlog.
 * SaveImageQueue then writes the whole backlog as numbered JPEG files and empties the queue.
 * GetParams is independent of the image path and rereads icao.conf on each call.
 */
using Neurotec.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace NdmCameraModule.Service.Camera
{
    public class ICAOLogger
    {
        #region Private Fields

        private static readonly NCheck.Core.LoggerUtil.ILogger Log = NCheck.Core.LoggerUtil.LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null unless the constructor resolved a directory; every method checks it to decide
        /// whether logging is on.
        /// </summary>
        private string imageLogingDir;

        #endregion

        #region Private Fields

        private string _application;

        #endregion

        #region Private Fields

        /// <summary>
        /// Holds images until SaveImageQueue flushes them; this class disposes every buffer it
        /// removes.
        /// </summary>
        private Queue<NBuffer> _imageQueue = new Queue<NBuffer>();

        #endregion

        #region Public Constructors

        public ICAOLogger(string app)
        {
            _application = app;
            // Only the first matching argument is used. An argument such as "icaox" matches but
            // fits neither branch below, so logging stays off.
            string[] logArg = Array.FindAll(Environment.GetCommandLineArgs(), x => x.StartsWith("icao"));
            if (logArg != null && logArg.Count() > 0)
            {
                try
                {
                    string comnApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                    if (logArg[0].Equals("icao"))
                    {
                        // A bare "icao" selects the IcaoImageLog folder under
                        // CommonApplicationData and the application name, creating it if needed.
                        string wellenixDataPath = Path.Combine(comnApplicationData, _application, "IcaoImageLog");
                        Directory.CreateDirectory(wellenixDataPath);
                        imageLogingDir = wellenixDataPath;
                    }

                    if (logArg[0].StartsWith("icao="))
                    {
                        string[] tokens = logArg[0].Split('=');

                        // A path that itself contains '=' splits into more than two tokens and is
                        // silently ignored.
                        if (tokens.Length == 2)
                        {
                            string val = tokens[1];

                            if (!string.IsNullOrWhiteSpace(val))
                            {
                                try
                                {
                                    // Creation errors are swallowed; the Exists check below
                                    // decides and logs the outcome.
                                    Directory.CreateDirectory(val);
                                }
                                catch (Exception) { }

                                if (Directory.Exists(val))
                                {
                                    imageLogingDir = val;
                                }
                                else
                                {
                                    Log.Error("Image logging path doesn't exist (" + val + ").");
                                }
                            }
                            else
                            {
                                Log.Error("Image logging path is empty.");
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Setting  up image logging failed.", e);
                }
            }
        }

        #endregion

        public bool CanLog
        {
            get
            {
                return !string.IsNullOrWhiteSpace(imageLogingDir);
            }
        }

        #region Public Methods

        /// <summary>
        /// Takes ownership of the buffer. It is disposed at once when logging is off, otherwise
        /// later by the queue.
        /// </summary>
        public void EnqueImage(NBuffer image)
        {
            if (!string.IsNullOrWhiteSpace(imageLogingDir))
            {
                // The check runs before adding, so the queue peaks at 201: at 201 the oldest is
                // dropped to 200, then the new image brings it back to 201.
                if (_imageQueue.Count > 200) _imageQueue.Dequeue().Dispose();
                _imageQueue.Enqueue(image);
            }
            else
            {
                image.Dispose();
            }
        }

        public void SaveImageQueue(string hwId)
        {
            if (string.IsNullOrWhiteSpace(imageLogingDir))
                return;

            if (_imageQueue.Count > 0)
            {
                int c = 0;
                // One timestamp and device hash are shared by the whole batch, so the three-digit
                // counter alone keeps names distinct, e.g. "<timestamp>_<16 hex>_001.jpg",
                // "_002.jpg".
                string timestamp = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_FFF");
                string device = CreateHash(hwId);

                try
                {
                    while (_imageQueue.Count > 0)
                    {
                        string imgPath = String.Format("{0}_{1}_{2:D3}.jpg", timestamp, device, ++c);
                        // The counter advances before the null check, so a null entry leaves a gap
                        // in the numbering.
                        var img = _imageQueue.Dequeue();
                        if (img != null)
                        {
                            try
                            {
                                NFile.WriteAllBytes(Path.Combine(imageLogingDir, imgPath), img);
                            }
                            catch (Exception e)
                            {
                                // A failed write is logged and the loop moves on; the buffer is
                                // still disposed below.
                                Log.Error("Logging Images failed. ", e);
                            }

                            img.Dispose();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Logging Images failed. ", ex);
                }
                finally
                {
                    // Empties the queue even when the loop stops early on an exception.
                    _imageQueue.Clear();
                }
            }
        }

        /// <summary>
        /// Returns the first 8 of MD5's 16 bytes as 16 uppercase hex characters. A null input
        /// throws from GetBytes.
        /// </summary>
        public static string CreateHash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < 8; i++)
                {
                    sb.Append(hash[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }

        public List<KeyValuePair<string, object>> GetParams()
        {
            List<KeyValuePair<string, object>> res = new List<KeyValuePair<string, object>>();

            try
            {
                // The file is read from disk on every call, so edits apply without a restart.
                var icaoPropFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), _application, "icao.conf");
                var paramString = File.ReadAllLines(icaoPropFile);

                foreach (var s in paramString)
                {
                    var str = s.Trim();
                    // A null separator splits on any whitespace. For "key 0.5" this yields ("key",
                    // 0.5f); tokens after the second are ignored.
                    string[] tokens = str.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);

                    if (tokens.Length > 1)
                    {
                        try
                        {
                            res.Add(new KeyValuePair<string, object>(tokens[0], float.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture)));
                        }
                        catch (Exception e)
                        {
                            Log.Error("Icao parameter file error:", e);
                        }

                        continue;

                    }
                    // Blank lines and lines holding only a key reach this point, since they have
                    // fewer than two tokens.
                    Log.Error("Icao parameter file error:Value is missing");
                }
            }
            catch (Exception e)
            {
                // A missing or unreadable file is only logged, and the caller receives an empty
                // list.
                Log.Error("Icao parameter file error:", e);
            }

            return res;
        }

        #endregion

    }
}
