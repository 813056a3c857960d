/*
 * A stage is a UI panel whose resource loading first finds or borrows three child roots (UIList
 * for panels, PopList for pop-ups, StageScene for the scene view) and wires the first two into
 * PanelMgr and PopMgr. It then points their canvases at the scene camera when a camera controller
 * exists, and runs the subclass hooks buildWorld and buildUI, timing each. Dialogs open through
 * ShowDialog on PopMgr. Once loading ends, PopMgr is given delegates that hide or show this
 * stage's UI root and scene view through a CanvasGroup's alpha. Assets loaded with
 * LoadAssetToStage are bound to the stage's release list and freed together in Release, and the
 * stage also keeps its own services keyed by type.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using FennoDor.Networking;
using FennoDor.UI;

using FennoDor.Event;
using CalvaLor.Item;
using WelviVio;



namespace CalvaLor
{
    /// <summary>
    /// Event data pairing a progress value with the stage it refers to; both are set only by the
    /// constructor.
    /// </summary>
    public class CreateStageProgressChangeEventArgs : TKEventArgs
    {
        public CreateStageProgressChangeEventArgs(float progress, IStage stage)
        {
            this.Progress = progress;
            this.State = stage;

        }
        public float Progress { get; private set; }
        public IStage State { get; private set; }
    }

    public class StageChangeEventArgs : TKEventArgs
    {
        public StageChangeEventArgs(BaseStage stage)
        {
            this.GameStage = stage;

        }
        public BaseStage GameStage
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// 场景基类
    /// </summary>
    public abstract class BaseStage : UIPanel, IStage, IServiceContainer
    {

        #region Field

        /// <summary>
        /// Shared by all stages and overwritten by every LoadStage run, so it holds the total
        /// milliseconds of the most recent stage load.
        /// </summary>
        public static int Time_LoadStage = 0;

        /// <summary>
        /// Set only by Initialize, and cleared and set to null by Release, so Release relies on
        /// Initialize having run first.
        /// </summary>
        public PopLayoutStackMgr popStackMgr;

        /// <summary>
        /// Keyed by the exact type given when adding; Dictionary.Add throws on a second service
        /// under the same type, and Release only empties this map.
        /// </summary>
        protected Dictionary<System.Type, IService> _Services = new Dictionary<Type, IService>();
        #endregion

        /// <summary>
        ///界面框 UIList
        /// </summary>
        public Transform UIList { get; private set; }

        public Transform PopList { get; private set; }

        /// <summary>
        ///场景视图
        /// </summary>
        public Transform StageScene { get; private set; }

        public PanelManager PanelMgr = new PanelManager();

        /// <summary>
        /// 弹窗管理
        /// </summary>
        public PopManager PopMgr = new PopManager();

        /// <summary>
        /// 是否已经加载完成
        /// </summary>
        public bool Stage_Loaded { get; protected set; }

        protected BaseStage()
        {

        }



        public override void Hide()
        {
            base.Hide();
        }

        public override void Show()
        {
            base.Show();
        }

        public virtual void Initialize()
        {
            // The roots are looked up by exact child name; any that are missing are taken from a
            // template object supplied by the stage runner service.
            UIList = transform.Find("UIList");
            PopList = transform.Find("PopList");
            StageScene = transform.Find("StageScene");

            if (UIList == null || PopList == null || StageScene == null)
            {
                // The template is only created when at least one root is missing, and only the
                // missing roots are moved out of it.
                StageRunner stageRunner = (Services.GetService<IStageRunner>() as StageRunner);
                GameObject stageRunnerObj = stageRunner.CreateStageObject();

                Transform uiListInStageRunner = stageRunnerObj.transform.Find("UIList");
                Transform popListInStageRunner = stageRunnerObj.transform.Find("PopList");
                Transform staceSceneInStageRunner = stageRunnerObj.transform.Find("StageScene");

                if (UIList == null)
                {
                    UIList = uiListInStageRunner;
                    UIList.SetParent(transform);

                    RectTransform rt = UIList.transform as RectTransform;
                    rt.AnchorToCorners();
                }

                if (PopList == null)
                {
                    PopList = popListInStageRunner;
                    PopList.SetParent(transform);

                    RectTransform rt = PopList.transform as RectTransform;
                    rt.AnchorToCorners();
                }

                if (StageScene == null)
                {
                    StageScene = staceSceneInStageRunner;
                    StageScene.SetParent(transform);
                    // The borrowed scene root gets an identity local transform so it sits at the
                    // stage's origin at unit scale, whatever its place in the template was.
                    StageScene.transform.localPosition = Vector3.zero;
                    StageScene.transform.localRotation = Quaternion.identity;
                    StageScene.transform.localScale = Vector3.one;
                }

                // Roots already reparented survive; the template and any roots not taken are
                // destroyed with it.
                Destroy(stageRunnerObj);
            }

            // Both managers need the final roots, so this comes after the fallback above.
            PanelMgr.Initialize(UIList.transform);
            PopMgr.Initialize(PopList.transform);

            popStackMgr = gameObject.AddComponent<PopLayoutStackMgr>();
        }

        /// <summary>
        /// 进入Stage 可能本来就存在的Stage
        /// </summary>
        public virtual void Enter()
        {

        }

        /// <summary>
        /// 离开当前Stage
        /// </summary>
        public virtual void Leave()
        {
            
        }

        public virtual void BindLuaType(string luaType)
        {
        }

        public virtual float UnloadDelay
        {
            get { return 2.0f; }
        }

        public UIPanel AddPanel<T>(PanelDescriptor panelDesc = null) where T : UIPanel
        {
            return PanelMgr.AddPanel<T>(panelDesc);
        }

        /// <summary>
        /// 显示弹出框
        /// </summary>
        /// <param name="panelDesc">弹出框配置</param>
        /// <param name="isNeedBlur">是否需要模糊效果</param>
        /// <param name="isNeedAlpha">是否需要暗黑效果</param>
        /// <typeparam name="T">泛型参数 继承UIPanel</typeparam>
        /// <returns></returns>
        public PopLayout ShowDialog<T>(PanelDescriptor panelDesc = null, bool mode = true, bool isNeedBlur = false, bool isNeedAlpha = true,bool hideWhenNewDialog = true) where T : UIPanel
        {
            // The panel of type T is created inside PopMgr by the layout, and the layout's dispose
            // method is handed to the panel as its DisposeNotify.
            PopLayout pl = new PopLayout( mode, false);
            UIPanel panel = pl.setContent<T>(panelDesc, PopMgr);
            panel.DisposeNotify = pl.dispose;
            // The blur, mask and hide flags are all set before show so they apply when the layout
            // is first displayed.
            pl.isBlurBackGround = isNeedBlur;
            pl.isAlphaMask = isNeedAlpha;
            pl.HideWhenNewDialog = hideWhenNewDialog;
            pl.show(PopMgr);

            return pl;
        }

        protected override IEnumerator OnLoadRes()
        {
            // The panel's own resources load first; the stage is only built after they finish.
            yield return base.OnLoadRes();

            yield return LoadStage();
        }

        public virtual IEnumerator LoadStage()
        {
            // 开始计算时间
            float startTime = Time.realtimeSinceStartup;

            //开始创建BaseStage过程
            IAssetService assetService = Services.GetService<IAssetService>();
            // Concurrent loading is switched on for the asset service here and is not switched
            // back in this method.
            assetService.LoadConcurrency = true;

            // Initialize must run before InitCameraCanvas, which reads UIList and PopList.
            Initialize();
            InitCameraCanvas();

            yield return buildWorld();

            // 场景中间计算时间
            float buildWorldTime = Time.realtimeSinceStartup;

            // 等待一帧，再构建UI
            yield return new WaitForEndOfFrame();
            // buildUI starts only after buildWorld finished and one end-of-frame has passed.
            yield return buildUI();

            // 场景结束计算时间
            float buildUITime = Time.realtimeSinceStartup;

            // Set only after both build steps complete, so it stays false while either hook is
            // still running.
            Stage_Loaded = true;

            // PopMgr receives these delegates only once loading is done; until then it has none
            // from this stage.
            PopMgr.HideCurStageDelegate = HideStageUIListAndScene;
            PopMgr.ShowCurStageDelegate = ShowStageUIListAndScene;


            float endTime = Time.realtimeSinceStartup;
            // Seconds become truncated milliseconds; for example a start at 10.0 s and an end at
            // 10.3456 s gives (int)345.6 = 345.
            Time_LoadStage = (int)((endTime - startTime) * 1000.0f);
            Diagnostic.Warn("Stage load cost:" + Time_LoadStage + "ms[buildWorld:" + (int)((buildWorldTime - startTime) * 1000) + "ms buildUI:" + (int)((buildUITime - buildWorldTime) * 1000) + "ms]");

        }

        /// <summary>
        /// 构建World，统一BaseStage 的加载过程，构建BaseStage的世界  
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator buildWorld()
        {
            yield break;
        }


        /// <summary>
        /// 构建UI，统一BaseStage 的加载过程，构建BaseStage的UI
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerator buildUI()
        {
            yield break;
        }


        /// <summary>
        /// 加载场景资源。引用存储在释放列表中。
        /// </summary>
        /// <param name="bundlePath">bundle路径</param>
        /// <param name="assetName">资源名称</param>
        /// <param name="cb">加载回调</param>
        /// <returns></returns>
        public LoadedAsset LoadAssetToStage<T>(string bundlePath, string assetName, AssetLoadCallback<T> cb, bool isCacheAsset = false) where T : UnityEngine.Object
        {
            // The loaded asset is added to this stage's release list, so Release disposes it
            // unless releaseAssetFromStage took it out earlier.
            LoadedAsset loadAsset = ResourceUtil.LoadAssetToReleaseList<T>(bundlePath, assetName, cb, this);//当stage释放的时候会把loadAsset释放
            return loadAsset;
        }

        /// <summary>
        /// 释放场景资源。
        /// </summary>
        /// <param name="loadAsset"></param>
        public void releaseAssetFromStage(LoadedAsset loadAsset)
        {
            // A null asset is ignored; otherwise it leaves the release list first, so Release will
            // not free it a second time, and then drops one reference.
            if (loadAsset != null)
            {
                ExtendReleaseList.removeFromReleaseList(this, loadAsset);
                ExtendRefCounter.Release(loadAsset);
            }
        }

        public void ReleaseBundleFromStage(string bundlePath)
        {
            // Goes straight to the asset service by bundle path and does not touch the stage's
            // release list.
            var assetService = Services.GetService<IAssetService>();
            assetService.UnloadAssetBundle(bundlePath);
        }

        /// <summary>
        /// 初始化摄像机和Canvas
        /// </summary>
        protected virtual void InitCameraCanvas()
        {
            var cameraManager = Services.GetService<TKCameraManager>();

            // The scene camera is set up on the battle world root only when that world instance
            // exists.
            if (FennoDor.Level.BattleWorldObject.Instance != null)
            {
                cameraManager.InitSceneCamera(FennoDor.Level.BattleWorldObject.Instance.WorldRoot);
            }


            // Without a camera controller the canvases keep their current camera.
            if (null == cameraManager.CameraController)
            {
                return;
            }

            Camera cam = cameraManager.CameraController.Cam;

            if (null != UIList)
            {
				// UIList must carry a Canvas component, since its worldCamera is set without a
				// null check.
				Canvas canvas = UIList.gameObject.GetComponent<Canvas>();
                canvas.worldCamera = cam;
            }
            else
            {
				UnityEngine.Debug.LogError("UIList is null, Maybe BaseStage.Initialize is not run");
            }

            if (null != PopList)
            {
                Canvas canvas = PopList.gameObject.GetComponent<Canvas>();
                canvas.worldCamera = cam;
            }
            else
            {
                UnityEngine.Debug.LogError("PopList is null, Maybe BaseStage.Initialize is not run");
            }
        }

        public virtual void Release()
        {
            // Teardown order: pending pop-ups are dropped first, then the stage's own services
            // map, then the release list, and finally unused loaded assets are unloaded.
            popStackMgr.Clear();
            popStackMgr = null;

            _Services.Clear();//这里不进行service的dispose，stagerunner统一进行
            // This is the global service locator, not _Services, so clearing _Services just above
            // does not affect the lookup.
            IAssetService service = Services.GetService<IAssetService>();

            ExtendReleaseList.DisposeReleaseList(this);//服务stack，Dialog释放，stage释放，后，要释放stage对应的加载资源

            service.UnloadUnusedLoadedAsset();
        }

        public virtual void setEventEnable(bool enable)
        {
            // Passing true includes inactive children, so their raycasters are toggled too and
            // stay in the requested state when later shown.
            Canvas[] canvasAry = GetComponentsInChildren<Canvas>(true);

            if (null != canvasAry)
            {
                //摄像机上面的PhysicsRaycaster
                var cameraManager = Services.GetService<TKCameraManager>();

                
                if (null != cameraManager.CameraController)
                {
                    var cam = cameraManager.CameraController.Cam;

                    if (cam)
                    {
                        // The camera's PhysicsRaycaster is toggled along with every
                        // TKGraphicRaycaster found on canvases below this stage; any that are
                        // missing are skipped.
                        var rayCaseter = cam.GetComponent<UnityEngine.EventSystems.PhysicsRaycaster>();

                        if (null != rayCaseter)
                        {
                            rayCaseter.enabled = enable;
                        }
                    }
                }

                for (int i = 0; i  < canvasAry.Length;++i)
                {
                    if (null != canvasAry[i])
                    {
                        var rayCaster = canvasAry[i].GetComponent<WelviVio.TKGraphicRaycaster>();

                        if (null != rayCaster)
                        {
                            rayCaster.enabled = enable;
                        }
                    }
                }
            }
        }

        private void HideStageUIListAndScene()
        {
            // Uses PanelMgr.UIRoot rather than UIList; the objects stay active and only a
            // CanvasGroup's alpha is changed, its raycast flags are left as they are.
            PanelManager pmgr = PanelMgr;

            if (pmgr != null)
            {
                if (pmgr.UIRoot != null)
                {
                    GameObject uiList = pmgr.UIRoot.gameObject;
                    if (uiList != null)
                    {
                        HideByCanvasGroup(uiList);
                    }
                }


                if (this.StageScene != null)
                {
                    GameObject sceneView = this.StageScene.gameObject;
                    if (sceneView != null)
                    {
                        HideByCanvasGroup(sceneView);
                    }
                }
            }
        }

        private void ShowStageUIListAndScene()
        {
            PanelManager pmgr = PanelMgr;

            if (pmgr != null)
            {
                if (pmgr.UIRoot != null)
                {
                    GameObject uiList = pmgr.UIRoot.gameObject;
                    if (uiList != null)
                    {
                        ShowByCanvasGroup(uiList);
                    }
                }


                if (this.StageScene != null)
                {
                    GameObject sceneView = this.StageScene.gameObject;
                    if (sceneView != null)
                    {
                        ShowByCanvasGroup(sceneView);
                    }
                }
            }
        }

        /// <summary>
        /// The alpha of each CanvasGroup that was set up before HideByCanvasGroup hid its object.
        /// </summary>
        static Dictionary<CanvasGroup, float> s_groupAlpha = new Dictionary<CanvasGroup, float>();

        /// <summary>
        /// Adds a CanvasGroup when none exists; ShowByCanvasGroup removes it again. A group set up
        /// beforehand is kept and its alpha remembered.
        /// </summary>
        public static void HideByCanvasGroup(GameObject go)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = go.AddComponent<CanvasGroup>();

            }
            else if (!s_groupAlpha.ContainsKey(group))
            {
                s_groupAlpha[group] = group.alpha;
            }
            group.alpha = 0;
        }

        /// <summary>
        /// Removing the added group brings back the normal look; a CanvasGroup set up on this object
        /// beforehand gets its alpha back instead.
        /// </summary>
        public static void ShowByCanvasGroup(GameObject go)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            float alpha;
            // Each remembered alpha is consumed once, so the map only holds groups that are
            // currently hidden.
            if (group != null && s_groupAlpha.TryGetValue(group, out alpha))
            {
                s_groupAlpha.Remove(group);
                group.alpha = alpha;
            }
            else if (group != null)
            {
                // Any group without a remembered alpha is removed at once, so a GetComponent call
                // in the same frame no longer finds it; this also applies to objects that were
                // never hidden.
                GameObject.DestroyImmediate(group);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // All dialogs are removed before PopMgr is dropped; afterwards PopMgr is null for any
            // later caller.
            if (PopMgr != null)
            {
                PopMgr.RemoveAllDialog();
                PopMgr = null;
            }

        }

        #region IServiceContainer接口实现

        public void AddService(Type type, IService service)
        {
            _Services.Add(type, service);
        }

        public void AddService<T>(T service) where T : IService
        {
            // The key is the static type argument, not the runtime type, so AddService<IFoo>(impl)
            // is found by GetService<IFoo>() but not by GetService for the implementation's own
            // type.
            _Services.Add(typeof(T), service);
        }

        public IService GetService(System.Type type)
        {
            IService service = null;
            if (_Services.TryGetValue(type, out service))
            {
                return service;
            }

            return null;
        }

        public T GetService<T>()
            where T : class, IService
        {
            IService service = null;
            if (_Services.TryGetValue(typeof(T), out service))
            {
                // The as-cast yields null when the object stored under typeof(T) is not a T, which
                // the non-generic AddService allows.
                return service as T;
            }

            return (T)null;
        }
        #endregion

    }
}
