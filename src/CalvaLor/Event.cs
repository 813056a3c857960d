/*
 * Carries a named event with a loose argument array, and wraps it in an EventArgs subclass so it
 * can pass through standard .NET event handlers as EventRaiseEventArgs.RaisedEvent.
 */
namespace CalvaLor
{
    using System;

    public class Event
    {
        public string EventName { get; private set; }
        public object[] Parameters { get; private set; }

        public Event(string eventName, params object[] parameters)
        {
            this.EventName = eventName;
            // A call with only a name stores an empty array here, not null; an explicit null
            // argument is stored as null.
            this.Parameters = parameters;
        }
    }

    public class TKEventArgs : EventArgs
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public TKEventArgs()
        {
        }
    }

    public class EventRaiseEventArgs : TKEventArgs
    {
        public Event RaisedEvent { get; private set; }

        /// <summary>
        /// Class constructor.
        /// </summary>
        public EventRaiseEventArgs(Event notification)
        {
            this.RaisedEvent = notification;
        }
    }
}
