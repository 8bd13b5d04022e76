using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Utility
{
    /// <summary>
    /// Reads and writes one INI file ([section] lines, then key=value lines).
    /// </summary>
    public class IniUtility
    {
        private readonly string path;

        /// <summary>
        /// Initializes a new instance of the <see cref="IniUtility"/> class.
        /// </summary>
        /// <param name="path">The INI file's path.</param>
        public IniUtility(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Gets a value.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <returns>The value, or "" when the file, the section or the key is missing.</returns>
        public string GetIniValue(string section, string key)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);

            if (index < 0)
            {
                return "";
            }

            string line = lines[index];
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Sets a value, creating the file, the section or the key as needed and keeping the rest of the file.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void SetIniValue(string section, string key, string value)
        {
            List<string> lines = ReadLines();
            int index = FindKey(lines, section, key);

            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else
            {
                int sectionIndex = lines.FindIndex(line => IsSection(line, section));

                if (sectionIndex < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(key + "=" + value);
                }
                else
                {
                    int end = sectionIndex + 1;

                    while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                    {
                        end++;
                    }

                    lines.Insert(end, key + "=" + value);
                }
            }

            File.WriteAllLines(path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
        }

        private static bool IsSection(string line, string section)
        {
            return string.Equals(line.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase);
        }

        private static int FindKey(List<string> lines, string section, string key)
        {
            bool inSection = false;

            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();

                if (line.StartsWith("["))
                {
                    inSection = IsSection(line, section);
                }
                else if (inSection && line.Contains("=")
                    && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
