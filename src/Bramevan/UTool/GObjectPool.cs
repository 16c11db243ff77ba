/*
 * Keeps sleeping pooled objects in lists keyed by poolObjName. Recycle marks the object unused,
 * awaits its delayed hide and puts it to sleep. It then either stores the object or, once the pool
 * is full, destroys it and its GameObject.
 */
using System.Collections.Generic;
using Core.Pool.GPool;
using UnityEngine;
using Utility;

namespace Bramevan.UTool
{
    /// <summary>
    /// 游戏对象池：按poolObjName缓存休眠的对象
    /// </summary>
    public class GObjectPool : Singleton<GObjectPool>
    {
        /// <summary>
        /// 没有GObjectPoolMaxConfig时每个池子最多缓存多少
        /// </summary>
        private const int DefaultMaxCount = 20;

        private readonly Dictionary<string, List<IGObjectPoolInterface>> _pools = new Dictionary<string, List<IGObjectPoolInterface>>();

        //回收：等待延迟隐藏后休眠，超出池子上限的销毁
        public async void Recycle(IGObjectPoolInterface obj)
        {
            if (obj == null)
            {
                return;
            }

            // Cleared before the await, so the object counts as unused during its delayed hide.
            obj.isUse = false;
            // Recycle returns to its caller here; pooling or destruction happens once DelayHide
            // completes.
            await obj.DelayHide();
            obj.DormancyObj();
            // Objects with no name share one pool under the empty-string key.
            var name = obj.poolObjName ?? string.Empty;
            if (!_pools.TryGetValue(name, out var pool))
            {
                pool = new List<IGObjectPoolInterface>();
                _pools.Add(name, pool);
            }

            var config = obj.own.GetComponent<GObjectPoolMaxConfig>();
            // Example: with no GObjectPoolMaxConfig the cap is 20, so the 21st object of a name is
            // destroyed instead of stored.
            if (pool.Count < (config != null ? config.maxCount : DefaultMaxCount))
            {
                pool.Add(obj);
                return;
            }

            var own = obj.own;
            obj.DestroyObj();
            Object.Destroy(own);
        }
    }
}
