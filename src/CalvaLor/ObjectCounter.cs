using System;
using System.Collections.Generic;
using System.Diagnostics;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using Random = System.Random;

namespace CalvaLor
{
    public static class ObjectCounter
    {
        const string c_Tag = "Object";

        public static bool Active
        {
            get { return s_Active; }
            set { s_Active = value; }
        }

        [Conditional("DEBUG_LEVEL_LOG")]
        [Conditional("DEBUG_LEVEL_WARN")]
        [Conditional("DEBUG_LEVEL_ERROR")]
        public static void AddInstance(Type t)
        {
            if (!s_Active)
                return;

            if (s_CountersType.Contains(t))
            {
                int i = s_CountersType.IndexOf(t);
                s_Counters[i] += 1;
            }
            else
            {
                s_CountersType.Add(t);
                s_Counters.Add(1);
            }
        }

        [Conditional("DEBUG_LEVEL_LOG")]
        [Conditional("DEBUG_LEVEL_WARN")]
        [Conditional("DEBUG_LEVEL_ERROR")]
        public static void RemoveInstance(Type t)
        {
            if (!s_Active)
                return;

            if (s_CountersType.Contains(t))
            {
                int i = s_CountersType.IndexOf(t);
                s_Counters[i] -= 1;
            }
        }
     

        public static int GetObjectCount()
        {
            int total = 0;
            for (int i = 0; i < s_Counters.Count; ++i)
                total += s_Counters[i];
            return total;
        }

        static bool s_Active = true;

        static List<Type> s_CountersType = new List<Type>();
        static List<int> s_Counters = new List<int>();

        static System.Collections.Hashtable s_RefCounters = new System.Collections.Hashtable();
    }
}
