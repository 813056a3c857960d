using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// 消息基类
    /// </summary>
    [System.Serializable]
    public class ObservableMessage : System.IDisposable
    {
        /// <summary>
        /// 消息发送源
        /// </summary>
        [SerializeField]
        public object Sender;
        /// <summary>
        /// PropertyIndex ID
        /// </summary>
        [SerializeField]
        public int ID;
        /// <summary>
        /// 内存变量名称
        /// </summary>
        [SerializeField]
        public string Name;
        /// <summary>
        /// 变量的值
        /// </summary>
        [SerializeField]
        public object Value;

        /// <summary>
        /// 消息基类，子类可扩充ObservableMessage类
        /// </summary>
        public ObservableMessage(){}

        /// <summary>
        /// 强制转换传入的值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T CastValue<T>()
        {
            // This is a plain cast. It throws if Value is not a T, and for value types also when
            // Value is null.
            return (T)Value;
        }

        #region IDisposable
        /// <summary>
        /// 接口IDisposable实现
        /// </summary>
        public void Dispose()
        {
            // Clearing the fields stops a retained message from keeping the sender and value
            // alive.
            Name = null;
            Value = Sender = null;
        }
        #endregion

        public override string ToString()
        {
            return "BindingMessage " + Name + " " + Value;
        }
    }
}
