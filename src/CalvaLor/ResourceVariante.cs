/*
 * Holds a global variant suffix, and when a bundle named with that suffix exists, it redirects a
 * bundle and asset request to the variant.
 */
namespace CalvaLor
{
	public static class ResourceVariante
	{
		private static string _variantName = string.Empty;
		public static void SetVarianteName(string variant)
		{
			_variantName = variant;
		}
		
		/// <summary>
		/// 判定assetbundle是否带有变种，带有变种则同时改变了变量值
		/// </summary>
		/// <param name="assetbundle">Assetbundle.</param>
		/// <param name="assetName">Asset name.</param>
		public static bool CheckAssetVariante(ref string assetbundle, ref string assetName)
		{
			string oldAssetbundle = assetbundle;
			string oldAssetName = assetName;
			
			// With no variant set, both refs stay unchanged.
			if( string.IsNullOrEmpty(_variantName) ) return false;
			
			bool isAssetndleVariante = AssetBundleManager.CheckAssetBundleExist(oldAssetbundle+_variantName);
			if( isAssetndleVariante )
			{
				// The same suffix is appended to both names: with variant "_hd", bundle "ui/main"
				// and asset "icon" become "ui/main_hd" and "icon_hd".
				assetbundle = oldAssetbundle + _variantName;
				assetName = oldAssetName + _variantName;
				return true;
			}
			
			return false;
		}
	}
}
