/*
 * Shows queued pop-up layouts strictly one at a time. Each pushed factory runs a frame after it is
 * requested, and the next one opens only when the current layout's DisposeCallback fires.
 * Callbacks given with pushes are merged and invoked once, when the queue runs empty. While
 * DelayShow is true, pushes go to a side queue; setting DelayShow back to false moves that queue
 * and its callbacks into the main one.
 */
using UnityEngine;
using System.Collections;
using CalvaLor.Item;
using System;
using System.Collections.Generic;
using CalvaLor;

namespace CalvaLor
{
public class PopLayoutStackMgr : MonoBehaviour  
{

    /// <summary>
    /// A multicast delegate collecting every push's callback until the queue drains.
    /// </summary>
    public System.Action _callBack;                       
    private bool _showing;                                
    /// <summary>
    /// True while a DoOpen coroutine is pending; together with _showing it keeps ReqOpen from
    /// starting a second open.
    /// </summary>
    private bool _wait_showing;                           
    private Queue<Func<PopLayout>> _popLayoutQueue = new Queue<Func<PopLayout>>(); 

    public System.Action _delayedCallBack;
    private bool _delayShow;
    private Queue<Func<PopLayout>> _delayedPopLayoutQueue = new Queue<Func<PopLayout>>();
    
    public bool IsShowing { get { return _showing; } }
    public int StackCount { get { return _popLayoutQueue.Count; } }
    public bool DelayShow { get { return _delayShow; } 
        set
        {
            _delayShow = value;
            if (!value)
            {
                // An open is requested only when delayed items were actually moved over.
                bool bClick = _delayedPopLayoutQueue.Count > 0;
                while (_delayedPopLayoutQueue.Count > 0)
                {
                    Func<PopLayout> func = _delayedPopLayoutQueue.Dequeue();
                    _popLayoutQueue.Enqueue(func);
                }

                if (_delayedCallBack != null)
                    _callBack += _delayedCallBack;
                _delayedCallBack = null;

                if (bClick)
                    ReqOpen();
            }
        } 
    }
 

    public void PushPopLayout(Func<PopLayout> func, System.Action callBack = null)
    {
        if (DelayShow)
        {
            _delayedPopLayoutQueue.Enqueue(func);
            if (callBack!= null)
            {
                _delayedCallBack += callBack; 
            }
            Diagnostic.Log("push a delay PopLayout: " + _delayedPopLayoutQueue.Count);
            return;
        }


        if (callBack != null)
        {
            _callBack += callBack;
        }

        _popLayoutQueue.Enqueue(func);
        Diagnostic.Log("push a new PopLayout: " + _popLayoutQueue.Count);

        ReqOpen();
    }

    public void PushPopLayout<T>(System.Action callBack = null) where T : PopLayout, new()
    {
        PushPopLayout(() =>
        {
            // The factory shows the layout itself, so it appears when dequeued, not when pushed.
            PopLayout pl = new T();
            pl.show();
            return pl;
        }, callBack);

        // PushPopLayout has already requested an open, so this call returns early in ReqOpen while
        // that open is pending or a layout is shown.
        ReqOpen();
    }

    /// <summary>
    /// Leaves the delayed queue and its callbacks in place; a pending open is stopped.
    /// </summary>
    public void Clear()
    {
        StopAllCoroutines();
        _popLayoutQueue.Clear();
        _callBack = null;
        _wait_showing = false;
        // All three pieces of state are reset, so the next push can start an open again.
        _showing = false;
    }

    IEnumerator DoOpen()
    {
        yield return null;  //保证当前显示流程被预处理执行过，
        _wait_showing = false;
        Func<PopLayout> func = _popLayoutQueue.Dequeue();
        PopLayout popLayout = func();

        // A factory returning null has nothing to show; the manager moves on to the next entry, or
        // fires the callbacks if none are left.
        if (popLayout!=null)
        {
            popLayout.DisposeCallback += OnDisposeCallback;
            _showing = true;
            Diagnostic.Log("pop a new PopLayout: " + _popLayoutQueue.Count);
        }
        else
        {
            if (_popLayoutQueue.Count > 0)
            {
                ReqOpen();
            }
            else
            {
                DoCallback();
            }
        }
    }

    void ReqOpen()
    {
        if (_wait_showing)
        {
            return;
        }

        if (_showing)
        {
            return;
        }

        if (_popLayoutQueue.Count == 0)
        {
            return;
        }

        _wait_showing = true;
        StartCoroutine(DoOpen());
    }


    void DoCallback()
    {
        if (_callBack != null)
        {
            // The delegate is cleared before it is invoked, so a callback can push new layouts and
            // register fresh callbacks without being run again.
            var tmp = _callBack;
            _callBack = null;
            tmp();
        }
    }

    void OnDisposeCallback()
    {
        // Called by the shown layout when it is disposed; this frees the slot for the next queued
        // layout.
        _showing = false;
        if (_popLayoutQueue.Count > 0)
        {
            ReqOpen();
        }
        else
        {
            DoCallback();
        }
    }
}
}
