namespace CalvaLor
{
    /// <summary>
    /// The states of a network connection, in the order a connect goes through them. Cast to int
    /// for the state machine view and back when notified.
    /// </summary>
    public enum EConnectState
    {
        EToConnect,
        EConnecting,
        EConnected,
        ENotConnected,
        ERROR,
        Exit
    }
}
