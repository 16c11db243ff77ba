using System;
using System.Collections.Generic;
using Bramevan.Core;
using UnityEngine;
using Utility;

/// <summary>
/// Loads one bundle (StartLoad, then LoadFinish) for the asset tasks that own it, and unloads it
/// when the last of them leaves.
/// </summary>
public class BundleLoadBasic : LoadTaskBasic
{
    public string bundleName;
    public string url;
    private AssetBundle _assetBundle;
    private Action<BundleLoadBasic> _loadEnd;
    private readonly HashSet<object> _ownTasks = new HashSet<object>();

    /// <summary>
    /// Records the owner and calls back once the bundle is loaded (at once if it is), with null
    /// where it failed. The first call starts the load.
    /// </summary>
    public void AddOwnTask(Action<BundleLoadBasic, object> callBack, object ownTask)
    {
        _ownTasks.Add(ownTask);
        if (loadState == LoadState.End)
        {
            callBack(this, ownTask);
            return;
        }

        _loadEnd += bundle => callBack(bundle, ownTask);
        if (loadState == LoadState.Null)
        {
            loadState = LoadState.Load;
            StartLoad();
        }
    }

    public void LoadFinish(AssetBundle assetBundle)
    {
        _assetBundle = assetBundle;
        loadState = LoadState.End;
        // A failed bundle leaves the manager at once, so the next request loads it again.
        if (assetBundle == null)
        {
            Singleton<AssetBundleLoadManager>.Instance.RemoveBundleTask(this);
        }

        Action<BundleLoadBasic> loadEnd = _loadEnd;
        _loadEnd = null;
        loadEnd?.Invoke(assetBundle == null ? null : this);
    }

    /// <summary>
    /// Null for a missing asset or one of another type.
    /// </summary>
    public async CTask<T> LoadAsset<T>(string name) where T : UnityEngine.Object
    {
        return _assetBundle.LoadAsset<T>(name);
    }

    /// <summary>
    /// Nothing to do per asset: the assets are freed with the bundle when its last owner leaves.
    /// </summary>
    public void RemoveAsset(string name)
    {
    }

    public void RemoveOwnTask(object ownTask)
    {
        _ownTasks.Remove(ownTask);
        if (_ownTasks.Count > 0)
        {
            return;
        }

        _assetBundle.Unload(true);
        Singleton<AssetBundleLoadManager>.Instance.RemoveBundleTask(this);
    }
}
