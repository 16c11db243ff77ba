/*
 * Loads the asset synchronously from Resources, then reports the result from a timer that is kept
 * in a list. ProDispose passes every stored timer to TimerComponent.Remove and then clears the
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

using Bramevan.Core;

namespace Core.AssetLoadTool.Asset
{
    public class LocalAssetLoadTask : AssetLoadTaskBasic
    {
        protected override void StartLoadAsset<T>()
        {
            // Read without a bundle; the load finishes on a later frame, as a bundle load does.
            T asset = Resources.Load<T>(_assetInfo.name);
            timers.Add(TimerComponent.Instance.AddTimer(0, () =>
            {
                // Resources.Load returns null both for a missing path and for an asset that is not
                // a T, so both cases go to CallErrorBack instead of LoadFinish.
                if (asset == null)
                {
                    CallErrorBack();
                    return;
                }

                LoadFinish<T>(asset);
            }, 1, null));
        }

        private List<TimerEntity> timers = new List<TimerEntity>();
        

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
