/*
 * Extension helpers for sequences and dictionaries. They project a sequence into a list, take a
 * first element with a default, copy a collection to an array, get or add a dictionary value, and
 * add to or remove from list-valued dictionaries.
 */
using System;
using System.Collections.Generic;

namespace CalvaLor
{
    public static class CollectionUtils
    {
        public static IEnumerable<DT> Convert<ST, DT>(this IEnumerable<ST> src, Func<ST, DT> converter)
        {
            // The projection runs at once over all of src, so converter exceptions surface here
            // and later changes to src are not reflected.
            var rt = new List<DT>();
            foreach (var st in src)
            {
                rt.Add( converter(st));
            }

            return rt;
        }

        public static T First<T>(this IEnumerable<T> src)
        {
            foreach (var s in src)
            {
                return s;
            }

            // An empty sequence yields default(T) rather than throwing, for example null for
            // reference types or 0 for int.
            return default(T);
        }

        public static V[] ToArray<V>(this ICollection<V> collection)
        {
            // The array is sized from Count, so CopyTo at index 0 fills it exactly.
            var arr = new V[collection.Count];
            collection.CopyTo(arr, 0);   
            return arr;
        }

        public static V GetOrCreate<K, V>(this Dictionary<K, V> dict, K key, Func<V> func, Action<V> init = null)
        {
            V val;
            if (!dict.TryGetValue(key, out val))
            {
                // init runs only for a newly created value and only after it has been stored, so
                // it already finds the value in dict.
                val = func();
                dict.Add(key,val);
                if (init != null)
                {
                    init(val);
                }
            }                 
            return val; 
        }

        public static V GetOrCreate<K, V>(this Dictionary<K, V> dict, K key) where V : new()
        {
            V val;
            if (!dict.TryGetValue(key, out val))
            {
                val = new V();
                dict.Add(key, val);
            }
            return val;
        }

        public static void DictListAdd<K, V>(this Dictionary<K, List<V>> dict, K key, V val)
        {
            List<V> values;
            if (!dict.TryGetValue(key, out values))
            {
                values = new List<V>();
                dict.Add(key, values);
            }
            values.Add(val);
        }

        public static bool DictListRemove<K, V>(this Dictionary<K, List<V>> dict, K key, V val)
        {
            List<V> values;
            if (dict.TryGetValue(key, out values))
            {
                // A list that becomes empty stays under its key.
                return values.Remove(val);
            }

            return false;
        }
    }
}
