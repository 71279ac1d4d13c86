using System;
using System.Collections.Generic;
using System.IO;

namespace AlraTo.Client
{
    /// <summary>
    /// Reads and writes "key=value" lines under "[section]" headers of an INI file kept beside
    /// the program.
    /// </summary>
    internal class IniFileManager
    {
        public string Path { get; private set; }

        public IniFileManager(string fileName)
        {
            Path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName.TrimStart('\\', '/'));
        }

        public string ReadString(string section, string key)
        {
            if (!File.Exists(Path))
                return "";

            bool inSection = false;
            foreach (string line in File.ReadAllLines(Path))
            {
                string text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    inSection = string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }

                int separator = text.IndexOf('=');
                if (inSection && separator > 0 && string.Equals(text.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return text.Substring(separator + 1).Trim();
            }
            return "";
        }

        public int ReadInt(string section, string key)
        {
            int value;
            return int.TryParse(ReadString(section, key), out value) ? value : 0;
        }

        public void WriteString(string section, string key, string value)
        {
            List<string> lines = File.Exists(Path) ? new List<string>(File.ReadAllLines(Path)) : new List<string>();

            int sectionLine = -1;
            int insertAt = -1;
            for (int index = 0; index < lines.Count; index++)
            {
                string text = lines[index].Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    if (sectionLine >= 0)
                        break;
                    if (string.Equals(text.Substring(1, text.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                    {
                        sectionLine = index;
                        insertAt = index + 1;
                    }
                    continue;
                }

                if (sectionLine < 0)
                    continue;

                int separator = text.IndexOf('=');
                if (separator > 0 && string.Equals(text.Substring(0, separator).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    lines[index] = key + "=" + value;
                    File.WriteAllLines(Path, lines);
                    return;
                }
                if (text.Length > 0)
                    insertAt = index + 1;
            }

            if (sectionLine < 0)
            {
                lines.Add("[" + section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, key + "=" + value);
            File.WriteAllLines(Path, lines);
        }
    }
}
