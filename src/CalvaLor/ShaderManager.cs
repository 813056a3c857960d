/*
 * Service that loads the base shader bundle during startup, and registers itself only after the
 * "TKMobileBlur" shader has finished loading. Two callbacks accept a loaded prefab that holds a
 * ShaderList and a ShaderVariantCollection to warm up.
 */
using UnityEngine;
using System.Collections;

namespace CalvaLor
{
	public class ShaderManager : ServiceBehaviour,IService
	{
		private ShaderList     _ShaderLst;
		private ShaderVariantCollection _shaderVariantColl;
		
		protected override IEnumerator BindService()
		{
			// load based shader first
			IAssetService assetServic = Services.GetService<IAssetService>();
			AssetBundleLoadRequest bundleLoadState = assetServic.LoadAssetBundle("shaders/based_shaders", null);
			LoadedAsset loadedAsset = assetServic.LoadAsset<Shader>("shaders/based_shaders","TKMobileBlur", null, false);
			
			ExtendRefCounter.Retain(loadedAsset); // 使用引用计数控制Shader卸载
			
			// Polls once per frame, so Services.GetService for this type returns null until the
			// shader has loaded.
			while (!loadedAsset.IsLoaded)
            {
                yield return null;
            }

			Services.AddService(this);
			yield return base.BindService();
		}
		
		public void OnShaderGameObjectLoadEnd(GameObject go, string shaderBundle)
		{
			// A copy is instantiated and kept across scene loads, so the ShaderList component
			// outlives scene changes.
			GameObject tmpGo = GameObject.Instantiate(go) as GameObject;
			GameObject.DontDestroyOnLoad(tmpGo);
			_ShaderLst = tmpGo.GetComponent<ShaderList>();
		}
		
		public void OnShaderVariantCollectionLoadEnd(ShaderVariantCollection collection, string shaderBundle)
		{
			_shaderVariantColl = collection;
			// WarmUp compiles the collection's shader variants up front.
			_shaderVariantColl.WarmUp();
		}
	}
}
