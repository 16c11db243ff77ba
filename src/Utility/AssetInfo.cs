namespace Utility
{
    /// <summary>
    /// An asset's name and the bundle that holds it.
    /// </summary>
    public class AssetInfo
    {
        public string bundle;
        public string name;
    }
}
