/*
 * Loads a typed asset out of an asset bundle. It asks the bundle load manager for the bundle named
 * in the asset info, then awaits the named asset from it. A missing bundle, a null asset or an
 * exception each end in the error callback. The bundle loader is kept so that disposal can release
 * the asset and unregister this task.
 */
using System;
using Bramevan.UTool;
using UnityEngine;

namespace Core.AssetLoadTool.Asset
{
    public class BundleAssetLoadTask : AssetLoadTaskBasic
    {
        protected BundleLoadBasic _bundleLoadTask;
        protected override void StartLoadAsset<T>()
        {
            global::Utility.Singleton<AssetBundleLoadManager>.Instance.AddBundleTask(_assetInfo.bundle, async (bundleLoad, data) =>
            {
                if (bundleLoad == null)
                {
                    CallErrorBack();
                    return;
                }
                // This is kept before the asset is awaited, so a later dispose still releases a
                // load that failed.
                _bundleLoadTask = bundleLoad;
                try
                {
                    T asset = await bundleLoad.LoadAsset<T>(_assetInfo.name);
                    if (asset == null)
                    {
                        LogTool.Error(_assetInfo.name + "资源加载失败" + _assetInfo.bundle);
                        CallErrorBack();
                        return;
                    }
                    LoadFinish<T>(asset);
                }
                catch (Exception e)
                {
                    LogTool.Error(_assetInfo.name + "资源加载失败" + _assetInfo.bundle + "  " + e.Message);
                    CallErrorBack();
                }
            }, this);
        }
        protected override void ProDispose()
        {
            if (_bundleLoadTask != null)
            {
                _bundleLoadTask.RemoveAsset(_assetInfo.name);
                _bundleLoadTask.RemoveOwnTask(this);
                // Clearing it makes a second dispose do nothing.
                _bundleLoadTask = null;
            }
        }
    }
}
