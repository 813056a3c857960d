/*
 * Loads a panel prefab, instantiates it under this object and runs a staged coroutine
 * initialisation before showing it. LoadPanel starts the asset load, and OnResLoadEnd instantiates
 * the prefab, finds the binding context and hides tagged pop effects. The initing coroutine then
 * runs OnLoadRes, OnLoaded and OnInit in order, sets Loaded, fires the loaded notifications, shows
 * the panel when VisiableOnLoaded is true and re-enables the hidden effects. Derived classes
 * customise the stages through the virtual coroutines and can queue extra loads to wait for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalvaLor
{
    public class UIPanel : TKUIBehaviour
    {
        /// <summary>
        /// Active objects with this tag under the panel stay inactive from instantiation until
        /// initialisation and showing are complete.
        /// </summary>
        private readonly string EFFECT_HIDE_TAG = "PopEffectHide";

        private string _resName = string.Empty;

        public bool HasDisposed;
        protected GameObject _PanelGO;

        protected WelviVio.BindingContext _binderContext;

        private GameObject[] _hideGos;
        private float LoadPanelTime;
        private Action<UIPanel, GameObject> loadedNotify;
        private List<LoadedAsset> assetLoadingWaitList;

        public UIPanel()
        {
            // By default a panel shows itself once initialisation finishes; set VisiableOnLoaded
            // to false before the load completes to keep it hidden.
            Loaded = false;
            VisiableOnLoaded = true;
        }

        public bool Loaded { get; private set; }

        public bool VisiableOnLoaded { get; set; }
        public Action DisposeNotify { get; set; }

        /// <summary>
        /// Notifications are multicast and fire once, from initing, after OnInit and before the
        /// panel is shown.
        /// </summary>
        public void AddLoadedNotify(Action<UIPanel, GameObject> notify)
        {
            if (loadedNotify == null)
                loadedNotify = notify;
            else
                loadedNotify += notify;
        }

        public void RemoveLoadedNotify(Action<UIPanel, GameObject> notify)
        {
            if (loadedNotify != null)
                loadedNotify -= notify;
        }

        /// <summary>
        ///     加载资源 派生类实现
        /// </summary>
        protected virtual IEnumerator OnLoadRes()
        {
            yield break;
        }

        protected virtual IEnumerator OnLoaded()
        {
            yield break;
        }

        public virtual IEnumerator OnInit()
        {
            yield break;
        }

        public virtual void Update()
        {
        }

        public virtual void SetUp(object sender)
        {
        }

        public virtual IEnumerator OnLoadedShow()
        {
            Show();
            yield break;
        }

        public virtual void Hide()
        {
            // _PanelGO is parented to this object in OnResLoadEnd, so hiding deactivates this
            // panel's own GameObject while the prefab instance keeps its own active flag.
            if (_PanelGO)
            {
                _PanelGO.transform.parent.gameObject.SetActive(false);
            }
        }


        public virtual void Show()
        {
            if (_PanelGO)
            {
                if (!_PanelGO.activeSelf)
                    _PanelGO.SetActive(true);
                _PanelGO.transform.parent.gameObject.SetActive(true);
            }
        }

        public virtual void Close()
        {
            Destroy(gameObject);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        ///     加载主控  根据   key 资源类别 名称key
        /// </summary>
        public virtual void LoadPanel(string resPath, string resName)
        {
            var assetService = Services.GetService<IAssetService>();
            Diagnostic.Assert(assetService != null, " AssetService not Registry ");
            _resName = resName;
            LoadPanelTime = Time.realtimeSinceStartup;
            // With a missing path or name no prefab is loaded, but OnResLoadEnd still runs with
            // null, so the init stages execute and _PanelGO stays null.
            if (resPath != null && resName != null)
            {
                var asset = ResourceUtil.LoadAssetToReleaseList<GameObject>(resPath, resName, OnResLoadEnd, this);
            }
            else
            {
                OnResLoadEnd(null, null);
            }
        }

        private void OnResLoadEnd(GameObject go, string assetBundleName)
        {
            // A panel disposed while its prefab was loading ignores the result and never
            // initialises.
            if (HasDisposed)
                return;
            if (go != null)
            {
                var markTime = Time.realtimeSinceStartup;
                _PanelGO = Instantiate<GameObject>(go);
                var markTime1 = Time.realtimeSinceStartup;
                _PanelGO.SetActive(true);
                var markTime2 = Time.realtimeSinceStartup;
                gameObject.name = "[" + GetType().Name + "] " + _resName;
                _PanelGO.transform.SetParent(transform, false);
                var markTime3 = Time.realtimeSinceStartup;
                _binderContext = GetComponentInChildren<WelviVio.BindingContext>(true);
                var markTime4 = Time.realtimeSinceStartup;
                InitObjectProperty(this, _PanelGO);
                var markTime5 = Time.realtimeSinceStartup;
                HidePanelEffect();
                var markTime6 = Time.realtimeSinceStartup;
                var markTime7 = Time.realtimeSinceStartup;
                // Logs the total instantiate-and-setup cost, each step's share, and the time from
                // LoadPanel to this callback.
                Diagnostic.Warn($"OnResLoadEnd cost:{(int)((markTime7 - markTime) * 1000f)}ms " +
                                $"{(int)((markTime1 - markTime) * 1000f)}ms " +
                                $"{(int)((markTime2 - markTime1) * 1000f)}ms " +
                                $"{(int)((markTime3 - markTime2) * 1000f)}ms " +
                                $"{(int)((markTime4 - markTime3) * 1000f)}ms " +
                                $"{(int)((markTime5 - markTime4) * 1000f)}ms " +
                                $"{(int)((markTime6 - markTime5) * 1000f)}ms " +
                                $"{(int)((markTime7 - markTime6) * 1000f)}ms " +
                                $"load:{(int) ((markTime - LoadPanelTime) * 1000f)}ms ");
            }
            // Unity does not run coroutines on an inactive GameObject, so an inactive panel hosts
            // initing on the SystemManager instance instead.
            if (gameObject.activeSelf)
            {
                UnityCoroutine.StartCoroutine(this, initing(), null);
            }
            else
            {
                SystemManager.getInstance().StartCoroutine(initing());
            }
        }

        private IEnumerator initing()
        {
            var startTime = Time.realtimeSinceStartup;
            // Each stage is awaited in turn, so a derived OnLoaded can rely on everything
            // OnLoadRes yielded on having finished.
            yield return OnLoadRes();
            yield return OnLoaded();
            yield return OnInit();
            Loaded = true;
            Diagnostic.Log($"UIPanel[{_resName}] OnInit " +
                           $" cost time is {(Time.realtimeSinceStartup - startTime) * 1000f}");
            if (loadedNotify != null)
                loadedNotify(this, _PanelGO);
            if (VisiableOnLoaded)
                yield return OnLoadedShow();
            // Effects are re-enabled even when VisiableOnLoaded is false.
            ShowPanelEffect();
        }

        private void HidePanelEffect()
        {

            // FindGameObjectsWithTag returns only active objects across the whole scene, so the
            // IsChildOf test below limits the change to this panel's hierarchy.
            _hideGos = GameObject.FindGameObjectsWithTag(EFFECT_HIDE_TAG);
            if (_hideGos != null)
            {
                for (var i = 0; i < _hideGos.Length; i++)
                {
                    if (_hideGos[i] != null && _hideGos[i].transform.IsChildOf(gameObject.transform))
                    {
                        _hideGos[i].SetActive(false);
                    }
                }
            }
        }

        private void ShowPanelEffect()
        {
            if (_hideGos != null)
            {
                // Every object in the array is activated again, including those the filter in
                // HidePanelEffect skipped, and the array is cleared so a second call does nothing.
                for (var i = 0; i < _hideGos.Length; i++)
                {
                    if (_hideGos[i] != null)
                    {
                        _hideGos[i].SetActive(true);
                    }
                }
                _hideGos = null;
            }
        }

        public LoadedAsset LoadAssetToPanel<T>(string bundlePath, string assetName, AssetLoadCallback<T> cb)
            where T : UnityEngine.Object
        {
            // Uses the same release-list load as LoadPanel, passing this panel.
            var loadedAsset = ResourceUtil.LoadAssetToReleaseList(bundlePath, assetName, cb, this);
            return loadedAsset;
        }

        public void addToLoadingWaitList(LoadedAsset asset)
        {
            if (assetLoadingWaitList == null)
                assetLoadingWaitList = new List<LoadedAsset>();
            assetLoadingWaitList.Add(asset);
        }

        public IEnumerator WaitForLoadingOver()
        {
            if (assetLoadingWaitList != null)
            {
                // The list is detached first, so assets added while waiting go into a new list for
                // a later call.
                var tempAssetList = assetLoadingWaitList;
                assetLoadingWaitList = null;
                while (true)
                {
                    var loading = false;
                    for (var i = 0; i < tempAssetList.Count; i++)
                    {
                        // Null entries count as finished. An empty or missing list completes at
                        // once; otherwise the check repeats every frame until each asset reports
                        // IsLoaded.
                        if (tempAssetList[i] != null && !tempAssetList[i].IsLoaded)
                        {
                            loading = true;
                            break;
                        }
                    }
                    if (!loading)
                        break;
                    yield return null;
                }
            }
        }
    }
}
