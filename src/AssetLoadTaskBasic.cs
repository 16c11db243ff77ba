/*
 * Loads one asset and gives each queued requester its own handle. InitAsset queues the first
 * callback, sets the state to Load and calls the StartLoadAsset hook. LoadFinish stores the loaded
 * object and, while the state is still Load, runs every queued callback. Each callback gets a
 * handle from InstantiateSync: a new copy for a GameObject, the asset itself otherwise. Each
 * handle is tracked until RemoveAssetHandle drops it, and the task disposes itself once no handles
 * or pending callbacks remain.
 */
using System;
using System.Collections.Generic;
using Core.AssetLoadTool.Asset;
using Bramevan.Core;
using UnityEngine;
using Utility;

/// <summary>
/// 任务基类
/// </summary>
public class AssetLoadTaskBasic : LoadTaskBasic
{
    private UnityEngine.Object objAsset = null;
    protected bool _isUnloadType;
    /// <summary>
    /// Counts the callbacks in the current LoadAsset pass that have not started yet; while it is
    /// above zero, RemoveAssetHandle does not dispose the task.
    /// </summary>
    private int _callBackCount;
    public int HandCount => _loadAssetHandles.Count;
    /// <summary>
    /// Callbacks waiting for the load to end; the list is cleared after they run, on error and on
    /// Dispose.
    /// </summary>
    private List<LoadAssetCallBackData> loadEndCallBackData = new List<LoadAssetCallBackData>();
    /// <summary>
    /// Handles given out by InstantiateSync; RemoveAssetHandle disposes the task only once this
    /// list is empty.
    /// </summary>
    private List<AssetHandle> _loadAssetHandles = new List<AssetHandle>();

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitAsset<T>(AssetInfo assetInfo, bool isUnloadType,
        LoadAssetCallBackData loadEndCallBack
    ) where T : UnityEngine.Object
    {
        _isUnloadType = isUnloadType;
        _assetInfo = assetInfo;
        // Set before AddCallBack so the callback is queued; in End it would run at once.
        loadState = LoadState.Load;
        this.AddCallBack<T>(loadEndCallBack);
        StartLoadAsset<T>();
    }

    protected virtual void StartLoadAsset<T>() where T : UnityEngine.Object
    {
    }


    public void LoadFinish<T>(UnityEngine.Object objAsset)
    {
        this.objAsset = objAsset;
        LoadAsset<T>();
    }


    public void Dispose()
    {
        // A second Dispose does nothing, so the manager removal and ProDispose run once.
        if (this.loadState == LoadState.Disposed) return;
        objAsset = null;
        loadEndCallBackData.Clear();
        if (Singleton<AssetBundleLoadManager>.Instance != null)
            Singleton<AssetBundleLoadManager>.Instance.RemoveAssetTask(_assetInfo);
        loadState = LoadState.Disposed;
        ProDispose();
    }

    protected virtual void ProDispose()
    {
    }

    /// <summary>
    /// 删除对象
    /// </summary>
    /// <param name="assetHandle"></param>
    public void RemoveAssetHandle(AssetHandle assetHandle)
    {
        this._loadAssetHandles.Remove(assetHandle);
        // Both counts must be zero. For example, if the first of three queued callbacks releases
        // its handle during the LoadAsset loop, the count still reads 2 and the task is kept.
        if (_loadAssetHandles.Count <= 0 && _callBackCount <= 0)
        {
            this.Dispose();
        }
    }

    private void LoadAsset<T>()
    {
        // A missing asset or an empty queue only logs and leaves the state at Load, so the queued
        // callbacks stay in place.
        if (loadEndCallBackData.Count <= 0 || objAsset == null)
        {
            if (objAsset == null)
            {
                Bramevan.UTool.LogTool.Error(this.ToString() + "   " + _assetInfo.name + "资源没有了");
            }
            else
            {
                Bramevan.UTool.LogTool.Error(this.ToString() + "   " + _assetInfo.name + " 回掉没有了");
            }

            return;
        }

        if (this.loadState != LoadState.Load)
        {
            Bramevan.UTool.LogTool.Error(_assetInfo.name + " 以释放不能在加载");
            return;
        }

        // Marked End first, so an AddCallBack made from inside a callback runs at once instead of
        // being queued and then cleared.
        loadState = LoadState.End;
        LoadAssetCallBackData[] callBacks = loadEndCallBackData.ToArray();
        this._callBackCount = callBacks.Length;
        for (int i = 0; i < callBacks.Length; i++)
        {
            // Decremented before the call, so the count leaves out the callback now running; with
            // 3 callbacks it reads 2, 1 and then 0 during the calls.
            this._callBackCount--;
            ExecutionCallBack<T>(callBacks[i]);
        }

        loadEndCallBackData.Clear();
        _callBackCount = 0;
    }

    protected void ExecutionCallBack<T>(LoadAssetCallBackData loadAssetCallBackData)
    {
        // A callback whose Clock is set to break gets null instead of an instance.
        if (loadAssetCallBackData.Clock != null && loadAssetCallBackData.Clock.isBreak)
        {
            loadAssetCallBackData.loadEndCallBack?.Invoke(null, loadAssetCallBackData.userData);
            return;
        }
        this.InstantiateSync<T>(loadAssetCallBackData.loadEndCallBack, loadAssetCallBackData.userData,
            loadAssetCallBackData.isUseSynchronous);
    }


    public async CTask<AssetHandle> InstantiateSync(bool isUseSynchronous)
    {
        if (objAsset == null)
            return null;
        AssetHandle ret = new AssetHandle();
        try
        {
            UnityEngine.Object instantiate = objAsset;
            if (instantiate is GameObject)
            {
                AsyncInstantiateOperation operation =
                    UnityEngine.Object.InstantiateAsync(this.objAsset as GameObject);
                if (isUseSynchronous)
                {
                    operation.WaitForCompletion();
                }
                else
                {
                    var ctask = CTask.Create();
                    operation.completed += (operation) => { ctask.SetResult(); };

                    await ctask.GetAwaiter();
                }

                instantiate = operation.Result[0];

                // Outside play mode the copy is destroyed at once and null is returned, so no
                // handle is made.
                if (!UnityEngine.Application.isPlaying)
                {
                    UnityEngine.Object.DestroyImmediate(instantiate);
                    return null;
                }
            }

            // Assets that are not GameObjects are wrapped as loaded, with no copy made.
            ret.Init(this, instantiate);
            _loadAssetHandles.Add(ret);
        }
        catch (Exception e)
        {
            Bramevan.UTool.LogTool.Error("资源加载出问题" + this._assetInfo.name + "___" + e.Message);
            Bramevan.UTool.LogTool.Error(e);
            return null;
        }

        return ret;
    }


    private async CTask InstantiateSync<T>(Action<AssetHandle, object> callBack, object userData, bool isUseSynchronous)
    {
        try
        {
            var ret = await InstantiateSync(isUseSynchronous);
            callBack(ret, userData);
        }
        catch (Exception e)
        {
            Bramevan.UTool.LogTool.Error(this._assetInfo.name + "_" + e);
            // A failure in the awaited call or in the callback goes to CallErrorBack, which does
            // nothing once the state is End.
            CallErrorBack();
        }
    }

    protected override void ProUpdate()
    {
        for (int i = 0; i < _loadAssetHandles.Count; i++)
        {
            if (!_loadAssetHandles[i].IsActivation())
            {
                this._loadAssetHandles[i].Release();
            }
        }
    }

    public void AddCallBack<T>(LoadAssetCallBackData loadEndCallBack)
    {
        // After the load has ended, a late requester is served at once instead of being queued.
        if (loadState == LoadState.End)
        {
            ExecutionCallBack<T>(loadEndCallBack);
            return;
        }

        loadEndCallBackData.Add(loadEndCallBack);
    }

    protected void CallErrorBack()
    {
        // Every pending callback receives null as the handle. As in LoadAsset, a copy is walked,
        // so a callback that disposes the task does not drop the others. Once the load has ended
        // the callbacks have had the asset, so a callback that throws fails no other.
        if (loadState == LoadState.End) return;
        LoadAssetCallBackData[] callBacks = loadEndCallBackData.ToArray();
        for (int i = 0; i < callBacks.Length; i++)
        {
            LoadAssetCallBackData callBackData = callBacks[i];
            callBackData.loadEndCallBack?.Invoke(null, callBackData.userData);
        }

        _callBackCount = 0;
        loadEndCallBackData.Clear();
    }
}
