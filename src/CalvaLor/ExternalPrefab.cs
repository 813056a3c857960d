using UnityEngine;
using System.Collections.Generic;
using System;
using CalvaLor;

namespace CalvaLor
{
	/// <summary>
	/// Attaches an instance of a prefab under this object. The prefab is either assigned directly
	/// or named by AssetPathName as "bundle|resource". Loaded assets go on AutoReleaseList and are
	/// released in OnDestroy.
	/// </summary>
	public class ExternalPrefab : MonoBehaviour, IPrebuildComponent, IReleaseList
	{
		public enum AttachMode
		{
			Reset, Local, World 
		}

		/// <summary>
		///  运行时读取的 prefab 对象.
		/// </summary>
		public GameObject prefab;

		/// <summary>
		///  prefab 对象被实例化出来后的名字.
		/// </summary>
		public string instanceName;

		/// <summary>
		///  prefab 对象被实例化出来后与父对象的关系, 默认是重置到 transform 中.
		///  Reset 的变换信息保存在 transform 对象中, Local 和 World 的变换信息在 transform 和 instance 中都保存, 当 transform 和 instance 
		///  中都保存的变换信息有不同时, 会导致界面变形
		/// </summary>
		public AttachMode attachMode;

		/// <summary>
		///  prefab 对象被实例化出来后的层级别
		/// </summary>
		public int hierarchyLevel = -1;

		/// <summary>
		///  运行时的参数，用于创建实例后，从实例内取控制器并初始化
		///  
		/// </summary>
		public string param;

		/// <summary>
		/// 优先级，0为Awake时，其它为Start时，越大越后
		/// </summary>
		public int loadPriority = 0;

		/// <summary>
		///  未编译时去 AssetBundle 找对象.
		/// </summary>
		public string AssetPathName;

		/// <summary>
		/// 是否应用层级，开启后整个子集层级都改变
		/// </summary>
		public bool applyLayer;

		/// <summary>
		/// 弱应用，仅在真正要用时再加载
		/// </summary>
		public bool weakness;

		/// <summary>
		///  显示的实例.
		/// </summary>
		[SerializeField] private GameObject _instance = null;

		/// <summary>
		/// Set while an asset-bundle load is pending, so a second read does not start another one.
		/// </summary>
		private bool _loading;

		/// <summary>
		/// Gets the instance.
		/// </summary>
		public GameObject instance
		{
			get
			{
				// Reading this property loads the prefab on demand, so it can return null while an
				// asset-bundle load is still pending or after it failed.
				if(_instance == null)
					LoadPrefab();
				return _instance;
			}
		}

		private void Awake()
		{
			// Priority 0 loads at once in Awake. Any positive value defers the load to Start as a
			// queued expensive task.
			if(loadPriority == 0)
				CheckInstance();
		}

		private void Start ()
		{
			if (loadPriority > 0) {
				
				// Larger loadPriority values load later; the task queue runs higher priorities first.
				SystemManager.getInstance ().PostExpensiveTask (this, "LoadExternal", CheckInstance, 100 - loadPriority);
			}
		}
		/// <summary>
		/// Adds to queue.
		/// </summary>
		private void AddThisToQueue()
		{
			CheckInstance ();
		}

		/// <summary>
		/// Checks the instance.
		/// </summary>
		public void CheckInstance()
		{
			if (_instance == null)
				LoadPrefab ();
		}

		/// <summary>
		/// Loads the prefab.
		/// </summary>
		[ContextMenu("LoadPrefab")]
		public void LoadPrefab()
		{

			// In the editor any existing instance is destroyed immediately first, so reloading
			// from the context menu never leaves duplicates.
			if(Application.isEditor)
			{

				DestroyPrefabImmediate();

				LoadEditorPrefab();
			}
			else
			{
				LoadRuntimePrefab();
			}
		}

		/// <summary>
		/// Loads the editor prefab.
		/// </summary>
		void LoadEditorPrefab()
		{
		}

		/// <summary>
		/// 在场景上添加上实例对象之后的对Instance进行的处理.
		/// </summary>
		void InitInstance(GameObject newInstance)
		{
			_instance = newInstance;
			if (_instance == null)
			{
				return;
			}

			// An empty instanceName keeps the name Unity gave the clone.
			string name = string.IsNullOrEmpty (instanceName) ? newInstance.name : instanceName;
			_instance.name = name;
			if (attachMode == AttachMode.Reset)
			{
				// 添加到显示对象.
				_instance.transform.SetParent (transform, false);
				// In Reset mode the local transform is zeroed. A RectTransform is also stretched
				// to fill its parent, so only this object's transform decides placement.
				ResetTransform (_instance.transform);
				//如果是RectTransform，其设置为充满父对象			
				if (_instance.transform is RectTransform)
				{
					var prefabRectTransform = _instance.transform as RectTransform;
					FillRectTransform (prefabRectTransform);
				}
			}
			else if (attachMode == AttachMode.Local)
			{
				_instance.transform.SetParent (transform, false);
			}
			else if (attachMode == AttachMode.World)
			{
				if (_instance.transform is RectTransform)
				{
					// In World mode a UI instance is first placed under the root canvas, or else
					// the scene root, with its local layout. It is then reparented here keeping
					// its world pose.
					Component root = GetRootCanvas (gameObject);
					if(root == null)
						root = GetRootTrans (gameObject);
					_instance.transform.SetParent (root.transform, false);
				}
				_instance.transform.SetParent (transform);
			}

			if (applyLayer)
			{
				SetLayerWithChildren (_instance, gameObject.layer);
			}
			// Only indices from 0 to childCount are applied. The default of -1 leaves the sibling
			// order alone.
			if (hierarchyLevel >= 0 && hierarchyLevel <= transform.childCount)
			{
				_instance.transform.SetSiblingIndex (hierarchyLevel);
			}
		}

		/// <summary>
		/// Loads the runtime prefab.
		/// </summary>
		void LoadRuntimePrefab()
		{
			if(prefab)
			{
				InitInstance(Instantiate(prefab) as GameObject);
			}
			else if( !_loading && string.IsNullOrEmpty( AssetPathName ) == false )
			{
				// The path must split into exactly two parts, for example "ui|ItemCell". Any other
				// shape only logs a warning.
				string[] pathName = AssetPathName.Split('|');
				if(pathName.Length == 2)
				{
					string 	bundleLabel = pathName[0];
					string 	resName	= pathName[1];
					// The callback may run later, so _instance stays null until it fires.
					_loading = true;
					ResourceUtil.LoadAssetToReleaseList<GameObject>(bundleLabel,resName,(go,s)=>
					{
						_loading = false;
						if(go)
						{
							InitInstance(Instantiate(go) as GameObject);
						}
						else
						{
							Diagnostic.Error("weak external prefab load fail! "+this + " path:" + AssetPathName + " msg:"+s);
						}
					},this);
				}
				else
				{
					Diagnostic.Warn("weak external prefab load fail! " + this );
				}
			}
		}
		
		/// <summary>
		/// One shared buffer for SetLayerWithChildren, so that call must not be re-entered.
		/// </summary>
		static List<Transform> childrenCache = new List<Transform>();
		
		static Component GetRootTrans(GameObject go)
		{
			Transform rootTrans = go.transform;
			while(rootTrans.parent != null)
			{
				rootTrans = rootTrans.parent;
			}
			return rootTrans;
		}
		
		public static void SetLayerWithChildren(GameObject go, int layer)
		{
			childrenCache.Clear();
			// Passing true includes inactive children, so the whole subtree gets the layer.
			go.GetComponentsInChildren<Transform>(true, childrenCache);
			foreach (Transform t in childrenCache)
			{
				t.gameObject.layer = layer;
			}
		}
		
		private static Canvas GetRootCanvas(GameObject go)
		{
			Canvas canvas = go.GetComponentInParent<Canvas>();
			while (canvas != null)
			{
				if (canvas.isRootCanvas)
					break;
				// Climbs past nested canvases until it reaches one that is a root canvas.
				canvas = canvas.transform.parent.GetComponentInParent<Canvas>();
			}
			return canvas;
		}
		
		#region prefab creator
		
		/// <summary>
		/// Destroys the prefab immediate.
		/// </summary>
		[ContextMenu("DestroyPrefab")]
		public void DestroyPrefabImmediate()
		{
			if(_instance != null)
			{
				// The field is not cleared here; Unity's null check on destroyed objects makes it
				// compare equal to null afterwards.
				DestroyImmediate(_instance);
			}
		}
		
		/// <summary>
		/// Destroys the prefab.
		/// </summary>
		public void DestroyPrefab()
		{
			if(_instance != null)
			{
				// Destroy is deferred to the end of the frame, so the reference is cleared now to
				// let a later load create a new instance.
				Destroy(_instance);
				_instance = null;
			}
		}
		#endregion
		
		#region 自动加入加载队列的加载方法
		public List<IRefCounter> AutoReleaseList
		{
			get;
			set;
		}
		public LoadedAsset LoadAsset<T>(T go,AssetLoadCallback<T> cb) where T:UnityEngine.Object
		{		
			LoadedAsset ret = null;
			string[] pathName = AssetPathName.Split('|');
			if(pathName.Length == 2)
			{
				string 	bundleLabel = pathName[0];
				string 	resName	= pathName[1];
				ret = ResourceUtil.LoadAssetToReleaseList<T>(bundleLabel,resName,cb,this);			
			}
			return ret;
		}
		
		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		protected virtual void OnDestroy()
		{
			// Releases every asset loaded through this component.
			ExtendReleaseList.DisposeReleaseList(this);
		}
		#endregion
		
		#region scripts from UnityEngineEx
		/// <summary>
		/// Resets the transform.
		/// </summary>
		public static void ResetTransform(Transform target)
		{
			target.localPosition = Vector3.zero;
			target.localRotation = Quaternion.identity;
			target.localScale = Vector3.one;
		}
		
		/// <summary>
		/// Fills the RectTransform.
		/// </summary>
		public static void FillRectTransform(RectTransform target)
		{
			var anchorMin = target.anchorMin;
			var anchorMax = target.anchorMax;
			// Anchors at 0 and 1 with zero offsets make the rect exactly cover its parent.
			target.anchorMin = Vector2.zero;
			target.anchorMax = Vector2.one;
			target.offsetMin = Vector2.zero;
			target.offsetMax = Vector2.zero;
		}
		#endregion
	}

}
