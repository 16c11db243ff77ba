/*
 * Plays groups of UI tweens on a per-frame clock and can carry child controllers along. Play picks
 * groups by animName and StartPlay by isActive; both reset the controller, call SetMaxTime and
 * StartPlay on each group, gather the chosen ones in _currPlay, and record the longest duration
 * and whether any loops, then with isChildren also start every controller below this transform.
 * Update advances currTime and feeds it to the chosen groups and the child controllers until it
 * reaches maxDuration, unless a loop is set. JumpToTime instead poses everything at one time
 * without starting the clock, and GetCacheData gives tweens per-TweenBasic scratch data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utility;

namespace Core.UI.UTool.UITween
{
    /// <summary>
    /// ExecuteAlways lets Update run in edit mode too, while OnEnable only autoplays when
    /// Application.isPlaying.
    /// </summary>
    [ExecuteAlways]
    public class UITweenController : MonoBehaviour
    {
        /// <summary>
        /// Gate for Update; set by Play and StartPlay, cleared by Stop or when a non-looping run
        /// reaches maxDuration.
        /// </summary>
        public bool isUpdate;
        public List<TweenAssetGrpupInfo> GrpupInfos = new List<TweenAssetGrpupInfo>();

        [HideInInspector]
        public float currTime;

        /// <summary>
        /// Groups driven each frame; filled by Play, StartPlay and JumpToTime and cleared when a
        /// non-looping run ends.
        /// </summary>
        BetterList<TweenAssetGrpupInfo> _currPlay = new BetterList<TweenAssetGrpupInfo>();

        /// <summary>
        /// Child controllers collected with isChildren or by JumpToTime, excluding this one; Update
        /// drives them with this controller's currTime.
        /// </summary>
        private List<UITweenController> _uiTweenControllers = new List<UITweenController>();
        public float maxDuration;

        public ParticleSystem.MinMaxGradient MinMaxGradient;

        /// <summary>
        /// Created lazily per TweenBasic by GetCacheData.
        /// </summary>
        private Map<TweenBasic, TweenCacheDataBasic> _currPlayCacheData =
            new Map<TweenBasic, TweenCacheDataBasic>();

        public bool isLoop;

        private void OnEnable()
        {
            if (Application.isPlaying)
            {
                StartPlay(false);
            }
        }

        private void OnDrawGizmos()
        {
        }


        /// <summary>
        /// On a miss a new T is stored and returned; on a hit the stored value is cast with as, so
        /// a value stored under another type for the same key comes back null.
        /// </summary>
        public T GetCacheData<T>(TweenBasic tweenBasic) where T : TweenCacheDataBasic, new()
        {
            if (_currPlayCacheData.TryGetValue(tweenBasic, out var cacheData))
            {
                return cacheData as T;
            }

            T t = new T();
            _currPlayCacheData.Add(tweenBasic, t);
            return t;
        }

        /// <summary>
        /// Matching uses string Equals on animName, so it is case-sensitive, and SetMaxTime runs on
        /// every group, matched or not; with groups open 1.2s, open 0.8s looping and close 2s,
        /// Play("open") gives maxDuration 1.2 and isLoop true.
        /// </summary>
        public void Play(string animName, bool isChildren)
        {
            _uiTweenControllers.Clear();
            maxDuration = 0;
            _currPlay.Clear();
            isLoop = false;
            for (int i = 0; i < GrpupInfos.Count; i++)
            {
                TweenAssetGrpupInfo tweenAssetGrpupInfo = GrpupInfos[i];

                tweenAssetGrpupInfo.SetMaxTime();
                if (tweenAssetGrpupInfo.animName.Equals(animName))
                {
                    if (tweenAssetGrpupInfo.maxDuration > maxDuration)
                    {
                        maxDuration = tweenAssetGrpupInfo.maxDuration;
                    }

                    if (tweenAssetGrpupInfo.isLoop)
                    {
                        isLoop = true;
                    }

                    tweenAssetGrpupInfo.StartPlay(this);
                    _currPlay.Add(tweenAssetGrpupInfo);
                }
            }


            if (isChildren)
            {
                // GetComponentsInChildren returns this object's own component and only active
                // ones, hence the Remove(this); children start with StartPlay(false), so they play
                // their isActive groups, not animName.
                UITweenController[] uiTweenControllers = transform.GetComponentsInChildren<UITweenController>();
                _uiTweenControllers.AddRange(uiTweenControllers);
                _uiTweenControllers.Remove(this);

                for (int i = 0; i < _uiTweenControllers.Count; i++)
                {
                    UITweenController uiTweenController = _uiTweenControllers[i];
                    uiTweenController.StartPlay(false);

                    if (uiTweenController.maxDuration > maxDuration)
                    {
                        maxDuration = uiTweenController.maxDuration;
                    }

                    if (uiTweenController.isLoop)
                    {
                        isLoop = true;
                    }
                }
            }

            isUpdate = true;
            currTime = 0;
        }

        /// <summary>
        /// Only clears isUpdate here and in the collected children; currTime and _currPlay are left
        /// as they are.
        /// </summary>
        public void Stop()
        {
            isUpdate = false;
            for (int i = 0; i < _uiTweenControllers.Count; i++)
            {
                _uiTweenControllers[i].Stop();
            }
        }

        /// <summary>
        /// Same sequence as Play, but groups are chosen by isActive instead of animName.
        /// </summary>
        public void StartPlay(bool isChildren)
        {
            _uiTweenControllers.Clear();
            maxDuration = 0;
            _currPlay.Clear();
            isLoop = false;
            for (int i = 0; i < GrpupInfos.Count; i++)
            {
                TweenAssetGrpupInfo tweenAssetGrpupInfo = GrpupInfos[i];

                tweenAssetGrpupInfo.SetMaxTime();
                if (tweenAssetGrpupInfo.isActive)
                {
                    if (tweenAssetGrpupInfo.maxDuration > maxDuration)
                    {
                        maxDuration = tweenAssetGrpupInfo.maxDuration;
                    }

                    if (tweenAssetGrpupInfo.isLoop)
                    {
                        isLoop = true;
                    }

                    tweenAssetGrpupInfo.StartPlay(this);
                    _currPlay.Add(tweenAssetGrpupInfo);
                }
            }

            if (isChildren)
            {
                UITweenController[] uiTweenControllers = transform.GetComponentsInChildren<UITweenController>();
                _uiTweenControllers.AddRange(uiTweenControllers);
                _uiTweenControllers.Remove(this);

                for (int i = 0; i < _uiTweenControllers.Count; i++)
                {
                    UITweenController uiTweenController = _uiTweenControllers[i];
                    uiTweenController.StartPlay(false);

                    if (uiTweenController.maxDuration > maxDuration)
                    {
                        maxDuration = uiTweenController.maxDuration;
                    }

                    if (uiTweenController.isLoop)
                    {
                        isLoop = true;
                    }
                }
            }

            isUpdate = true;
            currTime = 0;
        }

        /// <summary>
        /// Recomputes maxDuration from active groups and from the already collected children,
        /// recursing into each; it does not rescan the hierarchy.
        /// </summary>
        public void SetMaxTime()
        {
            maxDuration = 0;
            for (int i = 0; i < GrpupInfos.Count; i++)
            {
                TweenAssetGrpupInfo tweenAssetGrpupInfo = GrpupInfos[i];

                tweenAssetGrpupInfo.SetMaxTime();
                if (tweenAssetGrpupInfo.isActive && tweenAssetGrpupInfo.maxDuration > maxDuration)
                {
                    maxDuration = tweenAssetGrpupInfo.maxDuration;
                }
            }

            for (int i = 0; i < _uiTweenControllers.Count; i++)
            {
                UITweenController uiTweenController = _uiTweenControllers[i];
                uiTweenController.SetMaxTime();

                if (uiTweenController.maxDuration > maxDuration)
                {
                    maxDuration = uiTweenController.maxDuration;
                }
            }
        }


        public void JumpToTime(float t)
        {
            // maxDuration is not reset first, so it keeps any larger earlier value; isUpdate and
            // currTime are left unchanged, making this a one-off pose.
            _currPlay.Clear();
            for (int i = 0; i < GrpupInfos.Count; i++)
            {
                TweenAssetGrpupInfo tweenAssetGrpupInfo = GrpupInfos[i];

                tweenAssetGrpupInfo.SetMaxTime();
                if (tweenAssetGrpupInfo.isActive)
                {
                    if (tweenAssetGrpupInfo.maxDuration > maxDuration)
                    {
                        maxDuration = tweenAssetGrpupInfo.maxDuration;
                    }

                    tweenAssetGrpupInfo.StartPlay(this);
                    _currPlay.Add(tweenAssetGrpupInfo);
                }
            }

            // Every group is moved with its own JumpToTime before any PlayTween with isFallBack
            // true applies values at t.
            for (int i = 0; i < _currPlay.Count; i++)
            {
                _currPlay[i].JumpToTime(this, t);
            }

            for (int i = 0; i < _currPlay.Count; i++)
            {
                _currPlay[i].PlayTween(this, t, true);
            }

            // Children are always rescanned here, unlike in Play and StartPlay, and each
            // recursively jumps to the same t.
            UITweenController[] uiTweenControllers = transform.GetComponentsInChildren<UITweenController>();
            _uiTweenControllers.Clear();
            _uiTweenControllers.AddRange(uiTweenControllers);
            _uiTweenControllers.Remove(this);

            for (int i = 0; i < _uiTweenControllers.Count; i++)
            {
                UITweenController uiTweenController = _uiTweenControllers[i];
                uiTweenController.JumpToTime(t);

                if (uiTweenController.maxDuration > maxDuration)
                {
                    maxDuration = uiTweenController.maxDuration;
                }
            }
        }


        /// <summary>
        /// Drives the active groups in GrpupInfos, the ones StartPlay starts in a child.
        /// </summary>
        private void PlayTween(float t, bool isFallBack)
        {
            for (int i = 0; i < GrpupInfos.Count; i++)
            {
                // Groups are chosen by isActive at call time, not from this child's _currPlay.
                if (GrpupInfos[i].isActive) GrpupInfos[i].PlayTween(this, t, isFallBack);
            }
        }

        private void Update()
        {
            if (!isUpdate)
            {
                return;
            }

            // currTime grows without wrapping even when looping; the groups receive the raw
            // elapsed time.
            currTime += Time.deltaTime;
            for (int i = 0; i < _currPlay.Count; i++)
            {
                _currPlay[i].PlayTween(this, currTime, false);
            }

            for (int i = 0; i < _uiTweenControllers.Count; i++)
            {
                _uiTweenControllers[i].PlayTween(currTime, false);
            }

            // The last frame still plays before stopping: with maxDuration 1.2 and frames of 0.5s,
            // times 0.5, 1.0 and 1.5 are played, then the run ends.
            if (!isLoop && currTime >= maxDuration)
            {
                isUpdate = false;
                _currPlay.Clear();
            }
        }
    }
}
