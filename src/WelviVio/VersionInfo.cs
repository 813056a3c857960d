/*
 * Reads build settings from version.ini in streaming assets and exposes them as typed static
 * properties. Initialize must first run to completion as a coroutine; until then every lookup
 * finds an empty table, so strings come back empty and numbers 0.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace WelviVio
{
    public class VersionInfo
    {
        public static int PackageVersion
        {
            get
            {
                return GetInt("AndroidVersionCode");
            }
        }

        public static int ResourceVersion
        {
            get
            {
                return GetInt("ResourceVersion");
            }
        }

        public static string BundleVersion
        {
            get
            {
                return GetString("BundleVersion");
            }
        }

        public static string BuildMode
        {
            get
            {
                return GetString("BuildMode");
            }
        }

        public static int SodaBuildNumber
        {
            get
            {
                return GetInt("SodaBuildNumber");
            }
        }

        public static bool IsPreview
        {
            get
            {
                // Case-sensitive: only the exact value true counts.
                return GetString("IsPreview") == "true";
            }
        }

        private static Dictionary<string, string> _config = new Dictionary<string, string>();
        private static bool _initialized = false;
        /// <summary>
        /// Matches key = value lines with surrounding spaces trimmed; the lazy key stops at the
        /// first '=', so "a = b = c" gives key "a" and value "b = c", and a trailing \r is dropped
        /// before $.
        /// </summary>
        private const string PATTERN = @"\s*(.+?)\s*=\s*(.+?)\s*$";

        private static readonly string PATH =
            Application.streamingAssetsPath + "/version.ini";

        public static IEnumerator Initialize()
        {
            if (_initialized)
            {
                yield break;
            }
            String path = PATH;
            // WWW is used so the read also works where streaming assets sit inside a compressed
            // package, as on Android.
            WWW reader = new WWW(path);
            yield return reader;
            _config.Clear();
            Regex regex = new Regex(PATTERN, RegexOptions.Multiline);
            MatchCollection collection = regex.Matches(reader.text);
            for (int i = 0; i < collection.Count; i++)
            {
                // A key seen twice keeps its last value.
                _config[collection[i].Groups[1].Value] = collection[i].Groups[2].Value;
            }
            reader.Dispose();

            // Set only after parsing, so a second call made while the first is still waiting loads
            // the file again.
            _initialized = true;
        }

        public static void Set(String key, String value)
        {
        }

        private static String GetString(String key)
        {
            if (!_initialized)
            {
                EditInitialize();
            }
            return _config.ContainsKey(key) ? _config[key] : String.Empty;
        }

        private static int GetInt(String key)
        {
            if (!_initialized)
            {
                EditInitialize();
            }
            int result;
            // A missing key and a non-numeric value both give 0, the same as a stored 0.
            return int.TryParse(GetString(key), out result) ? result : 0;
        }

        private static void EditInitialize()
        {
        }
    }
}
