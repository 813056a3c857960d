using System;

namespace CalvaLor
{
    /// <summary>
    /// Raises named events to its subscribers.
    /// </summary>
    public interface IEventService : IService
    {
        event EventHandler<EventRaiseEventArgs> EventRaise;

        void Notify(Event notification);
    }
}
