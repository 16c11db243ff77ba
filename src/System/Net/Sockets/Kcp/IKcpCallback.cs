using System.Buffers;

namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// Output 传输底层数据的回调，需要自行实现
    /// 底层发送函数实际发送的数据，至少为包头长度  24字节
    /// </summary>
    public interface IKcpCallback
    {
        /// <summary>
        /// 执行Update时或者此时的包大于MTU，在需要发送数据时，会调用此回调Callback
        /// <para>指定需要发送的缓冲区，并且表明此缓冲区的数据的有效长度，提供操作系统Socket发送使用</para>
        /// </summary>
        /// <param name="buffer">待发送的数据，使用后应当释放缓冲区</param>
        /// <param name="avalidLength">缓冲区数据起始到有效数据的长度，一般来说此长度等于缓冲区长度。</param>
        void Output(IMemoryOwner<byte> buffer, int avalidLength);
    }
}
