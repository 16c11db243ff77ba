/*
 * Tests for UI tween playback, queued destruction, delayed showing, a position mover, and camera
 * and safe-area adapters. All of them are driven by the simulated EngineLoop, whose Tick advances
 * one frame by the given number of seconds or by a default step. The tween tests share TweenScene,
 * which builds one panel with a four-track group and checks every track at a single progress
 * value. The adapter tests set the static Screen size before building their objects, then tick
 * once so the adapter applies itself. The last test restores the screen afterwards.
 */
using System.Linq;
using CombatLibrary.CombatLibrary.CombatCore.Utility;
using Core.UI.UTool.UITween;
using UnityEngine;
using UnityEngine.UI;
using Utility.UIAdapter;
using Xunit;

public class ComponentJobTests
{
    /// <summary>
    /// Builds a panel whose one group moves, fades, tints and fires an effect together, so a single
    /// progress fraction predicts the state of all four targets.
    /// </summary>
    private class TweenScene
    {
        public UITweenController controller;
        public RectTransform rect;
        public CanvasGroup group;
        public Graphic graphic;
        public ParticleSystem fx;
        public TweenAssetGrpupInfo info;

        // One group, "open", over one second: x 0 to 10, alpha 0 to 1, colour black to white, and
        // an effect from 0.5 s. The object is enabled last, so OnEnable's StartPlay sees the group.
        public TweenScene(bool isActive, bool isLoop)
        {
            EngineLoop.Reset();
            var go = new GameObject("panel", typeof(RectTransform));
            go.SetActive(false);
            controller = go.AddComponent<UITweenController>();
            rect = (RectTransform)go.transform;
            group = go.AddComponent<CanvasGroup>();
            graphic = go.AddComponent<Graphic>();
            var fxObject = new GameObject("fx");
            fxObject.transform.SetParent(go.transform);
            fx = fxObject.AddComponent<ParticleSystem>();
            var asset = ScriptableObject.CreateInstance<TweenAssetInfo>();
            // Only End is given here, and the checks of x = 10 × progress, including x 0 right
            // after Play, show the track running from x 0.
            asset.allTweenInfo.Add(new TweenEntity { TweenType = TweenType.RectTransform, duration = 1, TweenBasic = new TweenTransform { TweenRectTransformInfos = { new TweenRectTransformInfo { End = new Vector3(10, 0, 0) } } } });
            // No start alpha is given, and Expect(0) after Play shows the track starting from 0.
            // Before Play the CanvasGroup still reads its default of 1.
            asset.allTweenInfo.Add(new TweenEntity { TweenType = TweenType.CanvasGroup, duration = 1, TweenCanvasGroup = new TweenCanvasGroup { EndAlpha = 1 } });
            asset.allTweenInfo.Add(new TweenEntity { TweenType = TweenType.Graphic, duration = 1, TweenGraphic = new TweenGraphic { startColor = new Color(0, 0, 0, 1), endColor = new Color(1, 1, 1, 1), startX = AnimationCurve.Linear(0, 0, 1, 1) } });
            // This entry has a 0.5 s delay and no duration, so the effect is playing at any
            // checked time past 0.5 s: Expect passes false at 0.25 and true at 0.75.
            asset.allTweenInfo.Add(new TweenEntity { TweenType = TweenType.PlayFx, delay = 0.5f, TweenPlayFx = new TweenPlayFx() });
            // Targets are listed in the same order as the four entries above.
            info = new TweenAssetGrpupInfo { animName = "open", isActive = isActive, isLoop = isLoop, TweenAssetInfo = asset, allTargets = { rect, group, graphic, fxObject } };
            controller.GrpupInfos.Add(info);
            go.SetActive(true);
        }

        /// <summary>
        /// Checks all four tracks at one progress fraction p: x is 10p, alpha is p, and the red
        /// channel is p because the colour runs linearly from 0 to 1. The effect flag is checked
        /// too, and numbers compare to three decimals.
        /// </summary>
        public void Expect(float progress, bool fxPlayed)
        {
            Assert.Equal(10 * progress, rect.anchoredPosition.x, 3);
            Assert.Equal(progress, group.alpha, 3);
            Assert.Equal(progress, graphic.color.r, 3);
            Assert.Equal(fxPlayed, fx.isPlaying);
        }
    }

    [Fact]
    public void TweenControllerPlaysGroupByNameOverFrames()
    {
        var scene = new TweenScene(false, false);
        EngineLoop.Tick(0.1f);
        // The group is not active, so enabling the object did not start it: nothing updates and
        // alpha keeps the component default.
        Assert.False(scene.controller.isUpdate);
        Assert.Equal(1, scene.group.alpha);

        // Play applies the start values at once, before any tick.
        scene.controller.Play("open", false);
        scene.Expect(0, false);
        EngineLoop.Tick(0.25f);
        scene.Expect(0.25f, false);
        // 0.25 + 0.5 = 0.75 s, which is past the 0.5 s delay, so the effect has started.
        EngineLoop.Tick(0.5f);
        scene.Expect(0.75f, true);
        EngineLoop.Tick(0.5f);
        // After 1.25 s in total the non-looping group holds its end values, stops updating and has
        // played the effect only once.
        scene.Expect(1, true);
        Assert.False(scene.controller.isUpdate);
        Assert.Equal(1, scene.fx.playCount);
    }

    [Fact]
    public void TweenControllerStartsActiveGroupsOnEnableAndLoops()
    {
        var scene = new TweenScene(true, true);
        // An active group starts from OnEnable during construction, without any Play call.
        Assert.True(scene.controller.isUpdate);
        EngineLoop.Tick(0.5f);
        EngineLoop.Tick(0.75f);
        // 0.5 + 0.75 = 1.25 s wraps to 0.25 in the second cycle, and the effect is still playing
        // from the first.
        scene.Expect(0.25f, true);
        Assert.True(scene.controller.isUpdate);
        // The effect fires again in the second cycle.
        EngineLoop.Tick(0.5f);
        Assert.Equal(2, scene.fx.playCount);

        // A child controller's active groups follow the parent's clock; its inactive group stays.
        var child = new TweenScene(true, false);
        var idle = new GameObject("idle").AddComponent<CanvasGroup>();
        var idleAsset = ScriptableObject.CreateInstance<TweenAssetInfo>();
        idleAsset.allTweenInfo.Add(new TweenEntity { TweenType = TweenType.CanvasGroup, duration = 1, TweenCanvasGroup = new TweenCanvasGroup() });
        // This second group has no name and is left inactive, so its target must keep alpha 1
        // while the parent plays.
        child.controller.GrpupInfos.Add(new TweenAssetGrpupInfo { TweenAssetInfo = idleAsset, allTargets = { idle } });
        var parent = new GameObject("parent").AddComponent<UITweenController>();
        child.controller.transform.SetParent(parent.transform);
        // The parent has no groups of its own; StartPlay(true) also starts the child's active
        // groups.
        parent.StartPlay(true);
        // Stopping the child's own update leaves the parent as its only clock, so any later
        // progress must come from the parent.
        child.controller.Stop();
        // The parent has no groups, so its maxDuration of 1 is taken from the child's one-second
        // group.
        Assert.Equal(1, parent.maxDuration);
        EngineLoop.Tick(0.5f);
        child.Expect(0.5f, true);
        Assert.Equal(1, idle.alpha);

        // Stopping the parent stops the children it started.
        parent.StartPlay(true);
        // StartPlay has just reset the child to time 0. After Stop, a 0.25 s tick leaves it there,
        // though the effect is still playing from before.
        parent.Stop();
        EngineLoop.Tick(0.25f);
        child.Expect(0, true);
    }

    [Fact]
    public void TweenControllerJumpsToTimeAndFallsBackBeforeDelay()
    {
        var scene = new TweenScene(true, false);
        // Stops the group that OnEnable started, so that only JumpToTime moves it.
        scene.controller.Stop();
        scene.controller.JumpToTime(0.75f);
        scene.Expect(0.75f, true);
        // Jumping back before the 0.5 s delay keeps the effect playing without replaying it, so
        // the count stays 1.
        scene.controller.JumpToTime(0.25f);
        scene.Expect(0.25f, true);
        Assert.Equal(1, scene.fx.playCount);
        // Each jump starts the group over, so the effect plays again once past its delay.
        scene.controller.JumpToTime(0.6f);
        Assert.Equal(2, scene.fx.playCount);
    }

    [Fact]
    public void DestroyQueueDestroysItsObjectsOverFrames()
    {
        TestRuntime.Start();
        var items = new[] { new GameObject("a"), new GameObject("b"), new GameObject("c") };
        // Each object is queued twice, and the duplicates pass without error or a second destroy.
        foreach (var item in items.Concat(items))
        {
            GameObjectDestroyPool.Instance.DestroyObject(item);
        }
        // Queuing deactivates each object at once, while the destruction itself waits for later
        // frames.
        Assert.All(items, item => Assert.False(item.activeSelf));
        // Takes b back out of the queue, so it survives the three ticks.
        GameObjectDestroyPool.Instance.RomoveDestroyObject(items[1]);
        EngineLoop.Tick();
        EngineLoop.Tick();
        EngineLoop.Tick();
        // The == null check reports destroyed objects as null: a and c are gone and b remains.
        Assert.Equal(new[] { true, false, true }, items.Select(item => item == null));

        var last = new GameObject("last");
        GameObjectDestroyPool.Instance.DestroyObject(last);
        // Dispose destroys any object still queued right away, without further ticks.
        GameObjectDestroyPool.Instance.Dispose();
        Assert.True(last == null);
    }

    [Fact]
    public void DelayShowHidesThenShowsAndClearsTrail()
    {
        TestRuntime.Start();
        var go = new GameObject("fx");
        var trail = go.AddComponent<TrailRenderer>();
        var show = go.AddComponent<DelayShow>();
        show.delayTime = 0.1f;
        // Init hides the object at once. A single tick is shorter than the 0.1 s delay.
        show.Init();
        Assert.False(go.activeSelf);
        EngineLoop.Tick();
        Assert.False(go.activeSelf);
        // RunUntil keeps ticking until the object shows, giving up at the 2000 limit. Showing
        // clears the trail once.
        Assert.True(EngineLoop.RunUntil(() => go.activeSelf, 2000));
        Assert.Equal(1, trail.clearCount);
    }

    [Fact]
    public void PositionTweenReachesEndPos()
    {
        EngineLoop.Reset();
        var mover = new GameObject("mover").AddComponent<UITweenPostion>();
        mover.endPos = new Vector3(4, 0, 2);
        mover.speed = 2;
        // The positions fit progress = elapsed × speed, clamped to 1. After 0.25 s, 0.25 × 2 = 0.5
        // of the way from the origin gives (2, 0, 1). After 0.55 s the product 1.1 passes 1, and
        // the mover sits on endPos.
        EngineLoop.Tick(0.25f);
        Assert.Equal(new Vector3(2, 0, 1), mover.transform.position);
        EngineLoop.Tick(0.3f);
        Assert.Equal(mover.endPos, mover.transform.position);
    }

    /// <summary>
    /// Sets the static screen size, adds the adapter to a fresh camera and ticks once, so the
    /// adapter has applied its change before the caller reads it.
    /// </summary>
    private static Camera AdaptedCamera(int width, int height, bool orthographic)
    {
        EngineLoop.Reset();
        Screen.width = width;
        Screen.height = height;
        var camera = new GameObject("camera").AddComponent<Camera>();
        camera.orthographic = orthographic;
        camera.gameObject.AddComponent<CameraAdapter>();
        EngineLoop.Tick();
        return camera;
    }

    /// <summary>
    /// Puts a panel at anchored (100, 7) on a 2436 × 1125 screen whose safe area leaves 90 px on
    /// each side. The scaler matches height against 1334 × 750, and one tick lets the adapter move
    /// the panel toward the given side.
    /// </summary>
    private static RectTransform SafeAreaPanel(UIAdapterForSafeArea.AnchorPointType side, float offsetX)
    {
        EngineLoop.Reset();
        Screen.width = 2436;
        Screen.height = 1125;
        Screen.safeArea = new Rect(90, 0, 2256, 1125);
        var scaler = new GameObject("canvas").AddComponent<CanvasScaler>();
        scaler.referenceResolution = new Vector2(1334, 750);
        scaler.matchWidthOrHeight = 1;
        var go = new GameObject("panel", typeof(RectTransform));
        ((RectTransform)go.transform).anchoredPosition = new Vector2(100, 7);
        var adapter = go.AddComponent<UIAdapterForSafeArea>();
        adapter.anchorPointType = side;
        adapter.offsetX = offsetX;
        EngineLoop.Tick();
        return (RectTransform)go.transform;
    }

    [Fact]
    public void CameraAndSafeAreaAdaptToScreen()
    {
        try
        {
            // Design ratio 1334:750 on a 4:3 screen: about 1.334 times the size.
            Assert.Equal(1334 / 750f / (4 / 3f) * 50, AdaptedCamera(1024, 768, false).fieldOfView, 3);
            Assert.Equal(1334 / 750f / (4 / 3f) * 5, AdaptedCamera(1024, 768, true).orthographicSize, 3);
            // 2400 / 1080 ≈ 2.22 is wider than the design ratio, and here the field of view stays
            // at 50.
            Assert.Equal(50, AdaptedCamera(2400, 1080, false).fieldOfView);

            // Match height: 750 reference units over 1125 pixels, so the 90 pixel inset is 60 units.
            var left = SafeAreaPanel(UIAdapterForSafeArea.AnchorPointType.Left, 0).anchoredPosition;
            // On the left side, 100 + 60 = 160, and y keeps its 7.
            Assert.Equal(160, left.x, 3);
            Assert.Equal(7, left.y);
            // On the right side, 100 − 60 = 40; with offsetX 25 the result is 75 instead.
            Assert.Equal(40, SafeAreaPanel(UIAdapterForSafeArea.AnchorPointType.Right, 0).anchoredPosition.x, 3);
            Assert.Equal(75, SafeAreaPanel(UIAdapterForSafeArea.AnchorPointType.Right, 25).anchoredPosition.x, 3);
        }
        finally
        {
            // Restores a 1334 × 750 screen with a full safe area even when an assertion fails, so
            // later tests do not inherit these sizes.
            Screen.width = 1334;
            Screen.height = 750;
            Screen.safeArea = new Rect(0, 0, 1334, 750);
        }
    }
}
