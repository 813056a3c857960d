using UnityEngine;

namespace CalvaLor
{
    public static class BaseLoader
    {
        /// <summary>
        /// The platform's name for its bundle build; TKAssetDatabase adds a table entry under this
        /// name for the build's own manifest bundle.
        /// </summary>
        public static string GetPlatformFolderForAssetBundles()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return "OSX";
                default:
                    return "Linux";
            }
        }
    }
}
