/*
 * Single KCP update entry point that takes a caller-supplied timestamp by readonly reference.
 */
namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// 根据给的时间刷新指定缓冲区
    /// </summary>
    public interface IKcpUpdate
    {
        void Update(in DateTimeOffset time);
    }
}
