namespace WelviVio
{
    /// <summary>
    /// Marks an object whose [Cmd] methods command binders may run (see CammandsExt.GetCammand).
    /// </summary>
    public interface ICammandProvider
    {
    }
}
