namespace Core.UI.UTool.UITween
{
    /// <summary>
    /// Default is 0, so an unset field selects the default lerp.
    /// </summary>
    public enum TweenLerpType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default = 0,
        /// <summary>
        /// 从curve中提取数据
        /// </summary>
        Curve = 1,
    }
}
