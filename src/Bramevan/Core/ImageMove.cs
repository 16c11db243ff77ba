/*
 * Animates pooled UI images along two-point BSL curves from a start position to a target.
 * ImageMoveContainer.AddACurve builds each curve and an ImageMove that holds the image's
 * RectTransform, keeping the image hidden until its delay runs out. RenderUpdateCallBack must be
 * called every frame to advance each move, and it drops a move once that move's Update returns
 * true. When a move's progress passes 1, it clears its curve, fires finishCallBack and hands
 * itself to CObjectPool. Dispose returns the remaining images to GObjectPool without firing any
 * callbacks.
 */
using System;
using System.Collections.Generic;
using Bramevan.UTool;
using UnityEngine;
using CombatLibrary.CombatLibrary.CombatCore.Utility;
using Random = UnityEngine.Random;

namespace Bramevan.Core
{
    public class ImageMove : CObject
    {
        /// <summary>
        /// 大小
        /// </summary>
        public AnimationCurve SizeCurve;

        /// <summary>
        /// 移动速度
        /// </summary>
        public AnimationCurve moveSpeed;

        public GameObjectPool GameObjectPool;
        public RectTransform transform;
        /// <summary>
        /// The path being followed. A null CurveInfos marks the move as finished or already
        /// recycled, and Update checks for that first.
        /// </summary>
        public ACurve currAcur;

        /// <summary>
        /// 延时 延迟
        /// </summary>
        public float yanChi;

        /// <summary>
        /// Normalized progress, advanced by deltaTime * speed each frame; with speed 2 a move ends
        /// about 0.5 s after its delay.
        /// </summary>
        private float currTime;
        public float speed;
        public object data;

        public Vector3 moveStartPos;
        public int GroupIndex;

        public Action<ImageMove> finishCallBack;
        public Action<ImageMove> targetPointSet;

        /// <summary>
        /// Returns true only when CurveInfos is already null, so on the frame a move ends it still
        /// returns false and the container drops it on the next frame.
        /// </summary>
        public bool Update()
        {
            if (currAcur.CurveInfos == null)
            {
                //已经完成或已经提早放入对象池
                return true;
            }

            yanChi -= Time.deltaTime;
            if (yanChi > 0)
            {
                return false;
            }
            // Runs every frame after the delay, before the position is evaluated, so it can adjust
            // the move first.
            targetPointSet?.Invoke(this);
            GameObjectPool.own.gameObject.SetActive(true);
            currTime += Time.deltaTime * speed;

            // Without moveSpeed, progress maps linearly to the curve parameter; otherwise the
            // curve remaps progress to ease the motion.
            var t = currTime;
            if (moveSpeed!=null)
            {
                t = moveSpeed.Evaluate(currTime);
            }
            transform.anchoredPosition = currAcur.EvaluateForVector2(t,t);
            float s = currTime;
            // Scale changes only when SizeCurve is set; otherwise s stays unused.
            if (SizeCurve!=null)
            {
                s= SizeCurve.Evaluate(currTime);
                transform.localScale = Vector3.one * s;
            }

            // Progress can overshoot 1 by up to one frame's step, and that frame's position is
            // evaluated with the overshot value.
            if (currTime > 1)
            {
                // Clearing this before the callback makes every later Update return true at once.
                currAcur.CurveInfos = null;
                finishCallBack?.Invoke(this);
                CObjectPool.Instance.Recycle(this);
            }

            return false;
        }

        public override void ActiveObj()
        {
        }

        /// <summary>
        /// Releases the image to GObjectPool and clears references and timers, so a reused instance
        /// starts fresh.
        /// </summary>
        public override void DormancyObj()
        {
            GObjectPool.Instance.Recycle(GameObjectPool);
            GameObjectPool = null;
            finishCallBack = null;
            yanChi = 0;
            currTime = 0;
            transform = null;
            moveSpeed = null;
            SizeCurve = null;
            currAcur.CurveInfos = null;
            targetPointSet = null;
        }
    }

    public class ImageMoveContainer
    {
        protected List<ImageMove> allImageMove = new List<ImageMove>();

        public void AddACurve(Vector2 startPos, Vector2 target, float delay, float speed,
            GameObjectPool gameObjectPool
            , AnimationCurve ui_showSize = null, AnimationCurve ui_moveSize = null
            , AnimationCurve ui_moveSpped = null)
        {
            ACurve aCurve = new ACurve();
            CurveInfo curve1 = new CurveInfo();

            // Lies one unit from startPos, on the side away from target.
            Vector3 center = (startPos + (startPos - target).normalized * 1);
            Vector2 bs1 = new Vector3(center.x + Random.Range(0, 0), center.y + UnityEngine.Random.Range(0, 0));
            curve1.t = bs1.x;
            curve1.v = bs1.y;
            curve1.BSLt = 0;
            // A multiple of 30 from -300 to 270, since the integer Random.Range excludes its max.
            // It is added to both points' it values.
            var shift = Random.Range(-10, 10) * 30;

            Vector3 it1 = (target - bs1).normalized;
            it1 = new Vector3(Random.Range(-100, 100), Random.Range(-100, 100));
            curve1.it = it1.x + shift + curve1.t;
            curve1.ot = it1.y + curve1.v + 10;
            CurveInfo curve2 = new CurveInfo();
            curve2.t = target.x;
            curve2.v = target.y;
            Vector3 it2 = (bs1 - target).normalized;
            curve2.it = it2.x + shift + curve2.t;
            curve2.ot = it2.y + curve2.v + 10;
            curve2.BSLt = 1;
            aCurve.CurveInfos = new List<CurveInfo>();
            aCurve.CurveInfos.Add(curve1);
            aCurve.CurveInfos.Add(curve2);
            aCurve.CurveType = CurveType.BSL;
            ImageMove move = new ImageMove();
            move.SizeCurve = ui_moveSize;
            move.moveSpeed = ui_moveSpped;
            // The image stays hidden until Update runs past the delay and activates it.
            gameObjectPool.own.SetActive(false);
            move.GameObjectPool = gameObjectPool;
            move.transform = gameObjectPool.own.GetComponent<RectTransform>();
            move.moveStartPos = startPos;
            // Places the image at the start position before it is first shown.
            move.transform.anchoredPosition = move.moveStartPos;
            move.yanChi = delay;
            move.speed = speed;
            move.currAcur = aCurve;
            allImageMove.Add(move);
        }

        public void RenderUpdateCallBack()
        {
            // Removing at i and stepping i back keeps the following element from being skipped.
            for (int i = 0; i < allImageMove.Count; i++)
            {
                if (allImageMove[i].Update())
                {
                    allImageMove.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Dispose()
        {
            // Since i-- then i++ leaves i at 0, each pass removes the first item until the list is
            // empty.
            for (int i = 0; i < allImageMove.Count; i--, i++)
            {
                var item = allImageMove[i];
                GObjectPool.Instance.Recycle(item.GameObjectPool);
                allImageMove.RemoveAt(i);
            }
        }
    }
}
