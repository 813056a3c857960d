namespace CalvaLor
{
    /// <summary>
    /// Receives a loaded asset and its name; the asset is null when the bundle or the asset is
    /// missing.
    /// </summary>
    public delegate void AssetLoadCallback<T>(T asset, string name);
}
