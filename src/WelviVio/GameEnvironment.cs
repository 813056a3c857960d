/*
 * Builds on-device paths for external assets from a settings asset and creates folders on demand.
 * Instance loads the GameEnvironment asset from Resources, or falls back to a fresh instance with
 * the field defaults. Each path property builds on the one before it: StoragePath, then
 * AssetRootPath, then AssetConfigPath and AssemblyFolder, then AssemblyPath. With the defaults and
 * external storage at X, AssemblyPath is X/Game/Assets/AssemblyFolder/AssemblyFile.
 */
using UnityEngine;
using System.IO;

namespace WelviVio
{
    public class GameEnvironment : ScriptableObject
    {
        static private GameEnvironment _instance = null;

        static private string _storagePath;
        static private string _assetRootPath;
        static private string _assemblyFolder;

        /// <summary>
        /// Folder values are joined by plain concatenation, so each must end with '/' for the paths
        /// to be valid.
        /// </summary>
        public string gameRootFolder = "Game/";
        public string assetRootFolder = "Assets/";
        public string assetConfigFile = "AssetDatabase.manifest";
        public string assemblyFolder = "AssemblyFolder/";
        public string assemblyFile = "AssemblyFile";

        static public GameEnvironment Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Loaded once and cached; later edits to the folder values do not change paths
                    // that are already cached.
                    _instance = Resources.Load<GameEnvironment>("GameEnvironment");
                    if (_instance == null)
                    {
                        _instance = ScriptableObject.CreateInstance<GameEnvironment>();
                    }
                }
                return _instance;
            }
        }

        static public string GameRootPath
        {
            get { return Instance != null ? Instance.gameRootFolder : string.Empty; }
        }

        static public string StoragePath
        {
            get 
            {
                if (string.IsNullOrEmpty(_storagePath))
                {
                    // Goes through the Android Java bridge, so this works only in an Android
                    // player; because the result is cached, the folder check below runs only on
                    // first access.
                    AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
                    AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
                    var path = jo.Call<string>("getPath");
                    _storagePath = path + "/";
                    _storagePath += GameRootPath;
                    if (!Directory.Exists(_storagePath))
                    {
                        Directory.CreateDirectory(_storagePath);
                    }
                }
                return _storagePath;
            }
        }

        static public string AssetRootPath
        {
            get 
            {
                // The path is cached, but the directory check runs on every access, so a deleted
                // folder is created again.
                if (string.IsNullOrEmpty(_assetRootPath))
                {
                    _assetRootPath = StoragePath + Instance.assetRootFolder;
                }
                if (!Directory.Exists(_assetRootPath))
                {
                    Directory.CreateDirectory(_assetRootPath);
                }
                return _assetRootPath;
            }
        }

        static public string AssetConfigPath
        {
            get 
            {
                return AssetRootPath + Instance.assetConfigFile;
            }
        }

        static public string AssemblyFolder
        {
            get 
            {
                if (string.IsNullOrEmpty(_assemblyFolder))
                {
                    _assemblyFolder = AssetRootPath + Instance.assemblyFolder;
                }
                if (!Directory.Exists(_assemblyFolder))
                {
                    Directory.CreateDirectory(_assemblyFolder);
                }
                return _assemblyFolder;
            }
        }

        static public string AssemblyPath
        {
            get 
            {
                return AssemblyFolder + Instance.assemblyFile;
            }
        }
    }
}
