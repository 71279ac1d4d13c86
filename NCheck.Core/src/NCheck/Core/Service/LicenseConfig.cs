/*
 * Stores license settings as XML in a "License" folder for the given application name, under the
 * machine-wide common application data directory. ReadConfig turns that file back into an
 * instance, or returns a new one with defaults when the file is missing or cannot be deserialized.
 * SaveConfig creates the folder and writes the current instance to the file. IsUpdated compares
 * the file's last write time with a given time, so a caller can decide whether to read it again.
 * Failures while saving, and deserialization failures while reading, are logged instead of thrown.
 */
using NCheck.Core.LoggerUtil;
using NCheck.Core.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace NCheck.Core.Service
{
  [Serializable]
  public class LicenseParameter
  {
    public string Name { get; set; }
    public object Value { get; set; }
  }

  [Serializable]
  public class LicenseConfig
  {
    private static readonly string configFileName = "config.xml";
    private static readonly ILogger logger = LoggerManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public LicenseConfig()
    {
      // XmlSerializer also runs this constructor before it fills in properties, so a file without
      // a Port element still gives 5000.
      this.Port = 5000;
    }

    public LicenseActivatioMode LicenseMode { get; set; }
    public bool CloudLicense { get; set; }
    public string ProxyServer { get; set; }
    public string Server { get; set; }
    public int Port { get; set; }
    /// <summary>
    /// XmlSerializer leaves ProxyPort out of the XML when it is 0.
    /// </summary>
    [DefaultValue(0)]
    public int ProxyPort { get; set; }
    public List<LicenseParameter> Parameters { get; set; }

    public void SetParameter(string paramName, object value)
    {
      if (Parameters == null)
        Parameters = new List<LicenseParameter>();

      // Names are compared case-sensitively, so "Key" and "key" become two separate entries; a
      // matching name replaces only the value.
      var item = Parameters.FirstOrDefault(x => x.Name.Equals(paramName));
      if (item != null)
      {
        item.Value = value;
        return;
      }

      Parameters.Add(new LicenseParameter()
      {
        Name = paramName,
        Value = value,
      });
    }

    public void SaveConfig(string appName)
    {
      var serializer = new XmlSerializer(typeof(LicenseConfig));
 
      try
      {
        Directory.CreateDirectory(GetConfigFilePath(appName));

        // Opening the StreamWriter replaces any file that is already there.
        using (var writer = new StreamWriter(Path.Combine(GetConfigFilePath(appName), configFileName)))
        {
          try
          {
            serializer.Serialize(writer, this);
          }
          catch (Exception exc)
          {
            logger.Error(exc.Message, exc);
          }
          finally
          {
            writer.Close();
          }
        }
      }
      catch (Exception exc)
      {
        logger.Error(exc.Message, exc);
      }
    }

    public static LicenseConfig ReadConfig(string appName)
    {
      LicenseConfig config = null;
      var serializer = new XmlSerializer(typeof(LicenseConfig));
      var filePath = Path.Combine(GetConfigFilePath(appName), configFileName);
      // A missing file skips deserialization and falls through to the default instance below.
      if (File.Exists(filePath))
      {
        using (var reader = new StreamReader(filePath))
        {
          try
          {
            config = (LicenseConfig)serializer.Deserialize(reader);
          }
          catch (Exception exc)
          {
            logger.Error(exc.Message, exc);
          }
          finally
          {
            reader.Close();
          }
        }
      }
      // Callers therefore never receive null, even when the XML is malformed.
      if (config == null)
        config = new LicenseConfig();

      return config;
    }

    public static bool IsUpdated(string appName, DateTime after)
    {
      try
      {
        var filePath = Path.Combine(GetConfigFilePath(appName), configFileName);
        // Returns false when the file does not exist yet or when any error occurs.
        if (File.Exists(filePath))
          return (File.GetLastWriteTime(filePath) > after);
      }
      catch (Exception exc)
      {
        logger.Error(exc);
      }
      return false;
    }

    private static string GetConfigFilePath(string appName)
    {
      // CommonApplicationData is shared by all users, so every account on the machine reads the
      // same file.
      return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), appName, "License");
    }
  }
}
