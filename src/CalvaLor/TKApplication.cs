using System.Collections;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// Base of the app object. On wake it sets up the system manager and the services the game
    /// fetches: the asset service with its manifest, the scene loader, the stage runner, the camera
    /// manager, the event service, the image download service, the shader manager and the CC action
    /// ticker. On start the system manager gets the app's PopList for the system dialogs.
    /// </summary>
    public class TKApplication : TKBehaviour
    {
        /// <summary>
        /// Writable root of the app's files, ending in '/'.
        /// </summary>
        public static string StoragePath
        {
            get { return UnityEngine.Application.persistentDataPath + "/"; }
        }

        /// <summary>
        /// Folder of the bundles shipped with the app.
        /// </summary>
        public static string AssetPath
        {
            get { return UnityEngine.Application.streamingAssetsPath; }
        }

        protected override void Awake()
        {
            base.Awake();

            gameObject.AddComponent<SystemManager>();

            var assetService = gameObject.AddComponent<AssetService>();
            RunNow(assetService.Initialize());
            assetService.LoadAssetDatabase();

            RunNow(gameObject.AddComponent<SceneLoader>().Initialize());
            Services.AddService<IStageRunner>(new StageRunner());
            RunNow(gameObject.AddComponent<TKCameraManager>().Initialize());
            RunNow(gameObject.AddComponent<EventManager>().Initialize());
            RunNow(gameObject.AddComponent<DownloadService>().Initialize());
            // The shader manager registers once the based shaders have loaded, in a later frame.
            StartCoroutine(gameObject.AddComponent<ShaderManager>().Initialize());
            // One ticker of the CC actions and timers for the whole app: its lists are static.
            gameObject.AddComponent<TKAction.TKActionBehaviour>();
            // Script binders get their proxies from here (see ScriptBehaviourProxy).
            WelviVio.ScriptBinding.ScriptBehaviourBinder.proxyCreator = WelviVio.ScriptBinding.ScriptBehaviourProxy.Create;
        }

        /// <summary>
        /// The system dialogs go under the app's PopList once the app has cleared it in its wake.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            SystemManager.getInstance().Initialize(transform.Find("PopList"));
        }

        /// <summary>
        /// Runs a service's set-up to its end before the app goes on.
        /// </summary>
        static void RunNow(IEnumerator routine)
        {
            while (routine.MoveNext())
            {
                var nested = routine.Current as IEnumerator;
                if (nested != null)
                {
                    RunNow(nested);
                }
            }
        }
    }
}
