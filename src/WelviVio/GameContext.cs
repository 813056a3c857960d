/*
 * Holds inspector-assigned references to the UI camera and two other transforms, and logs its own
 * Start through Diagnostic.Log.
 */
using UnityEngine;
using CalvaLor;

namespace WelviVio
{
    public class GameContext : MonoBehaviour
    {
        public Transform UICamera;
        public Transform PopList;
        public Transform UIList;

        public void Start()
        {
            Diagnostic.Log("GameContext:Start" + this);
        }
    }
}
