using Utility;
using System.IO;
using Core.AssetLoadTool.Asset;
using Bramevan.UTool;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;


public class LocalBundleLoadTask : BundleLoadBasic
{
    protected override void StartLoad()
    {
        this.LoadBudnel();
    }

    private void LoadBudnel()
    {
        string url = Singleton<AssetBundleLoadManager>.Instance.RootPersistentBundleURL + this.bundleName;
        bool isPersistent = true;
        // The persistent copy is preferred. Without it, the streaming copy is used, and
        // isPersistent records which path was taken for the error log.
        if (!File.Exists(url))
        {
            url = Singleton<AssetBundleLoadManager>.Instance.RootStreamingBundleURL + this.bundleName;
            isPersistent = false;
        }

        this.url = url;

        AssetBundleCreateRequest bundleReq = AssetBundle.LoadFromFileAsync(url);
        bundleReq.completed += (operation) =>
        {
            if (bundleReq.assetBundle == null)
            {
                LogTool.Error(isPersistent.ToString() + " budnle空的" + url + "__" + this.bundleName);
            }

            // LoadFinish is called even with a null bundle, leaving failure handling to the base
            // class.
            this.LoadFinish(bundleReq.assetBundle);
        };
    }
}
