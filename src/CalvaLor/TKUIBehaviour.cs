using System;
using System.Reflection;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// Base of the UI behaviours. Members marked [UIObject("name")] are filled from the children of
    /// a root object: the child of that name, as the member's type asks (GameObject, Transform or
    /// a component on it).
    /// </summary>
    public class TKUIBehaviour : TKBehaviour
    {
        const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        protected override void Awake()
        {
            base.Awake();
            InitObjectProperty();
        }

        /// <summary>
        /// Binds this behaviour's own members to its own children.
        /// </summary>
        public void InitObjectProperty()
        {
            InitObjectProperty(this, gameObject);
        }

        public static void InitObjectProperty(object target, GameObject root)
        {
            for (Type type = target.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (PropertyInfo property in type.GetProperties(MemberFlags | BindingFlags.DeclaredOnly))
                {
                    var attr = property.GetCustomAttribute<UIObjectAttribute>();
                    if (attr != null && property.CanWrite)
                    {
                        property.SetValue(target, FindObject(root, attr.Name, property.PropertyType));
                    }
                }
            }
        }

        /// <summary>
        /// The first object of that name under root (root itself included), searched depth first,
        /// inactive ones too. Null when there is none.
        /// </summary>
        static object FindObject(GameObject root, string name, Type memberType)
        {
            Transform found = FindChild(root.transform, name);
            if (found == null)
            {
                Diagnostic.Warn("UIObject not found: " + name + " in " + root.name);
                return null;
            }

            if (memberType == typeof(GameObject))
            {
                return found.gameObject;
            }

            if (memberType == typeof(Transform))
            {
                return found;
            }

            return found.GetComponent(memberType);
        }

        static Transform FindChild(Transform parent, string name)
        {
            if (parent.name == name)
            {
                return parent;
            }

            for (int i = 0; i < parent.childCount; i++)
            {
                Transform found = FindChild(parent.GetChild(i), name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
