namespace CalvaLor
{
    /// <summary>
    /// What IAssetService.LoadAssetBundle hands back. The bundle is open when the call returns, so
    /// the request is done at once.
    /// </summary>
    public class AssetBundleLoadRequest : AssetBundleLoadOperation
    {
        public override bool Update()
        {
            return false;
        }

        public override bool IsDone()
        {
            return true;
        }
    }
}
