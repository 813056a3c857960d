/*
 * Turns HTML or hex color strings into Unity colors. TryParseHtmlString wraps Unity's parser with
 * a static dictionary cache that every caller shares. ParseHexString decodes RRGGBB or RRGGBBAA
 * hex by itself and returns opaque white for null or empty input.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BaaBaaPlane
{
    public class ColorUtil
    {
        private static Dictionary<string, Color> _colorDic = new Dictionary<string, Color>();
        /// <summary>
        /// Only a successful parse is cached, so a cached string returns true. A null string throws
        /// on the dictionary lookup.
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color, bool cache = true)
        {
            // A cached hit returns true whatever the cache argument is; that argument only decides
            // whether a new successful parse is stored.
            if (!_colorDic.TryGetValue(htmlString, out color))
            {
                bool result = ColorUtility.TryParseHtmlString(htmlString, out color);
                if (cache && result)
                {
                    _colorDic.Add(htmlString, color);
                }
                return result;
            }
            else
            {
                return true;
            }
        }

        public static Color ParseHexString(string s)
        {
            Color32 color = new Color32(255, 255, 255, 255);
            if (!string.IsNullOrEmpty(s))
            {
                if (s[0] == '#')
                {
                    s = s.Substring(1);
                }
                // Six digits get an opaque alpha appended: "#FF8000" becomes "FF8000FF", which
                // gives r=255, g=128, b=0, a=255.
                if (s.Length == 6)
                {
                    s += "FF";
                }
                // Non-hex characters make Convert.ToInt32 throw. Eight digits above 7FFFFFFF come
                // back negative, and the shifts with & 255 still pull out the right bytes.
                var n = System.Convert.ToInt32(s, 16);
                color.r = (byte)((n >> 24) & 255); /*red   */
                color.g = (byte)((n >> 16) & 255); /*green */
                color.b = (byte)((n >> 8) & 255);  /*blue  */
                color.a = (byte)((n) & 255); /*alpha */
            }
            return color;
        }
    }

}
