using System;
using System.Net;

namespace Core.KCPTool
{
    /// <summary>
    /// A connection is found by either connectionID or playerId, so both must stay unique per
    /// server.
    /// </summary>
    public interface IServerConnection:IDisposable
    {
        /// <summary>
        /// isConnected is settable by callers, not only by the connection.
        /// </summary>
        public bool isConnected { get; set; }

        /// <summary>
        /// 连接的id
        /// </summary>
        public int connectionID { get; set; }

        /// <summary>
        /// A long, unlike the int connectionID. Keep the types distinct when passing ids.
        /// </summary>
        public long playerId { get; set; }
        
        /// <summary>
        /// Settable, so the remote address can change after creation.
        /// </summary>
        public IPEndPoint EndPoint { get; set; }
        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="dataSize"></param>
        int SendData(byte[] data,int dataSize);

        /// <summary>
        /// 定时调用
        /// </summary>
        void Update();
        
        /// <summary>
        /// 接收数据，存入kcp
        /// </summary>
        void ReceiveAsync();

        /// <summary>
        /// 接收外来数据，存入缓冲区
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        int Input(byte[] data);
    }
}
