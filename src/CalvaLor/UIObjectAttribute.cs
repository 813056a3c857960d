using System;

namespace CalvaLor
{
    /// <summary>
    /// Binds a member to the child object of that name in the loaded prefab (see
    /// TKUIBehaviour.InitObjectProperty).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UIObjectAttribute : Attribute
    {
        public UIObjectAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
