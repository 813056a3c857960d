/*
 * Reads asset-bundle manifests into per-bundle descriptions holding a CRC, a hash, and asset names
 * with memory sizes. The built-in manifest and an external one go into separate tables behind one
 * static instance. Load parses the built-in text first and sets ResourceVersion. LoadExternal then
 * reads the external file and keeps it only if its version is newer within the same base version;
 * otherwise it deletes the external folder and file. Lookups take an external flag that chooses
 * the table, and they fall back from exact to case-insensitive asset-name matching.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace CalvaLor
{

	[System.Serializable]
	public class TKAssetDesc
	{
		/// <summary>
		/// CreateDict fills only AssetName and MemorySize; the other fields keep their defaults.
		/// </summary>
		public string AssetName;
		public int MemorySize;
		public int MemoryUsageFlag;	// 1 - Editor,2 - GC_Full
		public long lastWriteTime;
	}

	[System.Serializable]
	public class TKAssetbundleDesc
	{
		public string Name;
		public uint CRC;
		public Hash128 Hash;
		/// <summary>
		/// 资源项数组
		/// </summary>
		public TKAssetDesc[] Assets;
	}

	/// <summary>
	/// 此数据表的存取以assetbundle为标识
	/// </summary>
	public class TKAssetDatabase
	{
		private static TKAssetDatabase _instance;
        static TKAssetDatabase()
        {
            _instance = new TKAssetDatabase();
        }
		private Dictionary<string, TKAssetbundleDesc> _assetDatabaseDict = new Dictionary<string, TKAssetbundleDesc>();
		private Dictionary<string, TKAssetbundleDesc> _assetDatabaseDictExternal = new Dictionary<string, TKAssetbundleDesc>();

		public int ResourceVersion { get; private set; }
		
		public static TKAssetDatabase Instance { get { return _instance;} }
		
		/// <summary>
		/// 根据assetbundle名读取描述
		/// </summary>
		/// <param name="assetbundle"></param>
		/// <returns></returns>
		public TKAssetbundleDesc GetAssetbundleDesc(string assetbundle, bool external = false)
		{
			TKAssetbundleDesc resultItemDesc = null;
			// The external flag only picks the table; a miss never falls back to the other table.
			var dict = external ? _assetDatabaseDictExternal : _assetDatabaseDict;
			if(dict.TryGetValue(assetbundle, out resultItemDesc))
			{
				return resultItemDesc;
			}

			return null;
		}

		public uint GetAssetBundleCRC(string assetbundle, bool external = false)
		{
			TKAssetbundleDesc desc = GetAssetbundleDesc(assetbundle, external);
			if (desc != null) {
				return desc.CRC;
			} else {
				// Unknown bundles return 0.
				return 0;
			}
		}

		public Hash128 GetAssetBundleHash(string assetbundle, bool external = false)
		{
			TKAssetbundleDesc desc = GetAssetbundleDesc(assetbundle, external);
			if (desc != null) {
				return desc.Hash;
			} else {
				return new Hash128 (0, 0, 0, 0);
			}

		}

		public TKAssetDesc GetAssetDesc(string assetbundle, string assetName, bool external = false)
		{
			// Null or empty names return null before any lookup.
			if (assetName == null || assetName.Length == 0)
				return null;

			TKAssetbundleDesc desc = GetAssetbundleDesc (assetbundle, external);
			if (desc == null) {
				return null;
			}
			
			TKAssetDesc resultDesc = null;
			if(desc.Assets != null)
			{
				for(int i = 0; i < desc.Assets.Length; ++i)
				{
					if(desc.Assets[i].AssetName == assetName)
					{
						resultDesc = desc.Assets[i];
						break;
					}
				}
				// The case-insensitive scan runs only when no exact match exists, so an exact
				// match wins over a name that differs only in case.
				if(resultDesc == null)
				{
					for(int i = 0; i < desc.Assets.Length; ++i)
					{
						if(string.Equals(assetName, desc.Assets[i].AssetName, System.StringComparison.OrdinalIgnoreCase))
						{
							resultDesc = desc.Assets[i];
							break;
						}
					}
				}
			}
			return resultDesc;
		}

		/// <summary>
		/// 加载资源检索文件
		/// </summary>
		/// <param name="fileStr"></param>
		public void Load(string fileStr)
		{
			Diagnostic.Log("Start loading internal AssetDatabase.manifest");
			using (StringReader reader = new StringReader (fileStr)) 
			{
				string line;
				line = reader.ReadLine ();
				// The first line is expected as key=version, and everything after the first '=' is
				// parsed as the integer version. The second line is skipped before the bundle
				// entries.
				line = line.Substring (line.IndexOf ("=") + 1);
				ResourceVersion = int.Parse (line);
				reader.ReadLine ();
				CreateDict (reader, this._assetDatabaseDict, false);
			}
		}
		
		/// <summary>
		/// 资源版本换算为母包版本
		/// </summary>
		/// <returns>The base version.</returns>
		/// <param name="resVer">Res version.</param>
		public static int ToBaseVersion(int resVer)
		{
			// Integer division: if BaseVersionSpliter returned 1000, resource versions 12005 and
			// 12987 would both map to base 12, while 13001 would map to 13.
			return resVer / CalvaLorConfig.Instance.BaseVersionSpliter();
		}
		
		public void LoadExternal()
		{
			string filePath = WelviVio.GameEnvironment.AssetConfigPath;
			Diagnostic.Log("Start loading external AssetDatabase.manifest:" + filePath);
			// When there is no external manifest, any leftover external bundle folder is deleted.
			if (!System.IO.File.Exists (filePath)) 
			{
				Diagnostic.Log("External AssetDatabase.manifest not exist");
				if (System.IO.Directory.Exists (AssetBundleManager.EXTERNAL_FOLDER))
					System.IO.Directory.Delete (AssetBundleManager.EXTERNAL_FOLDER,true);
				return;
			}
			using (var fs = System.IO.File.OpenRead(filePath)) 
			{
				using (StreamReader streamReader = new StreamReader(fs)) 
				{
					int externalResVersion = 0;
					string line;
					line = streamReader.ReadLine ();
					line = line.Substring (line.IndexOf ("=") + 1);
					externalResVersion = int.Parse (line);
					Diagnostic.Log ("external ResourceVersion:" + externalResVersion);
					// Load must run first, because the comparison uses its ResourceVersion.
					// Example with a splitter of 1000 and a built-in version of 12005: an external
					// 12010 is accepted, while 12000 (older) or 13001 (different base) causes the
					// folder and manifest to be deleted.
					if(externalResVersion > ResourceVersion && ToBaseVersion(externalResVersion) == ToBaseVersion(ResourceVersion))
					{
						ResourceVersion = externalResVersion;
					}
					else
					{
						// The reader and stream are closed explicitly so the file is no longer
						// held open when it is deleted below; the using blocks then dispose them
						// again.
						streamReader.Close ();
						fs.Close();

						if (System.IO.Directory.Exists (AssetBundleManager.EXTERNAL_FOLDER))
							System.IO.Directory.Delete (AssetBundleManager.EXTERNAL_FOLDER,true);
						System.IO.File.Delete (filePath);
						return;
					}
					streamReader.ReadLine ();
					CreateDict (streamReader, this._assetDatabaseDictExternal, true);
				}
			}
		}

		private void CreateDict(TextReader reader, Dictionary<string, TKAssetbundleDesc> dict, bool external)
		{
			dict.Clear();
			// Each bundle takes two lines: "name|crc|hash", then "asset,size|asset,size|...".
			// Reading stops at end of input, or at the first header that fails to parse; that
			// failure is logged, and bundles already read are kept.
			while (reader.Peek () > 0) 
			{
				TKAssetbundleDesc itemDesc = new TKAssetbundleDesc();
				var line = reader.ReadLine();
				var attrs = line.Split('|');
				try 
				{
					itemDesc.Name = attrs[0];
					itemDesc.CRC = uint.Parse(attrs[1]);
					itemDesc.Hash = Hash128.Parse(attrs[2]);

				} catch(System.Exception e) {
					Diagnostic.Error (e.Message);
					break;
				}
				
				List<TKAssetDesc> assetList = new List<TKAssetDesc>();
				line = reader.ReadLine();
				attrs = line.Split('|');
				for (int i = 0; i < attrs.Length; i++)
				{
					var assets = attrs[i].Split(',');
					// Items that do not split into exactly two comma parts are skipped, and a size
					// that fails to parse leaves MemorySize at 0.
					if(assets.Length == 2)
					{
						TKAssetDesc desc = new TKAssetDesc();
						desc.AssetName = assets[0];
						if (!int.TryParse(assets[1], out desc.MemorySize))
						{
						}
						assetList.Add(desc);
					}
				}
				itemDesc.Assets = assetList.ToArray();
				// A duplicate bundle name throws here, because Dictionary.Add rejects repeated
				// keys.
				dict.Add(itemDesc.Name, itemDesc);
			}
			// A placeholder entry for the platform folder is added after the list so that lookups
			// for that name find a description. Its CRC is 1 in the external table and 0 in the
			// built-in one, and Add throws if the manifest already listed that name.
			TKAssetbundleDesc info = new TKAssetbundleDesc();	// avoid repeat load
			info.Name = BaseLoader.GetPlatformFolderForAssetBundles();
			info.CRC = external ? (uint)1 : (uint)0;
			dict.Add(info.Name, info);
			
			Diagnostic.Log ("Loading Success");
		}
	}
}
