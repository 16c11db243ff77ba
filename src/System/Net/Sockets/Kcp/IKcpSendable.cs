using System.Buffers;

namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// Accepts either contiguous bytes or a multi-segment sequence. options defaults to null, so
    /// callers may omit it.
    /// </summary>
    public interface IKcpSendable
    {
        /// <summary>
        /// 用户上层协议数据传输
        /// 发送数据，kcp将数据存入kcp的发送缓冲队列sndqueue
        /// </summary>
        /// <param name="span"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        int Send(ReadOnlySpan<byte> span, object options = null);

        /// <summary>
        /// 用户上层协议数据传输
        /// 序列化之后发送数据
        /// </summary>
        /// <param name="span"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        int Send(ReadOnlySequence<byte> span, object options = null);
    }
}
