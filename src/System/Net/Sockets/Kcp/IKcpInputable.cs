using System.Buffers;

namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// 底层协议输入ikcp_input
    /// </summary>
    public interface IKcpInputable
    {
        /// <summary>
        /// 底层协议输入ikcp_input
        /// 有效数据0到len的长度，一次性输入
        /// <para>上层协议层=>下层协议层，应该由下层协议底层传输之后，通过Input输入给上层协议数据</para>
        /// </summary>
        /// <param name="span"></param>
        int Input(ReadOnlySpan<byte> span);

        /// <summary>
        /// 底层协议输入ikcp_input
        /// </summary>
        /// <param name="span"></param>
        int Input(ReadOnlySequence<byte> span);
    }
}
