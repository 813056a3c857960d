/*
 * Defines a filter choosing commands or properties, a parameterless command delegate, and an
 * element that holds a settable observable model and receives its messages.
 */
using UnityEngine;
using System.Reflection.Emit;

namespace WelviVio
{
    public enum BindingFilter
    {
        Commands,
        Properties
    }

    /// <summary>
    /// 命令委托
    /// </summary>
    public delegate void Cammand();

    #region IBindingElement

    public interface IBindingElement
    {
        IObservableModel Model { get; set;}
        void OnBindingMessage(ObservableMessage message);
    }
    #endregion
}
