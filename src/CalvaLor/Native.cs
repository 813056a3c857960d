using System;
using System.IO;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// Device facts the engine does not give: the storage space of the volume holding a path.
    /// </summary>
    public static class Native
    {
        /// <summary>
        /// Bytes free for the app on the volume of path.
        /// </summary>
        public static long GetAvailableSize(string path)
        {
            return new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace;
        }

        /// <summary>
        /// Total bytes of the volume of path.
        /// </summary>
        public static long GetTotalSize(string path)
        {
            return new DriveInfo(Path.GetFullPath(path)).TotalSize;
        }

        /// <summary>
        /// Runs a Java call with the current thread attached to the Java VM.
        /// </summary>
        public static T JNICall<T>(Func<T> call)
        {
            AndroidJNI.AttachCurrentThread();
            try
            {
                return call();
            }
            finally
            {
                AndroidJNI.DetachCurrentThread();
            }
        }
    }
}
