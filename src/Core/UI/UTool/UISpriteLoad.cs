/*
 * Loads a sprite asset by name through the asset bundle manager and hands the resulting handle, or
 * null when loading fails, to the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Utility;

namespace Core.UI.UTool
{
    public class UISpriteLoad : ISpriteLoad
    {
        public async void Load(string assetName, Action<UnityEngine.UI.UILoadSpriteHand> callBack)
        {
            AssetHandle handle = await Singleton<AssetBundleLoadManager>.Instance.LoadAssetAsyncTask<Sprite>(assetName + ".png");

            if (handle == null)
            {
                callBack?.Invoke(null);

            }
            else
            {
                // A handle whose sprite has no texture is still passed on; the missing texture is
                // only logged.
                if (handle.GetSprite().texture == null)
                {
                    Debug.LogError($"没有主图片{assetName}");
                }

                callBack?.Invoke(handle);
            }
        }
    }
}
