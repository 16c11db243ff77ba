using System;
using System.Net;

namespace Core.KCPTool
{
    /// <summary>
    /// Client side of a connection. It must be disposed when no longer needed.
    /// </summary>
    public interface IClientConnection:IDisposable
    {
        /// <summary>
        /// The connection and disconnect flags are separate, so both can be true at once.
        /// </summary>
        bool IsConnection { get; set; }
        /// <summary>
        /// Set off the main thread for the main thread to read.
        /// </summary>
        public bool disconnect { get; set; }//断开连接了，需要通知主线程

        /// <summary>
        /// 数据发送到服务端
        /// </summary>
        /// <param name="buffer"></param>
        void SendToServer(SendDataType sendDataType,
            byte[] buffer);

        /// <summary>
        /// 完成连接
        /// </summary>
        void Finish();

        /// <summary>
        /// 重连
        /// </summary>
        /// <param name="endPoint"></param>
        /// <param name="gameFrame"></param>
        void ReConnect(IPEndPoint endPoint ,int gameFrame);
        /// <summary>
        /// 是否等待重连
        /// </summary>
        public bool isAwaitReConnect { get; set; }
    }
}
