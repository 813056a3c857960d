/*
 * Lists three shake levels, Slight, Middle and High, numbered zero to two.
 */
namespace WelviVio
{
    public enum ShakeAmplitude
    {
        Slight,
        Middle,
        High
    }
}
