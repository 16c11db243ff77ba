using System;

namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// Adds resend bookkeeping to the header. Encode writes into a caller-supplied span and returns
    /// an int. data is exposed as a Span view.
    /// </summary>
    public interface IKcpSegment : IKcpHeader
    {
        /// <summary>
        /// 记录超时重传的时间
        /// </summary>
        uint resendts { get; set; }

        /// <summary>
        /// 记录Rtt计算出的超时时间RTO，当发送时会将rto拷贝到这里来
        /// </summary>
        uint rto { get; set; }

        /// <summary>
        /// 记录被跳过的次数（不按mtu的小包），如果跳过的次数超过了kcp的重传机制：快速重传
        /// </summary>
        uint fastack { get; set; }

        /// <summary>
        /// 判断包是否超时
        /// </summary>
        uint xmit { get; set; }

        /// <summary>
        /// 数据部分
        /// </summary>
        Span<byte> data { get; }

        /// <summary>
        /// 编码
        /// </summary>
        int Encode(Span<byte> buffer);
    }
}
