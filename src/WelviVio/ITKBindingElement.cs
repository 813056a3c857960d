/*
 * Declares a binding element with a read-only model and a message handler, and a command binding
 * that exposes its provider.
 */
using UnityEngine;
using System.Reflection.Emit;
using UnityEngine.UI;

namespace WelviVio
{
    public interface ITKBindingElement
    {
         IObservableModel Model { get; }
         void OnBindingMessage(ObservableMessage message);
    }

    public interface ITKCmdBinding
    {
        ICammandProvider CmdProvider { get; }
    }

}
