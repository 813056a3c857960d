/*
 * Chooses where asset bundle files are read from, checked in order: the editor path from
 * CalvaLorConfig, the web page's directory plus "/StreamingAssets", dataPath plus "!assets" on
 * mobile or console, otherwise TKApplication.AssetPath.
 */
using UnityEngine;
using System.IO;

namespace CalvaLor {
public static class AssetBundleFileLoader
{
	public static string AssetbundleFilesRootPath;

	public static string GetFilesRelativePath()
	{
		if(Application.isEditor)
		{
			return CalvaLorConfig.Instance.EditorAssetBundleFileRelativePath();
		}
		else if (Application.isWebPlayer)
		{
			return Path.GetDirectoryName(Application.absoluteURL).Replace("\\", "/") + "/StreamingAssets";
		}
		else if(Application.isMobilePlatform ||Application.isConsolePlatform)
		{
			return Application.dataPath + "!assets";
		}
		else
		{
			return TKApplication.AssetPath;
		}
	}
}
}
