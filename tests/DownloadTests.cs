// [downloads] Fragmented HTTP downloads (resume, CRC, retry), file tools, remote images, the package update and its patch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CalvaLor;
using CalvaLor.Item;
using GameUpdate;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;
using UnityEngine.UI;
using WelviVio.BsDiff;
using Xunit;

namespace Tests
{
    public class DownloadTests
    {
        /// <summary>Serves files on 127.0.0.1 with byte ranges and logs "name range" per request; Fail may answer a status instead (0: serve).</summary>
        sealed class FileServer : IDisposable
        {
            /// <summary>
            /// Fail is consulted with each request's Range header, and a nonzero result is answered
            /// as that status instead of the file.
            /// </summary>
            readonly HttpListener _http = new HttpListener();
            readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
            public readonly string Url;
            public readonly ConcurrentQueue<string> Log = new ConcurrentQueue<string>();
            public Func<string, int> Fail = range => 0;
            public bool IgnoreRange;   // answer every request with the whole file, status 200

            public FileServer()
            {
                // Port 0 makes the system pick a free port; the probe is stopped so that
                // HttpListener can take that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                _http.Prefixes.Add(Url);
                _http.Start();
                // Each request is answered on the thread pool, so fragment requests are served
                // concurrently; the loop ends when closing the listener makes GetContext throw.
                new Thread(() => { try { while (true) { var c = _http.GetContext(); ThreadPool.QueueUserWorkItem(_ => Answer(c)); } } catch { } }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Returns the file's URL; files are put before any download starts, because the
            /// dictionary is also read by the answering threads.
            /// </summary>
            public string Put(string name, byte[] data) { _files[name] = data; return Url + name; }

            void Answer(HttpListenerContext c)
            {
                try
                {
                    string name = c.Request.Url.AbsolutePath.TrimStart('/'), range = c.Request.Headers["Range"] ?? "";
                    Log.Enqueue(name + " " + range);
                    int status = Fail(range);
                    // Fail is checked before the name lookup, so it can fail even a known file; an
                    // unknown name gets 404.
                    if (status != 0 || !_files.TryGetValue(name, out var data)) { c.Response.StatusCode = status != 0 ? status : 404; c.Response.Close(); return; }
                    int from = 0, to = data.Length - 1;
                    // "bytes=524288-1048575" serves 524288 through 1048575; an open end such as
                    // "bytes=0-" runs to the last byte; a missing or ignored range sends the whole
                    // file as 200.
                    var m = Regex.Match(IgnoreRange ? "" : range, @"bytes=(\d+)-(\d*)");
                    if (m.Success)
                    {
                        from = int.Parse(m.Groups[1].Value);
                        if (m.Groups[2].Value != "") to = Math.Min(to, int.Parse(m.Groups[2].Value));
                        c.Response.StatusCode = 206;
                        c.Response.AddHeader("Content-Range", "bytes " + from + "-" + to + "/" + data.Length);
                    }
                    c.Response.ContentType = "application/octet-stream";
                    // Length is the inclusive span: for a 1331200-byte file, "bytes=1048576-"
                    // gives 1331199 − 1048576 + 1 = 282624 bytes.
                    c.Response.ContentLength64 = to - from + 1;
                    c.Response.OutputStream.Write(data, from, to - from + 1);
                    c.Response.Close();
                }
                catch { }
            }

            public void Dispose() { try { _http.Close(); } catch { } }
        }

        /// <summary>Runs frames, with a little real time for the worker threads, until done (at most 15 s).</summary>
        static void Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.ElapsedMilliseconds < 15000, "timed out");
                // Download callbacks are delivered on frames, so steps are needed; the short sleep
                // lets the worker threads progress between them.
                Engine.Step();
                Thread.Sleep(5);
            }
        }

        static void Boot() { TestBoot.FreshBoot(); Engine.Run(1f); }
        /// <summary>
        /// Delays the answering thread, then returns the status, for use inside Fail.
        /// </summary>
        static int Sleep(int ms, int status) { Thread.Sleep(ms); return status; }
        /// <summary>
        /// Seeded by the size, so a given size gives the same bytes on every run.
        /// </summary>
        static byte[] Bytes(int size) { var b = new byte[size]; new System.Random(size).NextBytes(b); return b; }
        static uint Crc(byte[] b) { var c = new Crc32(); c.Update(b); return (uint)c.Value; }
        static string Storage(string name) => Path.Combine(Application.persistentDataPath, name);

        /// <summary>Starts a download of unknown size into storage dl/file.bin (or dest); the end callback fills the list returned.</summary>
        static List<string> Download(string url, int threads, uint crc, List<int> progressThreads = null, string dest = "dl/file.bin")
        {
            var ends = new List<string>();
            Directory.CreateDirectory(Storage("dl"));
            // Size 0 leaves the size to the service; the progress callback records which thread it
            // ran on, and the end callback adds "done/total".
            new HttpDownloadService().startDownloadService(url, Storage(dest), 0, threads, null,
                (done, total, speed) => progressThreads?.Add(Thread.CurrentThread.ManagedThreadId),
                (done, total, des) => { lock (ends) ends.Add(done + "/" + total); }, null, 0.01f, crc);
            return ends;
        }

        [Fact]
        public void DownloadsAFileInFragmentsAndChecksItsCrc()
        {
            Boot();
            // 1300 KB is 1331200 bytes: a size probe followed by fragments of 524288 bytes, three
            // in all.
            var data = Bytes(1300 * 1024);
            using var server = new FileServer();
            server.Fail = range => Sleep(300, 0);   // slow enough for progress reports in between
            var progress = new List<int>();
            var ends = Download(server.Put("file.bin", data), 2, Crc(data), progress);
            Until(() => ends.Count > 0);
            Assert.Equal(data.Length + "/" + data.Length, ends[0]);
            Assert.Equal(data, File.ReadAllBytes(Storage("dl/file.bin")));
            // Sorted ordinally, so "bytes=1048576…" comes before "bytes=524288…"; the open
            // "bytes=0-" is the size probe.
            Assert.Equal(new[] { "file.bin bytes=0-", "file.bin bytes=0-524287", "file.bin bytes=1048576-1331199", "file.bin bytes=524288-1048575" }, server.Log.OrderBy(s => s));
            Assert.NotEmpty(progress);
            // Progress reports come only on the main thread, even with two download threads.
            Assert.All(progress, id => Assert.Equal(SystemManager.getInstance().ID_MainThread, id));
            // Only the finished file is left; no fragment state file remains.
            Assert.Equal(new[] { "file.bin" }, Directory.GetFiles(Storage("dl")).Select(Path.GetFileName));
        }

        [Fact]
        public void ServerErrorAsksToRetryAndTheRetryResumesFromTheSavedFragments()
        {
            Boot();
            var data = Bytes(1300 * 1024);
            using var server = new FileServer();
            int failures = 1;
            // The last fragment fails once, late enough for the progress timer to save the first two.
            server.Fail = range => range.StartsWith("bytes=1048576") && Interlocked.Decrement(ref failures) >= 0 ? Sleep(500, 500) : 0;
            var ends = Download(server.Put("file.bin", data), 1, Crc(data));
            Until(() => Engine.ScreenText().Contains("发现服务器错误，请重试！"));
            // The fragment state file survives the failure, and the retry asks only for the failed
            // fragment, with no new size probe.
            Assert.True(File.Exists(Storage("dl/file.bin.ccfg")));
            Assert.Empty(ends);
            int before = server.Log.Count;
            Engine.Tap(TestBoot.Find("confirm"));
            Until(() => ends.Count > 0);
            Assert.Equal(data, File.ReadAllBytes(Storage("dl/file.bin")));
            Assert.Equal(new[] { "file.bin bytes=1048576-1331199" }, server.Log.Skip(before));
        }

        [Fact]
        public void BadCrcFailsTheDownloadAndAsksToRetry()
        {
            Boot();
            var data = Bytes(100 * 1024);
            using var server = new FileServer();
            var ends = Download(server.Put("file.bin", data), 1, Crc(data) ^ 1);
            Until(() => Engine.ScreenText().Contains("验证CRC失败"));
            Assert.Empty(ends);
            Assert.Empty(Directory.GetFiles(Storage("dl")));
        }

        [Fact]
        public void ThreeServerErrorsInARowSwitchToTheNextMirror()
        {
            Boot();
            var data = Bytes(100 * 1024);
            using var server = new FileServer();
            using var mirror = new FileServer();
            // The size probe's range ends in "-" and is served; each fragment request ends in a
            // number and gets 500.
            server.Fail = range => range.EndsWith("-") ? 0 : 500;   // the size answers, every fragment fails
            string url = server.Put("file.bin", data);
            mirror.Put(url.Substring("http://".Length), data);     // a mirror serves host/path of the original
            HttpDownloadService.ProxyList = new List<string> { new Uri(mirror.Url).Authority };
            var ends = Download(url, 1, Crc(data));
            for (int tries = 1; tries <= 3; tries++)
            {
                // Each round waits for the retry dialog and for the try-th failed request of the
                // single 102400-byte fragment (bytes 0-102399).
                Until(() => TestBoot.Find("confirm") != null && server.Log.Count(s => s.EndsWith("-102399")) == tries);
                Assert.Contains("发现服务器错误，请重试！", Engine.ScreenText());
                Engine.Tap(TestBoot.Find("confirm"));
                Engine.Step();
            }
            Until(() => ends.Count > 0);
            Assert.Equal(data, File.ReadAllBytes(Storage("dl/file.bin")));
            // After the third failure the mirror serves the fragment, and it sees only that one
            // request.
            Assert.Equal(new[] { url.Substring("http://".Length) + " bytes=0-102399" }, mirror.Log);
        }

        [Fact]
        public void DownloadCreatesMissingFolders_AndAFailedRenameAsksToRetry()
        {
            Boot();
            var data = Bytes(100 * 1024);
            using var server = new FileServer();
            string url = server.Put("file.bin", data);
            // The folders new/sub do not exist yet; the download creates them.
            var ends = Download(url, 1, Crc(data), dest: "new/sub/file.bin");
            Until(() => ends.Count > 0 || TestBoot.Find("confirm") != null);
            Assert.Equal(data, File.ReadAllBytes(Storage("new/sub/file.bin")));

            // The destination is taken by a folder, so the finished file cannot be moved there.
            Directory.CreateDirectory(Storage("dl/file.bin/x"));
            ends = Download(url, 1, Crc(data));
            Until(() => ends.Count > 0 || TestBoot.Find("confirm") != null);
            Assert.Empty(ends);
            Assert.Contains("很遗憾下载出现了异常，请重新尝试！", Engine.ScreenText());
        }

        [Fact]
        public void AServerIgnoringRangesFailsTheLaterChunksInsteadOfWritingTheFileStart()
        {
            Boot();
            var data = Bytes(1300 * 1024);
            // Every request, fragments included, gets the whole file with 200, and the download
            // fails with the network error instead of writing the file's start at a later
            // fragment's offset.
            using var server = new FileServer { IgnoreRange = true };
            var ends = Download(server.Put("file.bin", data), 1, 0);
            Until(() => ends.Count > 0 || TestBoot.Find("confirm") != null);
            Assert.Empty(ends);
            Assert.Contains("网络连接异常，请检查网络后重试！", Engine.ScreenText());
        }

        [Fact]
        public void LogFileStartsAnotherAfter5Mb_AndZipsWhileOpen()
        {
            TestBoot.FreshData();
            // The log name is a folder path ending in '/', and the reset makes the next write open
            // a new file there.
            Diagnostic.logFileName = Storage("logs/");
            Diagnostic.CloseAndResetLogFile();
            Diagnostic.LuaLog("first");
            // Log files are named by the second, so waiting over one second gives the second file
            // its own name.
            Thread.Sleep(1100);   // the next file is named by the second
            var line = new string('x', 60000);
            // 100 lines of 60000 characters make about 6 MB, past the 5 MB limit (5242880), so one
            // more file starts; each file may overrun the limit by at most one line.
            for (int i = 0; i < 100; i++) Diagnostic.LuaLog(line);
            var logs = Directory.GetFiles(Storage("logs"), "*", SearchOption.AllDirectories);
            Assert.Equal(2, logs.Length);
            Assert.All(logs, f => Assert.True(new FileInfo(f).Length <= 5 * 1024 * 1024 + 70000));

            var zip = new MemoryStream();
            Diagnostic.LogFilesToZipStream(1, 10, zip);
            using var read = new ZipFile(new MemoryStream(zip.ToArray()));
            Assert.Equal(2, read.Count);
        }

        [Fact]
        public void FileToolsChecksumUnzipAndDeleteByList()
        {
            Boot();
            string dir = Storage("files"), outDir = Path.Combine(dir, "out"), text = Path.Combine(dir, "a.txt"), zip = Path.Combine(dir, "pack.zip");
            Directory.CreateDirectory(dir);
            File.WriteAllText(text, "123456789");
            // "123456789" is the standard check input: CRC-32 CBF43926 and MD5
            // 25F9E794323B453885F5181F1B624D0B.
            Assert.Equal("CBF43926", FileUtils.getCRCString(text));
            Assert.Equal("25F9E794323B453885F5181F1B624D0B", FileUtils.getMD5(text));
            using (var zs = new ZipOutputStream(File.Create(zip)))
                foreach (var (name, body) in new[] { ("x/b.txt", "bee"), ("c.txt", "sea!"), ("../evil.txt", "no") })
                {
                    zs.PutNextEntry(new ZipEntry(name));
                    zs.Write(Encoding.ASCII.GetBytes(body));
                }
            // 3 + 4 + 2 bytes of "bee", "sea!" and "no" give 9.
            Assert.Equal(9, FileUtils.GetExtractedZipSize(zip));
            int result = -1;
            FileUtils.ExtractZipFileInThread(zip, outDir, null, code => result = code);
            Until(() => result == 0);
            Assert.Equal("bee", File.ReadAllText(Path.Combine(outDir, "x/b.txt")));
            Assert.Equal("sea!", File.ReadAllText(Path.Combine(outDir, "c.txt")));
            // The "../evil.txt" entry must not land outside the target folder.
            Assert.False(File.Exists(Path.Combine(dir, "evil.txt")));
            // result still holds 0 from the last run; a file that is not an archive reports −1.
            FileUtils.ExtractZipFileInThread(text, outDir, null, code => result = code);   // not an archive
            Until(() => result == -1);
            Assert.True(DownloadCacheInfo.SavaNewPath("test_cache_path", "cache", null));

            File.WriteAllText(Path.Combine(dir, "remove.txt"), "x/b.txt\n../a.txt\n");
            FileUtils.removeFileList(Path.Combine(dir, "remove.txt"), outDir);
            // Listed paths are taken relative to outDir: x/b.txt is deleted, but "../a.txt"
            // reaching outside it is left alone.
            Assert.False(File.Exists(Path.Combine(outDir, "x/b.txt")));
            Assert.True(File.Exists(Path.Combine(outDir, "c.txt")) && File.Exists(text));
        }

        /// <summary>A PNG header of that size (what the engine stand-in reads of a PNG).</summary>
        static byte[] Png(int w, int h)
        {
            var b = new byte[33];
            // Width and height each take only the two low bytes of their big-endian fields, so
            // sizes above 65535 cannot be written.
            new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, (byte)(w >> 8), (byte)w, 0, 0, (byte)(h >> 8), (byte)h }.CopyTo(b, 0);
            return b;
        }

        static NetImageView ImageView()
        {
            var go = new GameObject("net_image", typeof(RectTransform));
            new GameObject("image", typeof(RectTransform), typeof(Image)).transform.SetParent(go.transform, false);
            return go.AddComponent<NetImageView>();
        }

        /// <summary>Loads url into the view and returns the success reported.</summary>
        static bool Load(NetImageView view, string url, bool inMemory)
        {
            bool? ok = null;
            view.Load(url, inMemory, false, false, (v, success) => ok = success);
            Until(() => ok != null);
            return ok.Value;
        }

        static Texture Shown(NetImageView view) => view.ImageGo.GetComponent<Image>().sprite.texture;

        [Fact]
        public void RemoteImagesLoadThroughTheDiskAndMemoryCache()
        {
            Boot();
            using var server = new FileServer();
            string png = server.Put("head.png", Png(64, 32));
            string gif = server.Put("anim.gif", Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw=="));
            var view = ImageView();
            Assert.True(Load(view, png, true));
            Assert.True(Shown(view).width == 64 && Shown(view).height == 32);
            var loader = Services.GetService<DownloadService>().GetDownloader(CalvaLorConfig.Instance.GetDefautCacheInfo());
            // The first load with the in-memory flag also stores the image in the default disk
            // cache.
            Assert.True(loader.CheckInCache(png));

            // Shared in memory: another view gets the same texture without a request; after a memory clear it comes from disk.
            int requests = server.Log.Count;
            var second = ImageView();
            Assert.True(Load(second, png, true));
            Assert.Same(Shown(view), Shown(second));
            loader.ClearMemoryCache();
            Assert.True(Load(second, png, false));
            Assert.NotSame(Shown(view), Shown(second));
            Assert.Equal(64, Shown(second).width);
            Assert.Equal(requests, server.Log.Count);

            // A GIF shows its first frame, also read back from the disk cache; a missing or undecodable image reports failure.
            Assert.True(Load(view, gif, false));
            Assert.Equal(1, Shown(view).width);
            // Loading the same GIF again reads it back from the disk cache and still gives a 1 × 1
            // first frame.
            Assert.True(Load(view, gif, false));
            Assert.True(Shown(view).width == 1 && Shown(view).height == 1);
            // A 404 reports failure and sets LoadFailed; so do bytes that begin like a GIF but
            // hold no image.
            Assert.False(Load(view, server.Url + "missing.png", false));
            Assert.True(view.LoadFailed);
            Assert.False(Load(view, server.Put("junk.gif", Encoding.ASCII.GetBytes("GIF89a, then no image at all")), false));
        }

        static PkgVerConfig Config(int flag, string crc = "0", int size = 0) => new PkgVerConfig
        {
            strGameClientVersion = "1.2.0", iUpdateFlag = flag, strPkgUpdateInfo = "更好玩了", strClientPkgCRC = crc, iClientPkgSize = size, sIPList = "mirror-a| |mirror-b|"
        };

        /// <summary>A package: a zip archive holding one entry of that content.</summary>
        static byte[] Zip(byte[] content)
        {
            var ms = new MemoryStream();
            // Not owning the stream keeps ms readable after the zip stream is disposed.
            using (var zs = new ZipOutputStream(ms) { IsStreamOwner = false })
            {
                zs.PutNextEntry(new ZipEntry("classes.dex"));
                zs.Write(content);
            }
            return ms.ToArray();
        }

        [Fact]
        public void PackageUpdateAsksThenChecksTheCachedPackageAndInstallsIt()
        {
            Boot();
            byte[] apk = Zip(Bytes(4000));
            // Eight upper-case hex digits of the package CRC name its cache file.
            string crc = Crc(apk).ToString("X8");
            // The downloaded package carries a channel comment; its CRC leaves the comment out.
            Directory.CreateDirectory(Storage("PkgUpgradeCache"));
            using (var fs = File.Create(Storage("PkgUpgradeCache/" + crc + ".apk")))
            {
                fs.Write(apk);
                // The comment is added after the content, so the CRC of the content alone still
                // matches and the cached package is accepted without downloading.
                BinaryPatchUtility.SetComment(fs, Encoding.ASCII.GetBytes("channel=7"));
            }
            var manager = new GamePackageUpdateManager();
            // Constructing a manager makes it the current Instance.
            Assert.Same(manager, PackageUpdateManager.Instance);
            bool started = false;
            manager.OnStartDownload = () => started = true;
            // Flag 2 offers the update with cancel; a package of the configured size is already
            // cached, so confirming goes straight to setup.
            manager.ParsePackageUpdate(Config(2, crc, apk.Length));
            Until(() => Engine.ScreenText().Contains("新版本 1.2.0") && Engine.ScreenText().Contains("更好玩了"));
            Assert.Equal(new List<string> { "mirror-a", "mirror-b" }, HttpDownloadService.ProxyList);
            Engine.Tap(TestBoot.Find("confirm"));
            Until(() => manager.Downloader.State == PackageDownloader.STATE.SETUP);
            Assert.True(started);
            Assert.False(manager.WaitForUser);
        }

        [Fact]
        public void UpdateFlagNoneCompletesForcedHidesCancelOptionalOffersIt()
        {
            Boot();
            var manager = new GamePackageUpdateManager();
            int completed = 0;
            manager.OnComplete = () => completed++;
            Directory.CreateDirectory(Storage("PkgUpgradeCache"));
            manager.ParsePackageUpdate(Config(0));
            Assert.Equal(1, completed);
            // Flag 0 completes at once and removes the package cache folder.
            Assert.False(Directory.Exists(Storage("PkgUpgradeCache")) || manager.WaitForUser);

            manager.OnComplete = () => completed++;
            manager.ParsePackageUpdate(Config(1));
            Until(() => TestBoot.Find("confirm") != null);
            Assert.Null(TestBoot.Find("cancel"));
            // With no package size, confirm opens the update page instead of completing, so
            // completed stays 1.
            Engine.Tap(TestBoot.Find("confirm"));   // no package size given: the update page opens instead
            Engine.Run(0.5f);
            Assert.Equal(1, completed);

            manager.ParsePackageUpdate(Config(2));
            Until(() => TestBoot.Find("cancel") != null);
            // Cancelling the optional update completes it, making 2.
            Engine.Tap(TestBoot.Find("cancel"));
            Assert.Equal(2, completed);
            Assert.False(manager.WaitForUser);
        }

        /// <summary>bsdiff's 8-byte sign-magnitude little-endian number.</summary>
        static void Offtin(Stream s, long v)
        {
            // Magnitude in little-endian bytes, with the sign in the top bit of the last byte: −5
            // gives 05 00 00 00 00 00 00 80.
            ulong m = (ulong)Math.Abs(v);
            for (int i = 0; i < 8; i++) s.WriteByte((byte)(i == 7 ? (m >> 56) & 0x7F | (v < 0 ? 0x80UL : 0) : m >> (8 * i)));
        }

        static byte[] BZip(Action<Stream> write)
        {
            var ms = new MemoryStream();
            using (var bz = new BZip2OutputStream(ms) { IsStreamOwner = false }) write(bz);
            return ms.ToArray();
        }

        /// <summary>A BSDIFF40 patch from old to a longer expected: one control triple, the diff over old's length, the rest extra bytes.</summary>
        static byte[] Patch(byte[] old, byte[] expected)
        {
            // One control triple: apply diff bytes over old's length, then copy more extra bytes,
            // then seek 0.
            int same = old.Length, more = expected.Length - old.Length;
            var control = BZip(s => { Offtin(s, same); Offtin(s, more); Offtin(s, 0); });
            // Each diff byte is the difference mod 256, so adding it to old's byte gives
            // expected's byte.
            var diff = BZip(s => { for (int i = 0; i < same; i++) s.WriteByte((byte)(expected[i] - old[i])); });
            var extra = BZip(s => s.Write(expected, same, more));
            var patch = new MemoryStream();
            patch.Write(Encoding.ASCII.GetBytes("BSDIFF40"));
            // The header carries the compressed control and diff lengths and the new file's size,
            // and the three bzip2 blocks follow.
            Offtin(patch, control.Length); Offtin(patch, diff.Length); Offtin(patch, expected.Length);
            patch.Write(control); patch.Write(diff); patch.Write(extra);
            return patch.ToArray();
        }

        [Fact]
        public void PatchAppliedToAKnownFileGivesTheExpectedBytes()
        {
            TestBoot.FreshData();
            var old = Encoding.ASCII.GetBytes("Hello old world, version 1!");
            // Old is 27 bytes and expected 39, so the patch diffs 27 bytes and appends 12 extra.
            var expected = Encoding.ASCII.GetBytes("Hello new world, version 2! Extra tail.");
            File.WriteAllBytes(Storage("p.patch"), Patch(old, expected));
            File.WriteAllBytes(Storage("old"), old);
            // Arguments in the order old file, new file, patch.
            BsPatch.Patch(new[] { Storage("old"), Storage("new"), Storage("p.patch") });
            Assert.Equal(expected, File.ReadAllBytes(Storage("new")));
            // The composite size reported is the new file's 39 bytes.
            Assert.Equal(expected.Length, BinaryPatchUtility.GetCompositeSize());
        }

        [Fact]
        public void IncrementalUpdatePatchesTheInstalledChannelPackageIntoTheNewOne()
        {
            Boot();
            using var server = new FileServer();
            // The patch is made from the plain old package, without the channel comment.
            byte[] old = Zip(Bytes(4000)), fresh = Zip(Bytes(5000)), patch = Patch(old, fresh);
            // The installed package carries its channel comment; the patch was made from it without one.
            string installed = Storage("installed.apk");
            using (var fs = File.Create(installed))
            {
                fs.Write(old);
                BinaryPatchUtility.SetComment(fs, Encoding.ASCII.GetBytes("channel=7"));
            }
            var manager = new GamePackageUpdateManager();
            // The private installed-package path is pointed at the commented copy by reflection.
            typeof(PackageDownloader).GetField("LOCAL_PACKAGE_PATH", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(manager.Downloader, installed);
            string crc = Crc(fresh).ToString("X8");
            var config = Config(2, crc, fresh.Length);
            config.stIncPkgInfo = new IncPkgInfo
            {
                strIncPkgURL = server.Put("inc.patch", patch), strIncPkgCRC = Crc(patch).ToString("X8"), iIncPkgSize = patch.Length, strLastPkgCRC = Crc(old).ToString("X8")
            };
            manager.ParsePackageUpdate(config);
            Until(() => TestBoot.Find("confirm") != null);
            Engine.Tap(TestBoot.Find("confirm"));
            Until(() => manager.Downloader.State == PackageDownloader.STATE.SETUP);
            // The patched package is stored in the upgrade cache under the new package's CRC and
            // equals it byte for byte.
            Assert.Equal(fresh, File.ReadAllBytes(Storage("PkgUpgradeCache/" + crc + ".apk")));
        }
    }
}
