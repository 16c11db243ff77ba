namespace Bramevan.Core
{
    /// <summary>
    /// Ui自动布局排序类型
    /// </summary>
    public enum LayoutType
    {
        /// <summary>
        /// 水平方向
        /// </summary>
        Horizontal,
        /// <summary>
        /// 垂直方向
        /// </summary>
        Vertical
    }
}
