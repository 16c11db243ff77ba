/*
 * MonoBehaviour exposing a single int, maxCount, labelled in the Inspector through Odin's
 * LabelText.
 */
using UnityEngine;
using Sirenix.OdinInspector;

namespace Core.Pool.GPool
{
    /// <summary>
    /// 针对某个对象池修改默认最大值
    /// </summary>
    public class GObjectPoolMaxConfig : MonoBehaviour
    {
        [LabelText("池中最多缓存多少")]
        public int maxCount;
    }
}
