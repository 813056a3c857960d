/*
 * Truncates a string to a display width in which characters with a UTF-16 code from 0 to 255 cost
 * one unit and all others cost two.
 */
using System.Text;
using UnityEngine;

namespace BaaBaaPlane
{
    public class TextUtil
    {

        public static string CutSubstring(string s, int length)
        {
            // Null, empty and strings that fit even at two units per character come back
            // unchanged; a zero or negative length yields an empty string.
            if (string.IsNullOrEmpty(s) || s.Length <= (length / 2))
                return s;

            byte[] nameBytes = System.Text.Encoding.Unicode.GetBytes(s);
            if (nameBytes.Length <= length)
                return s;

            int count = 0;
            int nSubLen = 0;
            for (; nSubLen < nameBytes.GetLength(0) && count < length; nSubLen++)
            {
                if (nSubLen % 2 == 0)
                    ++count;
                else
                {
                    //大于0的话就是双字节字符，需要消耗2个长度
                    //否则就是单子字符
                    if (nameBytes[nSubLen] > 0)
                        ++count;
                }
            }

            //如果最后为奇数位，需要减一个长度
            if (nSubLen % 2 == 1)
            {
                // Example: "ab中文" with length 3 stops after 中's low byte (nSubLen 5), and its
                // nonzero high byte drops 中, giving "ab".
                if (nameBytes[nSubLen] > 0)
                    --nSubLen;
                else
                    ++nSubLen;
            }

            //修正 nSubLen
            return System.Text.Encoding.Unicode.GetString(nameBytes, 0, nSubLen);
        }
    }
}
