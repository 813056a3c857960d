namespace CalvaLor
{
    /// <summary>
    /// Marks a component that loads its assets itself when its prefab is built.
    /// </summary>
    public interface IPrebuildComponent
    {
    }
}
