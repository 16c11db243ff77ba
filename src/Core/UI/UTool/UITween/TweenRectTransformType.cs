namespace Core.UI.UTool.UITween
{
    /// <summary>
    /// Values are implicit 0, 1, 2. Reordering changes the meaning of stored ints.
    /// </summary>
    public enum TweenRectTransformType
    {
        /// <summary>
        /// UI位移
        /// </summary>
        Position,
        /// <summary>
        /// UI旋转
        /// </summary>
        Rotation,
        /// <summary>
        /// UI缩放
        /// </summary>
        Scale,
    }
}
