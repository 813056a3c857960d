using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif


namespace BaaBaaPlane
{

    public static class DebugUtil
    {
        public static string LogLevel = string.Empty;

        public static bool IsLevelOn(int index)
        {
            bool res = false;
            if (LogLevel == string.Empty)
                return res;

            string[] str = LogLevel.Split(':');

            if (str.Length > (index))
            {
                try
                {
                    res = (int.Parse(str[index]) > 0);
                }
                catch
                {
                    res = false;
                }
            }

            return res;
        }
    }

}
