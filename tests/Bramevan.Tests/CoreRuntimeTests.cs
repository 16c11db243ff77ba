/*
 * Tests for the runtime core: attribute-driven entity lifecycle calls, timers, keyed coroutine
 * locks, the CTask awaitable, a state machine with vetoes, the per-frame loop, and the ordered Map
 * and MultiMap. Probe entities and states append to a log, so each test can check the exact order
 * of calls. Tests that use the singletons begin with EventSystem.Instance.Dispose() or
 * TestRuntime.Start(). The timer and lock tests advance time through EngineLoop.RunUntil and never
 * sleep.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Bramevan.Core;
using Bramevan.UTool;
using Core.State;
using UnityEngine;
using Utility;
using Xunit;

/// <summary>
/// An entity whose four lifecycle methods are bound by CustomMethod marks, not by overriding. Each
/// call leaves one log entry.
/// </summary>
public class ProbeEntity : Entity
{
    public List<string> Log = new List<string>();

    /// <summary>
    /// Takes three arguments, matching the three generic arguments that NewProbe gives to
    /// AddChildWithId.
    /// </summary>
    [CustomMethod(CustomMethodType.Awake)]
    public void Awake(int a, string b, long c)
    {
        Log.Add("awake " + a + b + c);
    }

    [CustomMethod(CustomMethodType.Update)]
    public void Update()
    {
        Log.Add("update");
    }

    [CustomMethod(CustomMethodType.LateUpdate)]
    public void LateUpdate()
    {
        Log.Add("late");
    }

    [CustomMethod(CustomMethodType.Destroy)]
    public void Destroy()
    {
        Log.Add("destroy");
    }
}

public class TwinProbeEntity : Entity
{
    public List<string> Log = new List<string>();

    /// <summary>
    /// One method marked twice, so the event system calls it from both Update and LateUpdate.
    /// </summary>
    [CustomMethod(CustomMethodType.Update)]
    [CustomMethod(CustomMethodType.LateUpdate)]
    public void Tick()
    {
        Log.Add("tick");
    }
}

/// <summary>
/// An empty class whose ObjectSystem mark is found only after its assembly is added to the event
/// system.
/// </summary>
[ObjectSystem]
public class ProbeSystem
{
}

/// <summary>
/// A state whose IsSwitch answer decides whether it may be left. The state test shows that the
/// current state is asked, not the target.
/// </summary>
public class ProbeState : IState
{
    public string Name;
    public bool Allow = true;
    public List<string> Log;

    public void Enter(IStateEnterData iStateEnterData)
    {
        Log.Add(Name + " enter");
    }

    public void Update(float t)
    {
    }

    public void Exit()
    {
        Log.Add(Name + " exit");
    }

    public bool IsSwitch(IState nextState)
    {
        return Allow;
    }

    public void Dispose()
    {
        Log.Add(Name + " dispose");
    }
}

public class CoreRuntimeTests
{
    private static ProbeEntity NewProbe()
    {
        // Id 1 and arguments 1, "b", 3 produce the awake entry "awake 1b3".
        return new Entity().AddChildWithId<ProbeEntity, int, string, long>(1, 1, "b", 3L, false);
    }

    /// <summary>
    /// Holds key "k" across a 20 timer wait between two log entries. With dispose false the lock is
    /// never released, so the next waiter gets the key only when this holder's timeout runs out.
    /// </summary>
    private static async CTask Hold(string name, int timeout, bool dispose, List<string> log)
    {
        CoroutineLock held = await CoroutineLockComponent.Instance.Wait("k", timeout);
        log.Add(name + "+");
        await TimerComponent.Instance.WaitAsync(20);
        log.Add(name + "-");
        if (dispose)
        {
            held.Dispose();
        }
    }

    private static async CTask<int> PlusOne(CTask<int> source)
    {
        // Adds one to the source's result once the source completes.
        return await source.GetAwaiter() + 1;
    }

    /// <summary>
    /// Throws only after the source completes, so the exception is raised in a resumed
    /// continuation.
    /// </summary>
    private static async CTask Fail(CTask source)
    {
        await source;
        throw new InvalidOperationException("boom");
    }

    /// <summary>
    /// Returns the message of the exception thrown inside Fail, which shows it travels back through
    /// two awaits.
    /// </summary>
    private static async CTask<string> Catch(CTask source)
    {
        try
        {
            await Fail(source);
            return "none";
        }
        catch (InvalidOperationException e)
        {
            return e.Message;
        }
    }

    [Fact]
    public void EntityEventSystem_RunsAwakeUpdateLateUpdateDestroy_AndFindsMarkedTypes()
    {
        // Disposing the singleton first gives the test a fresh instance with no entities left over
        // from other tests.
        EventSystem.Instance.Dispose();
        EventSystem events = EventSystem.Instance;
        ProbeEntity probe = NewProbe();
        events.Update();
        events.LateUpdate();
        probe.Dispose();
        // The second Dispose adds no second "destroy".
        probe.Dispose();
        // These calls come after disposal and must not log anything more.
        events.Update();
        events.LateUpdate();

        Assert.Equal(new[] { "awake 1b3", "update", "late", "destroy" }, probe.Log);
        Assert.False(events.IsRegister(probe));
        // Marked types are found only in assemblies that have been passed to Add.
        Assert.DoesNotContain(typeof(ProbeSystem), events.GetTypes(typeof(ObjectSystemAttribute)));
        events.Add(typeof(ProbeSystem).Assembly);
        Assert.Contains(typeof(ProbeSystem), events.GetTypes(typeof(ObjectSystemAttribute)));
    }

    [Fact]
    public void EntityEventSystem_RunsAMethodMarkedTwiceForEachMark()
    {
        EventSystem.Instance.Dispose();
        TwinProbeEntity probe = new Entity().AddChildWithId<TwinProbeEntity, int, int, int>(2, 0, 0, 0);
        // One Update and one LateUpdate give two ticks, one for each mark.
        EventSystem.Instance.Update();
        EventSystem.Instance.LateUpdate();
        Assert.Equal(new[] { "tick", "tick" }, probe.Log);
    }

    [Fact]
    public void EntityEventSystem_RegisteredAgainAfterUnregistering_UpdatesOncePerFrame()
    {
        EventSystem.Instance.Dispose();
        EventSystem events = EventSystem.Instance;
        ProbeEntity probe = NewProbe();
        // Registers the already registered probe again, first with false and then with the
        // default. It still gets one update and one late update per frame.
        events.RegisterSystem(probe, false);
        events.RegisterSystem(probe);
        events.Update();
        events.LateUpdate();
        Assert.Equal(new[] { "awake 1b3", "update", "late" }, probe.Log);
    }

    [Fact]
    public void Timers_FireOnce_Repeat_Wait_AndRemove()
    {
        TestRuntime.Start();
        TimerComponent timers = TimerComponent.Instance;
        int once = 0, repeat = 0, removed = 0;
        // The third argument is how many times the timer fires: 1 or 3.
        timers.AddTimer(10, () => once++, 1, null);
        timers.AddTimer(10, () => repeat++, 3, null);
        // Timers can be removed by entity or by ID. Neither removed callback may ever run.
        timers.Remove(timers.AddTimer(10, () => removed++, 1, null));
        timers.Remove(timers.AddTimer(10, () => removed++, 2, null).ID);
        CTask wait = timers.WaitAsync(30);

        Assert.True(EngineLoop.RunUntil(() => repeat == 3 && wait.IsCompleted, 2000));
        // Runs for another 60 with a condition that never holds, so any extra firing would show in
        // the counts.
        EngineLoop.RunUntil(() => false, 60);
        Assert.Equal((1, 3, 0), (once, repeat, removed));
    }

    [Fact]
    public void Timers_RemovedByAnEarlierCallbackOfTheFrame_DoNotFire_AndNullOrFiredRemovesAreHarmless()
    {
        TestRuntime.Start();
        TimerComponent timers = TimerComponent.Instance;
        int fired = 0;
        TimerEntity second = null;
        // Both timers are due in the same frame. The first removes the second before it runs, so
        // fired stays 0 in this frame.
        TimerEntity first = timers.AddTimer(0, () => timers.Remove(second), 1, null);
        second = timers.AddTimer(0, () => fired++, 1, null);
        EngineLoop.Tick();
        // Removing a timer that has already fired, or null, must neither throw nor disturb the
        // timer added next.
        timers.Remove(first);
        timers.Remove(null);
        timers.AddTimer(0, () => fired += 10, 1, null);
        EngineLoop.Tick();

        // Only the last timer's 10 is counted; the removed second timer never added its 1.
        Assert.Equal(10, fired);
    }

    [Fact]
    public void CoroutineLocks_SerialiseWaiters_AndTimeoutPassesTheLockOn()
    {
        TestRuntime.Start();
        List<string> log = new List<string>();
        // Not awaited, so both holders start now and queue on the same key.
        Hold("a", 10000, true, log);
        Hold("b", 10000, true, log);
        Assert.True(EngineLoop.RunUntil(() => log.Count == 4, 2000));
        // b enters only after a has left and disposed its lock.
        Assert.Equal(new[] { "a+", "a-", "b+", "b-" }, log);

        log.Clear();
        long start = TimeHelper.ClientNow();
        // stuck never disposes its lock, so only its timeout of 50 releases the key. The test
        // checks that next enters at least 50 later on ClientNow.
        Hold("stuck", 50, false, log);
        Hold("next", 10000, true, log);
        Assert.True(EngineLoop.RunUntil(() => log.Contains("next+"), 2000));
        Assert.True(TimeHelper.ClientNow() - start >= 50);
    }

    [Fact]
    public void CoroutineLock_DisposedBeforeItsTimeout_DoesNotHandTheKeyOnAgainLater()
    {
        TestRuntime.Start();
        List<string> log = new List<string>();
        // The first waiter on a free key completes at once, so GetResult can be read without
        // ticking.
        CTask<CoroutineLock> first = CoroutineLockComponent.Instance.Wait("k", 30);
        CTask<CoroutineLock> second = CoroutineLockComponent.Instance.Wait("k", 10000);
        CTask<CoroutineLock> third = CoroutineLockComponent.Instance.Wait("k", 10000);
        first.GetResult().Dispose();
        Assert.True(EngineLoop.RunUntil(() => second.IsCompleted, 2000));
        // Runs past first's timeout of 30. The expired timeout of an already disposed lock must
        // not release the key held by second, so third keeps waiting.
        EngineLoop.RunUntil(() => false, 100);

        Assert.False(third.IsCompleted);
    }

    [Fact]
    public void AsyncTasks_PassResultsAndExceptionsToTheAwaiter()
    {
        CTask<int> source = CTask<int>.Create();
        CTask trigger = CTask.Create(true);
        CTask<int> plus = PlusOne(source);
        CTask<string> caught = Catch(trigger);
        // Neither result is ready until its source is completed.
        Assert.False(plus.IsCompleted || caught.IsCompleted);
        source.SetResult(41, null);
        trigger.SetResult();

        Assert.Equal(42, plus.GetResult());
        Assert.Equal("boom", caught.GetResult());
        // Setting a result twice throws, and the first value, 41, is kept.
        Assert.Throws<InvalidOperationException>(() => source.SetResult(99, null));
        Assert.Equal(41, source.GetResult());
    }

    [Fact]
    public void CTask_CompletedOnAnotherThreadWhileBeingAwaited_ResumesTheAwaiterOnce()
    {
        // Runs 300 times so that SetResult on the other thread is likely to race PlusOne's await.
        // Each run must still resume the awaiter with i + 1.
        for (int i = 0; i < 300; i++)
        {
            CTask<int> source = CTask<int>.Create();
            Thread thread = new Thread(() => source.SetResult(i, null));
            thread.Start();
            CTask<int> plus = PlusOne(source);
            thread.Join();
            Assert.Equal(i + 1, plus.GetResult());
        }
    }

    [Fact]
    public void StateControl_ChangesStates_HonoursTheVeto_AndForcesChanges()
    {
        List<string> log = new List<string>();
        StateControl control = new StateControl();
        ProbeState idle = new ProbeState { Name = "idle", Log = log };
        control.AddState("idle", idle);
        control.AddState("run", new ProbeState { Name = "run", Log = log, Allow = false });
        // The log gets idle enter. idle allows leaving, so it then gets idle exit and run enter.
        // run's Allow false vetoes the move back, so nothing is added.
        control.ChangeState("idle");
        control.ChangeState("run");
        control.ChangeState("idle");
        Assert.Equal("run", control.CurrStateName);
        // The third argument forces the change past the veto, giving run exit and then idle enter.
        control.ChangeState("idle", null, true);
        // Dispose disposes the states in the order they were added and leaves idle as the current
        // state.
        control.Dispose();

        Assert.Same(idle, control.CurrIState);
        Assert.Equal(new[] { "idle enter", "idle exit", "run enter", "run exit", "idle enter", "idle dispose", "run dispose" }, log);
    }

    [Fact]
    public void GameStart_FrameLoop_RunsTimersEntityUpdatesAndStaticUpdaters()
    {
        // After TestRuntime.Start, ticks reach timers, entity Update and LateUpdate, and render
        // callbacks in the same loop.
        TestRuntime.Start();
        ProbeEntity probe = NewProbe();
        bool fired = false;
        int renders = 0;
        TimerComponent.Instance.AddTimer(10, () => fired = true, 1, null);
        StaticUpdater.Instance.AddRenderUpdateCallBack(() => renders++);

        Assert.True(EngineLoop.RunUntil(() => fired, 2000));
        Assert.Contains("update", probe.Log);
        Assert.Contains("late", probe.Log);
        Assert.True(renders > 0);
    }

    [Fact]
    public void Map_KeepsInsertionOrderThroughGrowthOverwriteAndRemoval_MultiMapKeysAscend()
    {
        Map<int, string> map = new Map<int, string>();
        for (int i = 0; i < 20; i++)
        {
            // i * 7 % 20 visits each key from 0 to 19 once, since 7 and 20 share no factor: 0, 7,
            // 14, 1, 8 and so on.
            map.Add(i * 7 % 20, "v" + i);
        }

        // Overwriting 7 keeps its place, while the indexer on the new key 100 appends it at the
        // end.
        map[7] = "seven";
        map[100] = "last";
        // Removing the first key, 0, moves 7 to the front, and removing 0 again returns false.
        Assert.True(map.Remove(0));
        Assert.False(map.Remove(0));
        Assert.Throws<ArgumentException>(() => map.Add(7, "again"));
        List<int> keys = new List<int>();
        map.Begin();
        while (map.Next())
        {
            keys.Add(map.Key);
        }

        Assert.Equal(new[] { 7, 14, 1, 8, 15, 2, 9, 16, 3, 10, 17, 4, 11, 18, 5, 12, 19, 6, 13, 100 }, keys);
        Assert.Equal("seven", map.GetValueByIndex(0));
        // Key 13 was added at i = 19, so its value is v19.
        Assert.True(map.TryGetValue(13, out string value) && value == "v19" && !map.ContainsKey(0));

        MultiMap<long, string> multi = new MultiMap<long, string>();
        // Keys added out of order are walked in ascending order, 10 then 30, and the values under
        // one key keep their insertion order.
        multi.Add(30, "c");
        multi.Add(10, "a");
        multi.Add(30, "d");
        List<string> walked = new List<string>();
        foreach (KeyValuePair<long, List<string>> kv in multi)
        {
            walked.AddRange(kv.Value);
        }

        Assert.Equal(new[] { "a", "c", "d" }, walked);
    }
}
