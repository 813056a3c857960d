/*
 * Fetches and installs an Android app update described by a PkgVerConfig. StartDownload reuses a
 * cached full APK, downloads a binary diff when the installed APK's CRC matches the previous
 * package, or else downloads the full APK. HttpDownloadService reports back through the notify
 * methods. A diff is composed with the installed APK on a worker thread, while a full download
 * gets the installed APK's archive comment copied in. Cached or composed packages are CRC-checked
 * on a worker thread, and SetupTask hands the file to the Java InstallApk method. Failures empty
 * the cache folder and offer a retry dialog.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.IO;
using UnityEngine;
using CalvaLor;
using CalvaLor.Item;
using WelviVio.BsDiff;

namespace GameUpdate
{
    public class PackageDownloader : DownloadListener
    {
        /// <summary>
        /// Cache for downloaded packages, patch files and composition output; Clear deletes it
        /// recursively.
        /// </summary>
        private readonly string DOWNLOAD_FOLDER = TKApplication.StoragePath + "PkgUpgradeCache/";
        /// <summary>
        /// On Android this is the installed APK file itself, used as the patch base, the comment
        /// source and the CRC subject.
        /// </summary>
        private readonly string LOCAL_PACKAGE_PATH = Application.dataPath;

        /// <summary>
        /// Written from download callbacks and worker threads. The download, patch and CRC stages
        /// set NONE again when they end, errors reset it through ShowErrorDialog, and SETUP stays
        /// set.
        /// </summary>
        public enum STATE
        {
            NONE = 0,
            DOWNLAOD,
            PATCH,
            CHECK_CRC,
            SETUP
        }
        
        /// <summary>
        /// File names are built from the CRC hex strings, so a file already present for the same
        /// CRC is reused instead of being downloaded again.
        /// </summary>
        private string _fullPackagePath;
        /// <summary>
        /// Download target for the full APK before its comment is restored; ResetComment renames it
        /// to _fullPackagePath.
        /// </summary>
        private string _fullPackagePathUncomment;
        private string _incrementPackagePath;
        private PkgVerConfig _pkgVersionConfig;
        /// <summary>
        /// Chooses what notifyDownloadEnd and RestartDownload do with a finished or retried
        /// download.
        /// </summary>
        private bool _isIncrement;

        public STATE State { get; private set; }
        public int TotalBytes { get; private set; }
        public int DownloadedBytes { get; private set; }

        /// <summary>
        /// True only when NativeCheckLibrary returns 0; otherwise BsPatch, BinaryPatchUtility and
        /// GetModifiedCRC are used.
        /// </summary>
        private bool _useNativeLibrary;
        private IntPtr _cls;
        private IntPtr _method;

        [DllImport("NativeTools", EntryPoint = "NativeCheckLibrary")]
        private static extern int NativeCheckLibrary();

        [DllImport("NativeTools", EntryPoint = "NativeBsComposite")]
        private static extern void NativeBsComposite(string oldfile, string newfile, string patchfile,string memorysize, bool stripComment);

        [DllImport("NativeTools", EntryPoint = "NativeGetCompositeSize")]
        private static extern int NativeGetCompositeSize();

        /// <summary>
        /// Used in place of GetModifiedCRC when the native library is available, so both must give
        /// the same value for a package checked against the same config CRC.
        /// </summary>
        [DllImport("NativeTools", EntryPoint = "NativeGetApkCrcIgnoreChannel")]
        private static extern uint NativeGetApkCrcIgnoreChannel(string file);

        public PackageDownloader()
        {
            _cls = AndroidJNI.FindClass("com/tencent/calvalor/utils/CalvaLorUtil");
            _method = AndroidJNI.GetStaticMethodID(_cls, "InstallApk", "(Ljava/lang/String;)V");
            // A missing library or entry point throws here and is caught, leaving the managed code
            // in use; a nonzero result does the same.
            try
            {
                if (NativeCheckLibrary() == 0)
                {
                    _useNativeLibrary = true;
                    Diagnostic.Log("PackageDownloader: NativeTools load success");
                }
            }
            catch (Exception)
            {
                _useNativeLibrary = false;
                Diagnostic.Log("PackageDownloader: NativeTools load failed");
            }
        }

        /// <summary>
        /// Listener callback; both download methods hand this object to HttpDownloadService. The
        /// values are only stored so callers can poll State, DownloadedBytes and TotalBytes.
        /// </summary>
        public void notifyDownloadStart(int downloadedCount, int totalSize, string des)
        {

            State = STATE.DOWNLAOD;
            DownloadedBytes = downloadedCount;
            TotalBytes = totalSize;
        }

        public void notifyDownloadProgress(int downloadedCount, int totalSize, int speed)
        {
            DownloadedBytes = downloadedCount;
            TotalBytes = totalSize;
        }

        public void notifyDownloadEnd(int downloadedCount, int totalSize, string des)
        {
            // State is cleared before the hand-off. An increment download is composed on a new
            // thread. A full download gets its comment restored and, if that succeeds, is queued
            // for installation on the main thread.
            State = STATE.NONE;
            DownloadedBytes = downloadedCount;
            TotalBytes = totalSize;

            if (_isIncrement)
                Patch();
            else if (ResetComment())
                SystemManager.getInstance().AddTaskInMainThread(SetupTask);
        }

        /// <summary>
        /// Removes partial downloads too, so after an error the existence checks in the download
        /// methods fail and a retry starts from scratch.
        /// </summary>
        public void Clear()
        {
            if (Directory.Exists(DOWNLOAD_FOLDER))
            {
                Directory.Delete(DOWNLOAD_FOLDER, true);
            }
        }

        /// <summary>
        /// Divides the bytes composed so far by the expected full package size and clamps the
        /// result to 1; for example, 30,000,000 of 60,000,000 gives 0.5. StartDownload must have
        /// set _pkgVersionConfig first.
        /// </summary>
        public float GetPatchProgress()
        {
            float current;
            if (_useNativeLibrary)
            {
                current = NativeGetCompositeSize();
            }
            else
            {
                current = BinaryPatchUtility.GetCompositeSize();
            }
            // A non-positive size reports 0 instead of dividing.
            if (_pkgVersionConfig.iClientPkgSize > 0)
                current /= _pkgVersionConfig.iClientPkgSize;
            else
                current = 0;
            if (current > 1)
                current = 1;

            return current;
        }

        /// <summary>
        /// Fixes the file paths every later step uses, then picks the cached, diff or full route.
        /// </summary>
        public void StartDownload(PkgVerConfig rsp)
        {
            _pkgVersionConfig = rsp;

            // No size means no in-app download: the update URL is opened externally and no paths
            // are set.
            if (_pkgVersionConfig.iClientPkgSize <= 0)
            {
                Application.OpenURL(_pkgVersionConfig.strUpdateURL);
                return;
            }

            _fullPackagePath = DOWNLOAD_FOLDER + _pkgVersionConfig.strClientPkgCRC + ".apk";
            _fullPackagePathUncomment = _fullPackagePath + ".uncomment";
            _incrementPackagePath = DOWNLOAD_FOLDER + _pkgVersionConfig.stIncPkgInfo.strIncPkgCRC + ".patchFile";

            // A complete APK from an earlier run skips downloading but is still CRC-checked before
            // installing.
            if (File.Exists(_fullPackagePath))
            {
                Diagnostic.Log("PackageDownloader.StartDownload(): fullPackage already exist");
                CheckPackageCrc(_fullPackagePath, _pkgVersionConfig.strClientPkgCRC, OnFullPackageCrcCheck);
            }
            else if (_pkgVersionConfig.stIncPkgInfo.strIncPkgURL.Length > 1)
            {
                // A diff applies only to the package it was built from, so the installed APK's CRC
                // is compared with strLastPkgCRC first.
                Diagnostic.Log("PackageDownloader.StartDownload(): start checking local apk crc");
                CheckPackageCrc(LOCAL_PACKAGE_PATH, _pkgVersionConfig.stIncPkgInfo.strLastPkgCRC,
                    (same) =>
                    {
                        // Runs on the CRC worker thread; the download methods queue their network
                        // work onto the main thread.
                        if (same)
                        {
                            _isIncrement = true;
                            DownloadIncrementPackage();
                        }
                        else
                        {
                            _isIncrement = false;
                            DownloadFullPackage();
                        }
                    }
                );
            }
            else
            {
                _isIncrement = false;
                DownloadFullPackage();
            }
        }

        /// <summary>
        /// CRC callback, so it runs on a worker thread; installation is queued back to the main
        /// thread.
        /// </summary>
        private void OnFullPackageCrcCheck(bool same)
        {
            if (same)
                SystemManager.getInstance().AddTaskInMainThread(SetupTask);
            else
                ShowErrorDialog("安装包校验失败，请重试");
        }

        /// <summary>
        /// Called from worker threads. It resets State and empties the cache before the dialog,
        /// whose confirm action retries with the same _isIncrement choice.
        /// </summary>
        private void ShowErrorDialog(string des)
        {
            Diagnostic.Log("PackageDownloader.ShowErrorDialog(): {0}", des);
            State = STATE.NONE;
            Clear();
            // The dialog is shown from the main-thread task list, not from the calling thread.
            SystemManager.getInstance().TaskInMainThread += () =>
            {
                DefaultDialogUtils.ShowTxtDialog(des, true, RestartDownload, null);
            };
        }

        private void RestartDownload()
        {
            if (_isIncrement)
                DownloadIncrementPackage();
            else
                DownloadFullPackage();
        }

        private void DownloadIncrementPackage()
        {
            // A patch file left from an earlier run is composed directly, without downloading.
            if (File.Exists(_incrementPackagePath))
            {
                Diagnostic.Log("PackageDownloader.DownloadIncrementPackage(): incrementPackage already exist, start checking crc");
                Patch();
            }
            else
            {
                SystemManager.getInstance().TaskInMainThread += () =>
                {
                    Diagnostic.Log("PackageDownloader.DownloadIncrementPackage()");
                    if (!Directory.Exists(DOWNLOAD_FOLDER))
                    {
                        Directory.CreateDirectory(DOWNLOAD_FOLDER);
                    }
                    // The hex CRC string is parsed as base 16 and passed to the download service;
                    // a non-hex string throws FormatException.
                    uint crc = Convert.ToUInt32(_pkgVersionConfig.stIncPkgInfo.strIncPkgCRC, 16);
                    new HttpDownloadService().startDownloadService(_pkgVersionConfig.stIncPkgInfo.strIncPkgURL, _incrementPackagePath,
                        _pkgVersionConfig.stIncPkgInfo.iIncPkgSize, 4, this, null, 1, crc);
                };

            }
        }

        private void DownloadFullPackage()
        {
            // A completed earlier download that still lacks its comment is finished here and then
            // CRC-checked.
            if (File.Exists(_fullPackagePathUncomment))
            {
                Diagnostic.Log("PackageDownloader.DownloadFullPackage(): fullPackageUncomment already exist, start checking crc");
                if (ResetComment())
                    CheckPackageCrc(_fullPackagePath, _pkgVersionConfig.strClientPkgCRC, OnFullPackageCrcCheck);
            }
            else
            {
                SystemManager.getInstance().TaskInMainThread += () =>
                {
                    Diagnostic.Log("PackageDownloader.DownloadFullPackage()");
                    if (!Directory.Exists(DOWNLOAD_FOLDER))
                    {
                        Directory.CreateDirectory(DOWNLOAD_FOLDER);
                    }
                    uint crc = Convert.ToUInt32(_pkgVersionConfig.strClientPkgCRC, 16);
                    new HttpDownloadService().startDownloadService(_pkgVersionConfig.strUpdateURL, _fullPackagePathUncomment,
                        _pkgVersionConfig.iClientPkgSize, 4, this, null, 1, crc);
                };
            }
        }

        /// <summary>
        /// Copies the archive comment of the installed APK onto the downloaded one, then renames
        /// the file, so _fullPackagePath exists only once the comment is in place. On any exception
        /// it shows the error dialog and returns false.
        /// </summary>
        private bool ResetComment()
        {
            Diagnostic.Log("PackageDownloader.ResetComment()");
            try
            {
                // The target is opened exclusively while it is rewritten, and both streams close
                // before File.Move.
                using (FileStream sourceApk = File.Open(LOCAL_PACKAGE_PATH, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (FileStream targetApk = File.Open(_fullPackagePathUncomment, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    byte[] comment = BinaryPatchUtility.GetComment(sourceApk);
                    BinaryPatchUtility.SetComment(targetApk, comment);
                }
                // File.Move throws if _fullPackagePath already exists, which leads to the error
                // path below.
                File.Move(_fullPackagePathUncomment, _fullPackagePath);
            }
            catch (Exception e)
            {
                Diagnostic.Error("PackageDownloader.ResetComment(): {0}", e);
                ShowErrorDialog("还原渠道号失败，请重试");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Calls the Java static InstallApk(String) with the package path through JNI.
        /// </summary>
        private void Setup()
        {
            State = STATE.SETUP;

            Diagnostic.Log("PackageDownloader.Setup() Path:{0}", _fullPackagePath);

            // JNI calls need a thread attached to the Java VM, so a non-main thread is attached
            // for the call and detached afterwards.
            bool detach = (Thread.CurrentThread.ManagedThreadId != SystemManager.getInstance().ID_MainThread);
            if (detach)
            {
                AndroidJNI.AttachCurrentThread();
                Diagnostic.Log("AttachCurrentThread");
            }

            IntPtr cls = AndroidJNI.FindClass("com/tencent/calvalor/utils/CalvaLorUtil");
            IntPtr method = AndroidJNI.GetStaticMethodID(cls, "InstallApk", "(Ljava/lang/String;)V");
            jvalue[] parms = new jvalue[1];
            // The path is passed as a new Java string in the object slot of the jvalue.
            parms[0].l = AndroidJNI.NewStringUTF(_fullPackagePath);
            AndroidJNI.CallStaticVoidMethod(cls, method, parms);

            if (detach)
            {
                Diagnostic.Log("DetachCurrentThread");
                AndroidJNI.DetachCurrentThread();
            }
        }

        /// <summary>
        /// The delegate queued with AddTaskInMainThread after a successful check or a restored
        /// comment.
        /// </summary>
        public void SetupTask()
        {
            Setup();
        }

        /// <summary>
        /// Composes the new APK from the installed one and the patch on a new thread. The array
        /// slots are the old APK, the output and the patch file, in that order.
        /// </summary>
        private void Patch()
        {
            Diagnostic.Log("PackageDownloader.Patch()");

            string[] path = new string[3];
            path[0] = LOCAL_PACKAGE_PATH;
            path[1] = _fullPackagePath + ".compositeTmp";
            path[2] = _incrementPackagePath;
            // Deletes leftover output from an interrupted composition, so every composition starts
            // from an empty output path.
            if (File.Exists(path[1]))
            {
                File.Delete(path[1]);
            }

            Thread thread = new Thread(() =>
            {
                PatchThread(path);
            });
            thread.Start();
        }

        private void PatchThread(string[] path)
        {
            State = STATE.PATCH;
            // Ticks are 100 ns, so dividing by 10000 gives milliseconds. Starting negative and
            // adding the end time leaves the elapsed time, e.g. -1000 + 4500 = 3500 ms.
            long costTime = -DateTime.Now.Ticks / 10000;
            Diagnostic.Log("PackageDownloader.PatchThread(): start");
            try
            {
                if (_useNativeLibrary)
                {
                    NativeBsComposite(path[0], path[1], path[2],"2048", true);
                }
                else
                {
                    BsPatch.Patch(path);
                }
                // The output gets its final name only after composition succeeds; the result is
                // then CRC-checked like a cached package.
                File.Move(_fullPackagePath + ".compositeTmp", _fullPackagePath);
            }
            catch (Exception e)
            {
                Diagnostic.Error("PackageDownloader.PatchThread(): error, {0}", e);
                ShowErrorDialog("安装包合成失败，请重试");
                return;
            }
            State = STATE.NONE;
            costTime += DateTime.Now.Ticks / 10000;
            Diagnostic.Log("PackageDownloader.PatchThread(): complete, cost {0} milliseconds", costTime);
            CheckPackageCrc(_fullPackagePath, _pkgVersionConfig.strClientPkgCRC, OnFullPackageCrcCheck);
        }

        /// <summary>
        /// The CRC string is parsed on the caller's thread; hashing and the callback run on a new
        /// thread.
        /// </summary>
        private void CheckPackageCrc(string path, string crcStr, Action<bool> callback)
        {
            uint crc = Convert.ToUInt32(crcStr, 16);
            Thread thread = new Thread(() =>
            {
                CRCCheckThread(path, crc, callback);
            });
            thread.Start();
        }

        private void CRCCheckThread(string path, uint crc, Action<bool> callback)
        {
            State = STATE.CHECK_CRC;
            Diagnostic.Log("PackageDownloader.CheckCrcThread(): start");
            uint currentCRC;
            if (_useNativeLibrary)
            {
                currentCRC = NativeGetApkCrcIgnoreChannel(path);
            }
            else
            {
                currentCRC = GetModifiedCRC(path);
            }
            State = STATE.NONE;

            // A null callback is allowed, and then the outcome is only logged.
            if (crc == currentCRC)
            {
                Diagnostic.Log("PackageDownloader.CheckCrcThread(): success, crc = {0}", currentCRC.ToString("X8"));
                if (callback != null)
                    callback(true);
            }
            else
            {
                Diagnostic.Log("PackageDownloader.CheckCrcThread(): failed, crc = {0}", currentCRC.ToString("X8"));
                if (callback != null)
                    callback(false);
            }
        }

        /// <summary>
        /// Computes a CRC of the APK that ignores its archive comment. Bytes after end are dropped,
        /// and the two bytes just before it, the ZIP end record's comment-length field, are zeroed.
        /// Packages that differ only in their comment therefore give the same value.
        /// </summary>
        private uint GetModifiedCRC(string path)
        {
            using (FileStream apkFile = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                SevenZip.CRC crc = new SevenZip.CRC();

                byte[] buffer = new byte[1024 * 1024];
                byte[] comment = BinaryPatchUtility.GetComment(apkFile);
                // Example: 3,000,000 bytes with a 100-byte comment gives end 2,999,900. The third
                // 1 MiB read ends at 3,000,000, so offset 100 trims count to 902,748, and its last
                // two bytes are zeroed.
                long end = apkFile.Length;
                if (comment != null)
                    end -= comment.Length;
                apkFile.Position = 0;
                bool comFound = false;
                while (!comFound)
                {
                    int count = apkFile.Read(buffer, 0, buffer.Length);
                    long offset = apkFile.Position - end;
                    if (offset >= 0)
                    {
                        count -= (int)offset;
                        if (count >= 1)
                            buffer[count - 1] = 0;
                        if (count >= 2)
                            buffer[count - 2] = 0;
                        comFound = true;
                    }
                    else if (offset == -1 && count >= 1)
                    {
                        // The chunk ended one byte before end, so its last byte is the first
                        // length byte; the next read keeps count 1 and zeroes the second.
                        buffer[count - 1] = 0;
                    }
                    crc.Update(buffer, 0, (uint)count);
                }
                return crc.GetDigest();
            }
        }
    }
}
