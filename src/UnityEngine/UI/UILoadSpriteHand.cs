using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>
    /// 读取Load资源句柄
    /// </summary>
    public interface UILoadSpriteHand
    {
        /// <summary>
        /// 释放UI
        /// </summary>
        void ReleaseUI();
        
        /// <summary>
        /// 获取Sprite
        /// </summary>
        /// <returns></returns>
        Sprite GetSprite();
    }
}
