/*
 * Sorts a list in place and keeps equal items in their original order, which List.Sort alone does
 * not guarantee.
 */
using System;
using System.Collections.Generic;

namespace WelviVio
{
    public static class ListExtension
    {
        public static void StableSort<T>(this List<T> list, Comparison<T> comparison)
        {
            List<int> indexList = new List<int>();
            for(int i = 0; i < list.Count; ++i)
            {
                indexList.Add(i);
            }
            indexList.Sort((x, y) =>
            {
                // compare items
                int rslt = comparison(list[x], list[y]);
                if(rslt != 0)
                {
                    return rslt;
                }
                // both equal, use original indices to determine order
                return x - y;
            });
            // Reads come from a copy because writing into list directly would overwrite items not
            // yet moved; [b1, a, b2] sorted by letter gives indices 1, 0, 2 and then [a, b1, b2].
            List<T> clone = new List<T>(list);
            for(int i = 0; i < list.Count; ++i)
            {
                list[i] = clone[indexList[i]];
            }
        }
    }
}
