/*
 * Fetches byte ranges over HTTP and writes them into the shared temp file at each fragment's
 * offset, one fragment per startDownloadFile call. getNetStream sends a ranged request, follows
 * redirects, and turns failures into ExceptionListener calls. A text Content-Type on a success
 * answer is treated as a login page instead of file data. getTotalSizeInNetStream asks for the
 * whole file and reads its size from the headers.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Security;



namespace CalvaLor
{
	internal class HttpDownloader
	{
		/// <summary>
		/// FileShare.ReadWrite lets several fragment threads hold the same temp file open at once,
		/// each writing its own region; returns null after logging when the open fails.
		/// </summary>
		private static FileStream openFileStreamShareWrite(string path)
		{
			FileStream fs = null;
			try {
				fs = System.IO.File.Open(path, FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite);
			}catch (System.Exception e)
			{
				Diagnostic.Error("getFileStream at OpenWrite:" + e.ToString() + "   path:" + path);
			}
			return fs;
		}
		
		
		private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors) 
		{
			// Accepts a server certificate only when there are no SSL policy errors.
			return errors == SslPolicyErrors.None;
		}

		/// <summary>
		/// Returns the response body stream, which the caller must close, or null after any
		/// failure; response may still be null when no answer arrived at all.
		/// </summary>
		private static Stream getNetStream(string fileURL, int startRange, int endRange, out HttpWebResponse response, ExceptionListener listener)
		{
			System.Net.ServicePointManager.ServerCertificateValidationCallback = CheckValidationResult;
			var request = (HttpWebRequest)HttpWebRequest.Create(fileURL);
			
			// The end is inclusive; an end below the start asks for everything from startRange.
			// Example: (0, -1) sends an open range from byte 0.
			if (startRange >= 0)
			{
				if (endRange >= startRange)
				{
					request.AddRange(startRange, endRange);
				}
				else
				{
					request.AddRange(startRange);
				}
			}

		    // Both the wait for the response and each later read time out after 10 seconds.
		    request.Timeout = 10 * 1000;
		    request.ReadWriteTimeout = 10 * 1000;

            try
            {
                response = request.GetResponse() as HttpWebResponse;
            }
            catch (WebException e)
            {
                Diagnostic.Warn("GetResponse Exception:" + e.ToString());
                // An error status comes as a WebException; its response is kept so the status
                // checks below can report it, while a timeout or connection failure leaves
                // response null.
                response = e.Response as HttpWebResponse;
            }

			if (response == null)
			{
				return null;
			}
			
			// Check to see if the Request object is redirected.
			HttpStatusCode result = response.StatusCode;
			
			// Any status from 200 to 206 counts as success, including 206 for a partial range.
			if (result >= System.Net.HttpStatusCode.OK && result <= HttpStatusCode.PartialContent)
			{
				WebHeaderCollection headers = response.Headers;
				var type = response.Headers["Content-Type"];
				// File data is not expected to be text, so a text body is taken as a login or auth
				// page; all headers are logged and notifyWebAuth is called.
				if (type != null && type.Contains("text"))
				{
					StringBuilder sb = new StringBuilder();
					for (int i=0; i < headers.Count; i++){
						sb.Append("<Header " + i + ">: " + headers.GetKey(i) + "\t=\t");
						string[] values = headers.GetValues(i);
						if (values != null){
							for (int j=0; j < values.Length; j++){
								sb.Append(values[j]);
								if (j<values.Length-1) {
									sb.Append("#");
								}
							}
						}
						sb.Append("\r\n");
					}
					Diagnostic.Warn("网络异常，可能弹出了认证页面。\r\n" + sb.ToString());
					response.Close();
					
					if (listener != null)
					{
						listener.notifyWebAuth("网络异常，可能是弹出了页面需要您登录认证，建议您打开浏览器检查状态。");
					}
					return null;
				}
				
				var s = response.GetResponseStream();
				if (s == null && listener != null)
				{
					listener.notifyDownloadError(0, 0, "网络响应异常，请重试！");
				}
				
				return s;
			}
			else if (result >= System.Net.HttpStatusCode.MultipleChoices && result <= System.Net.HttpStatusCode.TemporaryRedirect)
			{
				// Get the response header values for Location and Content-Length.
				string newURL = response.GetResponseHeader("Location");
				response.Close();
				// Follows the Location header with the same range and listener; the response out
				// parameter ends up holding the final response.
				return getNetStream(newURL, startRange, endRange, out response, listener);
			}
			else if (result >= System.Net.HttpStatusCode.BadRequest && result <= System.Net.HttpStatusCode.ExpectationFailed)
			{
				response.Close();
				
				if (listener != null)
				{
					listener.notifyDownloadError(0, 0, "网络请求异常，请重试！");
				}
			}
			else if (result >= System.Net.HttpStatusCode.InternalServerError && result <= HttpStatusCode.HttpVersionNotSupported)
			{
				response.Close();
				
				if (listener != null)
				{
					listener.notifyDownloadError(0, 0, "发现服务器错误，请重试！");
				}
			}
			else
			{
				response.Close();
				
				if (listener != null)
				{
					listener.notifyDownloadError(0, 0, "网络未知异常，请重试！");
				}
			}
			return null;
		}
		
		
		
		/// <summary>
		/// Downloads the rest of one fragment into the temp file; returns false on any failure so
		/// the caller can try the fragment again.
		/// </summary>
		public bool startDownloadFile(string fileURL, string savePath, DownFlagment flagment, FlagmentManager flagmentManager, ExceptionListener listener)
		{
            Diagnostic.Log("[ThreadID:" + System.Threading.Thread.CurrentThread.ManagedThreadId + "]" + " [Flagment]Index:" + flagment.mFlagmentIndex + " openFileStream");
			bool isOK = false;
			
			System.IO.Stream responseStream = null;
			FileStream saveFileStream = null;
			try
			{
				saveFileStream = openFileStreamShareWrite(savePath);
				if (saveFileStream == null)
				{
					Diagnostic.Error("[Flagment]Index:" + flagment.mFlagmentIndex + " 打开本地文件异常");
					return false;
				}
				
				// Starts after the bytes this fragment already holds, so a resumed fragment
				// continues instead of starting over.
				int offset = flagment.mStartRange + flagment.getDownloadCount();

			    // 考虑文件末尾分块部分为空的情况 
                if (offset > 0)
                {
                    // The stream was just opened at position 0, so seeking from Current lands at
                    // the absolute offset.
                    saveFileStream.Seek(offset, SeekOrigin.Current);
                }
				
                HttpWebResponse response;
				responseStream = getNetStream(fileURL, offset, flagment.mEndRange, out response, listener);
				// A server that ignores the Range header answers 200 with the file from its start,
				// which must not be written at a non-zero offset.
				if (responseStream == null || (offset > 0 && response.StatusCode != HttpStatusCode.PartialContent))
				{
					Diagnostic.Log("[ThreadID:" + System.Threading.Thread.CurrentThread.ManagedThreadId + "]" + " [Flagment]Index:" + flagment.mFlagmentIndex + " 打开网络连接异常");
					return false;
				}
				
				// Reads at most 256 KB per pass and never past the fragment's remaining size.
				int BUFFER_SIZE = 256 * 1024;
				byte[] buff = new byte[BUFFER_SIZE];
				
				// Exit is checked before and after each read so a close stops the thread without
				// writing more.
				while (!flagmentManager.Exit) 
				{
					int needReadSize = flagment.mFlagmentSizeTotal - flagment.getDownloadCount();
				    if (needReadSize < 0)
				    {
                        Diagnostic.ReportError("flagment_size",string.Empty);
				    }
					if (needReadSize <= 0)
					{
						break;
					}
					
					int readSize = readFully(responseStream, buff, 0, needReadSize < BUFFER_SIZE ? needReadSize : BUFFER_SIZE);

				    if (flagmentManager.Exit)
				    {
				        break;
				    }
					// An empty read means the server ended the body before the fragment was full;
					// the exception is caught below and the method returns false.
					if (readSize <= 0)
					{
                        string stustus = "[ThreadID:" + System.Threading.Thread.CurrentThread.ManagedThreadId + "[startDownloadFile] readSize is "+ readSize + ", but DownloadedCount is not full!";
                        Diagnostic.Error(stustus);
                        Exception e = new Exception(stustus);
                        throw e;
					}
					
					
					// Flushing before counting means a saved .ccfg does not count bytes that are
					// not yet in the file.
					saveFileStream.Write(buff, 0, readSize);
					saveFileStream.Flush();
					
					
					flagment.addDownloadCount(readSize);
				}
				// Also reached when Exit stops the loop early, so true does not always mean the
				// fragment is full.
				isOK = true;
                Diagnostic.Log("[ThreadID:" + System.Threading.Thread.CurrentThread.ManagedThreadId + "]" + " [Flagment]Index:" + flagment.mFlagmentIndex + " 分片下载结束");
			}
			catch (System.Exception e)
			{
				isOK = false;
				Diagnostic.Error("[ThreadID:" + System.Threading.Thread.CurrentThread.ManagedThreadId + "]" + " [Flagment]Index:" + flagment.mFlagmentIndex + " [ERROR]HttpDownloader url=" + fileURL + " Exception:" + e.ToString());
			}
			finally {
				if (saveFileStream != null)
				{
					try {
						saveFileStream.Close();
					} catch (System.Exception) { }
				}
				if (responseStream != null)
				{
					try {
						responseStream.Close();
					} catch (System.Exception) { }
				}
			}
			return isOK;
		}
		
		
		/// <summary>
		/// Returns the full file size in bytes, or zero or less when it cannot be found.
		/// </summary>
		public static int getTotalSizeInNetStream(string fileURL, ExceptionListener listener)
		{
			HttpWebResponse response;
			var responseStream = getNetStream(fileURL, 0, -1, out response, listener);
			if (responseStream == null)
			{
				return 0;
			}

            long ContentLength = response.ContentLength;

            //get total size
            string rangeSize = response.GetResponseHeader("Content-Range");
            // The open range may return 206, where ContentLength is only the part sent, so the
            // total after "/" in Content-Range wins when present.
            long rangeTotalSize = getTotalSizeInRange(rangeSize);
            Diagnostic.Log("ContentLength:" + ContentLength + " RangeSize:" + rangeTotalSize);

            long totalsize = 0;
            if (rangeTotalSize > 0)
            {
                totalsize = rangeTotalSize;
            }
            else
            {
                totalsize = ContentLength;
            }
			
			
			// Only the stream is closed; the body is never read.
			responseStream.Close();
			
			// The download works in int offsets; a larger file is reported as an unknown size.
			return totalsize > int.MaxValue ? 0 : (int)totalsize;
		}
		
		private static long getTotalSizeInRange(string rangeStr)
		{
			if (rangeStr != null && rangeStr.Length > 0) {
				
				try {
					
					// Example: "bytes 0-999/5000" returns 5000; an unknown total such as "*" fails
					// to parse, is logged, and gives -1.
					int i = rangeStr.LastIndexOf("/");
					if (i > 0)
					{
						string newStr = rangeStr.Substring(i+1);
						long totalsize = long.Parse(newStr);
						return totalsize;
					}
				}catch (System.Exception e)
				{
					Diagnostic.Error("[ERROR]getTotalSizeInRange:" + rangeStr + " at:" + e.ToString());
				}
			}
			return -1;
		}
		
		
		/// <summary>
		/// Keeps reading until len bytes arrive or the stream ends; returns the count read.
		/// Example: asking for 256 KB when the stream ends after 100 KB returns 102400.
		/// </summary>
		public int readFully(Stream netStream, byte[] b, int off, int len)
		{
			int realSize = 0;
			while (len > 0)
			{
				int readSize = netStream.Read(b, off, len);
				if (readSize <= 0)
				{
					break;
				}
				off += readSize;
				len -= readSize;
				
				realSize += readSize;
			}
			return realSize;
		}

	}
}
