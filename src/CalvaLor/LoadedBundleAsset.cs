/*
 * Holds the objects loaded from one asset bundle and finds one by name and exact type. IsLoaded is
 * true once AssetArr has been set, and Dispose clears it.
 */
using UnityEngine;
using System;

namespace CalvaLor
{	
	public class LoadedBundleAsset:IDisposable
	{
		public string AssetBundle { get; private set;}
		public UnityEngine.Object[] AssetArr { private get;set; }
		public bool IsLoaded { get { return AssetArr != null;} }

		public LoadedBundleAsset(string assetBundle)
		{
			AssetBundle = assetBundle;
		}

		public T GetAsset<T>(string assetName) where T: UnityEngine.Object
		{
			for (int i = 0; i < AssetArr.Length; ++i)
			{
				var obj = AssetArr[i];
				// The type test is exact, so an object whose type is a subclass of T does not
				// match.
				if (obj.name == assetName && obj.GetType() == typeof(T))
					return obj as T;
			}
			return null;
		}

		public void Dispose()
		{
			AssetArr = null;
		}
	}

}
