using System.Collections.Generic;
using UnityEngine;

using Bramevan.Core;

namespace Core.AssetLoadTool.Asset
{
    public class LocalAssetLoadTask : AssetLoadTaskBasic
    {
        protected override void StartLoadAsset<T>()
        {
        }

        private List<TimerEntity> timers = new List<TimerEntity>();
        

        /// <summary>
        /// Each timer goes to TimerComponent.Remove before the list is cleared. Clearing first
        /// would drop them unremoved.
        /// </summary>
        protected override void ProDispose()
        {
            for (int i = 0; i < timers.Count; i++)
            {
                TimerComponent.Instance.Remove(timers[i]);
            }
            
            timers.Clear();
        }
    }
}
