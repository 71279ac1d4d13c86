/*
 * Persists the scanner IP as an XML file under the common application data folder using
 * XmlSerializer. ReadConfig returns the stored settings, or a new instance with the default
 * address when the file is missing or cannot be deserialized. SaveConfig creates the folder if
 * needed and overwrites the file with the current object.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Xml.Serialization;

namespace EF45ML
{
    [Serializable()]
    public class EF45MLConfig
    {
        /// <summary>
        /// File name only; it is combined with GetConfigFolder() for every read and write.
        /// </summary>
        static string ConfigFile = "EF45MLconfig.xml";

        public string EF45ML_IP { get; set; } = "192.168.1.100";

        public void SaveConfig()
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(EF45MLConfig));
            try
            {
                // CreateDirectory does nothing when the folder already exists, so both first and
                // later saves work.
                Directory.CreateDirectory(GetConfigFolder());
                using (StreamWriter streamWriter = new StreamWriter(Path.Combine(GetConfigFolder(), ConfigFile)))
                {
                    try
                    {
                        xmlSerializer.Serialize(streamWriter, this);
                    }
                    catch (Exception ex)
                    {
                        throw;
                    }
                    finally
                    {
                        streamWriter.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private static string GetConfigFolder()
        {
            // CommonApplicationData is machine-wide, so all users of the machine share one file.
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "//Ef45ML";
        }

        public static EF45MLConfig ReadConfig()
        {
            EF45MLConfig config = null;
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(EF45MLConfig));
            if (File.Exists(Path.Combine(GetConfigFolder(), ConfigFile)))
            {
                using (StreamReader streamReader = new StreamReader(Path.Combine(GetConfigFolder(), ConfigFile)))
                {
                    try
                    {
                        // Any deserialization error is swallowed and leaves config null, so a
                        // corrupt file falls back to defaults below instead of failing.
                        config = (EF45MLConfig)xmlSerializer.Deserialize(streamReader);
                    }
                    catch (Exception ex)
                    {

                    }
                    finally
                    {
                        streamReader.Close();
                    }
                }
            }
            
            // Covers both a missing file and a failed read, so callers always receive a non-null
            // object.
            if (config == null)
            {
                config = new EF45MLConfig();
            }

            return config;
        }
    }
}
