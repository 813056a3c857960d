/*
 * Declares a behaviour whose visibility flag can be read and set.
 */
namespace WelviVio
{
    public interface IAttachedEffectBehaviour
    {
        bool BVisible { get; set; }
    }
}
