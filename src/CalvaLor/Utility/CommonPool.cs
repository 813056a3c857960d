/*
 * An abstract object pool that keeps released items on a stack, with subclasses supplying
 * AllocObject to create new ones. Get pops a free item or allocates one, and Release pushes it
 * back, with optional callbacks run on each. countAll counts every object the pool has created, so
 * countActive is those created minus those waiting on the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalvaLor.Utility
{
    using UnityEngine;
	/// <summary>
	/// 通用的池
	/// </summary>
	public abstract class CommonPool<T>
	{
		protected readonly Action<T> m_ActionOnGet;
		protected readonly Action<T> m_ActionOnRelease;

		protected Stack<T> m_Stack = new Stack<T>();

        public CommonPool(Action<T> actionOnGet, Action<T> actionOnRelease)
        {
            m_ActionOnGet = actionOnGet;
            m_ActionOnRelease = actionOnRelease;
        }

        public int countAll { get; protected set; }
        /// <summary>
        /// For example, Alloc(3) followed by two Get calls gives countAll 3, countInactive 1 and
        /// countActive 2.
        /// </summary>
        public int countActive { get { return countAll - countInactive; } }
        public int countInactive { get { return m_Stack.Count; } }

        public virtual void Clear()
        {
            m_Stack.Clear();
            countAll = 0;
        }


        public virtual void Dispose()
        {
            Clear();
            m_Stack = null;
        }

        public bool IsDisposed {  get { return m_Stack == null; } }

        public void Alloc(int count)
        {
            // Preallocated objects are pushed without running the get or release callbacks.
            for (int i = 0; i < count; ++i)
            {
                m_Stack.Push(AllocObject());
                countAll++;
            }
        }

        public T Get()
        {
            T element;

            if (m_Stack.Count == 0)
            {
                element = AllocObject();
                countAll++;
            }
            else
                element = m_Stack.Pop();

            if (m_ActionOnGet != null)
                m_ActionOnGet(element);

            return element;
        }

        public void Release(T element)
        {
            // Only the top of the stack is compared, and the element is still pushed after the
            // error is logged.
            if (m_Stack.Count > 0 && ReferenceEquals(m_Stack.Peek(),element))
                Debug.LogError("Internal error. Trying to destroy object that is already released to pool.");

            if (m_ActionOnRelease != null)
                m_ActionOnRelease(element);

            m_Stack.Push(element);
        }

        protected abstract T AllocObject();
	}
}
