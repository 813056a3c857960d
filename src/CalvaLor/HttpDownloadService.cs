/*
 * Downloads one URL into a file by splitting it into byte-range fragments that several worker
 * threads fill in a shared .ctmp file, saving progress to a .ccfg file so a later start can
 * resume. startDownloadService hops to the Unity main thread to start a repeating progress timer,
 * and runs the setup on a background ProxyThread. The setup builds or reloads a FlagmentManager
 * and starts DownloadTask threads that call back through TaskListener and ExceptionListener.
 * Failures open a retry dialog whose confirm button calls restartDownloadService, which may move
 * to the next proxy URL. When every fragment is done, handleDownloadEnd checks the CRC and renames
 * the temp file to destPath.
 */
using System;
using System.IO;
using System.Collections.Generic;

using UnityEngine;
using CalvaLor;
using CalvaLor.Item;
using System.Threading;

namespace CalvaLor
{
	public class HttpDownloadService : TaskListener, ExceptionListener
	{
		/// <summary>
		/// Suffixes appended to destPath: the .ctmp file receives the bytes at their final offsets
		/// and the .ccfg file holds the fragment state written by each progress tick.
		/// </summary>
		private static readonly string cfg_dotName = ".ccfg";
		private static readonly string tempFile_dotName = ".ctmp";

        /// <summary>
        /// Hosts tried after the original URL; CreateProxyUrlList puts each one in front of the
        /// original host and path.
        /// </summary>
        public static List<string> ProxyList = new List<string>()
        {
            "download.mirror.example"
        };

		/// <summary>
		/// Hash of fileURL, passed to both SerializeToFile and DeserializeFromFile of the .ccfg
		/// file; a load that returns false falls back to a fresh FlagmentManager.
		/// </summary>
		private int ID_HASH;
		private string fileURL;
		private string destPath;
		private DownloadListener downloadListener;
		private GameObject gameObject;
		private uint verifyCRC;
		private FlagmentManager flagMgr;
		private int totalSizeAllFlagment;
		/// <summary>
		/// Size from the caller, or zero or less to ask the server; it keeps the value that was
		/// passed in, so a restart probes the server again.
		/// </summary>
		private int totalSize = -1;
		private int MAX_THREAD_COUNT = 4;
		private float freCallback = 1f; 
		private Timer progressTimer;
		private long downloadStartTime;
		private long downloadEndTime;
		private string cfgPath;
		private string tempPath;
		public int Retry_Times = 3;
		private string IDFlag_NotifyRetryDialog;
		/// <summary>
		/// Set once per run under SyncLock so handleDownloadEnd runs only once, even when several
		/// tasks end together; startDownloadServiceImp clears it.
		/// </summary>
		private bool finished;
		private UnityEngine.Object SyncLock = new UnityEngine.Object();
        //信封域名地址列表
        List<string> _proxyUrlList = new List<string>();
        //初始使用原网址下载
        int _retryTimes = 0;
		/// <summary>
		/// Position in _proxyUrlList; only restartDownloadService raises it, and GetProxyUrl wraps
		/// it back into range.
		/// </summary>
		int _proxyIndex = 0;

		/// <summary>
		/// Wraps the three Action callbacks in a DownloadListenerWrapper and forwards to the
		/// listener overload.
		/// </summary>
		public void startDownloadService(string fileURL, string destPath, int totalSize, int MAX_THREAD_COUNT, Action<int, int, string> funcNotifyDownloadStart, Action<int, int, int> funcNotifyDownloadProgress, Action<int, int, string> funcNotifyDownloadEnd, GameObject gameObject=null, float freCallback=1.0f, uint verifyCRC= 0u)
		{
			var listener = new DownloadListenerWrapper();
			listener.setDownloadListenerAction(funcNotifyDownloadStart, funcNotifyDownloadProgress, funcNotifyDownloadEnd);
			startDownloadService( fileURL, destPath, totalSize, MAX_THREAD_COUNT, listener, gameObject, freCallback, verifyCRC);
		}
		
		public void startDownloadService(string fileURL, string destPath, int totalSize, int MAX_THREAD_COUNT, DownloadListener downloadListener, GameObject gameObject=null, float freCallback=1.0f, uint verifyCRC=0u)
		{
			// The timer is attached to a GameObject, so this setup must run on the Unity main
			// thread; a call from any other thread is queued on TaskInMainThread.
			var threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			//GameObject下的Timer需要在主线程执行
			Action taskAction = ( ) => {
				if (gameObject == null){
					gameObject = SystemManager.getInstance().gameObject;	
				}
				this.gameObject = gameObject;
				
				// Size probing, file creation and thread start-up do network and disk I/O, so they
				// run on a separate thread instead of the main thread.
				ProxyThread pt = new ProxyThread();
				pt.runAction = ( ) => {
					startDownloadServiceImp(fileURL, destPath, totalSize, MAX_THREAD_COUNT, downloadListener, freCallback, verifyCRC );
				};
				pt.start();

				if (gameObject != null)
				{
					// Repeats every freCallback seconds; progressCallback ignores ticks until
					// flagMgr exists.
					progressTimer = Timer.StartTimer(gameObject, progressCallback, freCallback, true, false); 
				}
			};
			if (threadID != SystemManager.getInstance().ID_MainThread)
			{
				//transfer to mainthread
				SystemManager.getInstance().TaskInMainThread += taskAction;
			}
			else {
				//invoke directly
				taskAction();
			}
		}

		private void startDownloadServiceImp(string fileURL, string destPath, int totalSize, int MAX_THREAD_COUNT, DownloadListener downloadListener, float freCallback=1.0f, uint verifyCRC=0u)
		{
			Diagnostic.Log("startDownloadService url:" + fileURL + "\ndestPath:" + destPath + "\n totalSize:" + totalSize + "   MAX_THREAD_COUNT:" + MAX_THREAD_COUNT);

			// Cleared at each start so that notifyTaskEnd can finish a restarted run.
			finished = false;

			CreateAllParentDirs(destPath);
            CreateProxyUrlList(fileURL);
            Diagnostic.Log("startDownloadService ProxyUrl = {0}", GetProxyUrl());

			downloadStartTime = System.DateTime.Now.Ticks;

			this.fileURL = fileURL;
			this.destPath = destPath;
			this.totalSize = totalSize;
			this.MAX_THREAD_COUNT = MAX_THREAD_COUNT;
			this.downloadListener = downloadListener;
			this.freCallback = freCallback;
			this.verifyCRC = verifyCRC;

			this.tempPath = destPath + tempFile_dotName;
			cfgPath = destPath + cfg_dotName;

			ID_HASH = fileURL.GetHashCode();
			IDFlag_NotifyRetryDialog = "NotifyRetryDialog@HttpDownloadService ID_HASH:" + ID_HASH;

			//保留50K，防止窗口过小无法显示问题。
			string path = System.IO.Path.GetDirectoryName(destPath);
			// Free space at the destination folder minus a 50 KB reserve, clamped at zero; zero
			// ends the run through notifyMemoryFull.
			var limit_max_size = Native.GetAvailableSize(path) - 50 * 1024;
			if (limit_max_size <= 0L)
			{
				limit_max_size = 0L;
			}
			if (limit_max_size == 0L)
			{
				notifyMemoryFull(0, -1, "存储空间严重不足,请清理重试!", limit_max_size);
				return;
			}
			// Up to Retry_Times attempts; an exception or a failed size probe moves on to the next
			// attempt, while a file too big for the free space stops the run at once.
			for (var i = Retry_Times; i > 0; i--) {
				flagMgr = null;
				try
				{
					flagMgr = createFlagmentManager(fileURL, ref totalSize, limit_max_size);
					if (flagMgr == null)
					{
						// totalSize is passed by ref, so after a probe it holds the server size.
						// Example: 300 MB file with 100 MB free asks the user to free (200 MB / 1
						// MB) + 1 = 201 MB.
						if (totalSize >= limit_max_size) 
						{
							notifyMemoryFull(0, totalSize, "存储空间不足,请清理"+((totalSize - limit_max_size) / 1024 / 1024 + 1)+"M以上，然后重试！", limit_max_size);
							return;
						}
						else
						{
							continue;
						}
					}
					break;
				}
				catch (Exception e)
				{
					Diagnostic.Error("[ERROR]createFlagmentManager at:" + e.ToString());
				}
			}

			// Every attempt failed, which usually means the size probe got no usable answer.
			if (flagMgr == null)
			{
				Diagnostic.Error("[ERROR]FlagmentManager is NULL");
				askRetryDownload("网络响应异常,请检查网络后重试。");
				return;
			}

			totalSizeAllFlagment = flagMgr.getTotalSize();

			//notify
			if (downloadListener != null)
			{
				downloadListener.notifyDownloadStart(flagMgr.getFlagmentCount(), totalSize, "开始下载");
			}

			// Example: MAX_THREAD_COUNT 0 with 20 fragments gives 20 / 3 = 6 threads; a value of
			// 12 is cut to 8, and with only 5 fragments the next check cuts it to 5.
			int threadCount = MAX_THREAD_COUNT;
			if (threadCount < 1)
			{
				threadCount = flagMgr.getFlagmentCount() / 3;
				if (threadCount < 1)
				{
					threadCount = 1;
				}
			}
			else if (threadCount > 8)
			{
				threadCount = 8;
			}

			if (threadCount > flagMgr.getFlagmentCount())
			{
				threadCount = flagMgr.getFlagmentCount();
			}

			//create threads
			for (var i = 0; i < threadCount; i++)
			{
				ProxyThread pt = new ProxyThread();
				// Each task gets the current proxy URL, the shared temp path and the same
				// FlagmentManager, with this service as both its task and exception listener.
				ITask t = new DownloadTask(GetProxyUrl(), tempPath, flagMgr, this, this);//create tasks
                pt.getTaskList().Add(t);//save task
                pt.start();//run task
			}
		}

		/// <summary>
		/// Returns a resumed or new FlagmentManager, or null when the size is unknown or the file
		/// cannot fit; totalSize is updated in place when probed.
		/// </summary>
		private FlagmentManager createFlagmentManager(string fileURL, ref int totalSize, long limit_max_size)
		{
			//test if the tmp and cfg exists.
			if (System.IO.File.Exists(tempPath) && System.IO.File.Exists(cfgPath))
			{
				try
				{
					FlagmentManager fem = new FlagmentManager(0, 0);
					// Resumes only when both files exist and the saved state loads; otherwise a
					// new manager is built, and an existing .ctmp is reused as it is.
					if (fem.DeserializeFromFile(cfgPath, ID_HASH))
					{
						return fem;
					}
				}
				catch (Exception e)
				{
					Diagnostic.Error("[ERROR]createFlagmentManager at:" + e.ToString());
				}	
			}

			//create new
			if (totalSize <= 0)
			{
				// A failed probe may already have called notifyDownloadError or notifyWebAuth on
				// this service.
				totalSize = HttpDownloader.getTotalSizeInNetStream(fileURL, this);
				if (totalSize <= 0)
				{
					Diagnostic.Error("HttpDownloadService: GetFileSize Error"); 
					return null;
				}
			}
			

			//create a temp file with the size.
			if (!System.IO.File.Exists(tempPath))
			{
				//out offset space.
				if (totalSize >= limit_max_size)
				{
					return null;
				}
				// Preallocates the full length so each thread can seek to its own offset and write
				// in place.
				FileStream fs = new FileStream(tempPath, FileMode.Create);
				fs.SetLength((long)totalSize);
				fs.Close();
			}

			//FLAGMENT_SIZE	
			int FLAGMENT_SIZE = 500 * 1024;
			// Fragment size grows with the file. Example: a 30 MB file is over 10 MB but not over
			// 40 MB, so it uses 2 MB fragments.
			if (totalSize > 100 * 1024 * 1024)
			{
				FLAGMENT_SIZE = 8 * 1024 * 1024; //8 mega
			}
			else if (totalSize > 40 * 1024 * 1024)
			{
				FLAGMENT_SIZE = 4 * 1024 * 1024; //4 mega
			}
			else if (totalSize > 10 * 1024 * 1024)
			{
				FLAGMENT_SIZE = 2 * 1024 * 1024; //2 mega
			}
			else if (totalSize > 4 * 1024 * 1024)
			{
				FLAGMENT_SIZE = 1 * 1024 * 1024; //1 mega
			}
			else
			{
				FLAGMENT_SIZE = 512 * 1024; //0.5 mega
				// A file smaller than 512 KB becomes a single fragment of its own size.
				if (FLAGMENT_SIZE > totalSize)
				{
					FLAGMENT_SIZE = totalSize;
				}
			}
			Diagnostic.Log("totalSize:" + totalSize + "  FLAGMENT_SIZE:" + FLAGMENT_SIZE);

			FlagmentManager m = new FlagmentManager(totalSize, FLAGMENT_SIZE);
			Diagnostic.Log("FlagmentManager:" + m.getFlagmentCount());
			return m;
		}


		
		/// <summary>
		/// Creates every directory named before a separator; the last segment is treated as a file
		/// name and not created. A separator at index 0 (an absolute path) is skipped, and a path
		/// that mixes '/' and '\' is split on '/' first.
		/// </summary>
		public static void CreateAllParentDirs(string path)
		{
			// Example: "/a/b/c.txt" creates "/a", then "/a/b", and stops because no separator
			// follows "c.txt".
			int i = 1;
			if (path != null && path.Length > 0)
			{
				while (true)
				{
					int j = path.IndexOf('/', i);
					if (j < 0)
					{
						j = path.IndexOf('\\', i);
					}
					
					if (j > 0)
					{
						string p = path.Substring(0, j);
						if (!System.IO.Directory.Exists(p))
						{
							System.IO.Directory.CreateDirectory(p);
						}
						i = j + 1;
					}else {
						break;
					}
				}
			}
		}
		
		
		
		/// <summary>
		/// Timer tick on the main thread: saves fragment state to the .ccfg file so an interrupted
		/// run can resume, then reports progress.
		/// </summary>
		public void progressCallback(object sender, TKEventArgs e)
		{
			if (flagMgr == null || progressTimer == null)
			{
				return;
			}
			flagMgr.SerializeToFile(cfgPath, ID_HASH);

			int networkSpeed = flagMgr.getNetworkSpeed();
			Diagnostic.Log("networkSpeed:" + networkSpeed + "k/s");
			
			
			//notify
			if (downloadListener != null)
			{
				downloadListener.notifyDownloadProgress(flagMgr.getDownloadedCount(), totalSizeAllFlagment, networkSpeed);
			}
		}
		
		public void close()
		{
			// Stops the workers through the manager and stops the timer; a null progressTimer also
			// makes later ticks return early.
			if (flagMgr != null)
			{
				flagMgr.close();
			}
			if (progressTimer != null)
			{
				progressTimer.StopTimer();
				progressTimer = null;
			}
		}
		
		public void notifyTaskStart(DownloadTask task)
		{

		}
		public void notifyFlagmentStart(DownFlagment flagment)
		{
			
		}
		public void notifyFlagmentEnd(DownFlagment flagment)
		{
			// A finished fragment resets the count of failures, so a proxy switch only follows
			// restarts that made no progress.
			_retryTimes = 0;
		}
		public void notifyTaskEnd(DownloadTask task)
		{
			//check all task end
			bool checkAllFlagmentDone = flagMgr.getDownloadedCount() >= totalSizeAllFlagment;
			// A task that ends early does not end the download; both all bytes counted and no
			// fragment in progress are required, then the lock makes the finish run once.
			if (checkAllFlagmentDone && flagMgr.getDownloadingFlagmentCount() == 0 && !finished)
			{
				lock (SyncLock)
				{
					if (!finished)
					{
						finished = true;
						handleDownloadEnd();
					}
				}
			}
		}

		/// <summary>
		/// Each error path stops the run before asking the user, so no workers or timer keep
		/// running behind the dialog.
		/// </summary>
		public void notifyDownloadError(int downloadedCount, int totalSize, string des)
		{
			Diagnostic.Error("notifyDownloadError:" + des + " downloadedCount:" + downloadedCount + " totalSize:" + totalSize);
			close();
			askRetryDownload(des);
		}
		
		public void notifyMemoryFull(int downloadedCount, int totalSize, string des, long space_usable)
		{
			Diagnostic.Error("notifyMemoryFull:" + des + " space_usable:" + space_usable);
			close();
			askRetryDownload(des);
		}

		public void notifyWebAuth(string des)
		{
			Diagnostic.Error("notifyWebAuth:" + des);
			close();
			askRetryDownload(des);
		}
		
		
		/// <summary>
		/// Always runs on the main thread; the dialog id keeps a second failure from opening
		/// another dialog while one is shown.
		/// </summary>
		public void askRetryDownload(string des, bool forceChangeProxy = false)
		{
			//transfer to mainthread
			SystemManager.getInstance().TaskInMainThread += () => {
				PopLayout layout = SystemManager.getInstance().PopManager.FindFirstPopLayoutByID(IDFlag_NotifyRetryDialog);
				if (layout == null)
				{
					Dialog d = DefaultDialogUtils.ShowTxtDialog(des, true, () => {
						restartDownloadService( forceChangeProxy );
					}, null, true, true, true);
					d.id = IDFlag_NotifyRetryDialog;
				}
			};
		}
		
		/// <summary>
		/// Closes the retry dialog if it is open, on the main thread.
		/// </summary>
		public void closeRetryDownload()
		{
			var threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;
			Action taskAction = delegate() {
				PopLayout layout = SystemManager.getInstance().PopManager.FindFirstPopLayoutByID(IDFlag_NotifyRetryDialog);
				if (layout != null)
				{
					layout.dispose();
				}
			};
			if (threadID != SystemManager.getInstance().ID_MainThread)
			{
				//transfer to mainthread
				SystemManager.getInstance().TaskInMainThread += taskAction;
			}
			else {
				//invoke directly
				taskAction();
			}
		}
		
		public void restartDownloadService( bool forceChangeProxy )
		{
            // Example with one proxy: the first two restarts reuse the current URL; the third
            // resets the count and moves _proxyIndex to the next URL.
            _retryTimes++;
            //更换信封域名
            if (_retryTimes > 2 || forceChangeProxy)
            {
                _retryTimes = 0;
                _proxyIndex++;
            }
			
			
			closeRetryDownload();
			close();
			// Starts again with the stored arguments; a resumable .ccfg/.ctmp pair lets the new
			// run continue where the old one stopped.
			startDownloadService(this.fileURL, this.destPath, this.totalSize, this.MAX_THREAD_COUNT, this.downloadListener, this.gameObject, this.freCallback, this.verifyCRC);
		}

        public void CreateProxyUrlList(string fileURL)
        {
            _proxyUrlList.Clear();
            _proxyUrlList.Add(fileURL);
            if (ProxyList != null && ProxyList.Count > 0)
            {
                string header = null;
                string body = null;

                if (fileURL.ToLower().StartsWith("http://"))
                {
                    header = "http://";
                    body = fileURL.Substring((header as string).Length);
                }
                else if (fileURL.ToLower().StartsWith("https://"))
                {
                    header = "https://";
                    body = fileURL.Substring((header as string).Length);
                }
                else
                {
                    header = "http://";
                    body = fileURL;
                }

                foreach (var proxy in ProxyList)
                {
                    var proxyUrl = header + proxy + "/" + body;
                    _proxyUrlList.Add(proxyUrl);
                }
            }
        }

        public string GetProxyUrl()
        {
            if (_proxyUrlList != null && _proxyUrlList.Count > 0)
            {
                // Writes the wrapped index back, so it always stays within the list.
                _proxyIndex = _proxyIndex % _proxyUrlList.Count;
                return _proxyUrlList[_proxyIndex];
            }
            else
            {
                return this.fileURL;
            }
        }

		/// <summary>
		/// Stopping the timer before the .ccfg file is deleted keeps a later progress tick from
		/// writing it again.
		/// </summary>
		public void handleDownloadEnd()
		{
			//关闭提示界面
			closeRetryDownload();
			//close it
			close();

			//统计下载时间
			downloadEndTime = System.DateTime.Now.Ticks;
			// Ticks are 100 ns, so 10,000,000 ticks make one second.
			int costSecond = (int)((downloadEndTime - downloadStartTime) / 10000000);
			
			
			//删除临时文件.ccfg
			if (System.IO.File.Exists(cfgPath))
			{
				// With the .ccfg gone, a later start cannot resume, and the next run builds a
				// fresh FlagmentManager.
				try {
					System.IO.FileInfo t = new System.IO.FileInfo(cfgPath);
					t.Delete();
				}catch (Exception e)
				{
					Diagnostic.Error("[ERROR]Delete:" + cfgPath + " at:" + e.ToString());
				}
			}
			
			//校验并更改或者删除.ctmp文件 
			if (verifyCRC > 0)
			{
				//检查是否与verifyCRC
				uint crc = FileUtils.getCRC(tempPath);
				Diagnostic.Log("verifyCRC:" + verifyCRC.ToString("X8") + ", FileCRC:" + crc.ToString("X8"));
			    // A CRC of zero means no check is made.
			    if (verifyCRC != crc)
			    {
                    Diagnostic.Error("验证CRC失败 verifyCRC:" + verifyCRC.ToString("X8") + ", crc:" + crc.ToString("X8") + " tempPath:" + tempPath);
                    uint mod_crc;
                    // Also reports the CRC of the first 1024 bytes (or fewer) with the mismatch to
                    // help tell where the bad content came from.
                    long head_size = FileUtils.TryGetCRC(tempPath, out mod_crc, 0L, 1024L);
                    Diagnostic.Log("下载文件的前{0}字节 CRC = {1}", head_size, mod_crc.ToString("X8"));
                    Diagnostic.ReportError("crc_mismatch", string.Format("[right]={0},[wrong]={1},[{2}]={3}", verifyCRC.ToString("X8"), crc.ToString("X8"), head_size, mod_crc.ToString("X8")));
			        try
			        {
			            // Deleting the bad temp file makes the retry download everything again,
			            // and the forced proxy change moves it to the next URL.
			            var info = new FileInfo(tempPath);
			            if (info.Exists)
			            {
                            info.Delete();
			            }
			        }
			        catch (Exception e)
			        {
                        Diagnostic.Error("[ERROR]MoveTo:" + destPath + " at:" + e.ToString());
			        }
			        askRetryDownload("很遗憾下载出现了异常，验证CRC失败，请重新尝试！", true);
			        return;
			    }


			}
			else
			{
				Diagnostic.Log("No need to verify CRC!");
			}
			//copy done
			if (tempPath.CompareTo(destPath) != 0)
			{
				//delte old destPath
				try {
					// The old file is removed first because MoveTo does not overwrite an existing
					// target.
					System.IO.FileInfo t = new System.IO.FileInfo(destPath);
					if (t.Exists)
					{
						t.Delete();
					}
				}catch (Exception e)
				{
					Diagnostic.Error("[ERROR]Delete:" + destPath + " at:" + e.ToString());
				}
				
				
				//rename .ctmp to destPath
				try {
					System.IO.FileInfo t = new System.IO.FileInfo(tempPath);
					if (t.Exists)
					{
						// If the move fails, the verified .ctmp stays in place and the user is
						// asked to retry.
						t.MoveTo(destPath);
					}
				}
				catch (Exception e)
				{
					Diagnostic.Error("[ERROR]MoveTo:" + destPath + " at:" + e.ToString());
					askRetryDownload("很遗憾下载出现了异常，请重新尝试！");
					return;
				}
			}

			//校验完成的时间
			float verifyTime = (System.DateTime.Now.Ticks - downloadEndTime) / 10000000.0f;
			Diagnostic.Log("下载完成:" + totalSizeAllFlagment + "字节，耗费：" + costSecond + "s verifyTime:" + verifyTime + "s");
			
			//notify
			if (downloadListener != null)
			{
				// Reached only when the CRC check passed or was skipped and the rename did not
				// fail.
				downloadListener.notifyDownloadEnd(flagMgr.getDownloadedCount(), totalSizeAllFlagment, "下载完成");
			}
		}
		
	}
}
