/*
 * Pairs a name with a Unity object in a serializable struct that Unity stores with its owner.
 */
using System;
using UnityEngine;

namespace WelviVio
{
    namespace ScriptBinding
    {
        [Serializable]
        public struct ScriptBindItem
        {
            [SerializeField]
            public string name;
            [SerializeField]
            public UnityEngine.Object obj;
        }
    }
}  
