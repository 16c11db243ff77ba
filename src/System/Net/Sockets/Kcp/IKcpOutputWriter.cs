using System.Buffers;

namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// support pipeline .use it will improve at least 10% peformance.
    /// recommend use Microsoft.AspNetCore.Server.Kestrel.Pipelines impl 
    /// </summary>
    public interface IKcpOutputWriter : IBufferWriter<byte>
    {
        /// <summary>
        /// unflushed bytes .this property is typical for Microsoft.AspNetCore.Server.Kestrel.Pipelines
        /// </summary>
        int UnflushedBytes { get; }

        /// <summary>
        /// flush upper level buffer to network
        /// </summary>
        void Flush();
    }
}
