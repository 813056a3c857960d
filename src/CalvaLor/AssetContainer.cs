/*
 * Keeps a prefab's asset references and hands them out in two ways. Objects already linked in the
 * editor are picked from allTypesAsset by entry name or index and filtered by type. Bundle assets
 * are listed as "path|name" strings in assetBundleList and loaded on request through ResourceUtil,
 * with name lookups cached in a dictionary after their first hit. Each bundle load passes this
 * component to ResourceUtil as its release list, and OnDestroy disposes that list, which ties
 * those loads to the component's lifetime. Load callbacks reach the caller only while the
 * component's gameObject still compares non-null.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace CalvaLor
{
    /// <summary>
    /// A bundle asset entry. assetPathName must hold exactly one '|' between the bundle path and
    /// the asset name: "ui/icons|sword" gives path "ui/icons" and name "sword". The lookups and
    /// loads ignore any string of another shape.
    /// </summary>
    [System.Serializable]
    public class AssetItem
    {
        public string assetPathName;
        public string AssetType;
    }

    /// <summary>
    /// Groups several directly referenced objects under one name. The lookups return the first
    /// object in objectList whose type matches the request, so one name can yield different objects
    /// for different requested types.
    /// </summary>
    [System.Serializable]
    public class TypedAssetList
    {
        public string assetName;
        public List<UnityEngine.Object> objectList = new List<UnityEngine.Object>();
    }

    public class AssetContainer : MonoBehaviour, IPrebuildComponent, IReleaseList
    {
        [SerializeField]
        protected List<UnityEngine.Object> assetList;
        [SerializeField]
        protected List<AssetItem> assetBundleList;
        [SerializeField]
        protected List<TypedAssetList> allTypesAsset;

        public bool isWeakness = true;

        /// <summary>
        /// Maps an asset name to its entry in assetBundleList. LoadAssetByAssetName adds an entry
        /// on the first match, and no code here removes entries, so later edits to the list are not
        /// seen for names that are already cached.
        /// </summary>
        Dictionary<string, AssetItem> AssetDic = new Dictionary<string, AssetItem>();

        /// <summary>
        /// Release list exposed through IReleaseList. LoadAsset passes this component to
        /// ResourceUtil.LoadAssetToReleaseList, and OnDestroy hands the component to
        /// ExtendReleaseList for disposal.
        /// </summary>
        public List<IRefCounter> AutoReleaseList { get; set; }

        public List<UnityEngine.Object> AssetList
        {
            get
            {
                return assetList;
            }
        }

        public List<AssetItem> AssetBundleList
        {
            get
            {
                return assetBundleList;
            }
        }

        public List<TypedAssetList> AllTypesAsset
        {
            get
            {
                return allTypesAsset;
            }
        }

        /// <summary>
        /// Disposes the release list when the object is destroyed. A subclass that overrides this
        /// must call base, or the disposal is skipped.
        /// </summary>
        protected virtual void OnDestroy()
        {
            ExtendReleaseList.DisposeReleaseList(this);
        }

        /// <summary>
        /// Only the first entry with a matching name is searched. The outer break stops there even
        /// if none of that entry's objects match the type, so a later entry with the same name is
        /// never reached and the result is null.
        /// </summary>
        public UnityEngine.Object GetObjectByAssetName(string assetName, System.Type type)
        {
            UnityEngine.Object obj = null;

            foreach (var item in allTypesAsset)
            {
                if(item.assetName == assetName)
                {
                    foreach (var go in item.objectList)
                    {
                        if (type.IsInstanceOfType(go))
                        {
                            obj = go;
                            break;
                        }
                    }
                    break;
                }
            }

            return obj;
        }

        /// <summary>
        /// Returns the first object of the entry at index that is an instance of type, or null if
        /// the index is past the end or nothing matches. IsInstanceOfType also accepts subclasses
        /// and rejects null elements, so asking for UnityEngine.Object returns the entry's first
        /// non-null object.
        /// </summary>
        public UnityEngine.Object GetObjectByIndex(int index, System.Type type)
        {
            UnityEngine.Object obj = null;

            if(allTypesAsset.Count > index)
            {
                var item = allTypesAsset[index];

                foreach (var go in item.objectList)
                {
                    if (type.IsInstanceOfType(go))
                    {
                        obj = go;
                        break;
                    }
                }
            }

            return obj;
        }

        /// <summary>
        /// Finds the bundle entry for the name, from the cache or by scanning assetBundleList, then
        /// delegates to LoadAsset. If no entry matches, it logs and returns null. Misses are not
        /// cached, so each unknown name rescans the whole list.
        /// </summary>
        public LoadedAsset LoadAssetByAssetName(string assetName, System.Action<UnityEngine.Object, string> cb, System.Type type)
        {
            LoadedAsset obj = null;
            AssetItem item = null;
            if (AssetDic.ContainsKey(assetName))
            {
                item = AssetDic[assetName];
            }
            else
            {
                // The first entry with the name is used and cached.
                foreach (var a in AssetBundleList)
                {
                    string[] array = a.assetPathName.Split('|');
                    // Entries that do not split into exactly two parts are skipped, for example
                    // "a|b|c" or a plain name with no '|'.
                    if (array.Length == 2)
                    {
                        var name = array[1];
                        if (name == assetName)
                        {
                            item = a;
                            AssetDic.Add(assetName, a);
                            break;
                        }
                    }
                }
            }

            if (item == null)
            {
                Diagnostic.Log("****************************** AssetContainer LoadAssetByAssetName item == null ");
                return obj;
            }

            obj = LoadAsset(item, cb, type);

            return obj;
        }

        /// <summary>
        /// The index points into assetBundleList, not allTypesAsset. An index past the end logs and
        /// returns null.
        /// </summary>
        public LoadedAsset LoadAssetByIndex(int index, System.Action<UnityEngine.Object, string> cb, System.Type type)
        {
            LoadedAsset obj = null;

            AssetItem item = null;
            if (AssetBundleList.Count > index)
            {
                item = AssetBundleList[index];
            }

            if (item == null)
            {
                Diagnostic.Log("****************************** AssetContainer LoadAssetByIndex item == null ");
                return obj;
            }

            obj = LoadAsset(item, cb, type);

            return obj;
        }

        /// <summary>
        /// Splits the entry into path and name and starts a typed load with this component as the
        /// release list owner. Only Sprite, GameObject, Shader, Texture2D and Material are handled,
        /// and type is compared exactly. Any other type, a subclass of one of these, or a malformed
        /// entry returns null without loading.
        /// </summary>
        private LoadedAsset LoadAsset(AssetItem assetItem, System.Action<UnityEngine.Object, string> cb, System.Type type)
        {
            LoadedAsset obj = null;
            string[] nameArray = assetItem.assetPathName.Split('|');
            if (nameArray.Length == 2)
            {
                var path = nameArray[0];
                var name = nameArray[1];

                // Every branch builds the same forwarding wrapper. AssetLoadCallback is generic
                // while cb takes UnityEngine.Object, so the wrapper only adapts the delegate type
                // for ResourceUtil.
                if (type == typeof(UnityEngine.Sprite))
                {
                    AssetLoadCallback<Sprite> call = (Sprite go, string nameString) =>
                    {
                        // The caller's callback runs only if the component's gameObject compares
                        // non-null under Unity's equality and the caller supplied a callback.
                        if (this.gameObject != null)
                        {
                            if (cb != null)
                            {
                                cb(go, nameString);
                            }
                        }
                    };

                    obj = ResourceUtil.LoadAssetToReleaseList<UnityEngine.Sprite>(path, name, call, this);
                }
                else if (type == typeof(UnityEngine.GameObject))
                {
                    AssetLoadCallback<GameObject> call = (GameObject go, string nameString) =>
                    {
                        if (this.gameObject != null)
                        {
                            if (cb != null)
                            {
                                cb(go, nameString);
                            }
                        }
                    };

                    obj = ResourceUtil.LoadAssetToReleaseList<UnityEngine.GameObject>(path, name, call, this);
                }
                else if (type == typeof(UnityEngine.Shader))
                {
                    AssetLoadCallback<Shader> call = (Shader go, string nameString) =>
                    {
                        if (this.gameObject != null)
                        {
                            if (cb != null)
                            {
                                cb(go, nameString);
                            }
                        }
                    };

                    obj = ResourceUtil.LoadAssetToReleaseList<UnityEngine.Shader>(path, name, call, this);
                }
                else if (type == typeof(UnityEngine.Texture2D))
                {
                    AssetLoadCallback<Texture2D> call = (Texture2D go, string nameString) =>
                    {
                        if (this.gameObject != null)
                        {
                            if (cb != null)
                            {
                                cb(go, nameString);
                            }
                        }
                    };

                    obj = ResourceUtil.LoadAssetToReleaseList<UnityEngine.Texture2D>(path, name, call, this);
                }
                else if (type == typeof(UnityEngine.Material))
                {
                    AssetLoadCallback<Material> call = (Material go, string nameString) =>
                    {
                        if (this.gameObject != null)
                        {
                            if (cb != null)
                            {
                                cb(go, nameString);
                            }
                        }
                    };

                    obj = ResourceUtil.LoadAssetToReleaseList<UnityEngine.Material>(path, name, call, this);
                }
            }

            return obj;
        }
    }
}
