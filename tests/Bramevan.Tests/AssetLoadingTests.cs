using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Bramevan.Core;
using Bramevan.UTool;
using CombatLibrary.CombatLibrary.CombatCore.AssetLoadTool;
using Core.AssetLoadTool.Asset;
using Core.Audio;
using Core.UI.UTool;
using UnityEngine;
using UnityEngine.UI;
using Utility;
using Utility.UITool;
using Xunit;

// Asset loading on stand-in bundles written into a temporary folder, set as the Application paths.
public class AssetLoadingTests : IDisposable
{
    /// <summary>
    /// One asset per line: its name, then type names; the hero test expects the prefab's instance
    /// to carry DelayHide.
    /// </summary>
    private const string Units = "hero.prefab UnityEngine.GameObject Bramevan.UTool.DelayHide\ncurves.asset Utility.AnimationCurveLibrary\n";
    /// <summary>
    /// Maps each asset name to its bundle. ghost.prefab is listed but absent from the units file,
    /// and lost.prefab points at gone, which is never written to disk, so both give null.
    /// </summary>
    private const string AssetList = "hero.prefab units\ncurves.asset units\nghost.prefab units\nlost.prefab gone\n";
    /// <summary>
    /// Saved when the instance is built, before Start changes them, so Dispose can restore them for
    /// the next test.
    /// </summary>
    private readonly string _dataPath = Application.dataPath;
    private readonly string _streamingPath = Application.streamingAssetsPath;
    private readonly string _persistentPath = Application.persistentDataPath;
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own empty folder.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "BramevanAssetTests" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Deleting this file is how tests tell whether later loads of units still come from a bundle
    /// kept in memory.
    /// </summary>
    private string UnitsPath => Path.Combine(_dir, "StreamingAssets", "Unknown", "units");

    private AssetBundleLoadManager Start(BundleLoadType loadType)
    {
        TestRuntime.Start();
        Application.dataPath = _dir;
        Application.streamingAssetsPath = Path.Combine(_dir, "StreamingAssets");
        Application.persistentDataPath = Path.Combine(_dir, "persistent");
        // Cleared because tests share static state, so that nothing cached under an earlier test's
        // paths is kept.
        PathTool.Instance = null;
        return Singleton<AssetBundleLoadManager>.Instance = new AssetBundleLoadManager { loadType = loadType };
    }

    private void Write(string file, string text)
    {
        string path = Path.Combine(_dir, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    private void WriteUnits()
    {
        Write("StreamingAssets/Unknown/units", Units);
        Write("StreamingAssets/Unknown/AssetList.txt", AssetList);
    }

    private static T Await<T>(CTask<T> task)
    {
        // A false from RunUntil fails the test here instead of reading the result of a task that
        // never completed.
        Assert.True(EngineLoop.RunUntil(() => task.IsCompleted, 3000));
        return task.GetResult();
    }

    /// <summary>
    /// Runs after each test; since tests run one at a time and share statics, leftover paths or a
    /// leftover singleton would leak into the next test.
    /// </summary>
    public void Dispose()
    {
        Application.dataPath = _dataPath;
        Application.streamingAssetsPath = _streamingPath;
        Application.persistentDataPath = _persistentPath;
        PathTool.Instance = null;
        Singleton<AssetBundleLoadManager>.Instance = null;
        if (Directory.Exists(_dir))
        {
            Directory.Delete(_dir, true);
        }
    }

    [Fact]
    public void LocalBundleGivesPrefabInstanceAndScriptableObjectAndUnloadsWithLastRelease()
    {
        AssetBundleLoadManager manager = Start(BundleLoadType.LocalBundle);
        WriteUnits();
        AssetHandle hero = Await(manager.LoadAssetAsyncTask<GameObject>("hero.prefab"));
        AssetHandle curves = Await(manager.LoadAssetAsyncTask<AnimationCurveLibrary>("curves.asset"));
        Assert.Equal("hero.prefab(Clone)", hero.AssetObject<GameObject>().name);
        Assert.NotNull(hero.AssetObject<GameObject>().GetComponent<DelayHide>());
        Assert.NotNull(curves.AssetObject<AnimationCurveLibrary>().Line);

        // Once the prefab's handle is released it is no longer active, and with the file deleted
        // any further hero load can only come from the bundle the curves still hold.
        hero.Release();
        Assert.False(hero.IsActivation());
        File.Delete(UnitsPath);
        // The curves still own the loaded bundle, so the prefab comes from it again.
        AssetHandle again = Await(manager.LoadAssetAsyncTask<GameObject>("hero.prefab"));
        Assert.True(again.IsActivation());
        again.Release();
        Assert.True(curves.IsActivation());
        curves.Release();
        // No task owns the bundle any more: it was unloaded with its assets, and the file is gone.
        Assert.False(curves.IsActivation());
        Assert.Null(Await(manager.LoadAssetAsyncTask<GameObject>("hero.prefab")));
    }

    [Fact]
    public void MissingAssetGivesNullToEveryWaiterAndFreesItsBundle()
    {
        AssetBundleLoadManager manager = Start(BundleLoadType.LocalBundle);
        WriteUnits();
        // Both requests for the same missing asset are made before any frame runs, so both wait on
        // one load and both must end with null.
        CTask<AssetHandle> first = manager.LoadAssetAsyncTask<GameObject>("ghost.prefab");
        CTask<AssetHandle> second = manager.LoadAssetAsyncTask<GameObject>("ghost.prefab");
        Assert.Null(Await(first));
        Assert.Null(Await(second));
        // The failed task is gone: asking again loads again instead of waiting for ever.
        Assert.Null(Await(manager.LoadAssetAsyncTask<GameObject>("ghost.prefab")));
        // unlisted.prefab does not appear in AssetList.txt at all.
        Assert.Null(Await(manager.LoadAssetAsyncTask<GameObject>("unlisted.prefab")));
        // The failed tasks left the bundle: with its file gone nothing loads.
        File.Delete(UnitsPath);
        Assert.Null(Await(manager.LoadAssetAsyncTask<AnimationCurveLibrary>("curves.asset")));
    }

    [Fact]
    public void AssetThatFailsToLoadGivesNullInsteadOfWaitingForEver()
    {
        AssetBundleLoadManager manager = Start(BundleLoadType.LocalBundle);
        // The bundle's only asset has a type whose constructor throws, so making it fails during
        // the load.
        Write("StreamingAssets/Unknown/broken", "broken.asset " + typeof(UnloadableAsset).FullName);
        Write("StreamingAssets/Unknown/AssetList.txt", "broken.asset broken");
        Assert.Null(Await(manager.LoadAssetAsyncTask<UnloadableAsset>("broken.asset")));
    }

    [Fact]
    public void CallbackThatThrowsLeavesTheOtherWaitersTheirOneHandle()
    {
        Start(BundleLoadType.LocalBundle);
        WriteUnits();
        var handles = new List<AssetHandle>();
        // Drives a load task directly: one callback comes with InitAsset and two with AddCallBack,
        // the middle one throwing.
        var task = new BundleAssetLoadTask();
        task.InitAsset<AnimationCurveLibrary>(new AssetInfo { bundle = "units", name = "curves.asset" }, false,
            new LoadAssetCallBackData { loadEndCallBack = (handle, data) => handles.Add(handle) });
        task.AddCallBack<AnimationCurveLibrary>(new LoadAssetCallBackData { loadEndCallBack = (handle, data) => throw new InvalidOperationException() });
        task.AddCallBack<AnimationCurveLibrary>(new LoadAssetCallBackData { loadEndCallBack = (handle, data) => handles.Add(handle) });
        // Exactly two non-null handles show that the throwing callback neither stopped the one
        // after it nor made a handle go out twice.
        Assert.True(EngineLoop.RunUntil(() => handles.Count >= 2, 3000));
        Assert.Equal(2, handles.Count);
        Assert.All(handles, Assert.NotNull);
    }

    [Fact]
    public void DestroyedInstanceIsReleasedByTheManagerOnTheFrame()
    {
        AssetBundleLoadManager manager = Start(BundleLoadType.LocalBundle);
        WriteUnits();
        // first is requested before second but awaited after it, and each request gets its own
        // instance.
        CTask<AssetHandle> first = manager.LoadAssetAsyncTask<GameObject>("hero.prefab");
        AssetHandle second = Await(manager.LoadAssetAsyncTask<GameObject>("hero.prefab"));
        AssetHandle firstHandle = Await(first);
        Assert.NotSame(firstHandle.AssetObject<GameObject>(), second.AssetObject<GameObject>());

        UnityEngine.Object.Destroy(firstHandle.AssetObject<GameObject>());
        EngineLoop.Tick();
        second.Release();
        // Both handles are gone, so the task ended and the bundle was unloaded.
        File.Delete(UnitsPath);
        Assert.Null(Await(manager.LoadAssetAsyncTask<GameObject>("hero.prefab")));
    }

    [Fact]
    public void H5LoadsOverHttpAndFailedDownloadGivesNullThenRetries()
    {
        AssetBundleLoadManager manager = Start(BundleLoadType.H5);
        Write("StreamingAssets/Unknown/AssetList.txt", AssetList);
        var files = new ConcurrentDictionary<string, string> { ["/units"] = Units };
        // Port 0 lets the system pick a free port, and the probe is closed again so HttpListener
        // can take that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            // Ends when the listener is disposed.
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                bool found = files.TryGetValue(context.Request.Url.AbsolutePath, out string text);
                context.Response.StatusCode = found ? 200 : 404;
                if (found)
                {
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
                }
                context.Response.Close();
            }
        });
        // Bundles are fetched from this base URL with the bundle name appended, as the /units key
        // in files shows.
        manager.h5Url = "http://127.0.0.1:" + port + "/";

        Assert.Equal("hero.prefab(Clone)", Await(manager.LoadAssetAsyncTask<GameObject>("hero.prefab")).AssetObject<GameObject>().name);
        // gone is not served yet, so this load fails; after it is added, a new request succeeds,
        // so the failed download was not kept as a result.
        Assert.Null(Await(manager.LoadAssetAsyncTask<GameObject>("lost.prefab")));
        files["/gone"] = "lost.prefab UnityEngine.GameObject";
        Assert.NotNull(Await(manager.LoadAssetAsyncTask<GameObject>("lost.prefab")));
    }

    [Fact]
    public void LocalAssetModeLoadsFromResourcesOnALaterFrame()
    {
        AssetBundleLoadManager manager = Start(BundleLoadType.LocalAsset);
        // LocalAsset mode reads Resources/local, and no file is written under StreamingAssets.
        Write("Resources/local", Units);
        CTask<AssetHandle> hero = manager.LoadAssetAsyncTask<GameObject>("hero.prefab");
        // Not complete right after the call: the result only arrives on a later frame.
        Assert.False(hero.IsCompleted);
        Assert.NotNull(Await(hero).AssetObject<GameObject>().GetComponent<DelayHide>());
        Assert.Null(Await(manager.LoadAssetAsyncTask<GameObject>("ghost.prefab")));
    }

    [Fact]
    public void UISpriteLoadHandsOnTheSprite()
    {
        Start(BundleLoadType.LocalBundle);
        Write("StreamingAssets/Unknown/icons", "icon.png UnityEngine.Sprite");
        Write("StreamingAssets/Unknown/AssetList.txt", "icon.png icons");
        UILoadSpriteHand hand = null;
        // The sprite is requested as icon, without the .png of its asset name.
        new UISpriteLoad().Load("icon", h => hand = h);
        Assert.True(EngineLoop.RunUntil(() => hand != null, 3000));
        Assert.Equal("icon.png", hand.GetSprite().texture.name);
        hand.ReleaseUI();
    }

    [Fact]
    public void CurveLibraryShipsWithTheCodeForAnimationCurveManager()
    {
        TestRuntime.Start();
        // A fresh manager with the default load type and no asset files written; the library is
        // cleared so Init has to supply it again.
        Singleton<AssetBundleLoadManager>.Instance = new AssetBundleLoadManager();
        AnimationCurveManager.Instance.AnimationCurveLibrary = null;
        CTask init = AnimationCurveManager.Instance.Init();
        Assert.True(EngineLoop.RunUntil(() => init.IsCompleted, 3000));
        init.GetResult();
        AnimationCurveLibrary library = AnimationCurveManager.Instance.AnimationCurveLibrary;
        // Line must map 0.3 to 0.3, and InExpo must stay within 0.02 of 2^(10t−10), with 0 at t =
        // 0; for example, t = 0.5 gives 2^−5 = 0.03125.
        Assert.Equal(0.3f, library.Line.Evaluate(0.3f), 3);
        foreach (float t in new[] { 0f, 0.2f, 0.5f, 0.8f, 0.9f, 1f })
        {
            Assert.Equal(t == 0f ? 0f : Math.Pow(2, 10 * t - 10), library.InExpo.Evaluate(t), 0.02);
        }
    }

    [Fact]
    public void AudioMonoPlaysItsClipOnShow()
    {
        Start(BundleLoadType.LocalBundle);
        Write("StreamingAssets/Unknown/sounds", "hit.wav UnityEngine.AudioClip");
        Write("StreamingAssets/Unknown/AssetList.txt", "hit.wav sounds");
        var speaker = new GameObject("speaker");
        // The object stays inactive while audioName and isLoop are set, so AudioMono's Awake and
        // OnEnable run only at SetActive(true), with both fields already in place.
        speaker.SetActive(false);
        AudioMono audio = speaker.AddComponent<AudioMono>();
        audio.audioName = "hit.wav";
        audio.isLoop = true;
        speaker.SetActive(true);
        AudioSource source = null;
        // Polls each frame until an AudioSource appears on an active object in the scene.
        Assert.True(EngineLoop.RunUntil(() => (source = UnityEngine.Object.FindObjectOfType<AudioSource>()) != null, 3000));
        Assert.Equal("hit.wav", source.clip.name);
        Assert.True(source.loop);
        Assert.True(source.isPlaying);
    }
}

// An asset whose making fails, as a load from its bundle can.
public class UnloadableAsset : ScriptableObject
{
    public UnloadableAsset()
    {
        // Every construction throws, so no instance of this type can ever be made.
        throw new InvalidOperationException("cannot be made");
    }
}
