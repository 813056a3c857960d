using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using CalvaLor.Item;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// The app's system object: runs work handed over from other threads on the main thread, spreads
    /// expensive tasks over frames, holds the system PopManager (dialogs above every stage) and hosts
    /// coroutines for objects that cannot run their own.
    /// </summary>
    public class SystemManager : MonoBehaviour
    {
        /// <summary>
        /// Milliseconds of expensive tasks run in one frame; at least one task runs each frame.
        /// </summary>
        const long ExpensiveTaskBudgetMs = 8;

        class ExpensiveTask
        {
            public UnityEngine.Object owner;
            public string name;
            public Action task;
            public int priority;
        }

        static SystemManager _instance;

        readonly object _taskLock = new object();
        Action _taskInMainThread;
        readonly List<ExpensiveTask> _expensiveTasks = new List<ExpensiveTask>();

        public int ID_MainThread { get; private set; }

        /// <summary>
        /// Dialogs that belong to the app, not to a stage.
        /// </summary>
        public PopManager PopManager { get; private set; }

        public static SystemManager getInstance()
        {
            return _instance;
        }

        /// <summary>
        /// Shows a stage through the registered stage runner.
        /// </summary>
        public static void showStage<T>(string sceneName, bool isLoadScene = false, Action<IStage> onLoaded = null) where T : BaseStage
        {
            Services.GetService<IStageRunner>().ShowStage(typeof(T), sceneName, isLoadScene, onLoaded);
        }

        /// <summary>
        /// Handlers added from any thread run once, on the main thread, in the next Update.
        /// </summary>
        public event Action TaskInMainThread
        {
            add { lock (_taskLock) { _taskInMainThread += value; } }
            remove { lock (_taskLock) { _taskInMainThread -= value; } }
        }

        public void AddTaskInMainThread(Action task)
        {
            TaskInMainThread += task;
        }

        public bool IsInMainThead()
        {
            return Thread.CurrentThread.ManagedThreadId == ID_MainThread;
        }

        public IStage GetStage()
        {
            return Services.GetService<IStageRunner>().CurrentStage;
        }

        /// <summary>
        /// Queues a task to run in a later frame, higher priority first; it is dropped when its owner
        /// has been destroyed by then.
        /// </summary>
        public void PostExpensiveTask(UnityEngine.Object owner, string name, Action task, int priority)
        {
            var item = new ExpensiveTask { owner = owner, name = name, task = task, priority = priority };
            int index = _expensiveTasks.FindIndex(t => t.priority < priority);
            _expensiveTasks.Insert(index < 0 ? _expensiveTasks.Count : index, item);
        }

        /// <summary>
        /// Sets the system dialogs' root (the app's PopList).
        /// </summary>
        public void Initialize(Transform popRoot)
        {
            PopManager = new PopManager();
            PopManager.Initialize(popRoot);
        }

        void Awake()
        {
            _instance = this;
            ID_MainThread = Thread.CurrentThread.ManagedThreadId;
        }

        void Update()
        {
            Action tasks;
            lock (_taskLock)
            {
                tasks = _taskInMainThread;
                _taskInMainThread = null;
            }
            if (tasks != null)
            {
                foreach (Action task in tasks.GetInvocationList())
                {
                    try
                    {
                        task();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }
            }

            var watch = Stopwatch.StartNew();
            while (_expensiveTasks.Count > 0)
            {
                ExpensiveTask item = _expensiveTasks[0];
                _expensiveTasks.RemoveAt(0);
                if (item.owner == null)
                {
                    continue;
                }
                try
                {
                    item.task();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogException(e);
                }
                if (watch.ElapsedMilliseconds >= ExpensiveTaskBudgetMs)
                {
                    break;
                }
            }
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
