using System;
using System.Reflection;

namespace WelviVio
{
    /// <summary>
    /// 可观察的数据对象
    /// Broadcasts member changes to ObserverList (a BindingContext relays them to its binders) and
    /// answers value lookups by member name.
    /// </summary>
    public class ObservableObject : IObservableModel
    {
        public event Action<ObservableMessage> ObserverList;

        /// <summary>
        /// 通知成员变化
        /// The message is cleared once every observer has had it.
        /// </summary>
        public void NotifyUpdate(string memberName, object paramater)
        {
            Action<ObservableMessage> observers = ObserverList;
            if (observers == null)
            {
                return;
            }
            using (ObservableMessage message = new ObservableMessage() { Sender = this, Name = memberName, Value = paramater })
            {
                observers(message);
            }
        }

        /// <summary>
        /// The public property or field of that name; null when there is none.
        /// </summary>
        public object GetValue(string memberName)
        {
            PropertyInfo property = GetType().GetProperty(memberName, BindingFlags.Instance | BindingFlags.Public);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                return property.GetValue(this, null);
            }
            FieldInfo field = GetType().GetField(memberName, BindingFlags.Instance | BindingFlags.Public);
            return field != null ? field.GetValue(this) : null;
        }

        /// <summary>
        /// The result of the public method of that name called with paramater; null when there is
        /// none.
        /// </summary>
        public object GetValue(string memberName, object paramater)
        {
            MethodInfo method = GetType().GetMethod(memberName, BindingFlags.Instance | BindingFlags.Public);
            if (method == null || method.GetParameters().Length != 1)
            {
                return null;
            }
            return method.Invoke(this, new object[] { ConverterHelper.ConvertTo(method.GetParameters()[0].ParameterType, paramater) });
        }
    }
}
