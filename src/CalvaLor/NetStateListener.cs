/*
 * Declares callbacks for a socket's lifecycle: creation, connecting, connected, ready, error and
 * close, each given an object, a description and a socket id. Separate hooks receive each sent or
 * received byte range with offset and size.
 */
using System;

namespace CalvaLor
{
    public interface NetStateListener
    {
        void onCreate(System.Object obj, String des, int socketID);
        void onConnecting(System.Object obj, String des, int socketID);
        void onConnected(System.Object obj, String des, int socketID);
        void onClose(System.Object obj, String des, int socketID);
        void onError(System.Object obj, String des, int socketID);
        void onReady(System.Object obj, String des, int socketID);
        void onSend(byte[] buffer, int offset, int size, int socketID);
        void onReceive(byte[] buffer, int offset, int size, int socketID);   
    }
}
