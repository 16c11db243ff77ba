/*
 * Plays data-driven UI animations. A TweenAssetGrpupInfo pairs a TweenAssetInfo, which is an
 * ordered list of TweenEntity tracks, with allTargets by index. StartPlay finds the cycle length,
 * prepares each track and resets its target, and after that PlayTween is fed the elapsed time.
 * Each track forwards to the tween object its TweenType selects, and TweenBasic removes the delay
 * before a subclass sets alpha, color or particle playback. Effect flags live in the
 * UITweenController's cache, keyed by tween object.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace Core.UI.UTool.UITween
{
    /// <summary>
    /// allTargets[i] is the target of TweenAssetInfo.allTweenInfo[i], so allTargets needs at least
    /// as many entries as there are tracks, or the indexing in StartPlay and PlayTween throws.
    /// </summary>
    [System.Serializable]
    public class TweenAssetGrpupInfo
    {
        [HideInInspector]
        public bool Foldout;

        public List<UnityEngine.Object> allTargets = new List<UnityEngine.Object>();

        public bool TargetFoldout = true;

        public bool isActive;

        public string animName;

        /// <summary>
        /// 是否循环
        /// </summary>
        public bool isLoop;

        public TweenAssetInfo TweenAssetInfo;

        /// <summary>
        /// Example: a track with delay 0.5 and duration 1 and another with delay 0 and duration 2
        /// give maxDuration 2. Prepare copies each track's timing into its tween before Rest puts
        /// the target at its start state.
        /// </summary>
        public void StartPlay(UITweenController uITweenController)
        {
            if (TweenAssetInfo == null)
            {
                return;
            }

            maxDuration = 0;
            for (var i = 0; i < TweenAssetInfo.allTweenInfo.Count; i++)
            {
                var tweenEntity = TweenAssetInfo.allTweenInfo[i];
                if (tweenEntity.duration + tweenEntity.delay > maxDuration)
                {
                    maxDuration = tweenEntity.duration + tweenEntity.delay;
                }

                tweenEntity.Prepare();

                // Rest sets alpha or color back to its start value and clears the played-effect
                // flag, so effects fire again on this run.
                tweenEntity.Rest(uITweenController, allTargets[i]);
            }

            isUpdate = true;
            currTime = 0;
        }

        /// <summary>
        /// Length of one cycle, the latest delay plus duration over all tracks. PlayTween divides
        /// by it when looping.
        /// </summary>
        public float maxDuration;

        public bool isUpdate;

        [HideInInspector]
        public float currTime;

        /// <summary>
        /// Computes the same cycle length as StartPlay, but prepares and resets no target. It
        /// leaves 0 when there is no asset.
        /// </summary>
        public void SetMaxTime()
        {
            maxDuration = 0;
            if (TweenAssetInfo == null)
            {
                return;
            }

            for (var i = 0; i < TweenAssetInfo.allTweenInfo.Count; i++)
            {
                var tweenEntity = TweenAssetInfo.allTweenInfo[i];
                if (tweenEntity.duration + tweenEntity.delay > maxDuration)
                {
                    maxDuration = tweenEntity.duration + tweenEntity.delay;
                }
            }
        }

        /// <summary>
        /// Plays at t with isFallBack true, so a track whose delay is later than t goes back to its
        /// start state. maxDuration is not recomputed here.
        /// </summary>
        public void JumpToTime(UITweenController UITweenController, float t)
        {
            if (TweenAssetInfo == null)
            {
                return;
            }

            for (var i = 0; i < TweenAssetInfo.allTweenInfo.Count; i++)
            {
                TweenAssetInfo.allTweenInfo[i].Prepare();
            }

            PlayTween(UITweenController, t, true);
        }

        /// <summary>
        /// t is the time since the run started, delays included. With isFallBack false, a track
        /// still inside its delay keeps whatever its target shows.
        /// </summary>
        public void PlayTween(UITweenController UITweenController, float t, bool isFallBack)
        {
            if (TweenAssetInfo == null)
            {
                return;
            }

            // Wraps time into one cycle. With maxDuration 2 and t 5.5, t becomes 1.5. maxDuration
            // must be set by StartPlay or SetMaxTime first, or the result is NaN. currTime keeps
            // the last t, so a new cycle lets the effects fire again.
            var newCycle = false;
            if (isLoop)
            {
                // Example: maxDuration 2, currTime 1.9 and t 2.1 give cycle indexes 0 and 1, so
                // newCycle is true for this one call.
                newCycle = (int)(t / maxDuration) != (int)(currTime / maxDuration);
                currTime = t;
                t %= maxDuration;
            }

            for (var i = 0; i < TweenAssetInfo.allTweenInfo.Count; i++)
            {
                // Called directly rather than through TweenEntity.Rest, so it runs whenever the
                // track holds a TweenPlayFx, whatever its TweenType.
                if (newCycle) TweenAssetInfo.allTweenInfo[i].TweenPlayFx?.Rest(UITweenController, allTargets[i]);
                TweenAssetInfo.allTweenInfo[i].Play(UITweenController, allTargets[i], t, isFallBack);
            }
        }
    }

    public class TweenAssetInfo : ScriptableObject
    {
        public List<TweenEntity> allTweenInfo = new List<TweenEntity>();
    }

    /// <summary>
    /// One track. Play, Rest and Prepare use only the tween field that matches TweenType. A null
    /// field or an unlisted type makes each of those calls do nothing.
    /// </summary>
    [System.Serializable]
    public class TweenEntity
    {
        public bool Foldout;

        public TweenType TweenType;

        public float duration;

        public float delay;

        [CanBeNull]
        public TweenTransform TweenBasic;

        [CanBeNull]
        public TweenCanvasGroup TweenCanvasGroup;

        [CanBeNull]
        public TweenGraphic TweenGraphic;

        [CanBeNull]
        public TweenPlayFx TweenPlayFx;

        /// <summary>
        /// Drops all four tween objects, which leaves the track with nothing to play whatever its
        /// TweenType.
        /// </summary>
        public void Claer()
        {
            TweenBasic = null;
            TweenCanvasGroup = null;
            TweenGraphic = null;
            TweenPlayFx = null;
        }

        [HideInInspector]
        public Map<TweenType, TweenBasic> Map = new Map<TweenType, TweenBasic>();

        public void Play(UITweenController UITweenController,UnityEngine.Object target, float allTime, bool isFallBack)
        {
            switch (TweenType)
            {
                case TweenType.RectTransform:
                    TweenBasic?.Play(UITweenController,target, allTime, isFallBack);
                    break;

                case TweenType.CanvasGroup:
                    TweenCanvasGroup?.Play(UITweenController,target, allTime, isFallBack);
                    break;

                case TweenType.Graphic:
                    TweenGraphic?.Play(UITweenController,target, allTime, isFallBack);
                    break;
                case TweenType.PlayFx:
                    TweenPlayFx?.Play(UITweenController,target, allTime, isFallBack);
                    break;
            }
        }

        public void Rest(UITweenController uITweenController, UnityEngine.Object target)
        {
            switch (TweenType)
            {
                case TweenType.RectTransform:
                    TweenBasic?.Rest(uITweenController, target);
                    break;

                case TweenType.CanvasGroup:
                    TweenCanvasGroup?.Rest(uITweenController, target);
                    break;

                case TweenType.Graphic:
                    TweenGraphic?.Rest(uITweenController, target);
                    break;
                case TweenType.PlayFx:
                    TweenPlayFx?.Rest(uITweenController, target);
                    break;
            }
        }

        /// <summary>
        /// Overwrites the selected tween's own delay and duration with the track's values and sets
        /// its step from that duration.
        /// </summary>
        public void Prepare()
        {
            switch (TweenType)
            {
                case TweenType.RectTransform:
                    TweenBasic?.Prepare(delay, duration);
                    break;

                case TweenType.CanvasGroup:
                    TweenCanvasGroup?.Prepare(delay, duration);
                    break;

                case TweenType.Graphic:
                    TweenGraphic?.Prepare(delay, duration);
                    break;
                case TweenType.PlayFx:
                    TweenPlayFx?.Prepare(delay, duration);
                    break;
            }
        }
    }

    /// <summary>
    /// Play handles the delay and passes ProPlay the time since the delay ended. Example: delay
    /// 0.5, duration 1 and allTime 1.2 give ProPlay 0.7, so progress is 0.7.
    /// </summary>
    [System.Serializable]
    public abstract class TweenBasic : IDisposable
    {
        public bool Foldout;

        public float duration;

        public float delay;

        public float currSchedule;

        /// <summary>
        /// Stays 0 until Prepare runs, so until then the progress the subclasses compute is 0.
        /// </summary>
        protected float _addTime;

        public void Play(UITweenController uiTweenController,UnityEngine.Object target, float allTime, bool isFallBack)
        {
            // Before the delay ends nothing is drawn; isFallBack decides whether the target is
            // reset or left as it is.
            if (allTime < delay)
            {
                if (isFallBack)
                {
                    Rest(uiTweenController,target);
                }

                return;
            }

            ProPlay(uiTweenController,target, allTime - delay);
        }

        protected virtual void ProPlay(UITweenController uiTweenController,UnityEngine.Object target, float allTime)
        {
        }

        public void Rest(UITweenController uiTweenController, UnityEngine.Object target)
        {
            ProRest(uiTweenController,target);
        }

        protected virtual void ProRest(UITweenController uiTweenController, UnityEngine.Object target)
        {
        }

        protected TweenBasic()
        {

        }

        public void Prepare(float delay, float duration)
        {
            this.delay = delay;
            this.duration = duration;
            // Precomputed step, so progress is allTime times _addTime. A duration of 0 gives
            // infinity, so progress clamps to 1 at once; at allTime 0 the product is NaN, which
            // the callers clamp to 1 as well.
            _addTime = 1.0f / duration;
        }

        public void Dispose()
        {
            ProDispose();
        }

        protected void ProDispose()
        {

        }
    }

    public class TweenCacheDataBasic
    {

    }

    public class TweenPlayFxCacheData: TweenCacheDataBasic
    {
        public bool isPalyFx;
    }

    /// <summary>
    /// 动画元素
    /// </summary>
    [System.Serializable]
    public class TweenRectTransformInfo
    {
        /// <summary>
        /// Picks which RectTransform property SetValue writes, and whether Play lerps from Start to
        /// End or reads three per-axis curves.
        /// </summary>
        public TweenRectTransformType TweenRectTransformType;

        public TweenLerpType TweenLerpType;

        public Vector3 Start;

        public Vector3 End;

        /// <summary>
        /// In Curve mode each curve's value at t is the axis value itself, so Start and End are not
        /// used.
        /// </summary>
        public AnimationCurve startX = new AnimationCurve();

        public AnimationCurve startY = new AnimationCurve();

        public AnimationCurve startZ = new AnimationCurve();

        /// <summary>
        /// 当前进度
        /// </summary>
        /// <param name="rectTransform"></param>
        public void Play(RectTransform rectTransform, float t)
        {
            // t is progress, expected in 0 to 1. Vector3.Lerp clamps it, but the curves are
            // evaluated at t as given.
            switch (TweenLerpType)
            {
                case TweenLerpType.Default:
                    SetValue(rectTransform, Vector3.Lerp(Start, End, t));
                    break;

                case TweenLerpType.Curve:
                    var x = startX.Evaluate(t);
                    var y = startY.Evaluate(t);
                    var z = startZ.Evaluate(t);
                    SetValue(rectTransform, new Vector3(x, y, z));
                    break;
            }
        }

        private void SetValue(RectTransform rectTransform, Vector3 value)
        {
            switch (TweenRectTransformType)
            {
                case TweenRectTransformType.Position:

                    rectTransform.anchoredPosition = value;

                    break;

                case TweenRectTransformType.Rotation:

                    rectTransform.localEulerAngles = (value);

                    break;

                case TweenRectTransformType.Scale:

                    rectTransform.localScale = new Vector3(value.x, value.y, 1

                        );

                    break;
            }
        }
        /// <summary>
        /// 回归初始状态
        /// </summary>
        /// <param name="rectTransform"></param>
        public void Rest(RectTransform rectTransform)
        {
            // The start state matches Play at t 0: Start, or each curve evaluated at 0.
            switch (TweenLerpType)
            {
                case TweenLerpType.Default:
                    SetValue(rectTransform, Start);
                    break;

                case TweenLerpType.Curve:
                    var x = startX.Evaluate(0f);
                    var y = startY.Evaluate(0f);
                    var z = startZ.Evaluate(0f);

                    SetValue(rectTransform, new Vector3(x, y, z));

                    break;
            }
        }
    }

    /// <summary>
    /// Tweens a CanvasGroup's alpha from StartAlpha to EndAlpha, or reads alpha straight from the
    /// startX curve in Curve mode.
    /// </summary>
    [System.Serializable]
    public class TweenCanvasGroup : TweenBasic
    {
        public TweenLerpType TweenLerpType;

        public float StartAlpha;

        public float EndAlpha;
        public AnimationCurve startX = new AnimationCurve();

        public CanvasGroup GetCanvasGroup(UnityEngine.Object CanvasGroup)
        {
            var canvasGroup = CanvasGroup as UnityEngine.CanvasGroup;

            if (canvasGroup == null)
            {
                var go = CanvasGroup as GameObject;
                if (go != null)
                {
                    canvasGroup = go.GetComponent<UnityEngine.CanvasGroup>();
                }
            }

            return canvasGroup;
        }

        protected override void ProPlay(UITweenController UITweenController,UnityEngine.Object CanvasGroup, float allTime)
        {
            var group = GetCanvasGroup(CanvasGroup);

            if (group == null)
            {
                return;
            }

            // Example: duration 2 makes _addTime 0.5, so 1.2 seconds past the delay gives t 0.6,
            // and lerping from 0 to 1 gives alpha 0.6. Past the end t is held at 1.
            var t = _addTime * allTime;

            if (t > 1 || float.IsNaN(t)) t = 1;

            var final = 0f;
            switch (TweenLerpType)
            {
                case TweenLerpType.Default:

                    final = Mathf.Lerp(StartAlpha, EndAlpha, t);
                    break;

                case TweenLerpType.Curve:

                    final = startX.Evaluate(t);
                    break;
            }

            group.alpha = final;
        }

        protected override void ProRest(UITweenController uiTweenController, UnityEngine.Object CanvasGroup)
        {
            var group = GetCanvasGroup(CanvasGroup);

            if (group == null)
            {
                return;
            }

            switch (TweenLerpType)
            {
                case TweenLerpType.Default:
                    group.alpha = StartAlpha;
                    break;

                case TweenLerpType.Curve:

                    group.alpha = startX.Evaluate(0);

                    break;
            }
        }
    }

    /// <summary>
    /// Tweens a Graphic's color between startColor and endColor, using the startX curve as the
    /// blend weight.
    /// </summary>
    [System.Serializable]
    public class TweenGraphic : TweenBasic
    {
        public Color startColor;

        public Color endColor;

        /// <summary>
        /// Evaluated at progress t to give a weight, not a color. Color.Lerp clamps that weight to
        /// 0 to 1.
        /// </summary>
        public AnimationCurve startX = new AnimationCurve();

        public Graphic GetCanvasGroup(UnityEngine.Object target)
        {
            var graphic = target as Graphic;

            if (graphic == null)
            {
                var go = target as GameObject;
                if (go != null)
                {
                    graphic = go.GetComponent<Graphic>();
                }
            }

            return graphic;
        }

        protected override void ProPlay(UITweenController UITweenController, UnityEngine.Object target, float allTime)
        {

            var graphic = GetCanvasGroup(target);

            if (graphic == null)
            {
                return;
            }

            // Example: duration 0.5 makes _addTime 2, so 0.2 seconds past the delay gives t 0.4,
            // and the color blends by startX at 0.4.
            var t = _addTime * allTime;

            if (t > 1 || float.IsNaN(t)) t = 1;

            var weight = startX.Evaluate(t);

            graphic.color = Color.Lerp(startColor, endColor, weight);
        }


        protected override void ProRest(UITweenController uiTweenController, UnityEngine.Object target)
        {
            var graphic = GetCanvasGroup(target);
            if (graphic == null)
            {
                return;
            }

            // Reset sets startColor directly, while Play at t 0 uses the curve's weight at 0.
            graphic.color = startColor;
        }
    }

    /// <summary>
    /// Restarts every ParticleSystem under the target GameObject once the delay has passed, once
    /// per run or loop cycle.
    /// </summary>
    [System.Serializable]
    public class TweenPlayFx : TweenBasic
    {

        public GameObject GetCanvasGroup(UnityEngine.Object target)
        {
            var gameObject = target as GameObject;

            if (gameObject == null)
            {
                var go = target as GameObject;
                if (go != null)
                {
                    gameObject = go;
                }
            }

            return gameObject;
        }

        protected override void ProPlay(UITweenController uiTweenController, UnityEngine.Object target, float allTime)
        {
            var gameObject = GetCanvasGroup(target);

            if (gameObject == null)
            {
                return;
            }

            // The flag sits in the controller's cache keyed by this tween, so two controllers
            // driving the same asset keep separate flags.
            var data = uiTweenController.GetCacheData<TweenPlayFxCacheData>(this);
            // The effects fire once per run or loop cycle. The flag stays set until ProRest clears
            // it, even though this is called every frame.
            if (!data.isPalyFx)
            {
                //播放特效
                var particleSystems = gameObject.transform.GetComponentsInChildren<ParticleSystem>();
                data.isPalyFx = true;

                for (int i = 0; i < particleSystems.Length; i++)
                {
                    // Stop and Clear wipe particles left from an earlier run before Play. Clear
                    // and Play pass withChildren false, since the array already lists every nested
                    // system.
                    particleSystems[i].Stop(); particleSystems[i].Clear(false); 
                    particleSystems[i].Play(false);
                }
            }
        }

        /// <summary>
        /// Only clears the flag, so the next ProPlay starts the effects again. Particles already
        /// playing are not stopped.
        /// </summary>
        protected override void ProRest(UITweenController uiTweenController, UnityEngine.Object target)
        {
            var data = uiTweenController.GetCacheData<TweenPlayFxCacheData>(this);
            data.isPalyFx = false;
        }
    }
}
