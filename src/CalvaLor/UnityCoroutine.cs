using System;
using System.Collections;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// A coroutine run on an owner behaviour whose exceptions are caught and reported instead of
    /// stopping silently. The handle tells when it has finished.
    /// </summary>
    public class UnityCoroutine
    {
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Runs routine on owner. An exception ends the coroutine; onException receives it, or it
        /// is logged when no handler is given.
        /// </summary>
        public static UnityCoroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, EventHandler<CoroutineExceptionEventArgs> onException = null)
        {
            var coroutine = new UnityCoroutine();
            owner.StartCoroutine(coroutine.Run(owner, routine, onException));
            return coroutine;
        }

        public static object WaitForSeconds(float seconds)
        {
            return new WaitForSeconds(seconds);
        }

        IEnumerator Run(MonoBehaviour owner, IEnumerator routine, EventHandler<CoroutineExceptionEventArgs> onException)
        {
            // Nested enumerators are stepped here, so an exception anywhere in the chain is caught.
            var stack = new System.Collections.Generic.Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    IsFinished = true;
                    if (onException != null)
                    {
                        onException(owner, new CoroutineExceptionEventArgs(e));
                    }
                    else
                    {
                        Debug.LogException(e);
                    }
                    yield break;
                }

                if (!moved)
                {
                    stack.Pop();
                    continue;
                }

                var nested = top.Current as IEnumerator;
                if (nested != null && !(top.Current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }

                yield return top.Current;
            }

            IsFinished = true;
        }
    }
}
