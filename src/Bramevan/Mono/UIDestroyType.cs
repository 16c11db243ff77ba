namespace Bramevan.Mono
{
	/// <summary>
	/// UI销毁类型
	/// </summary>
	public enum UIDestroyType
	{
		/// <summary>
		/// 延时销毁
		/// </summary>
		DelayDestroy,

		/// <summary>
		/// 立即销毁
		/// </summary>
		ImmediatelyDestroy,

		/// <summary>
		/// 不销毁
		/// </summary>
		NotDestroy
	}
}
