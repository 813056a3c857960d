// Stand-in for the AppLovin plug-in's main-thread dispatcher: runs its callbacks on a later Engine frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The plug-in's main-thread dispatcher: a hidden DontDestroyOnLoad object, made on demand, running due callbacks in its Update.</summary>
internal sealed class AppLovinRunner : MonoBehaviour
{
    static AppLovinRunner _runner;
    static readonly List<(int due, Action act)> _queue = new List<(int, Action)>();
    internal static event Action Resetting;

    static AppLovinRunner()
    {
        Engine.BeforeReset += () => { _queue.Clear(); _runner = null; Resetting?.Invoke(); };
    }

    /// <summary>Runs the action during the next Engine frame.</summary>
    internal static void NextFrame(Action act)
    {
        if (_runner == null)
        {
            var go = new GameObject("AppLovinRunner") { hideFlags = HideFlags.HideAndDontSave };
            DontDestroyOnLoad(go);
            _runner = go.AddComponent<AppLovinRunner>();
        }
        _queue.Add((Time.frameCount + 1, act));
    }

    void Update()
    {
        foreach (var item in _queue.FindAll(q => q.due <= Time.frameCount))
        {
            _queue.Remove(item);
            try { item.act(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }
    }
}
