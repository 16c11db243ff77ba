/*
 * Evaluates a curve defined by CurveInfo keys, with CurveType choosing Hermite (HYT) or cubic
 * Bezier (BSL) interpolation. Each interpolator finds the neighbouring pair of keys around the
 * input and returns the first or last key outside the keyed range. Otherwise it blends within that
 * segment. Evaluate returns a scalar in either mode. EvaluateForVector2 supports only BSL and
 * picks its segment by comparing currTime with each key's BSLt.
 */
using CombatLibrary.CombatLibrary;
using System.Collections.Generic;
using UnityEngine;

namespace CombatLibrary.CombatLibrary.CombatCore.Utility
{
    /// <summary>
    /// 定义一条 基于关键帧的曲线
    /// </summary>
    public struct ACurve
    {
        /// <summary>
        /// The segment search takes the first key past the input, so results follow list order;
        /// keys listed in ascending time give a piecewise curve.
        /// </summary>
        public List<CurveInfo> CurveInfos;
        public CurveType CurveType;

        /// <summary>
        /// 构建
        /// </summary>
        /// <param name="curveInfos"></param>
        public ACurve(CurveInfo[] curveInfos)
        {
            // The array is copied into a new list and the type defaults to Hermite. A default
            // struct has no list, and Evaluate treats that as identity.
            this.CurveInfos = new List<CurveInfo>();
            this.CurveInfos.AddRange(curveInfos);
            this.CurveType = CurveType.HYT;
        }

        public float Evaluate(float t)
        {
            if (this.CurveInfos == null)
            {
                return t;
            }

            // With zero or one key there is no segment, so the input passes through unchanged; for
            // example, Evaluate(0.3f) returns 0.3.
            if (this.CurveInfos.Count < 2)
            {
                return t;
            }

            switch (this.CurveType)
            {
                case CurveType.HYT:
                    return this.HYT(t);
                case CurveType.BSL:
                    return this.BSL(t);
                // Any curve type other than HYT and BSL evaluates to 0.
                default:
                    return 0;
            }
        }
        
        public Vector2 EvaluateForVector2(float t,float currTime)
        {
            if (this.CurveInfos == null)
            {
                return new Vector2();
            }

            if (this.CurveInfos.Count < 2)
            {
                return new Vector2();
            }

            // Only BSL has a 2D form. Other types, like too few keys, give (0, 0).
            if (this.CurveType == CurveType.BSL)
            {
                return this.BSLForVector2(t,currTime);
            }
            else
            {
                return new Vector2();
            }
        }

        /// <summary>
        /// 使用贝塞尔曲线方法
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private Vector2 BSLForVector2(float t,float currTime)
        {
            // Here currTime alone chooses the segment, and t is used as the Bezier parameter as
            // given, without rescaling.
            CurveInfo start = new CurveInfo();
            CurveInfo end = new CurveInfo();

            //查找到曲线起点和重点
            for (int i = 0; i < this.CurveInfos.Count; i++)
            {
                if (this.CurveInfos[i].BSLt > currTime)
                {
                    // A currTime before the first key's BSLt returns that key's (t, v) point.
                    if (i - 1 < 0)
                    {
                        var curve = this.CurveInfos[i];
                        return new Vector2(curve.t,curve.v);
                    }
                    start = this.CurveInfos[i - 1];
                    end = this.CurveInfos[i];
                    break;
                }
            }

            // No key has BSLt beyond currTime: the progress is past the last key.
            if (end.BSLt == 0)
            {
                var curve = this.CurveInfos[this.CurveInfos.Count - 1];
                return new Vector2(curve.t, curve.v);
            }

            // The four Bezier points are the start key, the start key's (it, ot) pair read as a
            // control point, the end key's (it, ot) pair, and the end key.
            Vector2 startPoint = new Vector2(start.t,start.v);
            Vector2 startTangent =  new Vector2(start.it, start.ot);
            Vector2 endPoint = new Vector2(end.t, end.v);
            Vector2 endTangent =  new Vector2(end.it, end.ot);

            // Three rounds of Lerp (de Casteljau) reduce the four points to one point: startPoint
            // at t = 0 and endPoint at t = 1.
            Vector2 firstControlPoint = Vector2.Lerp(startPoint, startTangent, t);
            Vector2 connectControlPoint = Vector2.Lerp(startTangent, endTangent, t);
            Vector2 endControlPoint = Vector2.Lerp(endTangent, endPoint, t);

            Vector2 firstMidPoint = Vector2.Lerp(firstControlPoint, connectControlPoint, t);
            Vector2 endMidPoint = Vector2.Lerp(connectControlPoint, endControlPoint, t);

            return Vector2.Lerp(firstMidPoint, endMidPoint, t);
        }
        
        /// <summary>
        /// 使用贝塞尔曲线方法
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private float BSL(float t)
        {
            // Scalar Bezier that builds the segment the same way as the 2D path, but searches on t
            // itself and returns only the y (value) of the curve point.
            CurveInfo start = new CurveInfo();
            CurveInfo end = new CurveInfo();

            //查找到曲线起点和重点
            for (int i = 0; i < this.CurveInfos.Count; i++)
            {
                if (this.CurveInfos[i].t > t)
                {
                    // Input before the first key returns that key's value.
                    if (i - 1 < 0)
                    {
                        return this.CurveInfos[i].v;
                    }
                    start = this.CurveInfos[i - 1];
                    end = this.CurveInfos[i];
                    break;
                }
            }

            //end位置是0，则是说明当前时间进度已经超出了配置最大时间
            if (end.t == 0)
            {
                return this.CurveInfos[this.CurveInfos.Count - 1].v;
            }

            Vector2 startPoint = new Vector2(start.t, start.v);
            Vector2 startTangent = new Vector2(start.it, start.ot);
            Vector2 endPoint = new Vector2(end.t, end.v);
            Vector2 endTangent = new Vector2(end.it, end.ot);

            // Rescales t into the segment, e.g. keys at 2 and 4 with t = 3 give 0.5.
            t = (t - start.t) / (end.t - start.t);
            Vector2 firstControlPoint = Vector2.Lerp(startPoint, startTangent, t);
            Vector2 connectControlPoint = Vector2.Lerp(startTangent, endTangent, t);
            Vector2 endControlPoint = Vector2.Lerp(endTangent, endPoint, t);

            Vector2 firstMidPoint = Vector2.Lerp(firstControlPoint, connectControlPoint, t);
            Vector2 endMidPoint = Vector2.Lerp(connectControlPoint, endControlPoint, t);

            return Vector2.Lerp(firstMidPoint, endMidPoint, t).y;
        }

        /// <summary>
        /// 使用斐尔米尔曲线方法
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        private float HYT(float t)
        {
            // Cubic Hermite between two keys, using the start key's outgoing slope (ot) and the
            // end key's incoming slope (it).
            CurveInfo start = new CurveInfo();
            CurveInfo end = new CurveInfo();

            //查找到曲线起点和重点
            for (int i = 0; i < this.CurveInfos.Count; i++)
            {
                if (this.CurveInfos[i].t > t)
                {
                    if (i - 1 < 0)
                    {
                        // Input before the first key returns that key's value.
                        return this.CurveInfos[i].v;
                    }
                    start = this.CurveInfos[i - 1];
                    end = this.CurveInfos[i];
                    break;
                }
            }

            //end位置是0，则是说明当前时间进度已经超出了配置最大时间
            if (end.t == 0)
            {
                return this.CurveInfos[this.CurveInfos.Count - 1].v;
            }

            // Slopes are per unit of time, so they are scaled by the segment length to match t
            // normalised to 0–1; for example, a slope of 2 over a segment 0.5 long becomes 1.
            float time = end.t - start.t;
            t = (t - start.t) / time;
            float startTangent = start.ot * time;
            float endTangent = end.it * time;

            float t2 = t * t;
            float t3 = t2 * t;

            // In the Hermite basis, p0 and p1 weight the two values and m0 and m1 weight the
            // scaled slopes. At t = 0 only p0 is 1, and at t = 1 only p1 is 1.
            float p0 = 2 * t3 - 3 * t2 + 1;
            float m0 = t3 - 2 * t2 + t;

            float m1 = t3 - t2;
            float p1 = -2 * t3 + 3 * t2;

            // Example: keys (t 0, v 0) and (t 2, v 4) with zero slopes and input 1 give normalised
            // t 0.5 and p0 = p1 = 0.5, so the result is 2.
            return p0 * start.v + m0 * startTangent + m1 * endTangent + p1 * end.v;
        }
    }
}
