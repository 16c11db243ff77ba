using System;
using System.Collections.Generic;
using System.IO;
using Bramevan.Core;
using CombatLibrary.CombatLibrary.CombatCore.AssetLoadTool;
using Core.AssetLoadTool.Asset;
using Utility;

/// <summary>
/// Keeps one load task per bundle and one per asset, and updates the asset tasks every frame.
/// </summary>
public class AssetBundleLoadManager
{
    /// <summary>
    /// Shipped beside the bundles: an asset name and its bundle name a line.
    /// </summary>
    private const string AssetListName = "AssetList.txt";

    /// <summary>
    /// Base URL of the bundles in H5 mode; it must end with '/'.
    /// </summary>
    public string h5Url;
    public BundleLoadType loadType = BundleLoadType.LocalBundle;
    private Dictionary<string, string> _assetBundleNames;
    private readonly Dictionary<string, BundleLoadBasic> _bundleTasks = new Dictionary<string, BundleLoadBasic>();
    private readonly Dictionary<string, AssetLoadTaskBasic> _assetTasks = new Dictionary<string, AssetLoadTaskBasic>();

    public string RootPersistentBundleURL => PathTool.Instance.bundlePersistentAssetsPath + "/";
    public string RootStreamingBundleURL => PathTool.Instance.bundleStreamingAssetsPath + "/";

    public AssetBundleLoadManager()
    {
        StaticUpdater.Instance.AddRenderUpdateCallBack(Update);
    }

    private void Update()
    {
        // A task may leave the dictionary during its own Update.
        foreach (AssetLoadTaskBasic task in new List<AssetLoadTaskBasic>(_assetTasks.Values))
        {
            task.Update();
        }
    }

    public void AddBundleTask(string bundle, Action<BundleLoadBasic, object> callBack, object userData)
    {
        // An asset missing from the asset list has no bundle to load.
        if (bundle == null)
        {
            callBack(null, userData);
            return;
        }

        if (!_bundleTasks.TryGetValue(bundle, out BundleLoadBasic task))
        {
            task = loadType == BundleLoadType.H5 ? new H5BundleLoadTask() : (BundleLoadBasic)new LocalBundleLoadTask();
            task.bundleName = bundle;
            _bundleTasks.Add(bundle, task);
        }

        task.AddOwnTask(callBack, userData);
    }

    public void RemoveBundleTask(BundleLoadBasic task)
    {
        _bundleTasks.Remove(task.bundleName);
    }

    public void RemoveAssetTask(AssetInfo assetInfo)
    {
        _assetTasks.Remove(assetInfo.name);
    }

    /// <summary>
    /// Completes with a new handle on the asset, or null where the load failed.
    /// </summary>
    public CTask<AssetHandle> LoadAssetAsyncTask<T>(string assetName) where T : UnityEngine.Object
    {
        CTask<AssetHandle> ret = CTask<AssetHandle>.Create();
        bool isNew = !_assetTasks.TryGetValue(assetName, out AssetLoadTaskBasic task);
        if (isNew)
        {
            task = loadType == BundleLoadType.LocalAsset ? new LocalAssetLoadTask() : (AssetLoadTaskBasic)new BundleAssetLoadTask();
            _assetTasks.Add(assetName, task);
        }

        LoadAssetCallBackData callBack = new LoadAssetCallBackData();
        callBack.loadEndCallBack = (handle, userData) =>
        {
            // A failed task is freed, so the next request loads the asset again.
            if (handle == null)
            {
                task.Dispose();
            }

            ret.SetResult(handle, null);
        };
        if (isNew)
        {
            string bundle = loadType == BundleLoadType.LocalAsset ? null : GetBundleName(assetName);
            task.InitAsset<T>(new AssetInfo { bundle = bundle, name = assetName }, false, callBack);
        }
        else
        {
            task.AddCallBack<T>(callBack);
        }

        return ret;
    }

    private string GetBundleName(string assetName)
    {
        if (_assetBundleNames == null)
        {
            _assetBundleNames = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(RootStreamingBundleURL + AssetListName))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2)
                {
                    _assetBundleNames[words[0]] = words[1];
                }
            }
        }

        _assetBundleNames.TryGetValue(assetName, out string bundle);
        return bundle;
    }
}
