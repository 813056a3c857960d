namespace CalvaLor
{
    /// <summary>
    /// Marker of a service; its type is the key under which Services and a stage's container keep it.
    /// </summary>
    public interface IService
    {
    }
}
