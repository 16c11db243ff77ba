/*
 * Xunit facts that each exercise one tool, either by direct calls or by ticking the engine loop,
 * and assert one rule. Several touch shared static state (LogTool.LogSend, EngineLoop and the
 * running tween list), so those tests reset or clear it first, and the log test restores it in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bramevan.UTool;
using CombatLibrary.CombatLibrary.CombatCore;
using CombatLibrary.CombatLibrary.CombatCore.Utility;
using UnityEngine;
using Utility;
using Utility.CTween;
using Utility.UITool;
using Xunit;

// Rules of the logging, pool, map-pick and tween tools.
public class ToolRuleTests
{
    [Fact]
    public void LogToolErrorSendsExceptionOnce()
    {
        var recorder = new ToolJobTests.LogRecorder();
        LogTool.LogSend = recorder;
        try
        {
            LogTool.Error(new Exception("once"));
            // Assert.Single fails if the exception reached the recorder zero times or more than
            // once.
            Assert.Single(recorder.exceptions);
        }
        finally
        {
            // Resetting LogSend even when the assert throws keeps this recorder from catching logs
            // from later tests.
            LogTool.LogSend = null;
        }
    }

    [Fact]
    public void DestroyPoolDestroysOneAFrame()
    {
        TestRuntime.Start();
        var items = new[] { new GameObject("a"), new GameObject("b"), new GameObject("c") };
        foreach (var item in items)
        {
            GameObjectDestroyPool.Instance.DestroyObject(item);
        }
        // Unity's equality makes a destroyed object compare equal to null, so after one tick
        // exactly one of the three should be gone.
        EngineLoop.Tick();
        Assert.Equal(1, items.Count(item => item == null));
    }

    [Fact]
    public void MapPickGivesZeroWeightPieceNoSlot()
    {
        EngineLoop.Reset();
        var straight = new GameObject("zhixian");
        var other = new GameObject("other");
        var tiles = new List<GameObject> { straight, other };
        var config = ScriptableObject.CreateInstance<MapConfig>();
        // Both entries share the tile objects, and with w 2 and h 1 the cell at [1, 0] is expected
        // to show "other".
        config.allMapInfo.Add(new TileMapInfo { root = straight, gailu = 0, you = tiles });
        config.allMapInfo.Add(new TileMapInfo { root = other, gailu = 1 });
        var map = new GameObject("Map").AddComponent<MyWFX>();
        map.MapConfig = config;
        map.w = 2;
        map.h = 1;
        EngineLoop.Tick();
        Assert.Equal("other", map.WfxMapInfos[1, 0].currShowName);
    }

    [Fact]
    public void CombatPoolKeepsNoMoreThanCount()
    {
        var pool = new CombatPool<object> { count = 2 };
        var items = new[] { new object(), new object(), new object() };
        foreach (var item in items)
        {
            pool.Recycle(item);
        }
        // With count 2 the third recycled object is not kept, so the first two come back in
        // recycle order and the third Get yields an object outside the array.
        Assert.Same(items[0], pool.Get());
        Assert.Same(items[1], pool.Get());
        Assert.DoesNotContain(pool.Get(), items);
    }

    [Fact]
    public void FinishingTweenDoesNotSkipTheNext()
    {
        TestRuntime.Start();
        Singleton<AnimationCurveManager>.Instance.AnimationCurveLibrary = ScriptableObject.CreateInstance<AnimationCurveLibrary>();
        // Clearing the shared list first keeps tweens left over from earlier tests from running in
        // this tick.
        CustomTweenManager.RuningFloatTweens.Clear();
        float a = 0, b = 0;
        var target = new GameObject("target");
        CustomTweenManager.To(() => a, v => a = v, 1, 0.1f, target);
        CustomTweenManager.To(() => b, v => b = v, 1, 1f, target);
        // One 0.1 tick completes the 0.1 s tween on a, while b must still have advanced in the
        // same tick.
        EngineLoop.Tick(0.1f);
        Assert.Equal(1f, a);
        Assert.NotEqual(0f, b);
    }
}
