/*
 * Server-side contract: it registers connections against a server, answers a yes/no question per
 * player id, and hands out send buffers by index together with their size.
 */
namespace Core.KCPTool
{
    public interface IServerManager
    {
        void AddServerConnection(IServer iServer, IServerConnection iServerConnection);

        /// <summary>
        /// 是否本机玩家
        /// </summary>
        bool GetTcpServer(long playerId);
        byte[] GetSendBuffer(int index);
        int GetSendBufferSize();
    }
}
