using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace ARC
{
    public static class Common
    {
        static readonly string SETTINGS_FILE = Path.Combine(Constants.DEFAULT_FOLDER, "settings.txt");
        static readonly object _settingsLock = new object();

        /// <summary>
        /// Settings are one "key=value" line each in one small file under DEFAULT_FOLDER.
        /// </summary>
        static Dictionary<string, string> readSettings()
        {
            var settings = new Dictionary<string, string>();

            if (File.Exists(SETTINGS_FILE))
                foreach (var line in File.ReadAllLines(SETTINGS_FILE))
                {
                    var parts = SplitOnlyOnce(line, '=');

                    if (parts.Length == 2)
                        settings[parts[0]] = parts[1];
                }

            return settings;
        }

        public static string GetRegistryEntry(Constants.RegistryKeys key, string defaultValue)
        {
            lock (_settingsLock)
                return readSettings().TryGetValue(key.ToString(), out var value) ? value : defaultValue;
        }

        public static bool GetRegistryEntry(Constants.RegistryKeys key, bool defaultValue)
        {
            return bool.TryParse(GetRegistryEntry(key, defaultValue.ToString()), out var value) ? value : defaultValue;
        }

        public static void SetRegistryEntry(Constants.RegistryKeys key, string value)
        {
            lock (_settingsLock)
            {
                var settings = readSettings();
                settings[key.ToString()] = value.Replace("\r", string.Empty).Replace("\n", string.Empty);

                Directory.CreateDirectory(Constants.DEFAULT_FOLDER);
                File.WriteAllLines(SETTINGS_FILE, settings.Select(s => s.Key + "=" + s.Value));
            }
        }

        public static void SetRegistryEntry(Constants.RegistryKeys key, bool value)
        {
            SetRegistryEntry(key, value.ToString());
        }

        public static string CombinePath(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public static string CombinePath(string path1, int path2)
        {
            return Path.Combine(path1, path2.ToString());
        }

        /// <summary>
        /// Removes every character that may not stand in a file name.
        /// </summary>
        public static string Sanitize(string name)
        {
            var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', ':', '*', '?', '"', '<', '>', '|' }).ToArray();

            return new string(name.Where(c => !invalid.Contains(c)).ToArray());
        }

        /// <summary>
        /// True when the value's text converts to a decimal, as Convert.ToDecimal does.
        /// </summary>
        public static bool IsNumeric(object o)
        {
            return o != null && decimal.TryParse(o.ToString(), NumberStyles.Number, CultureInfo.CurrentCulture, out _);
        }

        public static byte[] GetBytes(string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }

        /// <summary>
        /// Reads a byte written in hex, with or without the 0x prefix (e.g. "0x20" or "20").
        /// </summary>
        public static byte GetValueFromHexString(string hex)
        {
            hex = hex.Trim();

            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                hex = hex.Substring(2);

            return byte.Parse(hex, NumberStyles.HexNumber);
        }

        public static string LowerCaseFirstLetter(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            return char.ToLowerInvariant(s[0]) + s.Substring(1);
        }

        public static string[] ObjectArrayToStringArray(object[] items)
        {
            return items.Select(i => i.ToString()).ToArray();
        }

        public static void OpenWebBrowserTo(string url)
        {
            Device.OpenUri(new Uri(url));
        }

        /// <summary>
        /// Splits at the first occurrence of c only. Without c, the whole text is the one element.
        /// </summary>
        public static string[] SplitOnlyOnce(string s, char c)
        {
            return s.Split(new[] { c }, 2);
        }

        /// <summary>
        /// Removes the text from the last c to the end. Text without c passes through unchanged.
        /// Inclusive removes c too.
        /// </summary>
        public static string StrRemoveToEnd(string s, char c, bool inclusive = true)
        {
            int pos = s.LastIndexOf(c);

            if (pos < 0)
                return s;

            return s.Substring(0, inclusive ? pos : pos + 1);
        }

        /// <summary>
        /// Removes the text from the start to the first c. Text without c passes through
        /// unchanged. Inclusive removes c too.
        /// </summary>
        public static string StrRemoveToStart(string s, char c, bool inclusive = true)
        {
            int pos = s.IndexOf(c);

            if (pos < 0)
                return s;

            return s.Substring(inclusive ? pos + 1 : pos);
        }

        /// <summary>
        /// True when s starts with the whole word (any case): the character after it, if any, is
        /// not a letter, digit or underscore.
        /// </summary>
        public static bool StrStartsWithWord(string s, string word)
        {
            if (!s.StartsWith(word, StringComparison.OrdinalIgnoreCase))
                return false;

            return s.Length == word.Length || !(char.IsLetterOrDigit(s[word.Length]) || s[word.Length] == '_');
        }
    }
}
