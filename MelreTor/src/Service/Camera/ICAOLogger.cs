/*
 * Holds camera image buffers in memory and, when a command-line argument enables it, writes them
 * as numbered JPEG files to a logging folder; it also reads numeric parameters from a
 * configuration file. The constructor picks the folder once, and EnqueImage and SaveImageQueue
 * both do nothing useful unless it was set. EnqueImage keeps a bounded queue of buffers, and
 * SaveImageQueue flushes the whole queue to disk. GetParams works on its own and reads name/value
 * pairs from icao.conf under the application's common data folder.
 */
using Neurotec.IO;
using System;
using System.Collections.Generic;
using System.IO;
using NCheck.Core.LoggerUtil;
using System.Reflection;
using System.Text;
using System.Globalization;

using System.Security.Cryptography;
using System.Linq;

namespace MelreTor.Service.Camera
{
    public class ICAOLogger
    {
        /// <summary>
        /// Owns the queued buffers: each one is disposed when it is dropped for space or after
        /// SaveImageQueue writes it.
        /// </summary>
        private Queue<NBuffer> _imageQueue = new Queue<NBuffer>();
        /// <summary>
        /// A null or blank value means logging is off; only the constructor sets it.
        /// </summary>
        private String imageLogingDir;

        private static readonly ILogger Log = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private String _application;
        public ICAOLogger(string app)
        {
            _application = app;
            // Only the first argument starting with "icao" is used: a bare "icao" selects the
            // default folder, and "icao=<path>" selects a custom one.
            String[] logingArg = Array.FindAll(Environment.GetCommandLineArgs(), x => x.StartsWith("icao"));
            if (logingArg != null && logingArg.Count() > 0)
            {
                try
                {
                    if (logingArg[0].Equals("icao"))
                    {
                        String basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        basePath = Path.Combine(basePath, _application, "IcaoImageLog");
                        Directory.CreateDirectory(basePath);
                        imageLogingDir = basePath;
                    }
                    else
                    if (logingArg[0].StartsWith("icao="))
                    {
                        // A path that itself contains '=' splits into more than two parts, which
                        // leaves logging off with no error entry.
                        string[] split = logingArg[0].Split('=');
                        if (split.Length == 2)
                        {
                            String path = split[1];
                            if (!String.IsNullOrWhiteSpace(path))
                            {
                                try
                                {
                                    // A failure to create the folder is ignored here; the Exists
                                    // check below decides whether the path is used and logs it if
                                    // not.
                                    Directory.CreateDirectory(path);
                                }
                                catch (Exception ex)
                                {

                                }
                                if (Directory.Exists(path))
                                {
                                    imageLogingDir = path;
                                }
                                else
                                    Log.Error("Image logging path doesn't exist (" + path + ").");
                            }
                            else
                                Log.Error("Image logging path is empty.");
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Setting  up image logging failed.", e);
                }
            }
        }



        public bool CanLog
        {
            get
            {
                // This is the same test EnqueImage and SaveImageQueue use to decide whether to
                // keep or write images.
                return !String.IsNullOrWhiteSpace(imageLogingDir);
            }
        }

        public void EnqueImage(NBuffer image)
        {
            // When logging is off the buffer is disposed at once, so callers give up the buffer in
            // both branches.
            if (!String.IsNullOrWhiteSpace(imageLogingDir))
            {
                // The check runs before the enqueue, so the queue tops out at 201: at 201 items
                // the oldest is disposed and the new one brings it back to 201.
                if (_imageQueue.Count > 200)
                    _imageQueue.Dequeue().Dispose();
                _imageQueue.Enqueue(image);
            }
            else
                image.Dispose();
        }

        public void SaveImageQueue(String hwId)
        {
            if (String.IsNullOrWhiteSpace(imageLogingDir))
                return;
            if (_imageQueue.Count > 0)
            {
                int i = 0;
                // All files in one flush share this timestamp; FFF drops trailing zeros of the
                // fractional seconds.
                String datetime = DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_FFF");
                // A null hwId throws here, outside the try block.
                String id = CreateHash(hwId);
                try
                {
                    while (_imageQueue.Count > 0)
                    {
                        // D3 pads the sequence number, so the third image ends in "_003"; a
                        // sequence above 999 gets four digits.
                        string fileName = string.Format("{0}_{1}_{2:D3}.jpg", datetime, id, ++i);
                        var item = _imageQueue.Dequeue();
                        if (item != null)
                        {
                            try
                            {
                                // A failed write is logged and the loop moves on, and the buffer
                                // is still disposed below.
                                NFile.WriteAllBytes(Path.Combine(imageLogingDir, fileName), item);
                            }
                            catch (Exception e)
                            {
                                Log.Error("Logging Images failed. ",e);
                            }

                            item.Dispose();
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Logging Images failed. ",e);
                }
                finally
                {
                    // Empties the queue even when the loop was left through the outer catch.
                    _imageQueue.Clear();
                }
            }
        }
        /// <summary>
        /// Hashes the ASCII bytes of the input with MD5 and keeps only the first 8 of the 16 bytes,
        /// which gives 16 uppercase hex characters.
        /// </summary>
        public static string CreateHash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hash = md5.ComputeHash(inputBytes);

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
            var ret = new List<KeyValuePair<string, object>>();
            try
            {
                var basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

                string[] lines = File.ReadAllLines(Path.Combine(basePath, _application, "icao.conf"));
                foreach (var line in lines)
                {
                    line.Trim();
                    // A null separator splits on any whitespace, and RemoveEmptyEntries drops the
                    // empty pieces, so "  gain   0.5" gives ["gain", "0.5"]; tokens after the
                    // second are ignored, and a blank line counts as a missing value.
                    string[] elements = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                    if (elements.Length > 1)
                    {
                        try
                        {
                            // Every value is parsed as a float with the invariant culture, so a
                            // decimal point always means '.'; a bad number skips only that line.
                            ret.Add(new KeyValuePair<string, object>(elements[0], float.Parse(elements[1], CultureInfo.InvariantCulture)));
                        }
                        catch (Exception e)
                        {
                            Log.Error("Icao parameter file error:", e);
                        }
                    }
                    else
                        Log.Error("Icao parameter file error:" + "Value is missing");
                }
            }
            catch (Exception e)
            {
                // A missing or unreadable file is logged, and the entries gathered so far are
                // returned, possibly none.
                Log.Error("Icao parameter file error:", e);
            }


            return ret;
        }
    }
}
