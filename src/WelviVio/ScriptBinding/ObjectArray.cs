/*
 * Holds a serialized array of Unity objects, initialised empty.
 */
using UnityEngine;

namespace WelviVio.ScriptBinding
{
    public class ObjectArray : MonoBehaviour
    {
        public Object[] array = new Object[0];
    }
}
