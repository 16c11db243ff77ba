/*
 * Serializable plain struct with five public float fields holding curve data.
 */
using System;

namespace CombatLibrary.CombatLibrary.CombatCore.Utility
{
    [Serializable]
    public struct CurveInfo
    {
        public float t;
        public float v;
        public float it;
        public float ot;
        public float BSLt;
    }
}
