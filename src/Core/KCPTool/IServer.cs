using System;
using System.Net.Sockets.Kcp;

namespace Core.KCPTool
{
    /// <summary>
    /// 服务单位
    /// </summary>
    public interface IServer:IDisposable
    {
        /// <summary>
        /// 获取连接
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        IServerConnection GetConnection(int connectionId);
        /// <summary>
        /// An int argument picks the connectionId overload. Cast a player id stored in an int to
        /// long, or the wrong lookup runs.
        /// </summary>
        IServerConnection GetConnection(long playerId);

        /// <summary>
        /// 添加服务端连接
        /// </summary>
        /// <param name="playerId"></param>
        /// <param name="gameFrame"></param>
        /// <param name="iServerConnection"></param>
        void AddServerConnection(long playerId,int gameFrame,IServerConnection iServerConnection);
        /// <summary>
        /// 移出连接
        /// </summary>
        /// <param name="playerId"></param>
        void RemoveServerConnection(long  playerId);
        
        /// <summary>
        /// 检测服务端是否等待重连
        /// </summary>
        void ConnectionUpdate();
    }
}
