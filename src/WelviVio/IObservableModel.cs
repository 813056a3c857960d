/*
 * Declares a model that publishes member updates as messages and reads member values by name.
 */
using System;

namespace WelviVio
{
    public interface IObservableModel
    {
        event Action<ObservableMessage> ObserverList;

        void NotifyUpdate(string memberName, object paramater);

        object GetValue(string memberName);

        object GetValue(string memberName, object paramater);
    }
}
