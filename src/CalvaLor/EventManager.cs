/*
 * Service that passes each Event to every subscriber of EventRaise, wrapped in EventRaiseEventArgs
 * with itself as sender, and registers itself as the IEventService when its BindService coroutine
 * runs. Notify with no subscribers does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CalvaLor
{
    public class EventManager : ServiceBehaviour, IEventService
    {
        public EventManager()
        {
        }

        // NEW way to add EventHanler.
        event EventHandler<EventRaiseEventArgs> _eventRaise;
        public event EventHandler<EventRaiseEventArgs> EventRaise
        {
            add
            {
                // Both branches end with the same delegate, since combining with null returns the
                // added handler.
                if (this._eventRaise == null)
                {
                    this._eventRaise = value;
                }
                else
                {
                    this._eventRaise += value;
                }
            }
            remove { this._eventRaise -= value; }
        }

        // Raises the event specified.
        public void Notify(Event notification)
        {
            if (this._eventRaise != null)
            {
                this._eventRaise(this, new EventRaiseEventArgs(notification));
            }
        }

        #region Private Methods

        protected override IEnumerator BindService()
        {
            Services.AddService<IEventService>(this);
            yield break;
        }

        #endregion Private Methods
    }
}
