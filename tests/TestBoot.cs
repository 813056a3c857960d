// Test helpers: a fresh data folder and the game booted the host's way.
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class TestBoot
    {
        /// <summary>Points GAME_DATA_PATH at a new empty folder, GAME_CONFIG_URL at a file there holding config (none if null),
        /// clears the other settings and the game's static state, as a new process would have it.</summary>
        public static string FreshData(string config = null)
        {
            var dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
            string file = null;
            if (config != null) File.WriteAllText(file = Path.Combine(dir, "config.txt"), config);
            Environment.SetEnvironmentVariable("GAME_CONFIG_URL", file);
            foreach (var name in new[] { "GAME_LANGUAGE", "GAME_SERVER", "GAME_NETWORK" }) Environment.SetEnvironmentVariable(name, null);
            ResetStatics();
            return dir;
        }

        /// <summary>Boots the game on the current data folder, through the host's boot method, with a fixed random seed so runs repeat.</summary>
        public static GameObject Boot()
        {
            UnityEngine.Random.InitState(1);
            return Host.GameHost.Boot();
        }

        /// <summary>A fresh data folder, then boot.</summary>
        public static GameObject FreshBoot() { FreshData(); return Boot(); }

        /// <summary>Static fields of the game's assembly as a new process has them, with the items of lists and dictionaries.</summary>
        static readonly List<(FieldInfo field, object value, object[] items)> Initial = Snapshot();

        static List<(FieldInfo, object, object[])> Snapshot()
        {
            var list = new List<(FieldInfo, object, object[])>();
            foreach (var t in typeof(WelviVio.GameLancher).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
            {
                try { RuntimeHelpers.RunClassConstructor(t.TypeHandle); } catch (TypeInitializationException) { continue; }
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral) continue;
                    var v = f.GetValue(null);
                    var items = v is IDictionary d ? Entries(d)
                        : v is IList l ? l.Cast<object>().ToArray()
                        : v != null && Count(v) == 0 ? new object[0] : null;
                    list.Add((f, v, items));
                }
            }
            return list;
        }
        static object[] Entries(IDictionary d) { var list = new List<object>(); for (var e = d.GetEnumerator(); e.MoveNext();) list.Add(e.Entry); return list.ToArray(); }
        static int Count(object o) => o.GetType().GetProperty("Count")?.GetValue(o) is int n ? n : -1;

        /// <summary>Clears a restart: the static fields of the game's assembly go back to their initial values and contents.</summary>
        public static void ResetStatics()
        {
            foreach (var (f, v, items) in Initial)
            {
                if (!f.IsInitOnly) f.SetValue(null, v);
                if (items == null) continue;
                if (v is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in items) d[e.Key] = e.Value; }
                else if (v is IList l && !l.IsFixedSize) { l.Clear(); foreach (var x in items) l.Add(x); }
                else v.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(v, null);
            }
        }

        /// <summary>The last made active object of that name: the one on the top-most panel.</summary>
        public static GameObject Find(string name) => Engine.AllGameObjects().LastOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>Taps the shown object of that name, then runs the game for wait seconds.</summary>
        public static void Tap(string name, float wait = 1f) { var go = Find(name); Assert.True(go != null, name + " not shown"); Engine.Tap(go); Engine.Run(wait); }
        public static string TextOf(string name) => Find(name).GetComponent<UnityEngine.UI.Text>().text;
    }
}
