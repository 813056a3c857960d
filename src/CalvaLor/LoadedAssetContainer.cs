/*
 * Tracks the LoadedAsset objects created from one asset bundle, and shares one static AssetCache
 * across every container. NewLoaedAsset creates and registers an entry, and GetLoaedAsset looks
 * one up by name. RemoveLoadedAsset drops an entry from the list without disposing it, while
 * UnloadUnusedAsset and Dispose release entries. Each lookup hit and each new entry is also handed
 * to the shared cache.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalvaLor
{
	/// <summary>
	/// 每个ab包创建一个
	/// </summary>
	public class LoadedAssetContainer:TKObject,System.IDisposable 
	{
		public string AssetBundlePath;
		
		private List<LoadedAsset> _loadedAssetList;
		
		
		/// <summary>
		/// The cache is static, so all containers feed the same one, and ClearAssetCache and
		/// ReduceAssetCache act on every bundle at once.
		/// </summary>
		private static AssetCache assetCache = new AssetCache();
		
		public static void ClearAssetCache()
		{
			assetCache.ClearCache();
		}
		
		public static void ReduceAssetCache()
		{
			assetCache.Capacity = 20;
			// 10 * 1024 * 1024 = 10,485,760.
			assetCache.MemCapacity = 10 * 1024 * 1024;
		}
		
		public LoadedAsset GetLoaedAsset(string pathInBundle)
		{
			// An exact, case-sensitive name match is tried first. The case-insensitive scan below
			// runs only when that fails, and it logs an error so that mismatched casing shows up.
			LoadedAsset resultAsset = _loadedAssetList.Find((LoadedAsset asset) => {return asset.AssetName == pathInBundle;});
			if( resultAsset == null )
			{
				for( int i=0; i<_loadedAssetList.Count; ++i )
				{
					if( string.Equals(pathInBundle,_loadedAssetList[i].AssetName,System.StringComparison.OrdinalIgnoreCase) )
					{
						resultAsset = _loadedAssetList[i];
						Debug.LogError("[Not match case at GetLoaedAsset] "+"assetName:"+pathInBundle+" --- "+_loadedAssetList[i].AssetName);
						break;
					}
				}
			}
			// Only hits reach the cache; a miss returns null and leaves the cache untouched.
			if( resultAsset != null ) assetCache.AddAssetToCache(resultAsset);
			return resultAsset; 
		}
		
		public LoadedAsset NewLoaedAsset(string bundlPath, string assetName, bool cacheable)
		{
			LoadedAsset la = new LoadedAsset(bundlPath, assetName, cacheable);
			_loadedAssetList.Add(la) ;
			assetCache.AddAssetToCache(la);
			return la;
		}
		
		public void RemoveLoadedAsset(string pathInBundle)
		{
			int index = 0;
			for( ; index < _loadedAssetList.Count; ++index )
			{
				if( _loadedAssetList[index].AssetName == pathInBundle ) break;
			}
			// Only the first entry with that exact name is removed, and it is not disposed.
			if( index < _loadedAssetList.Count ) _loadedAssetList.RemoveAt(index);
		}
		
		public void UnloadUnusedAsset()
		{
			for( int i=0; i<_loadedAssetList.Count; ++i )
			{
				// Entries that are still referenced or no longer alive are left alone, and
				// disposed entries stay in the list.
				if( _loadedAssetList[i] != null && _loadedAssetList[i].isAlive && _loadedAssetList[i].RefCount == 0 )
				{
					_loadedAssetList[i].Dispose();
				}
			}
		}
		
		public LoadedAssetContainer()
		{
			_loadedAssetList = new List<LoadedAsset>();
		}
		
		public LoadedAssetContainer(string assetBundle)
		{
			_loadedAssetList = new List<LoadedAsset>();
			AssetBundlePath = assetBundle;
		}
		
		public void Dispose()
		{
			for( int i=0;i<_loadedAssetList.Count; ++i )
			{
				if( _loadedAssetList[i] != null ) { _loadedAssetList[i].Dispose(); }
			}
			_loadedAssetList.Clear();
		}
		
	}
}
