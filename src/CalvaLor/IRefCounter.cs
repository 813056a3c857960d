namespace CalvaLor
{
    /// <summary>
    /// A reference-counted object; ExtendRefCounter.Retain/Release change the count and dispose it
    /// when the count comes back to zero.
    /// </summary>
    public interface IRefCounter
    {
        int RefCount { get; set; }

        void Dispose();
    }
}
