/*
 * Tests a UI panel's open, show, close and delayed destroy, a named GameObject pool, an image
 * flight container, float and vector tweens, a tile map generator with its window refresher, and
 * handler components fed by SendMessage. Most tests first call TestRuntime.Start, which resets the
 * engine loop and the shared singletons so that state from one test does not leak into the next.
 * Time is driven only by EngineLoop.Tick, which advances one frame by the given step, or by
 * EngineLoop.RunUntil, which keeps ticking until its condition holds or a limit is hit and reports
 * whether the condition was met. Static instances such as UIManager.Instance, GObjectPool.Instance
 * and the tween lists are set or cleared inside each test before use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Bramevan.Core;
using Bramevan.Mono;
using Bramevan.UTool;
using Core.Pool.GPool;
using Core.Triiger;
using UnityEngine;
using Utility;
using Utility.CTween;
using Utility.UITool;
using Xunit;

public class PoolUiTweenMapTests
{
    /// <summary>
    /// Panel double that counts AddEvent and OnDestroy calls, and exposes a write-only OpenTime
    /// that sets the protected open animation counter so the tests control how long Open waits.
    /// </summary>
    private class TestPanel : UIPanel
    {
        public int added;
        public int destroyed;

        public int OpenTime
        {
            set { _openAnimationTimeCount = value; }
        }

        protected override void AddEvent()
        {
            added++;
        }

        protected override void DelEvent()
        {
        }

        protected override void OnDestroy()
        {
            destroyed++;
        }
    }

    /// <summary>
    /// Builds a panel on a fresh runtime. The UIManager is replaced so its 800 x 600 size is what
    /// the panel copies into its RectTransform. An Animator is added because Open plays its "open"
    /// state on it. isFocus makes the opened panel take the manager's current panel slot.
    /// </summary>
    private static TestPanel NewPanel(int delayDestroyTime)
    {
        TestRuntime.Start();
        UIManager.Instance = new UIManager { sizeDelta = new Vector2(800, 600) };
        var go = new GameObject("Panel", typeof(RectTransform));
        go.AddComponent<Animator>();
        // OpenTime 100 is what the later check of at least 90 ms of wall time while opening relies
        // on.
        var panel = new TestPanel { isFocus = true, OpenTime = 100, DelayDestroyTime = delayDestroyTime };
        panel.SetUIGameObject(go);
        return panel;
    }

    [Fact]
    public void UiPanelOpensWithAnimationTakesFocusClosesOnceAndIsDestroyedLater()
    {
        var panel = NewPanel(50);
        // The GameObject reference is kept because the panel is closed and destroyed later, and
        // the test must still test it against null.
        var go = panel.GObjectPoolInterface;
        Assert.Equal(new Vector2(800, 600), panel.transform.sizeDelta);

        var watch = Stopwatch.StartNew();
        var open = panel.Open();
        // While the open animation runs the manager's event system is off, so input cannot reach
        // the UI until Open's task completes and it is turned back on.
        Assert.False(UIManager.Instance.isEventSystemEnable);
        Assert.Equal("open", panel.Animator.lastPlayed);
        Assert.False(open.IsCompleted);
        Assert.True(EngineLoop.RunUntil(() => open.IsCompleted));
        Assert.True(watch.ElapsedMilliseconds >= 90);
        Assert.True(UIManager.Instance.isEventSystemEnable);
        Assert.Equal(1, panel.added);

        // With isActiveAnima false, Show completes in the same call instead of waiting for an
        // animation.
        panel.isActiveAnima = false;
        Assert.True(panel.Show().IsCompleted);
        Assert.Same(panel, UIManager.Instance.currOpenPanel);

        var closed = 0;
        var closedTask = panel.UIClosed(() => closed++);
        var secondTask = panel.UIClosed();
        // Close is called twice, but the UIClosed callback runs once, both waiting tasks complete,
        // the object is hidden and the current panel slot is cleared.
        panel.Close();
        panel.Close();
        Assert.Equal(1, closed);
        Assert.True(closedTask.IsCompleted && secondTask.IsCompleted);
        Assert.False(go.activeSelf);
        Assert.Null(UIManager.Instance.currOpenPanel);

        // Starts the 50 delay timer; the object is destroyed only after frames have passed, and
        // OnDestroy runs once.
        panel.AddDelayDestroy();
        Assert.True(EngineLoop.RunUntil(() => go == null));
        Assert.Equal(1, panel.destroyed);
    }

    [Fact]
    public void UiPanelDelayedDestroyRestartsAndCanBeCancelled()
    {
        var panel = NewPanel(60);
        // A second AddDelayDestroy restarts the timer rather than adding another one, so only one
        // destroy happens even after 150 more frames.
        panel.AddDelayDestroy();
        panel.AddDelayDestroy();
        Assert.True(EngineLoop.RunUntil(() => panel.GObjectPoolInterface == null));
        // A condition that is never true makes RunUntil simply run out its limit of 150, giving
        // any second timer time to fire.
        EngineLoop.RunUntil(() => false, 150);
        Assert.Equal(1, panel.destroyed);

        panel = NewPanel(60);
        panel.AddDelayDestroy();
        // Cancelling the timer leaves the object alive and OnDestroy uncalled.
        panel.RemoveDestroyTimerEntity();
        EngineLoop.RunUntil(() => false, 150);
        Assert.Equal(0, panel.destroyed);
        Assert.True(panel.GObjectPoolInterface != null);
    }

    /// <summary>
    /// Makes a pooled object that is marked in use. A DelayHide is added only for a positive delay,
    /// and GObjectPoolMaxConfig caps how many objects with this pool name the pool keeps.
    /// </summary>
    private static GObjectPoolBasic PoolObject(string name, float delay, int maxCount)
    {
        var go = new GameObject(name);
        if (delay > 0)
        {
            go.AddComponent<DelayHide>().delayTime = delay;
        }
        go.AddComponent<GObjectPoolMaxConfig>().maxCount = maxCount;
        var obj = new GObjectPoolBasic { poolObjName = name, isUse = true };
        obj.SetGameObject(go);
        return obj;
    }

    [Fact]
    public void GObjectPoolWaitsDelayHideAndKeepsNoMoreThanMaxCount()
    {
        TestRuntime.Start();
        GObjectPool.Instance = new GObjectPool();
        var kept = PoolObject("fx", 0.1f, 1);
        var watch = Stopwatch.StartNew();
        // Recycle clears isUse at once, but the object stays active until DelayHide's 0.1 has
        // passed, about 90 ms or more.
        GObjectPool.Instance.Recycle(kept);
        Assert.False(kept.isUse);
        Assert.True(kept.own.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => !kept.own.activeSelf));
        Assert.True(watch.ElapsedMilliseconds >= 90);

        var extra = PoolObject("fx", 0f, 1);
        var extraGo = extra.own;
        // A second "fx" object arrives while the one kept already fills maxCount 1, so the
        // newcomer is destroyed and its own reference cleared, while the kept one is untouched.
        GObjectPool.Instance.Recycle(extra);
        Assert.Null(extra.own);
        Assert.True(extraGo == null);
        Assert.True(extra.isDestroy);
        Assert.True(kept.own != null);
        Assert.False(kept.isDestroy);
    }

    [Fact]
    public void GObjectPoolCountsEachPoolNameApart()
    {
        TestRuntime.Start();
        GObjectPool.Instance = new GObjectPool();
        // The limit of 1 is counted per pool name, so "b" is still kept (inactive) after "a" fills
        // its own slot.
        GObjectPool.Instance.Recycle(PoolObject("a", 0f, 1));
        var other = PoolObject("b", 0f, 1);
        GObjectPool.Instance.Recycle(other);
        Assert.True(other.own != null);
        Assert.False(other.own.activeSelf);
    }

    [Fact]
    public void ImageMoveContainerFliesImageAlongItsCurveToTargetAndRecyclesIt()
    {
        TestRuntime.Start();
        GObjectPool.Instance = new GObjectPool();
        var go = new GameObject("coin", typeof(RectTransform));
        var pool = new GameObjectPool { poolObjName = "coin" };
        pool.SetGameObject(go);
        var container = new ImageMoveContainer();
        var target = new Vector2(300, 200);
        // The scale curve goes linearly from 1 to 2, so a scale of 1.25 means a quarter of the way
        // along it.
        container.AddACurve(Vector2.zero, target, 0.2f, 2f, pool, null, AnimationCurve.Linear(0, 1, 1, 2));
        StaticUpdater.Instance.AddRenderUpdateCallBack(container.RenderUpdateCallBack);

        // After 0.125 the coin is still hidden; it shows only once the 0.2 argument is passed, on
        // the second tick at 0.25.
        EngineLoop.Tick(0.125f);
        Assert.False(go.activeSelf);
        EngineLoop.Tick(0.125f);
        var rect = go.GetComponent<RectTransform>();
        Assert.True(go.activeSelf);
        Assert.Equal(1.25f, rect.localScale.x, 3);
        Assert.NotEqual(target, rect.anchoredPosition);
        for (var i = 0; i < 4; i++)
        {
            EngineLoop.Tick(0.125f);
        }
        // After four more ticks the coin sits exactly on the target and is hidden, but it still
        // exists, so it went back to its pool instead of being destroyed.
        Assert.Equal(target, rect.anchoredPosition);
        Assert.False(go.activeSelf);
        Assert.True(go != null);
    }

    [Fact]
    public void ImageMoveContainerFliesToXZeroAlongTheCurveAndDisposesInTheFrameAFlightEnds()
    {
        TestRuntime.Start();
        GObjectPool.Instance = new GObjectPool();
        var container = new ImageMoveContainer();
        var coins = new GameObject[2];
        for (var i = 0; i < 2; i++)
        {
            coins[i] = new GameObject("coin", typeof(RectTransform));
            var pool = new GameObjectPool { poolObjName = "coin" };
            pool.SetGameObject(coins[i]);
            // The two coins get 4 and 2 as their fourth argument; after three ticks the first has
            // ended its flight and is hidden while the second is still shown.
            container.AddACurve(new Vector2(150, -300), new Vector2(0, 320), 0, 4f / (i + 1), pool);
        }
        StaticUpdater.Instance.AddRenderUpdateCallBack(container.RenderUpdateCallBack);

        EngineLoop.Tick(0.125f);
        Assert.NotEqual(new Vector2(0, 320), coins[0].GetComponent<RectTransform>().anchoredPosition);
        EngineLoop.Tick(0.125f);
        EngineLoop.Tick(0.125f);
        Assert.False(coins[0].activeSelf);
        Assert.True(coins[1].activeSelf);
        // Dispose ends any flight still in progress and hides its image, so the second coin is
        // hidden too.
        container.Dispose();
        StaticUpdater.Instance.RemoveRenderUpdateCallBack(container.RenderUpdateCallBack);
        Assert.False(coins[1].activeSelf);
    }

    private static AnimationCurveLibrary StartTweens()
    {
        TestRuntime.Start();
        // The running lists and reuse pools are static, so they are cleared or a tween left over
        // from another test would be ticked or handed out again.
        CustomTweenManager.RuningFloatTweens.Clear();
        CustomTweenManager.RuningVectorTweens.Clear();
        CustomTweenManager.FloatTweenPool.Clear();
        CustomTweenManager.VectorTweenPool.Clear();
        var library = ScriptableObject.CreateInstance<AnimationCurveLibrary>();
        // The tween's default curve is taken from this library; a reused tween is checked to carry
        // library.Line.
        AnimationCurveManager.Instance.AnimationCurveLibrary = library;
        return library;
    }

    [Fact]
    public void CustomTweensReachEndValueWithEaseCompleteAndAreReusedCleared()
    {
        var library = StartTweens();
        var target = new GameObject("target");
        float f = 0;
        var v2 = Vector2.zero;
        var done = 0;
        var ft = CustomTweenManager.To(() => f, v => f = v, 10f, 1f, target).OnComplete(() => done++);
        var vt = CustomTweenManager.To(() => v2, v => v2 = v, new Vector2(4, 8), 1f, target)
            .SetEase(CustomTweenEX.CustomAnimationCurve.InExpo);
        // Half of the 1 duration moves f linearly to 5, while InExpo keeps v2.y below 1 at the
        // same point.
        EngineLoop.Tick(0.5f);
        Assert.Equal(5f, f, 3);
        Assert.True(v2.y < 1f);
        EngineLoop.Tick(0.5f);
        Assert.Equal(10f, f);
        Assert.Equal(new Vector2(4, 8), v2);
        Assert.Equal(1, done);
        // On completion both end values are exact, OnComplete ran once, and both tweens have left
        // the running lists.
        Assert.Empty(CustomTweenManager.RuningFloatTweens);
        Assert.Empty(CustomTweenManager.RuningVectorTweens);

        var ft2 = CustomTweenManager.To(() => f, v => f = v, 0f, 1f, target);
        var vt2 = CustomTweenManager.To(() => v2, v => v2 = v, Vector2.zero, 1f, target);
        // The new tweens are the same instances as the finished ones, taken back from the pools
        // with OnComplete cleared and the ease reset to library.Line, so from 10 to 0 half a tick
        // gives 5, and from (4, 8) to zero gives (2, 4).
        Assert.Same(ft, ft2);
        Assert.Same(vt, vt2);
        Assert.Null(ft2.OnCompleteAction);
        Assert.Same(library.Line, vt2.AnimationCurve);
        EngineLoop.Tick(0.5f);
        Assert.Equal(5f, f, 3);
        Assert.Equal(new Vector2(2, 4), v2);
    }

    [Fact]
    public void CustomTweenLoopsRestartsKillsWithItsTargetAndEndsAtOnceWithNoDuration()
    {
        StartTweens();
        var target = new GameObject("target");
        float f = 0;
        float g = 0;
        var updates = 0;
        // With looping on, the first tick of 1 ends one full cycle and the 0.25 tick restarts from
        // 0, so f is 8 * 0.25 = 2. OnUpdate runs once per tick, giving 2.
        CustomTweenManager.To(() => f, v => f = v, 8f, 1f, target).SetLoop(true).OnUpdate(() => updates++);
        EngineLoop.Tick(1f);
        EngineLoop.Tick(0.25f);
        Assert.Equal(2f, f, 3);
        Assert.Equal(2, updates);
        Assert.Single(CustomTweenManager.RuningFloatTweens);

        // Destroying the target removes its tween on the next tick without another update, so f
        // stays 2.
        UnityEngine.Object.Destroy(target);
        EngineLoop.Tick(0.25f);
        Assert.Equal(2f, f, 3);
        Assert.Empty(CustomTweenManager.RuningFloatTweens);

        // A duration of 0 sets the end value on the first tick and removes the tween at once.
        CustomTweenManager.To(() => g, v => g = v, 3f, 0f, new GameObject("t2"));
        EngineLoop.Tick(0.25f);
        Assert.Equal(3f, g);
        Assert.Empty(CustomTweenManager.RuningFloatTweens);
    }

    /// <summary>
    /// Builds a two-piece config, each with gailu 1. With checker each piece allows only the other
    /// on all four neighbour lists; otherwise both pieces are allowed everywhere.
    /// </summary>
    private static MapConfig Tiles(bool checker)
    {
        var config = ScriptableObject.CreateInstance<MapConfig>();
        var line = new GameObject("zhixian");
        var bend = new GameObject("wan");
        foreach (var (root, other) in new[] { (line, bend), (bend, line) })
        {
            var allowed = checker ? new List<GameObject> { other } : new List<GameObject> { line, bend };
            config.allMapInfo.Add(new TileMapInfo { root = root, gailu = 1, zuo = allowed, you = allowed, shang = allowed, xia = allowed });
        }
        return config;
    }

    private static MyWFX NewMap(MapConfig config, int w, int h)
    {
        var wfx = new GameObject("map").AddComponent<MyWFX>();
        wfx.MapConfig = config;
        wfx.w = w;
        wfx.h = h;
        // Cell spacing of 10 puts cell [i, j] at world position (i * 10, 0, j * 10).
        wfx.xJg = 10;
        wfx.yJg = 10;
        wfx.isRun = true;
        return wfx;
    }

    private static MyWFX Generate(bool checker, int w, int h)
    {
        TestRuntime.Start();
        var wfx = NewMap(Tiles(checker), w, h);
        // Generation is done when every cell has a record in currAllMapName, keyed i * 10000 + j.
        Assert.True(EngineLoop.RunUntil(() => wfx.currAllMapName.Count == w * h));
        return wfx;
    }

    [Fact]
    public void MyWfxFillsEveryCellWithATileAndRecordsIt()
    {
        var wfx = Generate(false, 3, 4);
        for (var i = 0; i < 3; i++)
        {
            for (var j = 0; j < 4; j++)
            {
                var cell = wfx.WfxMapInfos[i, j];
                Assert.False(string.IsNullOrEmpty(cell.currShowName));
                Assert.True(cell.tileObject != null);
                Assert.Equal(new Vector3(i * 10, 0, j * 10), cell.tileObject.transform.position);
                Assert.Same(cell, wfx.currAllMapName[i * 10000 + j]);
            }
        }
        Assert.Equal("zhixian", wfx.WfxMapInfos[0, 0].currShowName);
    }

    [Fact]
    public void MyWfxKeepsNeighbourRules()
    {
        var wfx = Generate(true, 4, 4);
        for (var i = 0; i < 4; i++)
        {
            for (var j = 0; j < 4; j++)
            {
                // Since each piece allows only the other as neighbour, the filled map must
                // alternate, with "zhixian" where i + j is even.
                Assert.Equal((i + j) % 2 == 0 ? "zhixian" : "wan", wfx.WfxMapInfos[i, j].currShowName);
            }
        }
    }

    // Right of "zhixian" only a piece outside the config may lie, so the start piece is undone and
    // its cell filled again.
    [Fact]
    public void MyWfxRefillsACellUndoneForANeighbourWithNoPiece()
    {
        TestRuntime.Start();
        var config = Tiles(false);
        config.allMapInfo[0].you = new List<GameObject> { new GameObject("outside") };
        var wfx = NewMap(config, 2, 1);
        Assert.True(EngineLoop.RunUntil(() => wfx.currAllMapName.Count == 2, 1000));
        Assert.Equal("wan", wfx.WfxMapInfos[0, 0].currShowName);
    }

    // No map fits: "zhixian" takes only an outside piece on either side and "wan" only "zhixian"
    // on its left. The generator gives up within the frame instead of looping.
    [Fact]
    public void MyWfxGivesUpOnAMapThatNoPiecesFit()
    {
        TestRuntime.Start();
        var config = Tiles(false);
        config.allMapInfo[0].zuo = config.allMapInfo[0].you = new List<GameObject> { new GameObject("outside") };
        config.allMapInfo[1].zuo = new List<GameObject> { config.allMapInfo[0].root };
        var wfx = NewMap(config, 2, 1);
        // Tick runs on a worker task with a 2 second limit, so a generator that kept trying would
        // fail the test rather than hang it.
        Assert.True(System.Threading.Tasks.Task.Run(() => EngineLoop.Tick()).Wait(2000));
        Assert.Equal(0, wfx.currAllMapName.Count);
    }

    // "wan" has no weight, so it is never drawn: a cell left with "wan" alone undoes its neighbour.
    [Fact]
    public void MyWfxUndoesAPieceThatLeavesANeighbourOnlyZeroWeightPieces()
    {
        TestRuntime.Start();
        var pieces = new List<GameObject> { new GameObject("zhixian"), new GameObject("wan"), new GameObject("san") };
        var config = ScriptableObject.CreateInstance<MapConfig>();
        foreach (var piece in pieces)
        {
            // Only "wan" gets gailu 0, while every piece allows all three on every side.
            config.allMapInfo.Add(new TileMapInfo { root = piece, gailu = piece.name == "wan" ? 0 : 1, zuo = pieces, you = pieces, shang = pieces, xia = pieces });
        }
        config.allMapInfo[0].you = new List<GameObject> { pieces[1] };
        var wfx = NewMap(config, 2, 1);
        Assert.True(EngineLoop.RunUntil(() => wfx.currAllMapName.Count == 2, 1000));
        Assert.Equal("san", wfx.WfxMapInfos[0, 0].currShowName);
    }

    [Fact]
    public void TetsFxRebuildsWindowOnlyAfterAMoveAndKeyA()
    {
        var wfx = Generate(false, 3, 3);
        var fx = new GameObject("fx").AddComponent<TetsFx>();
        fx.MyWfx = wfx;
        var grid = wfx.WfxMapInfos;
        // Holding A before the watcher has moved rebuilds nothing, so the grid array stays the
        // same instance.
        Input.Hold(KeyCode.A);
        EngineLoop.Tick();
        Assert.Same(grid, wfx.WfxMapInfos);

        // Moving without A also leaves the grid as is.
        fx.transform.position = new Vector3(30, 0, 40);
        EngineLoop.Tick();
        Assert.Same(grid, wfx.WfxMapInfos);
        Input.Hold(KeyCode.A);
        // After the move and A, the rebuilt window is offset by one cell on each axis, so the old
        // [2, 2] record now sits at [1, 1], and 65 records exist with every key for x 1 to 6 and y
        // 1 to 10 filled.
        Assert.True(EngineLoop.RunUntil(() => wfx.currAllMapName.Count == 65));
        Assert.Same(grid[2, 2], wfx.WfxMapInfos[1, 1]);
        for (var x = 1; x <= 6; x++)
        {
            for (var y = 1; y <= 10; y++)
            {
                Assert.False(string.IsNullOrEmpty(wfx.currAllMapName[x * 10000 + y].currShowName));
            }
        }

        grid = wfx.WfxMapInfos;
        // A again without moving is not enough to rebuild.
        Input.Hold(KeyCode.A);
        EngineLoop.Tick();
        Assert.Same(grid, wfx.WfxMapInfos);
    }

    [Fact]
    public void EventComponentsPassSentMessagesToHandlersUntilUnregistered()
    {
        TestRuntime.Start();
        var go = new GameObject("body");
        var collider = go.AddComponent<Collider>();
        var hit = new Collision2D();
        Collider entered = null;
        Collision2D exited = null;
        var moved = 0;
        // Each extension call attaches a handler component to the object or collider, and
        // SendMessage with the matching method name reaches the registered handler.
        go.OnTriggerEnterEvent(c => entered = c);
        var exit = collider.OnCollisionExit2DEvent(c => exited = c);
        var move = go.OnAnimatorMove(() => moved++);
        go.SendMessage("OnTriggerEnter", collider);
        go.SendMessage("OnCollisionExit2D", hit);
        go.SendMessage("OnAnimatorMove");
        Assert.Same(collider, entered);
        Assert.Same(hit, exited);
        Assert.Equal(1, moved);

        // After UnRegister the same messages no longer reach the handlers.
        exit.UnRegister();
        move.UnRegister();
        exited = null;
        go.SendMessage("OnCollisionExit2D", hit);
        go.SendMessage("OnAnimatorMove");
        Assert.Null(exited);
        Assert.Equal(1, moved);

        // The destroy and exit event components report on destroy and on disable.
        var exitEvent = go.AddComponent<ExitEventGameObject>();
        exitEvent.Collider = collider;
        Collider left = null;
        exitEvent.OnCollisionExitEvent = c => left = c;
        var entity = go.AddComponent<CombatLibrary.CombatLibrary.CombatCore.Utility.GameObjectEntity>();
        IGObjectPoolInterface destroyed = null;
        entity.OnDestroyCallBack = o => destroyed = o;
        entity.IgObjectPoolInterface = new GameObjectPool();
        // Deactivating the object makes the exit component report its Collider; destroying it
        // makes the entity report its pool interface.
        go.SetActive(false);
        Assert.Same(collider, left);
        UnityEngine.Object.Destroy(go);
        Assert.Same(entity.IgObjectPoolInterface, destroyed);
    }

    [Fact]
    public void EventComponentsShareOneComponentAndTriggerEnterKeepsOnlyTheLastHandler()
    {
        TestRuntime.Start();
        var go = new GameObject("body");
        var hits = 0;
        Action<Collision> onHit = c => hits++;
        go.OnCollisionEnterEvent(onHit);
        // The same handler registered through the GameObject and through its transform still
        // yields one call per message.
        go.transform.OnCollisionEnterEvent(onHit);
        go.SendMessage("OnCollisionEnter", new Collision());
        Assert.Equal(1, hits);

        var first = 0;
        var second = 0;
        go.OnTriggerEnterEvent(c => first++);
        go.OnTriggerEnterEvent(c => second++);
        // A second trigger enter registration replaces the first, so only the later handler runs.
        go.SendMessage("OnTriggerEnter", null);
        Assert.Equal(0, first);
        Assert.Equal(1, second);
    }
}
