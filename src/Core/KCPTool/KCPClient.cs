/*
 * Runs a KCP reliable session over a connected UDP socket and hands decoded messages to an
 * IClient. Connect first sends the raw 8-byte player id as a plain datagram. It then starts three
 * loops that share the socket, the Kcp instance and the connection flags: BeginRecv feeds
 * datagrams into Kcp, Update drives Kcp timers and the handshake and heartbeat timeouts, and
 * ReceiveAsyncThread takes whole messages out of Kcp and dispatches them by their first byte.
 * Outgoing messages go through SendToServer into Kcp, which passes segments back to Output for
 * sending, and Dispose stops all three loops by clearing isUpdate.
 */
using System;
using System.Buffers;
using System.Net;
using System.Net.Sockets;
using System.Net.Sockets.Kcp;
using System.Net.Sockets.Kcp.SimpleSegManager;
using System.Threading;
using Bramevan.Core;
using Bramevan.UTool;

namespace Core.KCPTool
{
    public class KCPClient : IKcpCallback, IDisposable, IClientConnection
    {
        public bool IsConnection { get; set; }

        public bool disconnect { get; set; }

        private byte[] buffer = new byte[2048];
        private byte[] sendBuffer = new byte[2048];
        private Socket socket;
        private Thread _udpClientThread;
        public long playerId = 0;

        private Thread _updateThread;
        private Thread _receiveThread;
        private IClient client;
        
        /// <summary>
        /// Tick time of the first handshake reply or the latest heartbeat; Update marks the link
        /// dead once this is more than 7 seconds old.
        /// </summary>
        private long lasetGetHandshakeTime = 0;
        /// <summary>
        /// Tick time at which Connect started, used for the 7-second handshake timeout.
        /// </summary>
        private long connectTime;
        private Kcp _kcp;
        public Kcp kcp
        {
            get { return _kcp; }
        }

        public IPEndPoint EndPoint { get; set; }
        /// <summary>
        /// Keeps the three worker loops running; Dispose clears it.
        /// </summary>
        private bool isUpdate;
        public bool isAwaitReConnect { get; set; }
        /// <summary>
        /// Completed by the ShakeHands reply or faulted by Update on timeout; Connect awaits it.
        /// </summary>
        private CTask _cTask;
        
        /// <summary>
        /// Returns only after the server's ShakeHands reply arrives on the dispatch thread. If no
        /// reply comes within 7 seconds, Update faults _cTask with a TimeoutException, and this
        /// method sets disconnect and rethrows it.
        /// </summary>
        public async CTask Connect(IPEndPoint endPoint, long playerId, IClient client)
        {
            _cTask = CTask.Create(false);
            connectTime = DateTime.Now.Ticks;
            try
            {
                this.client = client;
                this.playerId = playerId;
                isUpdate = true;
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.Connect(endPoint);
                _kcp = new Kcp(0, this);
                // KCP tuning: nodelay on, 40 ms internal interval, fast resend after 2 skipped
                // acks, congestion control off.
                kcp.NoDelay(1, 40, 2, 1);

                EndPoint = endPoint;
                _udpClientThread = new Thread(BeginRecv);
                _udpClientThread.Start();

                IsConnection = false;
                disconnect = false;
                // The player id goes out as a bare 8-byte datagram outside KCP, before any KCP
                // traffic.
                var data = SocketTool.LongToByte(playerId);
                socket.Send(data);

                _updateThread = new Thread(Update);
                _receiveThread = new Thread(ReceiveAsyncThread);

                _updateThread.Start();
                _receiveThread.Start();

                // Zero means no handshake time has been recorded, so the first ShakeHands reply
                // stamps the current time.
                lasetGetHandshakeTime = 0;

                await _cTask;
            }
            catch (Exception e)
            {
                disconnect = true;
                LogTool.Exception(e);
                throw;
            }
        }

        /// <summary>
        /// Requests game frame data with a 12-byte payload, the 8-byte player id followed by the
        /// 4-byte frame number. It is sent reliably through KCP with type GetGameFrameByte.
        /// </summary>
        public void ReConnect(IPEndPoint endPoint, int gameFrame)
        {
            var playerIdBytes = SocketTool.LongToByte(playerId);
            var gameFrameBytes = SocketTool.IntToByte(gameFrame);
            byte[] data = new byte[playerIdBytes.Length + gameFrameBytes.Length];
            Array.Copy(playerIdBytes, 0, data, 0, playerIdBytes.Length);
            Array.Copy(gameFrameBytes, 0, data, playerIdBytes.Length, gameFrameBytes.Length);
            SendToServer(SendDataType.GetGameFrameByte, data);
        }

        /// <summary>
        /// Kcp calls this when it has a segment to put on the wire. The first avalidLength bytes
        /// are copied out and sent on the connected UDP socket. A send failure drops the socket and
        /// marks the client disconnected, so later calls return early.
        /// </summary>
        public void Output(IMemoryOwner<byte> buffer, int avalidLength)
        {
            if (EndPoint == null || disconnect)
            {
                return;
            }
            var data = buffer.Memory.Span.Slice(0, avalidLength).ToArray();

            if (socket == null)
            {
                return;
            }

            try
            {
                socket.Send(data);
            }
            catch (Exception e)
            {
                if (socket != null)
                {
                    socket.Dispose();
                    socket = null;
                    disconnect = true;
                    IsConnection = false;
                }
            }

            buffer.Dispose();
        }

        /// <summary>
        /// Frames a message as one type byte followed by the payload and queues it in Kcp. The
        /// actual send happens later through Output when Kcp flushes. Example: an 8-byte payload
        /// becomes 9 bytes, with the type at index 0.
        /// </summary>
        public void SendToServer(SendDataType sendDataType,byte[] buffer)
        {
            var data = new byte[buffer.Length + 1];


            data[0] = (byte) sendDataType;
            Array.Copy(buffer, 0, data, 1, buffer.Length);
            kcp.Send(data.AsSpan().Slice(0, data.Length));
        }

        public void Finish()
        {
        }

        /// <summary>
        /// Polls Kcp every 5 ms until a complete message is available and returns a copy of it. It
        /// returns null once Dispose has cleared _udpClientThread, so the dispatch loop stops
        /// waiting.
        /// </summary>
        public byte[] ReceiveAsync()
        {
            var data = kcp.TryRecv();
            var Buffer = data.Item1;
            var avalidLength = data.Item2;
            while (Buffer == null)
            {
                Thread.Sleep(5);
                if (_udpClientThread == null)
                {
                    return null;
                }
                data = kcp.TryRecv();
                Buffer = data.Item1;
                avalidLength = data.Item2;
            }

            // The pooled buffer is disposed after its bytes are copied into a separate array for
            // the caller.
            using (Buffer) return Buffer.Memory.Span.Slice(0, avalidLength).ToArray();
        }

        /// <summary>
        /// Receive loop: peeks to see whether a datagram is waiting, reads it, and passes a
        /// right-sized copy to Kcp.Input. A socket error drops the socket and flags the disconnect,
        /// after which the loop idles until isUpdate is cleared.
        /// </summary>
        async void BeginRecv()
        {
            while (isUpdate)
            {
                try
                {
                    if (socket == null)
                    {
                        Thread.Sleep(3);
                        continue;
                    }

                    if (socket.Receive(buffer, SocketFlags.Peek) > 0)
                    {
                        var count = socket.Receive(buffer);
                        if (count > 0)
                        {   
                            try
                            {
                                var data = new byte[count];
                                Array.Copy(buffer, 0, data, 0, data.Length);
                                kcp.Input(data);
                            }
                            catch (Exception e)
                            {
                                LogTool.Exception(e);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LogTool.Log("链接断开");
                    socket?.Dispose();
                    socket = null;
                    disconnect = true;
                    IsConnection = false;
                }
                Thread.Sleep(3);
            }
            LogTool.Log("执行完成kcp_BeginRecv");
        }


        /// <summary>
        /// Timer loop, every 5 ms: advances Kcp so it can retransmit and flush, and watches
        /// timeouts of 70,000,000 ticks, which at 100 ns per tick is 7 seconds. While connected, 7
        /// seconds without a heartbeat marks the link disconnected. Before the handshake, 7 seconds
        /// after Connect faults the pending connect task.
        /// </summary>
        void Update()
        {
            while (isUpdate)
            {
                try
                {
                    kcp.Update(DateTimeOffset.UtcNow);

                    if (IsConnection)
                    {
                        if (DateTime.Now.Ticks - lasetGetHandshakeTime > 70000000L)
                        {
                            disconnect = true;
                            IsConnection = false;
                        }
                    }
                    else if (!_cTask.IsCompleted && DateTime.Now.Ticks - connectTime > 70000000L)
                    {
                        _cTask.SetException(new TimeoutException("握手超时"));
                    }

                    Thread.Sleep(5);
                }
                catch (Exception e)
                {
                    LogTool.Error(e);
                }
            }
            LogTool.Log("执行完成kcp_Update");
        }

        /// <summary>
        /// Dispatch loop: takes each message from ReceiveAsync and reads its type from byte 0. For
        /// Data messages it gunzips the bytes after the type and hands them to the client.
        /// ShakeHands and Heartbeat messages keep the whole frame, type byte included.
        /// </summary>
        void ReceiveAsyncThread()
        {
            while (isUpdate)
            {
                try
                {
                    var rFrame = ReceiveAsync();
                    if (rFrame == null)
                    {
                        Thread.Sleep(10);
                        continue;
                    }

                    SendDataType sendDataType = (SendDataType) rFrame[0];
                    byte[] data = null;
                    if (sendDataType == SendDataType.Data)
                    {
                        byte[] body = new byte[rFrame.Length - 1];
                        Array.Copy(rFrame, 1, body, 0, body.Length);
                        using (System.IO.MemoryStream inputMs = new System.IO.MemoryStream(body))
                        {
                            using (System.IO.MemoryStream outputMs = new System.IO.MemoryStream())
                            {
                                using (System.IO.Compression.GZipStream gzipStream =
                                       new System.IO.Compression.GZipStream(inputMs,
                                           System.IO.Compression.CompressionMode.Decompress))
                                {
                                    gzipStream.CopyTo(outputMs);
                                }

                                data = outputMs.ToArray();
                            }
                        }
                    }
                    else
                    {
                        data = rFrame;
                    }

                    switch (sendDataType)
                    {
                        case SendDataType.ShakeHands:
                            // Bytes 1 to 8 follow the type byte and hold the echoed player id; a
                            // mismatch is only logged, and the handshake still succeeds.
                            var serverClientId = SocketTool.ByteToLong(new byte[]
                                {data[1], data[2], data[3], data[4], data[5], data[6], data[7], data[8]});
                            if (serverClientId != playerId)
                            {
                                LogTool.Error("握手消息不对");
                            }

                            IsConnection = true;
                            isAwaitReConnect = false;
                            if (lasetGetHandshakeTime == 0)
                            {
                                lasetGetHandshakeTime = DateTime.Now.Ticks;
                            }

                            _cTask.SetResult();

                            break;
                        case SendDataType.Heartbeat:
                            if (IsConnection == false)
                            {
                                LogTool.Log("链接成功");
                            }

                            isAwaitReConnect = false;
                            IsConnection = true;
                            // Each heartbeat refreshes the timestamp that the 7-second watchdog in
                            // Update compares against.
                            lasetGetHandshakeTime = DateTime.Now.Ticks;
                            break;
                        case SendDataType.Data:
                            client?.ReceiveData(data);
                            break;
                    }
                }
                catch (Exception e)
                {
                    LogTool.Error(e);
                }
            }
        }

        /// <summary>
        /// Clearing isUpdate ends all three loops at their next check, and nulling _udpClientThread
        /// releases a waiting ReceiveAsync.
        /// </summary>
        public void Dispose()
        {
            isUpdate = false;
            _udpClientThread = null;
            socket?.Dispose();
            kcp?.Dispose();
            socket = null;
            _kcp = null;
        }
    }

    public class SendDataBuffer
    {
        public byte[] buffer;
        public EndPoint endPoint;
    }
}
