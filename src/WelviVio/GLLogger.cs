/*
 * Writes timestamped lines to a log file, flushing after every write, until Shutdown closes the
 * stream; writes after Shutdown are silently dropped.
 */
using UnityEngine;
using System.IO;
using System;

namespace WelviVio
{
    public class GLLogger
    {
        private StreamWriter _outputStream;
        private bool _shutdowned = false;

        public GLLogger(string filePath)
        {
            if (!File.Exists(filePath))
            {
                _outputStream = File.CreateText(filePath);
            }
            else
            {
                bool seek = true;
                FileInfo info = new FileInfo(filePath);
                // The second StreamWriter argument is the append flag: an existing file over 5 MB
                // (5 * 1024 * 1024 bytes) is overwritten from the start, and a smaller one is
                // appended to.
                if (info.Exists &&(info.Length) > 5 * 1024 * 1024)
                {
                    seek = false;
                }
                _outputStream = new StreamWriter(filePath, seek);
            }
        }

        public void WriteLog(string str)
        {
            string curData = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            curData = curData + " " + str + "\n";
            SaveLogToFile(curData);
        }

        private void SaveLogToFile(string sLogLine)
        {
            if (_shutdowned)
                return;
            // Write failures are swallowed, so logging never throws into the caller.
            try
            {
                _outputStream.WriteLine(sLogLine);
                _outputStream.Flush();
            }
            catch (System.Exception)
            { 
            }
        }

        public void Shutdown()
        {
            if (_outputStream != null)
            {
                _outputStream.Close();
                _outputStream = null;
                _shutdowned = true;
            }
        }
    }
}
