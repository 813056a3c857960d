namespace CalvaLor
{
    /// <summary>
    /// Names a panel prefab: the asset bundle it is in and its resource name.
    /// </summary>
    public class PanelDescriptor
    {
        public PanelDescriptor(string assetBundle, string resName)
        {
            AssetBundle = assetBundle;
            Name = resName;
        }

        public string AssetBundle { get; private set; }

        public string Name { get; private set; }
    }
}
