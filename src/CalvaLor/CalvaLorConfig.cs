using System;
using System.IO;
using UnityEngine;
using WelviVio;
using I2.Loc;


namespace CalvaLor
{
    /// <summary>
    /// 框架配置类,具体可先是它来实现部分设置,Game中优先找它的子类层次判断(所有都List标记优先级,越大越高) GameConfig(3)>WelviVioConfig(2)>CalvaLorConfig(1)>Dalao(自定义动态链接库)<br/>
    /// CalvaLorConfig主要是用于一些可配置装饰点的控制<br/>
    /// WelviVioConfig主要是用于一些能(抽象点说)插件的配置工作<br/>
    /// GameConfig非CalvaLorwork的范畴，是一个TKApplication使用框架的一层，主要是针对一些功能Feature支持<br/>
    /// Dalao为自定义DLL，几乎有无限次继承关系，可以根据这层关系实现灵活的系统<br/>
    /// </summary>
    public class CalvaLorConfig
    {
        #region 静态
        //信息管理器
        static CalvaLorConfig _instance;
        //*******Priority
        //  *(300)
        //   |
        //  (200) 容器
        //(100)桶桶桶桶桶桶桶桶桶桶(0)
        static CalvaLorConfig()
        {
            _instance = bindConfig(new Priority5());
        }

        public CalvaLorConfig()
        {
        }

        static CalvaLorConfig bindConfig(Priority5 ter)
        {
            return new GameConfig();
        }

        /// <summary>
        /// 获取配置单例
        /// </summary>
        public static CalvaLorConfig Instance
        {
            get { return _instance; }
        }

        #endregion



        private string _AppStoragePath;


        #region 公布
        /// <summary>
        /// 获取下载缓存配置信息
        /// </summary>
        /// <returns></returns>
        public virtual DownloadCacheInfo GetDefautCacheInfo()
        {
            return DownloadCacheInfo.STRANGER_HEAD;
        }

        public static string GetPath(string defaut, string pathKey)
        {
            string fullPath = defaut;
            try
            {
                if (PlayerPrefs.HasKey(pathKey))
                {
                    fullPath = PlayerPrefs.GetString(pathKey);
                }
                else
                {
                    PlayerPrefs.SetString(pathKey, fullPath);
                    PlayerPrefs.Save();
                }
            }
            catch (Exception ex)
            {
                Diagnostic.Error(ex.ToString());
            }
            return fullPath;
        }

        /// <summary>
        /// 版本分隔者(小于此值使用此值，大于此值均衡整除,事实上理论此值<分隔者)
        /// </summary>
        /// <returns></returns>
        public virtual int BaseVersionSpliter()
        {
            return 100000;
        }

        public virtual int ScreenDesignHeight()
        {
            return 750;
        }

        /// <summary>
        /// 获取自动化图片材质文件路径
        /// </summary>
        /// <returns></returns>
        public virtual string FXMaterialPath()
        {
            return "Assets/Art/FX/AutoMaterial/";
        }

        public virtual string AppName()
        {
            return "CalvaLor_App";
        }

        /// <summary>
        /// 构建名(并数据目录下子目\配置时添加Pro等前缀)
        /// </summary>
        /// <returns></returns>
        public virtual string BuildName()
        {
            return string.Empty;
        }

        private string GetAndroidStoragePath()
        {
            return Native.JNICall<string>(delegate()
            {
                AndroidJavaClass Environment = new AndroidJavaClass("android.os.Environment");
                AndroidJavaObject extStg = Environment.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
                string path = extStg.Call<string>("getPath");
                return path + "/";
            });
        }

        private string GetAppStoragePathInternal()
        {
            string path = Application.persistentDataPath + "/CalvaLor/";

#if UNITY_ANDROID
            path = GetAndroidStoragePath();
#endif

            string BuiltName = BuildName();

            path += AppName();
            if (!string.IsNullOrEmpty(BuiltName))
            {
                path += "_" + BuiltName;
            }
            path += "/";

            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    Diagnostic.Error("创建目录失败：{0}", path);
                    Diagnostic.Error(ex);
                    path = Application.temporaryCachePath + "/";//使用缓存目录
                }
            }
            return path;
        }

        public virtual string AppStoragePath()
        {
            if (_AppStoragePath == null)
            {
                _AppStoragePath = GetAppStoragePathInternal();
            }
            return _AppStoragePath;
        }

        /// <summary>
        /// 获取AssetBundles文件夹名称(需要watchdog.py进行设置)
        /// </summary>
        /// <returns></returns>
        public virtual string AssetBundlesFolder()
        {
            return "AssetBundles";
        }

        public virtual string LogFilePath()
        {
            return Application.persistentDataPath + "/CalvaLor_Logs/";
        }

        public virtual bool ForceLoadfromAssetBundlesInEditor()
        {
            return false;
        }

        /// <summary>
        /// 允许日志信息队列管理(需要获取Console-Log调试信息)
        /// </summary>
        /// <returns></returns>
        public virtual bool EnableLogQueue()
        {
            return false;
        }

        /// <summary>
        /// 获取编辑器下文件目录(针对不同AB32或64服务器时的混淆,注意'/"与'\\'的区别)
        /// </summary>
        /// <returns></returns>
        public virtual string EditorAssetBundleFileRelativePath()
        {
            return Environment.CurrentDirectory.Replace("\\", "/");
        }

        /// <summary>
        /// 设定高画质时shader等级
        /// </summary>
        /// <returns></returns>
        public virtual int ShaderLOD_High()
        {
            return 800;
        }

        /// <summary>
        /// 设定中等画质时shader等级
        /// </summary>
        /// <returns></returns>
        public virtual int ShaderLOD_Middle()
        {
            return 500;
        }

        /// <summary>
        /// 设定低等画质时shader等级
        /// </summary>
        /// <returns></returns>
        public virtual int ShaderLOD_Low()
        {
            return 200;
        }


        /// <summary>
        /// 开启新交弹窗逻辑(默认否)
        /// </summary>
        /// <returns></returns>
        public virtual bool PopAlphaBgAct()
        {
            return false;
        }

        /// <summary>
        /// PopAlphaBg颜色(1)(通过AlphaBgColor获取可能要Alpha)
        /// </summary>
        /// <returns></returns>
        public virtual Color AlphaBgColor()
        {
            return Color.black;
        }

        /// <summary>
        /// 人家是是否启动老的Alpha算法还是使用新的(强制启动新的--防止按钮不可用)？
        /// </summary>
        /// <returns></returns>
        public virtual bool IsNewAlphaBGMethod()
        {
            return false;
        }


        #endregion



        #region 私有

        static CalvaLorConfig bindConfig(PriorityBase ter)
        {
            return new CalvaLorConfig();
        }

        class PriorityBase
        { };
        class Priority1 : PriorityBase
        { }
        class Priority2 : Priority1
        { }
        class Priority3 : Priority2
        { }
        class Priority4 : Priority3
        { }
        class Priority5 : Priority4
        { }
        #endregion
    }

    /// <summary>
    /// 工程配置
    /// </summary>
    public class GameConfig : CalvaLorConfig
    {
        public GameConfig()
        {
        }

        public override string LogFilePath()
        {
            return TKApplication.StoragePath + "net/";
        }

        public override string AppName()
        {
            return "BaaBaaPlane";
        }

        public override string BuildName()
        {
            if (VersionInfo.IsPreview)
                return "pro";
            else
                return string.Empty;
        }
    }


    /// <summary>
    /// 下载缓存信息类
    /// </summary>
    public class DownloadCacheInfo
    {
        public static readonly DownloadCacheInfo CARDGROUP_IMAGE = new DownloadCacheInfo(15, CalvaLorConfig.GetPath("cardgroupimage", "cardGroupPath"), "cardGroupPath", "cardgroupimage");
        public static readonly DownloadCacheInfo STRANGER_HEAD = new DownloadCacheInfo(200, CalvaLorConfig.GetPath("head", "StrangerHead"), "StrangerHead", "head");
        public static readonly DownloadCacheInfo FRIEND_HEAD = new DownloadCacheInfo(300, CalvaLorConfig.GetPath("friendhead", "friendHeadPath"), "friendHeadPath", "friendhead");
        public static readonly DownloadCacheInfo ACTIVITY_IMAGE = new DownloadCacheInfo(50, CalvaLorConfig.GetPath("activityimage", "activityImage"), "activityImage", "activityimage");

        protected DownloadCacheInfo(int cacheSize, string cachePath, string pathKey, string defaultPath)
        {
            this.cacheSize = cacheSize;
            this.cachePath = cachePath;
            this.pathKey = pathKey;
            this.defaultPath = defaultPath;
        }

        public readonly int cacheSize;
        public string cachePath;
        public readonly string pathKey;
        public readonly string defaultPath;

        //更改缓存配置路径
        public static bool SavaNewPath(string pathKey, string newPath, DownloadCacheInfo cacheInfo)
        {
            bool flag = false;
            try
            {
                PlayerPrefs.SetString(pathKey, newPath);
                PlayerPrefs.Save();
                if (cacheInfo != null)
                {
                    cacheInfo.cachePath = newPath;
                }
                flag = true;
            }
            catch (Exception ex)
            {
                Diagnostic.Error(ex.ToString());
            }
            return flag;
        }
    }
}
