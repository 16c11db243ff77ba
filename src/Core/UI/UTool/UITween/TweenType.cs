namespace Core.UI.UTool.UITween
{
    /// <summary>
    /// Values are implicit. Inserting a member shifts every later value, which breaks stored data.
    /// </summary>
    public enum TweenType
    {
        /// <summary>
        /// 位置 旋转 大小
        /// </summary>
        RectTransform,
        /// <summary>
        ///  透明度
        /// </summary>
        CanvasGroup,
        /// <summary>
        /// 颜色 
        /// </summary>
        Graphic,
        /// <summary>
        /// 播放特效
        /// </summary>
        PlayFx
    }
}
