/*
 * Callback-based sprite loading by asset name that delivers a UILoadSpriteHand.
 */
using System;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    public interface ISpriteLoad
    {
        void Load(string assetName,Action<UILoadSpriteHand> callBack);
    }
}
