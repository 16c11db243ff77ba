namespace Bramevan.Core
{
    /// <summary>
    /// 计时器类型
    /// </summary>
    public enum TimerType
    {
        /// <summary>
        /// 本对象表示None
        /// </summary>
        None, 
        /// <summary>
        /// 一次性计时器
        /// </summary>
        Wait, 
        /// <summary>
        /// 循环计时器
        /// </summary>
        Count
    }
}
