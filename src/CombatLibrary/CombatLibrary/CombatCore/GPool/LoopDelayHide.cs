/*
 * Inspector-only component holding a hide delay (default 1.0) and a list of GameObjects to
 * exclude; it has no behaviour of its own.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatLibrary.CombatLibrary.CombatCore.GPool
{
    [AddComponentMenu("特效脚本/延迟隐藏/循环特效延迟隐藏")]
    public class LoopDelayHide : MonoBehaviour
    {
        public float delayTime = 1.0f;

        public List<GameObject> excludeObject = new List<GameObject>();
    }
}
