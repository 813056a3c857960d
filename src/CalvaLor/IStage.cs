namespace CalvaLor
{
    /// <summary>
    /// A stage as the stage runner hands it out; BaseStage implements it.
    /// </summary>
    public interface IStage
    {
    }
}
