using System.Buffers;
using System.Threading.Tasks;

namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// With PipeLine Support
    /// </summary>
    public interface IKcpIO : IKcpSendable, IKcpInputable
    {
        /// <summary>
        /// Data Receive by IBufferWriter
        /// </summary>
        /// <param name="writer">user provided writer, normally ArrayBufferWriter or PipeWriter</param>
        /// <param name="options">recv option, for transient transmit behavior such as flag </param>
        ValueTask RecvAsync(IBufferWriter<byte> writer, object options = null);

        /// <summary>
        /// Data Receive by ArraySegment
        /// </summary>
        /// <param name="buffer">user procvided buffer</param>
        /// <param name="options">recv option, for transient transmit behavior such as flag </param>
        /// <returns>length of data received</returns>
        ValueTask<int> RecvAsync(ArraySegment<byte> buffer, object options = null);

        /// <summary>
        /// Output Callback . This method will  excute user provided callback frequently
        /// </summary>
        ValueTask OutputAsync(IBufferWriter<byte> writer, object options = null);
    }
}
