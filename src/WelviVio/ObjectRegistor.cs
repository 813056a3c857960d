/*
 * Keeps one weakly referenced instance per class name for two categories, command providers and
 * observable models, through static ObjectRegistorEntry instances. Entries are keyed by the
 * runtime type's short Name, and the weak references let registered objects be garbage-collected;
 * dead entries are pruned when looked up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelviVio
{
    public class ObjectRegistorEntry
    {
        public ObjectRegistorEntry(Type type)
        {
            Type = type;
            ObjectDict = new Dictionary<string, WeakReference>();
        }

        public Type Type { get; set; }
        private Dictionary<string, WeakReference> ObjectDict { get; set; }

        public void AddInstance(object obj)
        {
            // Objects that are not of the entry's Type are ignored; a second object with the same
            // type name replaces the first after a warning, so types with the same Name in
            // different namespaces share one slot.
            if (Type.IsAssignableFrom(obj.GetType()))
            {
                if (ObjectDict.ContainsKey(obj.GetType().Name))
                {
                    Debug.LogWarningFormat("has exist same key in dictionay {0}", obj.GetType().Name);
                    ObjectDict[obj.GetType().Name] = new WeakReference(obj);
                }
                else
                {
                    ObjectDict.Add(obj.GetType().Name, new WeakReference(obj));
                }
            }
        }

        public void RemoveInstance(object obj)
        {
            if (Type.IsAssignableFrom(obj.GetType()) && ObjectDict.ContainsKey(obj.GetType().Name))
            {
                ObjectDict.Remove(obj.GetType().Name);
            }
        }

        public T GetInstance<T>(string clsName) where T : class
        {
            if (ObjectDict.ContainsKey(clsName))
            {
                WeakReference reference = ObjectDict[clsName];
                // Target is read once into a local so the liveness check and the returned object
                // are the same strong reference.
                object obj = ObjectDict[clsName].Target;
                if (reference.IsAlive && obj != null)
                {
                    return obj as T;
                }
                else
                {
                    // A collected object's entry is removed and null is returned; null is also
                    // returned when the stored object is not a T.
                    ObjectDict.Remove(clsName);
                }
            }
            return null;
        }
    }
    
    /// <summary>
    /// 简易的单例对象注册器
    /// </summary>
    public static class ObjectRegistor
    {
        static ObjectRegistor()
        {
            // The command entry accepts ICammandProvider implementations and the model entry
            // accepts ObservableObject subclasses.
            CmdObjsResistor = new ObjectRegistorEntry(typeof(ICammandProvider));
            ModelObjsResistor = new ObjectRegistorEntry(typeof(ObservableObject));

        }

        public static ObjectRegistorEntry CmdObjsResistor { get; set; }
        public static ObjectRegistorEntry ModelObjsResistor { get; set; }
    }
}
