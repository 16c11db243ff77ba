using System.Buffers;

namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// Memory Pool Support. highly recommend
    /// use MemoryPool.Shared or BufferPool in MagicOnion impl
    /// </summary>
    public interface IRentable
    {
        /// <summary>
        /// Rent Memory . this will reduce GC Pressure
        /// </summary>
        /// <param name="length">cap buffer length,greater or equal to length</param>
        IMemoryOwner<byte> RentBuffer(int length);
    }
}
