namespace Bramevan.Core
{
  /// <summary>
  /// AwaiterStatus状态
  /// </summary>
  public enum AwaiterStatus
  {
    /// <summary>
    /// 等待状态
    /// </summary>
    Pending,

    /// <summary>
    /// 成功完成
    /// </summary>
    Succeeded,

    /// <summary>
    /// 异常
    /// </summary>
    Faulted,
  }
}
