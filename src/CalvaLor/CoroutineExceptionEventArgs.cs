/*
 * Event arguments that carry an exception, set once through the constructor.
 */
using System;

namespace CalvaLor
{
    public class CoroutineExceptionEventArgs : EventArgs
    {
        public CoroutineExceptionEventArgs(Exception exception) : base()
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
