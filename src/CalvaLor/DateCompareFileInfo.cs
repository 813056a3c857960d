/*
 * Compares files and directories by CreationTime. Compare orders them newest first: it returns 1
 * when fi1 was created earlier, so a List.Sort with this comparer puts recent entries at the
 * front. CompareAscend is the reverse, oldest first, and can be passed to Sort as a Comparison
 * delegate.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace CalvaLor
{
    /// <summary>
    /// 基于创建日期的比较大小方法类
    /// </summary>
    class DateCompareFileInfo : IComparer<FileSystemInfo>
    {
        public int Compare(FileSystemInfo fi1, FileSystemInfo fi2)
        {
            int int_Flag;

            // Equal creation times give 0, so the relative order of such entries is left to the
            // sort.
            if (fi1.CreationTime == fi2.CreationTime)
                int_Flag = 0;
            else if (fi1.CreationTime < fi2.CreationTime)
                int_Flag = 1;
            else
                int_Flag = -1;
            return int_Flag;
        }

        /// <summary>
        /// 顺序排列
        /// </summary>
        public int CompareAscend(FileSystemInfo fi1, FileSystemInfo fi2)
        {
            int int_Flag;
            if (fi1.CreationTime == fi2.CreationTime)
                int_Flag = 0;
            else if (fi1.CreationTime > fi2.CreationTime)
                int_Flag = 1;
            else
                int_Flag = -1;
            return int_Flag;
        }
    }
}
