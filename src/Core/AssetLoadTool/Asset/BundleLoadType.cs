/*
 * Picks where an asset comes from: a local asset, a local bundle, or H5.
 */
using Core.AssetLoadTool.Asset;

namespace Core.AssetLoadTool.Asset
{
    public enum BundleLoadType
    {
        LocalAsset, LocalBundle, H5
    }
}
