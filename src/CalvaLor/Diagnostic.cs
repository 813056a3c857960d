/*
 * Provides the program's logging and diagnostics: an on-screen frame-rate overlay, a size-capped
 * in-memory buffer of recent records, and a binary log file per session under day folders. Log,
 * Warn, Error, Fatal and the Lua entry points send text to the Unity console and pass it to
 * WriteLog. WriteLog prunes old folders on its first call, picks the session path, can copy the
 * record into the LogQueue, and appends it to the file under writeLock. Any exception in WriteLog
 * calls Shutdown, and every write after that is dropped. Retrieval helpers list the newest folders
 * and files and pack them into a zip stream.
 */
#define DIAGNOSTIC_LOG

using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using System.Text;

namespace CalvaLor
{
    /// <summary>
    /// Unity component that, about twice a second, replaces its label with the frame rate averaged
    /// over the last window plus the total from ObjectCounter, and draws that label in a red box at
    /// the top-left of the screen.
    /// </summary>
    public class FpsTips : MonoBehaviour
    {
        string label = string.Empty;
        /// <summary>
        /// Box area in GUI pixels, 140 wide by 24 high, one pixel in from the top-left corner.
        /// </summary>
        Rect rect = new Rect(1, 1, 140, 24);
        /// <summary>
        /// Real time, in seconds since startup, at which the current measuring window began; it
        /// starts at zero, so the first window runs from launch.
        /// </summary>
        float lastInterval;
        int frames = 0;
        /// <summary>
        /// Length of one measuring window in seconds; the label refreshes once per window.
        /// </summary>
        float PIECE_TIME = 0.5f;

        void Start()
        {
        }

        void OnGUI()
        {
            // In Unity a lower GUI.depth draws on top, so this sets the overlay's layer relative
            // to other OnGUI callers.
            GUI.depth = 2;
            GUI.color = Color.red;
            // These change the active skin's shared box style, so other GUI.Box calls using the
            // same skin also get left-aligned 16-point text.
            GUI.skin.box.alignment = TextAnchor.MiddleLeft;
            GUI.skin.box.fontSize = 16;
            GUI.Box(this.rect, this.label);
        }

        void Update()
        {
            ++frames;
            // Unscaled real time keeps the window advancing when timeScale is zero, which is what
            // lets the pause label appear.
            float timeNow = Time.realtimeSinceStartup;
            float deltaTime = timeNow - lastInterval;
            if (deltaTime > PIECE_TIME)
            {
                // Frames divided by elapsed seconds, for example 31 frames over 0.52 s gives 59.6,
                // which rounds to 60.
                int fps = Mathf.RoundToInt(frames / deltaTime);

                frames = 0;
                lastInterval = timeNow;

                Int32 objCnt = ObjectCounter.GetObjectCount();

                // While timeScale is zero the frame rate is replaced by Pause, but the count still
                // refreshes.
                if (Time.timeScale == 0.0f)
                {
                    label = "Pause CT:" + objCnt;
                }
                else
                {
                    label = "FPS:" + fps + " CT:" + objCnt;
                }
            }
        }
    }

    /// <summary>
    /// Keeps the newest log records in memory within a byte budget, evicting the oldest first when
    /// a new record would not fit, and can dump them newest-first as binary records. PushBack and
    /// writeToStream both lock on the queue.
    /// </summary>
    public class LogQueue
    {
        public class LogMsg
        {
            /// <summary>
            /// Header bytes per record in the dumped stream: two for size, two for cmd and four for
            /// time.
            /// </summary>
            public const int head_size = 8;
            public readonly short size;
            public readonly short cmd;
            public readonly int time;
            public readonly byte[] bytes;
            public LogMsg(short cmd, int time, byte[] bytes)
            {
                this.cmd = cmd;
                this.time = time;
                this.bytes = bytes;
                // Size counts header plus payload, so a 100-byte payload gives 108; PushBack
                // rejects payloads too large for this to fit in a short.
                this.size = (short)(bytes.Length + head_size);
            }
        }

        /// <summary>
        /// Reference instant for record timestamps, taken when the class is first initialized.
        /// </summary>
        public static readonly DateTime setup_time = DateTime.Now;

        /// <summary>
        /// Running sum of size over the queued records, raised in PushBack and lowered in Dequeue.
        /// </summary>
        int _currSize;
        /// <summary>
        /// Budget for the whole queue including headers: 18 KiB, which is 18432 bytes.
        /// </summary>
        int _limit = 18 * 1024;
        Queue<LogMsg> queue = new Queue<LogMsg>();

        public LogQueue()
        {
        }

        /// <summary>
        /// Removes the oldest record and subtracts its size from the running total; called from
        /// PushBack while the queue lock is held.
        /// </summary>
        void Dequeue()
        {
            LogMsg msg = queue.Dequeue();
            if (msg == null)
            {
                _currSize = 0;
                queue.Clear();
                return;
            }
            _currSize -= msg.size;
        }

        /// <summary>
        /// Writes every queued record to the stream as size, cmd, time and payload, using
        /// BinaryWriter's little-endian layout. The writer is flushed but never closed, so the
        /// caller's stream stays open, and the queue itself is left unchanged.
        /// </summary>
        public void writeToStream(Stream stream)
        {
            lock (queue)
            {
                BinaryWriter writer = new BinaryWriter(stream);
                Debug.Log("writeToStream msg count:" + queue.Count);
                // ToArray yields oldest to newest, so reversing puts the latest record first.
                LogMsg[] al = queue.ToArray();
                Array.Reverse(al);
                foreach (LogMsg p in al)
                {
                    writer.Write(p.size);
                    writer.Write(p.cmd);
                    writer.Write(p.time);
                    writer.Write(p.bytes);
                }
                writer.Flush();
            }
        }

        /// <summary>
        /// The sign of cmd carries the direction: sent message ids stay positive and received ones
        /// are negated, so receiving id 25 stores -25. The id -1, which WriteLog uses for plain
        /// text, becomes 0.
        /// </summary>
        public void PushBack(bool send, short cmd, byte[] bytes)
        {
            lock (queue)
            {
                if (cmd == -1)
                {
                    cmd = 0;
                }
                else if (!send)
                {
                    cmd *= -1;
                }
                // Payloads that would overflow the short size field are dropped without notice.
                if (bytes.Length >= (short.MaxValue - LogMsg.head_size))
                {
                    return; //to large
                }
                
                // Time is in milliseconds since setup_time, so an int holds about 24 days.
                LogMsg msg = new LogMsg(cmd,(int)(DateTime.Now - setup_time).TotalMilliseconds, bytes);
                // A record larger than the whole 18432-byte budget is dropped before anything is
                // evicted.
                if (msg.size > _limit)
                {
                    return;
                }
                // Caps evictions at 300 per push; past that, the record is dropped and the records
                // already evicted stay gone.
                int escape_count = 300;
                // Example: with 18000 bytes queued, a 600-byte record evicts oldest records until
                // the total is at most 17832.
                while (_currSize + msg.size > _limit)
                { 
                    if(queue.Count==0){
                        return;
                    }
                    if((--escape_count) < 0){
                        return;
                    }
                    Dequeue();
                }
                _currSize += msg.size;
                queue.Enqueue(msg);
            }
        }
    }

    /// <summary>
    /// Static logging facade. Its shared file state, _fileStream and _binaryWriter, is guarded by
    /// writeLock, and CurrentFilePath names the session file.
    /// </summary>
    public class Diagnostic
    {
        public static bool hasClearOutDateLog = false;
        /// <summary>
        /// Root folder for log output, read from config when the class is first initialized. Folder
        /// names are appended to this string with no separator added.
        /// </summary>
        static string logFilePath = CalvaLorConfig.Instance.LogFilePath();

        public static string logFileName
        {
            get { return logFilePath; }
            set { logFilePath = value; }
        }

        /// <summary>
        /// Number of leading day folders, in sorted order, that SearchAndDeleteOutDateLogFile
        /// keeps; later ones are deleted.
        /// </summary>
        public static int MAX_LOG_FOLDER_COUNT = 3;

        /// <summary>
        /// Shared record buffer that WriteLog fills when the config enables it and
        /// WriteQueueToStream dumps.
        /// </summary>
        public static LogQueue queue = new LogQueue();

        /// <summary>
        /// Guards the file stream and writer, and is also held while the queue is dumped.
        /// </summary>
        public static object writeLock = new object();
        /// <summary>
        /// When true, text logs get a trailing newline before UTF-8 encoding; byte payloads from
        /// SaveMsg are not affected.
        /// </summary>
        public static bool needNewLineInBinary = false;

        /// <summary>
        /// Handle for the current session file; SaveLogToFile opens it when needed and
        /// CloseLogFileInternal releases it.
        /// </summary>
        private static FileStream _fileStream;
        private static BinaryWriter _binaryWriter;

        /// <summary>
        /// Session file path: a day folder plus a time-of-day name. It stays empty until
        /// ResetCurLogDirectory first runs.
        /// </summary>
        public static string CurrentFilePath
        {
            get;
            private set;
        }


        // Logs text as either a normal message.
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        public static void Log(object format, params object[] paramList)
        {
            // Unless DEBUG_LEVEL_LOG is defined where a call is compiled, the call and its
            // argument expressions are removed.
            string logstring = convertToString(format, paramList);

            // The file gets the raw text, and only the console copy gets the timestamp prefix.
            WriteLog(logstring);

            string msg = logstring;
            Debug.Log(FormatLogMsg(msg));
        }

        /// <summary>
        /// Raised by ReportError with the error and message strings; subscribers decide what to do
        /// with them.
        /// </summary>
        public static event Action<string,string> NotifyErrorReport;

        /// <summary>
        /// Holding writeLock around the dump keeps it from interleaving with file writes and
        /// closes, which take the same lock.
        /// </summary>
        public static void WriteQueueToStream(Stream stream)
        {
            lock (writeLock)
            {
                queue.writeToStream(stream);
            }
        }

        /// <summary>
        /// Builds a prefix like [time(frame)]: msg. Off the main thread the frame number is left
        /// out, because Unity's Time API is meant for the main thread.
        /// </summary>
        private static string FormatLogMsg(String msg)
        {
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            string ret;
            if (SystemManager.getInstance() != null && SystemManager.getInstance().IsInMainThead())
            {
                ret = String.Format("[{0}({1})]: {2}", time, Time.frameCount, msg);
            }
            else
            {
                ret = String.Format("[{0}]: {1}", time, msg);
            }
            return ret;
        }

        public static void LuaLog(string msg)
        {
            // Stack traces are turned off only for this console call, so script log lines appear
            // without a C# trace of this method, and then the previous setting is restored.
            StackTraceLogType stackTraceLogType = Application.stackTraceLogType;
            Application.stackTraceLogType = StackTraceLogType.None;
            Debug.Log(FormatLogMsg(msg));
            Application.stackTraceLogType = stackTraceLogType;
            WriteLog(msg);
        }

        public static void LuaWarn(string msg)
        {
            StackTraceLogType stackTraceLogType = Application.stackTraceLogType;
            Application.stackTraceLogType = StackTraceLogType.None;
            Debug.LogWarning(FormatLogMsg(msg));
            Application.stackTraceLogType = stackTraceLogType;
            WriteLog(msg);
        }

        public static void LuaError(string msg)
        {
            // Script errors keep the current stack trace setting.
            Debug.LogError(FormatLogMsg(msg));
            WriteLog(msg);
        }

        // Logs text as either a normal message.
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
        public static void Warn(object format, params object[] paramList)
        {
            // Calls survive only in builds defining DEBUG_LEVEL_LOG or DEBUG_LEVEL_WARN.
            string logstring = convertToString(format, paramList);

            WriteLog(logstring);
            string msg = logstring;
            UnityEngine.Debug.LogWarning(FormatLogMsg(msg));
        }

        // Logs text as either a normal message.
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
        public static void Error(object format, params object[] paramList)
        {
            // Calls survive in builds defining any of DEBUG_LEVEL_LOG, DEBUG_LEVEL_WARN or
            // DEBUG_LEVEL_ERROR.
            string logstring = convertToString(format, paramList);

            WriteLog(logstring);
            string msg = logstring;
            UnityEngine.Debug.LogError(FormatLogMsg(msg));
        }

        // Logs text as either a normal message.
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
        public static void Fatal(object format, params object[] paramList)
        {
            // Takes the same path as Error and also reaches the console as an error.
            string logstring = convertToString(format, paramList);

            WriteLog(logstring);
            string msg = logstring;
            UnityEngine.Debug.LogError(FormatLogMsg(msg));
        }

        // Assert equality between two objects.
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        public static void Assert(bool condition)
        {
            // Passes true for pauseOnFail, so a bare failed assertion pauses the editor, while the
            // overloads with a message do not.
            Assert(condition, string.Empty, true);
        }

        // Assert equality between two objects.
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        public static void Assert(bool condition, string assertString)
        {
            Assert(condition, assertString, false);
        }

        // Assert equality between two objects.
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        public static void Assert(bool condition, string format, params object[] args)
        {
            // The message is formatted before the condition is checked, so formatting runs even
            // when the assertion holds.
            Assert(condition, convertToString(format, args), false);
        }

        // Assert equality between two objects.
        [System.Diagnostics.Conditional("UNITY_EDITOR")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        public static void Assert(bool condition, string assertString, bool pauseOnFail)
        {
            // Failed assertions go only to the console, never to the log file; Debug.Break pauses
            // play mode in the editor.
            if (!condition)
            {
                UnityEngine.Debug.LogError(assertString);
                if (pauseOnFail)
                    UnityEngine.Debug.Break();
            }
        }

        /// <summary>
        /// Records a network message payload with its id and direction through the same path as
        /// text. The id is later cast to short, so the queue keeps only its low 16 bits.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
        [System.Diagnostics.Conditional("DEBUG_LEVEL_WARN")]
        public static void SaveMsg(int msgID, byte[] logBytes, bool send)
        {
            if (SystemManager.getInstance() != null && SystemManager.getInstance().IsInMainThead())
            {
            }

            WriteLog(logBytes, msgID, send);

            if (SystemManager.getInstance() != null && Thread.CurrentThread.ManagedThreadId == SystemManager.getInstance().ID_MainThread)
            {
            }
        }

        /// <summary>
        /// string.Format runs only when format is a string and arguments were given, so a lone
        /// message containing braces passes through unchanged. A non-string format is rendered with
        /// ToString, and its arguments are ignored.
        /// </summary>
        static string convertToString(object format, params object[] paramList)
        {
            string logString;
            if (format is string)
            {
                if (paramList != null && paramList.Length > 0)
                {
                    logString = string.Format(format as string, paramList);
                }
                else
                {
                    logString = format as string;
                }
            }
            else
            {
                logString = format.ToString();
            }
            return logString;
        }

        static byte[] convertToBytes(string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            return bytes;
        }

        /// <summary>
        /// Makes sure the root and today's yyyy_MM_dd folder exist, then sets CurrentFilePath to
        /// that folder plus an HH_mm_ss file name with no extension. The file itself is created on
        /// the next write, and two resets within the same second give the same path.
        /// </summary>
        public static void ResetCurLogDirectory()
        {
            string folder;
            folder = DateTime.Now.ToString("yyyy_MM_dd");
            if (!Directory.Exists(logFilePath))
            {
                Directory.CreateDirectory(logFilePath);
            }
            if (!Directory.Exists(logFilePath + folder))
            {
                Directory.CreateDirectory(logFilePath + folder);
            }

            // The slash is part of the format string, so the file name is joined to its folder
            // with a forward slash.
            folder += DateTime.Now.ToString("/HH_mm_ss");
            CurrentFilePath = logFilePath + folder;
        }

        /// <summary>
        /// Encodes text as UTF-8 and forwards it with the default id -1 and send true, so text
        /// records are tagged s_-1 in the file and stored with cmd 0 in the queue.
        /// </summary>
        static void WriteLog(string str)
        {
            if (SystemManager.getInstance() != null && SystemManager.getInstance().IsInMainThead())
            {
            }

            string outS = str;
            if (needNewLineInBinary)
            {
                outS += "\n";
            }

            WriteLog(convertToBytes(outS));
          
            if (SystemManager.getInstance() != null && SystemManager.getInstance().IsInMainThead())
            {
            }
        }

        /// <summary>
        /// Set by Shutdown and never cleared here; once set, every later write is dropped.
        /// </summary>
        static bool _shutdowned = false;
        static void WriteLog(byte[] logBytes, int msgID = -1, bool send = true)
        {
            try
            {
                if (_shutdowned)
                {
                    UnityEngine.Debug.LogWarning("WriteLog error shutdowned");
                    return;
                }

                // Pruning of old folders runs once per process, on the first write.
                if (!hasClearOutDateLog)
                {
                    hasClearOutDateLog = true;
                    SearchAndDeleteOutDateLogFile();
                }

                if (String.IsNullOrEmpty(CurrentFilePath))
                {
                    ResetCurLogDirectory();
                }

                string strTime;
                strTime = DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]");

                string strTag = string.Empty;
                // The tag holds direction and id: id 1001 gives s_1001 when sent and r_1001 when
                // received.
                if (send)
                {
                    strTag = "s_" + msgID;
                }
                else
                {
                    strTag = "r_" + msgID;
                }
                
                // The queue copy uses the signed short form of the id described in PushBack.
                if(CalvaLorConfig.Instance.EnableLogQueue()){ 
                    queue.PushBack(send,(short)msgID,logBytes);
                }
                SaveLogToFile(CurrentFilePath, strTag, strTime, logBytes);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError(("WriteLog error:" + e));
                UnityEngine.Debug.LogError((e.StackTrace));
                Shutdown();
            }
        }

        /// <summary>
        /// Appends one record: a length byte and the UTF-8 tag, a length byte and the UTF-8 time
        /// text, a ushort payload length, then the payload. Past 5 MiB the file is closed and
        /// writing moves to a new session path.
        /// </summary>
        private static void SaveLogToFile(string logPath, string strTag, string strTime, byte[] logBytes)
        {
            if (logPath.Length > 0)
            {
                lock (writeLock)
                {
                    if(_shutdowned)return;
                    try
                    {
                        // A missing file, on the first write or after deletion, is created fresh
                        // and its stream replaces the field.
                        if (!File.Exists(logPath))
                        {
                            _fileStream = File.Open(logPath, FileMode.Create, FileAccess.Write);
                        }
                        // 5 * 1024 * 1024 is 5242880 bytes. The file is reopened when no stream is
                        // open or when the open one has grown past this. When the file on disk is
                        // also over the limit, the old handles are closed and a new time-named
                        // path is chosen.
                        if (_fileStream == null || _fileStream.Length > 5 * 1024 * 1024)
                        {
                            FileMode fileMode = FileMode.Append;
                            FileInfo fileInfo = new FileInfo(logPath);
                            if (fileInfo.Exists && fileInfo.Length > 5 * 1024 * 1024)
                            {
                                CloseLogFileInternal();
                                ResetCurLogDirectory();
                                logPath = CurrentFilePath;
                            }
                            _fileStream = File.Open(logPath, fileMode, FileAccess.Write);
                        }
                        if (_binaryWriter == null)
                        {
                            _binaryWriter = new BinaryWriter(_fileStream);
                        }

                        _binaryWriter.Write((byte)strTag.Length);
                        _binaryWriter.Write(Encoding.UTF8.GetBytes(strTag));

                        _binaryWriter.Write((byte)strTime.Length);
                        _binaryWriter.Write(Encoding.UTF8.GetBytes(strTime));

                        // Payloads over 65535 bytes are cut to that length, so the stored length
                        // always matches the bytes written; a 70000-byte payload writes 65535.
                        ushort size = (ushort)System.Math.Min(logBytes.Length, UInt16.MaxValue);
                        _binaryWriter.Write(size);
                        _binaryWriter.Write(logBytes, 0, size);
                        // Flushing each record keeps the file complete up to the last write if the
                        // process stops.
                        _binaryWriter.Flush();
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogError(ex.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Caller must hold writeLock. Both fields end up null, so the next SaveLogToFile opens the
        /// file again.
        /// </summary>
        private static void CloseLogFileInternal()
        {
            if (_fileStream != null)
            {
                _fileStream.Close();
                _fileStream = null;
            }
            if (_binaryWriter != null)
            {
                _binaryWriter.Close();
                _binaryWriter = null;
            }
        }

        public static void CloseLogFile()
        {
            lock (writeLock)
            {
                CloseLogFileInternal();
            }
        }

        /// <summary>
        /// Moves to a fresh time-named session path, which is created on the next write.
        /// </summary>
        public static void CloseAndResetLogFile()
        {
            lock (writeLock)
            {
                CloseLogFileInternal();
                ResetCurLogDirectory();
            }
        }

        /// <summary>
        /// Shutdown log system
        /// </summary>
        public static void Shutdown()
        {
            // The file is closed first and the flag is set after; WriteLog reads the flag outside
            // writeLock, so SaveLogToFile checks it again inside the lock.
            CloseLogFile();
            _shutdowned = true;
        }

        /// <summary>
        /// Sorts the day folders with DateCompareFileInfo and deletes every folder from index
        /// MAX_LOG_FOLDER_COUNT on; with 5 folders and the default 3, the last two in that order
        /// are removed. A folder that throws IOException is skipped, and any other failure silently
        /// ends the sweep.
        /// </summary>
        public static void SearchAndDeleteOutDateLogFile()
        {
            try
            {
                DirectoryInfo diLog = new DirectoryInfo(logFilePath);

                DirectoryInfo[] subDirs = diLog.GetDirectories();

                if (subDirs != null && subDirs.Length > 0)
                {
                    IComparer<System.IO.FileSystemInfo> dateCompare = new DateCompareFileInfo();
                    Array.Sort(subDirs, dateCompare);
                    for (int i = 0; i < subDirs.Length; ++i)
                    {
                        if (i < MAX_LOG_FOLDER_COUNT)
                        {
                            continue;
                        }
                        try
                        {
                            DirectoryInfo subDir = subDirs[i];

                            Directory.Delete(subDir.FullName, true);
                        }
                        catch (IOException)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //找出指定天创建的文件
        public static List<String> SearchNewestDateLogFile(int iDayCount)
        {
            // Returns full paths of the first iDayCount folders in DateCompareFileInfo order, or
            // fewer if fewer exist; a failure returns whatever was collected so far.
            List<String> files = new List<String>();
            try
            {
                DirectoryInfo diLog = new DirectoryInfo(logFilePath);

                DirectoryInfo[] subDirs = diLog.GetDirectories();

                if (subDirs != null && subDirs.Length > 0)
                {
                    IComparer<System.IO.FileSystemInfo> dateCompare = new DateCompareFileInfo();
                    Array.Sort(subDirs, dateCompare);
                    for (int i = 0; i < iDayCount; ++i)
                    {
                        if (i >= subDirs.Length)
                        {
                            break;
                        }

                        DirectoryInfo subDir = subDirs[i];
                        files.Add(subDir.FullName);
                    }
                }
            }
            catch (Exception)
            {
            }
            return files;
        }

        public static void LogFilesToZipStream(int day, int count, Stream stream)
        {
            // The current log is closed so it can be read; the next write opens it again.
            CloseLogFile();
            // Files come back sorted newest first by creation time, so the first count entries are
            // the most recent.
            List<System.IO.FileInfo> files = SearchNewestLogFilePath(day, 300);
            Debug.Log("LogFilesToZipStream scan file:"+files.Count);
            int iFileToZipCont = Math.Min(count, files.Count);
            using(ICSharpCode.SharpZipLib.Zip.ZipOutputStream outputStream = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(stream))
            {
                for (int i = 0; i < iFileToZipCont; i++)
                {
                    FileInfo logFile = files[i];
                    // Each file is read whole into memory, and its entry is named by file name
                    // only and stamped with the current time.
                    byte[] fileBytes = System.IO.File.ReadAllBytes(logFile.FullName);
                    ZipEntry zipEntry = new ZipEntry(logFile.Name);
                    zipEntry.DateTime = System.DateTime.Now;
                    zipEntry.Size = fileBytes.Length;

                    Debug.LogWarning("LogFilesToZipStream write file:" + logFile.FullName + " size:" + fileBytes.Length);
                       
                    outputStream.PutNextEntry(zipEntry);

                    outputStream.Write(fileBytes, 0, fileBytes.Length);
                    outputStream.Flush();
                }

                // Finish writes the zip's central directory and must come after the last entry.
                outputStream.Finish();
            }

        }
      
        /// <summary>
        /// Takes up to 100 subfolders of the log root in enumeration order, then sorts them newest
        /// first by creation time. Exceptions here reach the caller.
        /// </summary>
        public static List<DirectoryInfo> GetNewestLogFolders()
        {
            DirectoryInfo diLog = new DirectoryInfo(logFilePath);
            DirectoryInfo[] subDirs = diLog.GetDirectories();
            List<DirectoryInfo> dirs = new List<DirectoryInfo>();
            if (subDirs != null)
            {
                int limit_folder_dir = 100;
                foreach (DirectoryInfo each in subDirs)
                {
                    Debug.Log("scan dir:" + each.FullName);
                    dirs.Add(each);
                    // With 150 folders, only the first 100 enumerated are kept, and sorting
                    // happens after that cut.
                    if (--limit_folder_dir <= 0)
                    {
                        Debug.LogWarning("GetNewestLogFolders out of limit");
                        break;
                    }
                }
            }
            dirs.Sort(FileNewestOrder);
            return dirs;
        }

        /// <summary>
        /// Comparison for descending creation time: it returns -1 when fi1 is newer, so sorting
        /// puts the newest first.
        /// </summary>
        public static int FileNewestOrder(FileSystemInfo fi1, FileSystemInfo fi2)
        {
            int ret;
            if (fi1.CreationTime == fi2.CreationTime)
            {
                ret = 0;
            }
            else if (fi1.CreationTime < fi2.CreationTime)
            {
                ret = 1;
            }
            else
            {
                ret = -1;
            }
            return ret;
        }

        /// <summary>
        /// Takes the dayCount newest folders and adds their files until fileLimit drops below zero,
        /// then sorts all collected files newest first. Errors are logged as warnings, and the
        /// files gathered so far are still returned.
        /// </summary>
        public static List<System.IO.FileInfo> SearchNewestLogFilePath(int dayCount, int fileLimit = 300)
        {
            List<System.IO.FileInfo> files = new List<FileInfo>();

            try
            {
                List<DirectoryInfo> dirs = GetNewestLogFolders();
                // Using the smaller of dayCount and the folder count keeps GetRange in range when
                // there are fewer folders.
                dirs = dirs.GetRange(0, Math.Min(dayCount, dirs.Count));
                foreach (DirectoryInfo subDir in dirs)
                {
                    FileInfo[] subFiles = subDir.GetFiles();
                    foreach (FileInfo subFile in subFiles)
                    {
                        UnityEngine.Debug.LogWarning("add file:" + subFile.FullName);
                        files.Add(subFile);

                        if (fileLimit-- < 0)
                        {
                            break;
                        }
                    }
                    if (fileLimit < 0)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogWarning(ex);
                UnityEngine.Debug.LogWarning(ex.StackTrace);
            }
            files.Sort(FileNewestOrder);
            return files;
        }

        /// <summary>
        /// Forwards to NotifyErrorReport subscribers; with none subscribed the call does nothing.
        /// </summary>
        public static void ReportError(string error,string msg = "")
        {
            if(NotifyErrorReport != null){
                NotifyErrorReport(error,msg);
            }
        }
    }
}
