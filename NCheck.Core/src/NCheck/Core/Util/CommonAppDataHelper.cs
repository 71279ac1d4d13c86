/*
 * Keeps a CommonAppData object as XML text in CommonAppData.txt, inside the application's folder
 * under the machine-wide application data directory. WriteBarcodeRFIDData reads the current
 * contents through GetCommonAppData, adds one peripheral, serializes the whole object and hands
 * the text to Write, which replaces the file. Errors from reading, parsing or writing propagate to
 * the caller.
 */
using NCheck.Core.Model;
using NCheck.Core.Util;

using System;
using System.IO;

namespace NCheck.Core.Util
{
    public class CommonAppDataHelper
    {
        public static void WriteBarcodeRFIDData(Peripheral p)
        {
            CommonAppData commonAppDataObj = GetCommonAppData();

            // Each call loads from disk first, so the added peripheral joins whatever was saved
            // before rather than replacing it.
            commonAppDataObj.BarcodeAndRFIDPeripherals.Add(p);
            String formattedString = string.Empty;
            
            if (commonAppDataObj is not null)
            {
                StringWriter writer = new StringWriter();
                new System.Xml.Serialization.XmlSerializer(typeof(CommonAppData)).Serialize(writer, commonAppDataObj);
                formattedString = writer.ToString();
            }
            else
            {
                formattedString = string.Empty;
            }
            Write(formattedString);
        }

        private static void Write(string data)
        {
            string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

            dir = System.IO.Path.Combine(dir, URLUtils.ApplicationConfig.APPLICATION_NAME);
            dir = System.IO.Path.Combine(dir, "CommonAppData.txt");

            try
            {
                if (System.IO.File.Exists(dir))
                {
                    // WriteAllText replaces any previous content, so the file holds only the last
                    // serialized object.
                    System.IO.File.WriteAllText(dir, data);
                }
                else
                {
                    System.IO.File.Create(dir).Close();
                    System.IO.File.WriteAllText(dir, data);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static CommonAppData GetCommonAppData()
        {
            string dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);

            dir = System.IO.Path.Combine(dir, URLUtils.ApplicationConfig.APPLICATION_NAME);
            dir = System.IO.Path.Combine(dir, "CommonAppData.txt");

            CommonAppData config = null;
            if (System.IO.File.Exists(dir))
            {
                try
                {
                    string text = System.IO.File.ReadAllText(dir);
                    // A blank or whitespace-only file is treated as empty data and yields a fresh
                    // CommonAppData rather than a parse error.
                    if (!String.IsNullOrWhiteSpace(text))
                    {
                        StringReader reader = new StringReader(text);
                        config = (CommonAppData)new System.Xml.Serialization.XmlSerializer(typeof(CommonAppData)).Deserialize(reader);
                    }
                    else
                    {
                        config = new CommonAppData();
                    }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
            else
            {
                // A missing file is created empty, so later reads take the blank-file path. This
                // expects the application folder to exist already, since File.Create does not
                // create directories.
                System.IO.File.Create(dir).Close();
                config = new CommonAppData();
            }
            return config;
        }
    }
}
