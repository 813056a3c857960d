/*
 * Wraps one pop-up dialog: a layout GameObject parented under a PopManager root, with panel
 * content loaded into it through PanelManager. show picks the manager, either the system manager
 * or the current stage's, builds content from assetBundle/resName if none exists yet, parents the
 * layout and registers it with AddPopPanel. The content-created callback stores the prefab,
 * attaches a PopLayoutHolder, wires command binders, marks IsInited, fires loaded and show
 * callbacks, hides earlier dialogs and reveals the layout. dispose unregisters from the manager,
 * runs the release list and DisposeCallback once, and clears the callbacks. OnFakeHide and
 * OnFakeShow toggle the panel when other dialogs stack over it.
 */
using System;
using System.Collections.Generic;
using CalvaLor.Item;
using UnityEngine;
using WelviVio;

namespace CalvaLor.Item
{
    [WelviVio.ObjectRegist]
    public class PopLayout : TKObject, WelviVio.ICammandProvider, IReleaseList
    {
		/// <summary>
		/// Ordering key for PopManager.PriorityToLayoutIndex: a higher value sits nearer the top,
		/// and an equal value goes above the existing ones.
		/// </summary>
		public int priority;
        /// <summary>
        /// When false, a pointer landing outside this dialog while it is on top closes it (see
        /// PopManager.TouchOutOfBounds).
        /// </summary>
        public bool mode;
		/// <summary>
		/// Processed through IReleaseList when ExtendReleaseList.DisposeReleaseList(this) runs
		/// during the first dispose.
		/// </summary>
		public List<IRefCounter> AutoReleaseList {
			get;
			set;
		}

        /// <summary>
        /// Set only once. The content callback also checks it, so content that arrives after
        /// dispose is ignored.
        /// </summary>
        public bool IsDisposed { get; private set; }
        public bool IsInited { get; private set; }
        /// <summary>
        /// layout_GameObject is the empty container made by setContent; prefab_GameObject is the
        /// loaded content, assigned only in the content callback.
        /// </summary>
        public GameObject layout_GameObject;
        public GameObject prefab_GameObject;

        /// <summary>
        /// Assigned by show(PopManager). While it is null, dispose does not unregister and the
        /// content callback does not hide earlier dialogs.
        /// </summary>
        private PopManager motherContainer;
        /// <summary>
        /// Multicast delegate built up by AddNotifyLoadedCB before the content is ready.
        /// </summary>
        private Action _loadedCallback = null;

        public PopLayout(bool mode = true, bool isSystemDialog = false)
        {
            this.init(mode, isSystemDialog);
        }

        public PopLayout(string assetBundle, string resName, string id, bool mode, bool isSystemDialog = false)
        {
			this.assetBundle = assetBundle;
			this.resName = resName;
			this.id = id;
            this.init(mode, isSystemDialog);
        }

        public string assetBundle;
        public string resName;

        public string id { get; set; }

        /// <summary>
        /// 深度，单位是米。默认是 0 。 对话框之间叠加的时候，前置对话框要离相机近一些，多少米要指定。
        /// </summary>
        public float Depth { get; set; }

		public bool HideWhenNewDialog{get;set;}

        public bool IsSystemDialog { get; set; }

        public Action DisposeCallback { get; set; }

        public bool isBlurBackGround { get; set; }

        /// <summary>
        /// 是否打开背景遮罩
        /// </summary>
        public bool isAlphaMask { get; set;}

		/// <summary>
		/// 遮罩的透明度
		/// </summary>
		public float AlphaMask{ get; set;}

		public Action OnHideCB { get; set; }
		public Action OnShowCB { get; set; }

		protected UIPanel uiPanel;
		private bool is_fake_hide = false;

        public PopLayoutHolder Holder { get; private set; }


        /// <summary>
        /// Defaults: earlier dialogs hide when this one opens, both blur and alpha mask are on, and
        /// the mask opacity is 0.9.
        /// </summary>
        void init(bool mode, bool isSystemDialog = false)
        {
            this.mode = mode;

            this.IsSystemDialog = isSystemDialog;
            this.Depth = 0f;
            IsDisposed = false;
            IsInited = false;
			HideWhenNewDialog = true;
			AlphaMask = 0.9f;
            isAlphaMask=true;
            isBlurBackGround = true;
		}


        /// <summary>
        /// Creates content of type T with no descriptor, then registers the dialog with the manager
        /// chosen by IsSystemDialog.
        /// </summary>
        public static PopLayout show<T>(bool mode = true, bool isSystemDialog = false) where T : UIPanel
        {
            PopLayout panel = new PopLayout(mode, isSystemDialog);

            UIPanel thePanel = panel.setContent<T>(null);


            panel.show();

            return panel;
        }

        public void show()
        {
            if (IsSystemDialog)
            {
                this.show(SystemManager.getInstance().PopManager);
            }
            else
            {
                IStage stage = SystemManager.getInstance().GetStage();
                // A null stage stays null through the cast, and then nothing is shown.
                BaseStage theStage = (BaseStage)stage;
                if (theStage != null)
                {
                    this.show(theStage.PopMgr);
                }
            }

        }

		public void show(PopManager popContainer)
		{
            // Loads from assetBundle/resName only when setContent has not already run, so calling
            // setContent before show does not load the content twice.
            if (uiPanel == null && assetBundle != null && resName != null)
            {
                PanelDescriptor desc = new PanelDescriptor(assetBundle, resName);
                setContent<UIPanel>(desc);
            }

			motherContainer = popContainer;
			// With no manager or no layout object, the dialog is neither parented nor registered.
			if (motherContainer != null && layout_GameObject!=null)
			{
                var rootTransform = motherContainer.PopRoot;
                // SetParent(…, false) keeps local position and scale. Reparenting is skipped when
                // setContent already placed the layout under this root.
                if(layout_GameObject.transform.parent != rootTransform)
                {
				    layout_GameObject.transform.SetParent(rootTransform, false);
                }
				
                RectTransform rectTransform = layout_GameObject.GetComponent<RectTransform>();
                if(rectTransform != null)
                {
                    rectTransform.AnchorToCorners();

                    // Adds the safe-area adapter only once, even across repeated show calls.
                    if ( rectTransform.gameObject.GetComponent<SafeAreaRootAdapter>() == null )
                    {
                        rectTransform.gameObject.AddComponent<SafeAreaRootAdapter>();
                    }
                }
				

                // Registration triggers priority insertion, sibling ordering, depth shifts and
                // mask creation.
                motherContainer.AddPopPanel(this);
			}
		}

        /// <summary>
        /// Resolves the manager the same way show does when none is passed. Each call creates a
        /// fresh layout object, named for example "[ShopPanel] ", which stays hidden by its
        /// CanvasGroup until the content callback reveals it.
        /// </summary>
        public UIPanel setContent<T>(PanelDescriptor panelDesc = null, PopManager popManager=null) where T : UIPanel
        {
            if(popManager == null)
            {
                if (IsSystemDialog)
                {
                    popManager = SystemManager.getInstance().PopManager;
                }
                else
                {
                    IStage stage = SystemManager.getInstance().GetStage();
                    popManager = ((BaseStage)stage).PopMgr;
                }
            }

            layout_GameObject = new GameObject("[" + typeof(T).Name + "] ",
													new Type[] { typeof(RectTransform) });

			if (popManager != null)
			{
				layout_GameObject.transform.SetParent(popManager.PopRoot, false);
			}
			BaseStage.HideByCanvasGroup(layout_GameObject);

            System.Action<UIPanel, GameObject> onCreateCb = (UIPanel panel, GameObject go) =>
            {
                // If the dialog was disposed before the content arrived, the layout stays hidden
                // and IsInited stays false.
                if (IsDisposed)
                {
                    return;
                }

                prefab_GameObject = go;
                this.Holder = prefab_GameObject.AddComponent<PopLayoutHolder>();
                this.Holder.SetPopLayout(this);
                setCammandProvider(this, go);
                if (prefab_GameObject != null)
                {
                    TKUIBehaviour.InitObjectProperty(this, prefab_GameObject);
                }

                // IsInited is set before NotifyLoaded, so callbacks added during notification run
                // immediately instead of being queued.
                IsInited = true;
                NotifyLoaded();
                if (OnShowCB != null)
                {
                    OnShowCB();
                }
                if (motherContainer != null)
                {
                    motherContainer.HandPreDialogState();
                }
                // Revealing comes last, after providers, properties and callbacks are in place.
                BaseStage.ShowByCanvasGroup(layout_GameObject);
            };

            if (panelDesc != null)
            {
                // resName is overwritten from the descriptor; dispose's log line uses it.
                this.resName = panelDesc.Name;
            }
            uiPanel = PanelManager.ShowPanel<T>(panelDesc, layout_GameObject, onCreateCb);

			return uiPanel;
        }

        //点击空白区是否关闭
        public virtual void disposeOutTouch()
        {
            dispose();
        }

        /// <summary>
        /// RemovePopPanel runs on every call but ignores a layout that is no longer listed. The
        /// release list and DisposeCallback run only on the first call, while the callbacks are
        /// cleared each time. Unregistering comes first, so OnHideCB still fires before it is
        /// nulled.
        /// </summary>
        public virtual void dispose()
        {
            if(motherContainer!=null)
            {
                motherContainer.RemovePopPanel(this);
            }

            if (!IsDisposed)
            {
                IsDisposed = true;
                if (uiPanel != null)
                {
                    // Marks the panel so its own code can tell that the dialog is gone.
                    uiPanel.HasDisposed = true;
                }

                ExtendReleaseList.DisposeReleaseList(this);

                if (DisposeCallback != null)
                {
                    DisposeCallback();
                }
            }

            this.DisposeCallback = null;
            this._loadedCallback = null;
            this.OnShowCB = null;
            this.OnHideCB = null;
            Diagnostic.Log("PopLayout[{0}] dispose", resName);
        }

        /// <summary>
        /// Every TKCommandBinder, inactive ones included, gets this provider. Only the first
        /// TKCommandBridge returned by GetComponentInChildren is wired.
        /// </summary>
        private void setCammandProvider(WelviVio.ICammandProvider cp, GameObject go)
        {
            if (go == null)
            {
                return;
            }

            WelviVio.TKCammandBinder[] cbs = go.GetComponentsInChildren<WelviVio.TKCammandBinder>(true);
            if (cbs != null)
            {
                for (int i = 0; i < cbs.Length; i++)
                {
                    if (cbs[i] != null)
                    {
                        cbs[i].CmdProvider = cp;
                    }
                }
            }

            TKCommandBridge cbss = go.GetComponentInChildren<TKCommandBridge>();
            if (cbss != null)
            {
                cbss.CommandProvider = cp;
            }
        }

        /// <summary>
        /// A null callback is ignored. Once the dialog is inited, the callback runs at once; before
        /// that, it is queued for NotifyLoaded.
        /// </summary>
        public virtual void AddNotifyLoadedCB(Action cb)
        {
            if (cb != null)
            {
                if (IsInited)
                {
                    cb();
                }
                else if (this._loadedCallback == null)
                {
                    this._loadedCallback = cb;
                }
                else
                {
                    this._loadedCallback += cb;
                }
            }
        }
        /// <summary>
        /// Does not clear the queue, so calling it again re-invokes every queued callback.
        /// </summary>
        public virtual void NotifyLoaded()
        {
            if (this._loadedCallback != null)
            {
                _loadedCallback();
            }
        }

        /// <summary>
        /// Returns null until the content has loaded, so call it after IsInited or from a loaded
        /// callback.
        /// </summary>
        public T AddScript<T>() where T : PopLayoutBehaviour
        {
            if (prefab_GameObject != null)
            {
                T bh = prefab_GameObject.AddComponent<T>();
                bh.SetLayout(this);
                return bh;
            }
            return null;
        }

        public T GetScript<T>() where T : PopLayoutBehaviour
        {
            if (prefab_GameObject != null)
            {
                T bh = prefab_GameObject.GetComponent<T>();
                return bh;
            }
            return null;
        }



        /// <summary>
        /// index is a position in the manager's list, but the blur background shares the same root,
        /// so the sibling index is adjusted. Example: blur at sibling 2, index 3 becomes 4. If the
        /// blur sits exactly at index, an inactive blur also shifts it to index+1; an active blur
        /// is pushed above the layout. Without a blur object, nothing is moved.
        /// </summary>
        public void SetLayoutSiblingIndex(int index)
        {
            if (motherContainer._blurBG != null)
            {
                var theIndex = motherContainer._blurBG.transform.GetSiblingIndex();
                if (theIndex < index)
                {
                    index++;
                }
                else if (theIndex == index)
                {
                    bool isActive = motherContainer._blurBG.activeSelf;
                    if (isActive == false)
                    {
                        index++;
                    }
                }
                this.layout_GameObject.transform.SetSiblingIndex(index);
            }


        }

		public bool isFakeHide
		{
			get{
				return is_fake_hide;
			}
		}

		/// <summary>
		/// occur when another dialog be show .
		/// </summary>
		public void OnFakeHide()
		{
			if (is_fake_hide) {
				return;
			}

			if (uiPanel != null) {
				uiPanel.Hide();
			}

			is_fake_hide = true;
		}
			
		public void OnFakeShow()
		{
			if (!is_fake_hide) {
				return;
			}

			if(uiPanel!=null){
				uiPanel.Show ();
			}


			is_fake_hide = false;
		}

		public static Color ms_AlphaColor = Color.black;

		/// <summary>
		/// Acts only when the new alpha background method is enabled and this dialog uses an alpha
		/// mask.
		/// </summary>
		public void OnZOrderChanged(bool isTop)
		{
			if (CalvaLorConfig.Instance.IsNewAlphaBGMethod() && isAlphaMask)
			{
				if (isTop)
				{
					AlphaBackGroundUtil.ShowAlphaBG(this);
				}
				else
				{
					AlphaBackGroundUtil.HideAlphaBG(this);
				}


			}
		}
	}

    /// <summary>
    /// 
    /// 脚本的生命周期与关联的界面相关联，通过界面的脚本反向关联，可以快速访问到脚本本身。
    ///  仅能作为界面的 Behaviour 脚本，并不是一个系统行为脚本。
    /// 
    /// 比如：dismiss 界面的时候，脚本自动就析构掉，通过界面可以访问到脚本本身。
    /// 所以脚本的命名有约定，应以 XXXView 结尾，通常放在界面的同名文件夹下面。
    /// 
    /// 
    /// 实际使用说明：
    ///     如果需要定义一个界面单独的脚本，可以直接继承本类，重载相关方法；
    ///     在界面初始化之前的方法中，通过 layout.AddScript<XXXView>() 来添加这种脚本。
    ///     
    ///     如果想要获取界面上的脚本，通过 layout.GetScript<XXXView>() 来获取引用。
    /// </summary>
	public class PopLayoutBehaviour : TKUIBehaviour
	{
        /// <summary>
        /// Set by PopLayout.AddScript; it stays null if the behaviour was added some other way.
        /// </summary>
        protected PopLayout layout;

		public PopLayoutBehaviour ()
		{

		}

        public void SetLayout(PopLayout layout)
        {
            this.layout = layout;
        }

        /// <summary>
        /// Closes the owning dialog through the normal dispose path; it does nothing if SetLayout
        /// was never called.
        /// </summary>
        public void Dispose()
        {
            if (layout != null)
            {
                layout.dispose();
            }
        }
	}
}
