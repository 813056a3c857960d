using System;

namespace CalvaLor
{
    /// <summary>
    /// The connection callbacks of NetStateListener plus the start and end of a socket's sender
    /// and receiver threads. Calls come from whatever thread raised them.
    /// </summary>
    public interface ISocketStateListener : NetStateListener
    {
        void onStartSenderThread(System.Object obj, String des, int socketID);
        void onStartReceiveThread(System.Object obj, String des, int socketID);
        void onCloseSenderThread(System.Object obj, String des, int socketID);
        void onCloseReceiveThread(System.Object obj, String des, int socketID);
    }
}
