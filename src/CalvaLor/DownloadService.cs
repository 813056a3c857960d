/*
 * Keeps one ImageDownloader per cache path and creates its directory on the first request. It
 * registers itself in Services, and through it the downloaders find each other for shared memory
 * hits and file updates. Cache trimming and teardown are passed on to every downloader it holds.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace CalvaLor {
public class DownloadService : ServiceBehaviour,IService
{
	//记录所有的Downloader
	Dictionary<string, ImageDownloader> _downloaderDic = new Dictionary<string, ImageDownloader>();
	public DownloadService()
	{}

	public Dictionary<string, ImageDownloader> GetDownloaderDic()
	{
		return _downloaderDic;
	}
	#region Overrides
	/// <summary>
	/// Registering here makes this instance the one that ImageDownloader reaches through
	/// Services.GetService when it scans its peers.
	/// </summary>
	protected override IEnumerator BindService() 
	{
		Services.AddService<DownloadService>(this);
		yield break;
	}
	
	//初始化ImageDownloader 用时需要创建文件路径
	public ImageDownloader GetDownloader(DownloadCacheInfo cacheInfo)
	{
		if (cacheInfo != null)
		{
			// Downloaders are keyed by the original cachePath, so a later call returns the same
			// instance even after its directory was renamed below.
			if (_downloaderDic.ContainsKey(cacheInfo.cachePath))
			{
				return _downloaderDic[cacheInfo.cachePath];
			}
			
			string dirctoryPath = TKApplication.StoragePath + cacheInfo.cachePath + "/";
			if (!Directory.Exists(dirctoryPath))
			{
				try
				{
					Directory.CreateDirectory(dirctoryPath);
				}
				catch (Exception e)
				{
					// A failed create is only logged; the downloader is still built on that path.
					Diagnostic.Error("创建目录失败：{0}",dirctoryPath);
					Diagnostic.Error(e);
				}
			}
			else if (Directory.GetFileSystemEntries(dirctoryPath).Length == 0)
			{
				//如果是空目录则重命名目录名字，保证缓存一定能写入和使用
				string defaultPath = DateTime.Now.ToString("MMddHHmm");
				// The new name is defaultPath followed by an eight-digit month, day, hour and
				// minute stamp; if Move throws, dirctoryPath keeps the old path and nothing is
				// saved.
				string newPath = TKApplication.StoragePath + cacheInfo.defaultPath + defaultPath + "/";
				try
				{
					Directory.Move(dirctoryPath, newPath);
					dirctoryPath = newPath;
					DownloadCacheInfo.SavaNewPath(cacheInfo.pathKey, cacheInfo.defaultPath + defaultPath, cacheInfo);
				}
				catch(Exception e)
				{
					Diagnostic.Error(e);
				}
			}
			ImageDownloader dl = new ImageDownloader(dirctoryPath, this, cacheInfo.cacheSize);
			_downloaderDic.Add(cacheInfo.cachePath, dl);
			return dl;
		}
		//返回空对象
		return null;
	}
	
	//检查每一个Downloader的缓存
	public void CheckCachedImages()
	{
		foreach (ImageDownloader imgD in _downloaderDic.Values)
		{
			if (imgD != null)
			{
				imgD.CheckCachedImages();
			}
		}
	}

	public void Destory()
	{
		foreach (ImageDownloader imgD in _downloaderDic.Values)
		{
			if (imgD != null)
			{
				imgD.Destroy();
			}
		}
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Destory();
	}
	#endregion
}
}
