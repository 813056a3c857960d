/*
 * Starts the app. Awake opens a log file in external storage, sends Unity errors and exceptions
 * into it, and adds an AssemblyLoader whose callback decides which component to start. When the
 * loader reports a type and no error, that type is added as a component; otherwise the app
 * component from a packaged prefab is used. Once its source is found, this launcher destroys
 * itself, which unhooks the log handler and closes the file.
 */
using System;
using UnityEngine;


namespace WelviVio
{
    public class GameLancher : MonoBehaviour
    {
        private AssemblyLoader _assemLoader = null;
        private GLLogger _logger;

        public GameLancher()
        {
        }

        public void Awake()
        {
            _logger = new GLLogger(GameEnvironment.StoragePath + "GameLancherLog.txt");
            Application.logMessageReceived += HandleLogError;
            _assemLoader = gameObject.AddComponent<AssemblyLoader>();
            _assemLoader.AssemblyLoadedCb = OnAssemblyLoaded;
        }

        public void OnAssemblyLoaded(Type appType)
        {
            if (appType != null && string.IsNullOrEmpty(_assemLoader.AssemblyError))
            {
                gameObject.AddComponent(appType);
                Destroy(this);
            }
            else
            {
                // Logged while the handler is still subscribed, so the load error also reaches the
                // launcher's log file.
                Debug.LogError(_assemLoader.AssemblyError);
                LoadAppFromPkg();
            }
        }

        /// <summary>
        /// 从安装包加载资源
        /// </summary>
        void LoadAppFromPkg()
        {
            var prefab = Resources.Load("Prefabs/AppScript") as GameObject;
            if(prefab != null)
            {
                // Takes the first MonoBehaviour on the prefab and adds a fresh component of its
                // type here; the prefab's field values are not carried over.
                MonoBehaviour mb = prefab.GetComponent<MonoBehaviour>();
                if(mb != null)
                {
                    gameObject.AddComponent(mb.GetType());
                }
                Destroy(this);
            }
            else
            {
                Debug.LogError(" load application object error ");
            }
        }

        public void OnDestroy()
        {
            Application.logMessageReceived -= HandleLogError;
            _logger.Shutdown();
            _logger = null;
        }

        void HandleLogError(string condition, string stackTrace, LogType type)
        {
            if(type == LogType.Exception)
            {
                _logger.WriteLog(string.Format("Unity Exception condition={0} \n stackTrace={1}", condition, stackTrace));
            }
            else if(type == LogType.Error)
            {
                _logger.WriteLog(condition);
            }
        }
    }
}
