namespace Bramevan.Mono
{
	/// <summary>
	/// Ui层级
	/// </summary>
	public enum UILayer
	{
		/// <summary>
		/// 底层
		/// </summary>
		Bottom = 0,

		/// <summary>
		/// 中层
		/// </summary>
		Middle = 1,

		/// <summary>
		/// 上层
		/// </summary>
		Top =2,

		/// <summary>
		/// Loading层
		/// </summary>
		Loading=3
	}
}
