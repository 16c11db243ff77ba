/*
 * Singleton that loads the curve library asset asynchronously and keeps an instantiated copy, so
 * runtime changes to its curves don't touch the loaded asset.
 */
using Bramevan.Core;
using UnityEngine;
using Utility;

namespace Utility.UITool
{
    public class AnimationCurveManager : Singleton<AnimationCurveManager>
    {
        public AnimationCurveLibrary AnimationCurveLibrary;

        public async CTask Init()
        {
            var assetHandle = await Singleton<AssetBundleLoadManager>.Instance.LoadAssetAsyncTask<AnimationCurveLibrary>("GameAnimationCurveLibrary.asset");
            AnimationCurveLibrary = assetHandle.AssetObject<AnimationCurveLibrary>();
            AnimationCurveLibrary = Object.Instantiate(AnimationCurveLibrary);
        }
    }
}
