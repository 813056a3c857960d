/*
 * Declares one method that reports a connection state with its network object.
 */
using System;

namespace CalvaLor
{
    public interface NetStateNotifyer
    {
        void NotifyState(EConnectState state, System.Object netObj);
    }
}
