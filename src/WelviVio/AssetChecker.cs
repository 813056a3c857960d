/*
 * Checks the assembly file and asset config in the external asset folder at startup and deletes
 * them when they are stale. Start first reads the stored version and CRC from the config file and
 * computes the current CRC of the assembly, then starts Check. Check waits for VersionInfo to load
 * and compares both values against the packaged resource version. Complete turns true only after
 * Check has finished, so callers must poll it before using those paths.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Checksums;
using UnityEngine;
using System;
using System.Collections;

namespace WelviVio
{
    public class AssetChecker : MonoBehaviour
    {
        bool _complete = false;
        int _version;
        long _crc;
        long _assemblyCrc;

        public bool Complete
        {
            get { return _complete; }
        }

        void Start()
        {
            Init();
            StartCoroutine(Check());
        }

        void Init()
        {
            try
            {
                if (File.Exists(GameEnvironment.AssetConfigPath))
                {
                    using (FileStream fs = File.OpenRead(GameEnvironment.AssetConfigPath))
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        // The version is the text after the first '=', so "version=12" gives 12,
                        // and a line with no '=' is parsed whole. The second line is read only
                        // when the version parses and holds a hex CRC such as "1A2B", which gives
                        // 6699.
                        var line = sr.ReadLine();
                        line = line.Substring(line.IndexOf("=") + 1);
                        if (!int.TryParse(line, out _version))
                        {
                            _version = 0;
                        }
                        else
                        {
                            var str = sr.ReadLine();
                            if (!string.IsNullOrEmpty(str))
                            {
                                _crc = Convert.ToInt64(str, 16);
                            }
                        }
                    }
                }

            }
            catch (System.Exception)
            {
                // Any read or parse failure, including an empty file, resets both values, which
                // makes Check remove the files.
                _version = 0;
                _crc = 0;
            }
            _assemblyCrc = GetAssemblyCRC(GameEnvironment.AssemblyPath);
        }


        IEnumerator Check()
        {
            yield return VersionInfo.Initialize();

            bool clearAssembly = false;
            bool clearConfig = false;
            /// version 大于包内资源版本，表示更新过资源
            if (_version > VersionInfo.ResourceVersion)
            {
                // A stored CRC of 0 means the second line was missing or unreadable; a mismatch
                // also covers a missing assembly, whose computed CRC is 0. A matching CRC keeps
                // both files.
                if (_crc == 0)
                {
                    ///检查出错，可能是部分拷贝或者其他原因，删除强制重新拷贝
                    clearAssembly = true;
                }
                else if (_crc != _assemblyCrc)
                {
                    ///有更新或下载异常中断，需要重新拷贝
                    clearAssembly = true;
                    clearConfig = true;
                }
            }
            else
            {
                /// version小等于包内资源版本，重新下载
                clearAssembly = true;
                clearConfig = true;
            }
            if (clearAssembly && File.Exists(GameEnvironment.AssemblyPath))
            {
                File.Delete(GameEnvironment.AssemblyPath);
            }
            if (clearConfig && File.Exists(GameEnvironment.AssetConfigPath))
            {
                File.Delete(GameEnvironment.AssetConfigPath);
            }

            // Set only after the deletions above, so a poller never sees Complete while files are
            // still being removed.
            _complete = true;
        }

        long GetAssemblyCRC(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    using (FileStream fs = File.OpenRead(path))
                    {
                        Crc32 crc32 = new Crc32();
                        crc32.Reset();
                        // Hashes in 1 MB chunks instead of loading the whole file; a missing file
                        // or any read error yields 0.
                        var buffer = new byte[1 * 1024 * 1024];
                        int count;
                        while ((count = fs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            crc32.Update(buffer, 0, count);
                        }
                        return (long)crc32.Value;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            return 0;
        }
    }
}
