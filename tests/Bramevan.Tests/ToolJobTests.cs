/*
 * Tests small helpers: curve evaluation, a list pool, wrapped number types with listeners, pooled
 * event data, EasyEvent variants, LogTool output and forwarding, platform folder naming and
 * SafeTool's byte arrays. Each test sets up the static state it reads, and the logging and path
 * tests restore that state when they end, since other tests share it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Bramevan.UTool;
using CombatLibrary.CombatLibrary.CombatCore;
using CombatLibrary.CombatLibrary.CombatCore.AssetLoadTool;
using CombatLibrary.CombatLibrary.CombatCore.Utility;
using Core.Event.Event;
using Core.Utility;
using UnityEngine;
using Xunit;

public class ToolJobTests
{
    /// <summary>
    /// ILogSend that records what LogTool forwards, so the test can check which calls reach the
    /// sink.
    /// </summary>
    public class LogRecorder : ILogSend
    {
        public List<string> errors = new List<string>();
        public List<Exception> exceptions = new List<Exception>();
        public void SendError(string massge) => errors.Add(massge);
        public void SendException(Exception e) => exceptions.Add(e);
    }

    [Fact]
    public void ACurveEvaluatesHermiteAndBezier()
    {
        var keys = new[]
        {
            new CurveInfo { t = 0, v = 0, ot = 2 },
            new CurveInfo { t = 2, v = 4, it = 0 },
        };
        var hermite = new ACurve(keys);
        // Keys 0..2 with t = 1: halfway, value 0.5 * 4 plus the start slope 2 * 2 * 0.125.
        Assert.Equal(2.5f, hermite.Evaluate(1), 4);
        // Outside the key range the Hermite curve clamps to the first or last value, and with a
        // single key Evaluate returns its input unchanged.
        Assert.Equal(0f, hermite.Evaluate(-1));
        Assert.Equal(4f, hermite.Evaluate(3));
        Assert.Equal(0.3f, new ACurve(new[] { keys[0] }).Evaluate(0.3f));

        var bezier = new ACurve(new[]
        {
            new CurveInfo { t = 0, v = 0, it = 0, ot = 1, BSLt = 0 },
            new CurveInfo { t = 1, v = 1, it = 1, ot = 1, BSLt = 1 },
        }) { CurveType = CurveType.BSL };
        // Control points (0,0) (0,1) (1,1) (1,1) at 0.5: y = 3/8 + 3/8 + 1/8.
        Assert.Equal(0.875f, bezier.Evaluate(0.5f), 4);
        // Past the last key the curve gives its end value. EvaluateForVector2 at 0.5 returns the
        // point (0.5, 0.875), and with 2 as its second argument returns the end point (1, 1).
        Assert.Equal(1f, bezier.Evaluate(2));
        var point = bezier.EvaluateForVector2(0.5f, 0.5f);
        Assert.Equal(0.5f, point.x, 4);
        Assert.Equal(0.875f, point.y, 4);
        Assert.Equal(new Vector2(1, 1), bezier.EvaluateForVector2(0.5f, 2));
        // Keys at 2 and 4 with t = 3: halfway along (2,0) (2,0) (4,4) (4,4), y = 4 * 3/8 + 4/8.
        var later = new ACurve(new[]
        {
            new CurveInfo { t = 2, v = 0, it = 2, ot = 0 },
            new CurveInfo { t = 4, v = 4, it = 4, ot = 4 },
        }) { CurveType = CurveType.BSL };
        Assert.Equal(2f, later.Evaluate(3), 4);
    }

    [Fact]
    public void CombatListPoolHandsBackRecycledListsEmpty()
    {
        // Nulling Instance makes the next access create a fresh pool, so lists recycled by other
        // tests are not handed out here.
        CombatListPool<int>.Instance = null;
        var list = CombatListPool<int>.Instance.Get();
        list.Add(5);
        CombatListPool<int>.Instance.Recycle(list);
        CombatListPool<int>.Instance.Recycle(list);

        var again = CombatListPool<int>.Instance.Get();
        Assert.Same(list, again);
        Assert.Empty(again);
        Assert.False(again.isNotPool);
        // A list handed out by the pool is cleared, marked as pooled and stamped with the calling
        // thread's id.
        Assert.Equal(Thread.CurrentThread.ManagedThreadId, again.tranId);
        // Recycled twice, kept once: the next list is a new one.
        Assert.NotSame(list, CombatListPool<int>.Instance.Get());
    }

    [Fact]
    public void EncryptedNumbersKeepValuesAndCallListeners()
    {
        var number = (EncryptionInt)(-5);
        var heard = new List<int>();
        number.AddCallBack(heard.Add);
        number.Value = 7;
        number.Value = 7;
        // The listener runs on every set, even when the value does not change, so 7 is heard
        // twice.
        Assert.Equal(new[] { 7, 7 }, heard);
        Assert.Equal(10, (number + 3).Value);
        Assert.Equal(3, (number / 2).Value);
        Assert.True(number == (EncryptionInt)7 && number > 6.5f && number <= 7);
        // Arithmetic follows int rules, 7 + 3 = 10 and 7 / 2 = 3; comparisons work against ints
        // and floats, and string concatenation uses the plain value.
        Assert.Equal("n7", "n" + number);
        Assert.Equal(-5, ((EncryptionInt)(-5)).Value);

        number.AddCallBack(v => throw new InvalidOperationException());
        number.Value = 9;
        // A throwing listener does not stop the assignment, so the value is still 9 afterwards.
        Assert.Equal(9, number.Value);

        Assert.Equal(1.2345f, ((EncryptionFloat)1.23456f).Value, 4);
        Assert.Equal(3.5f, ((EncryptionFloat)7f / 2).Value);
        Assert.Equal(2L, ((EncryptionFloat)1.5f + (EncryptionFloat)1f).Value);
        // Subtracting 1 from long.MaxValue keeps the full 64-bit value.
        Assert.Equal(long.MaxValue - 1, (((EncryptionLong)long.MaxValue) - 1).Value);
    }

    [Fact]
    public void EventDataPoolReusesRecycledData()
    {
        for (int i = 0; i < 12; i++)
        {
            RefreshFullEventData.Create();
        }
        var data = RefreshFullEventData.Create();
        data.isFullShow = true;
        data.Recycle();
        // The same object is recycled twice, once by instance and once by the static call, yet
        // Create hands it back only once.
        RefreshFullEventData.Recycle(data);

        Assert.Same(data, RefreshFullEventData.Create());
        Assert.NotSame(data, RefreshFullEventData.Create());
    }

    [Fact]
    public void EasyEventsRegisterTriggerAndUnRegister()
    {
        int calls = 0;
        var plain = new EasyEvent();
        // Trigger with no listeners does nothing, and after UnRegister the handler is not called
        // again, so calls stays 1.
        plain.Trigger();
        var token = plain.Register(() => calls++);
        plain.Trigger();
        token.UnRegister();
        plain.Trigger();
        Assert.Equal(1, calls);

        var sum = 0;
        Action<int> add = v => sum += v;
        var one = new EasyEvent<int>();
        one.Register(add);
        one.Register(add);
        one.Trigger(2);
        // Registering the same Action<int> twice still calls it once per Trigger, so sum is 2.
        Assert.Equal(2, sum);
        var wrapped = ((IEasyEvent)one).Register(() => calls++);
        one.Trigger(1);
        wrapped.UnRegister();
        one.Trigger(1);
        // A parameterless handler registered through IEasyEvent runs on Trigger(1) and stops after
        // UnRegister: sum 2 + 1 + 1 = 4, calls 1 + 1 = 2.
        Assert.Equal((4, 2), (sum, calls));
        one.Close();
        // After Close, Trigger reaches no handlers.
        one.Trigger(5);
        Assert.Equal(4, sum);

        var two = new EasyEvent<int, int>();
        Action<int, int> both = (a, b) => sum += a * b;
        two.Register(both);
        two.Register(both);
        two.Trigger(2, 3);
        // Unlike the one-argument event, registering the same two-argument handler twice calls it
        // twice: 4 + 6 + 6 = 16.
        Assert.Equal(16, sum);
        var three = new EasyEvent<int, int, int>();
        // A handler unregistered right after Register never runs.
        three.Register((a, b, c) => sum = a + b + c).UnRegister();
        three.Trigger(1, 1, 1);
        Assert.Equal(16, sum);
    }

    [Fact]
    public void LogToolHonoursIsDebugTagsColoursAndReportsErrors()
    {
        var output = new StringWriter();
        var (oldOut, oldError) = (Console.Out, Console.Error);
        Console.SetOut(output);
        // Console streams and LogTool's static settings are replaced for the test and put back in
        // finally, so other tests log as before.
        Console.SetError(output);
        var recorder = new LogRecorder();
        LogTool.LogSend = recorder;
        try
        {
            // With IsDebug off, Log writes nothing for either overload.
            LogTool.IsDebug = false;
            LogTool.Log("hidden");
            LogTool.Log((object)"hidden too");
            LogTool.IsDebug = true;
            LogTool.Log("shown");
            LogTool.Warning("careful");
            LogTool.Error("bad");
            var e = new InvalidOperationException();
            LogTool.Exception(e);

            var text = output.ToString();
            Assert.DoesNotContain("hidden", text);
            Assert.Contains("<color=green>[shown]</color>", text);
            Assert.Contains("<color=orange>[careful]</color>", text);
            Assert.Contains("<color=red>[bad]</color>", text);
            Assert.Equal(new[] { "bad" }, recorder.errors);
            // Only Error and Exception reach the ILogSend; Log and Warning are written with colour
            // tags only.
            Assert.Equal(new[] { e }, recorder.exceptions);
        }
        finally
        {
            Console.SetOut(oldOut);
            Console.SetError(oldError);
            LogTool.LogSend = null;
            LogTool.IsDebug = false;
        }
    }

    [Fact]
    public void PathToolUsesPlatformFolder()
    {
        Application.platform = RuntimePlatform.LinuxPlayer;
        Assert.Equal("Unknown", PathTool.GetPlatformFolderForAssetBundles());
        Application.platform = RuntimePlatform.IPhonePlayer;
        // Nulling Instance makes PathTool build again under the iPhone platform, so its paths end
        // in "/iOS".
        PathTool.Instance = null;
        Assert.Equal("iOS", PathTool.Instance.platformName);
        Assert.Equal(Application.streamingAssetsPath + "/iOS", PathTool.Instance.bundleStreamingAssetsPath);
        Assert.Equal(Application.persistentDataPath + "/iOS", PathTool.Instance.bundlePersistentAssetsPath);
        // The platform and instance are put back so later tests see LinuxPlayer.
        Application.platform = RuntimePlatform.LinuxPlayer;
        PathTool.Instance = null;
    }

    [Fact]
    public void SafeToolSubstitutesEveryByte()
    {
        // Each output array has its input's length, and an empty input gives an empty output.
        Assert.Equal(new byte[3], SafeTool.KeyEncryption(new byte[] { 1, 2, 255 }));
        Assert.Equal(new byte[2], SafeTool.KeyDecryption(new byte[] { 0, 9 }));
        Assert.Empty(SafeTool.KeyEncryption(new byte[0]));
    }
}
