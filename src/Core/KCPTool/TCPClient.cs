/*
 * Runs a length-prefixed message protocol over a TCP socket and delivers decoded messages to an
 * IClient. Every message, in both directions, is one type byte, then a 4-byte payload length in
 * BitConverter byte order, then the payload. Connect opens the socket, starts the TheUpdate
 * receive thread, sends a ShakeHands message with the player id and waits on _cTask. Only
 * TheUpdate completes _cTask: either on the ShakeHands reply, or with serveError set when the
 * connection ends first. TheUpdate reassembles frames split across reads using the isBufferData,
 * lastBuffData, lastCount, lastSendType and weiBaoBuffData state.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Bramevan.Core;
using Bramevan.UTool;

namespace Core.KCPTool
{
    public class TCPClient : IClientConnection, IDisposable
    {
        private Socket socket;
        public bool IsConnection { get; set; }
        public bool isAwaitReConnect { get; set; }

        public bool disconnect { get; set; }

        /// <summary>
        /// Receive buffer; TheUpdate replaces it with a larger merged array when a header fragment
        /// is carried over.
        /// </summary>
        private byte[] buffData = new byte[6553];
        /// <summary>
        /// True while a frame's payload is only partly received: lastBuffData holds the bytes so
        /// far, lastCount the full payload length and lastSendType its type byte.
        /// </summary>
        private bool isBufferData;
        private byte[] lastBuffData;
        private int lastCount = 0;
        private byte lastSendType = 0;
        /// <summary>
        /// Header fragment of fewer than 5 bytes left at the end of a read, to be prepended to the
        /// next read.
        /// </summary>
        private byte[] weiBaoBuffData;
        private Thread _receiveThread;
        private IClient client;
        private long playerId;
        private bool isFinish;
        /// <summary>
        /// Set when the connect fails, or when the connection ends before the handshake reply, so
        /// callers can tell that Connect returned without connecting.
        /// </summary>
        public bool serveError = false;
        /// <summary>
        /// Makes a second Connect call return at once while a socket connect is still in progress.
        /// </summary>
        private bool isStartConnect = false;
        private CTask _cTask;
        
        /// <summary>
        /// A connect failure is not thrown: it is logged, serveError is set and the method returns.
        /// </summary>
        public async Task Connect(IPEndPoint endPoint, long playerId, IClient client)
        {
            if (isStartConnect)
            {
                return;
            }
            serveError = false;
            _cTask = CTask.Create(false);
            isStartConnect = true;
            this.client = client;
            this.playerId = playerId;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                await socket.ConnectAsync(endPoint);
                isStartConnect = false;
            }
            catch (Exception e)
            {
                socket?.Dispose();
                disconnect = true;
                LogTool.Exception(e);
                isStartConnect = false;
                serveError = true;
                return;
            }

            IsConnection = false;
            disconnect = false;
            // The receive thread has to be running for _cTask to complete, since only TheUpdate
            // resolves it.
            _receiveThread = new Thread(TheUpdate);
            _receiveThread.Start();
            var data = SocketTool.LongToByte(playerId);

            this.SendToServer(SendDataType.ShakeHands, data);

            await _cTask;
        }

        /// <summary>
        /// Requests game frame data with a 12-byte payload, the 8-byte player id followed by the
        /// 4-byte frame number.
        /// </summary>
        public async void ReConnect(IPEndPoint endPoint, int gameFrame)
        {
            var playerIdBytes = SocketTool.LongToByte(playerId);
            var gameFrameBytes = SocketTool.IntToByte(gameFrame);
            byte[] data = new byte[playerIdBytes.Length + gameFrameBytes.Length];
            Array.Copy(playerIdBytes, 0, data, 0, playerIdBytes.Length);
            Array.Copy(gameFrameBytes, 0, data, playerIdBytes.Length, gameFrameBytes.Length);
            SendToServer(SendDataType.GetGameFrameByte, data);
        }

        /// <summary>
        /// Receive loop: reads up to the buffer size and walks the bytes frame by frame, with i
        /// moving past each header and then by bufferCount past each payload. It exits when Receive
        /// returns 0 or less, when Receive throws (including after Dispose closes the socket), or
        /// when socket becomes null.
        /// </summary>
        void TheUpdate()
        {
            while (socket != null)
            {
                try
                {
                    int length = socket.Receive(buffData);
                    if (length <= 0)
                    {
                        Thread.Sleep(1);
                        break;
                    }

                    try
                    {
                        int bufferCount = 0;
                        for (int i = 0; i < length; i += bufferCount)
                        {
                            byte[] buffer = null;
                            byte sendType = 0;
                            bufferCount = 0;

                            if (!isBufferData)
                            {
                                // A stored header fragment is joined with this read at the front
                                // of a new buffer of at least 6553500 bytes, and parsing restarts
                                // at index 0 over the combined length. Example: 3 leftover bytes
                                // plus a 100-byte read give length 103.
                                if (weiBaoBuffData != null)
                                {
                                    int copyCount = 6553500;
                                    if (length + weiBaoBuffData.Length > copyCount)
                                    {
                                        copyCount = length + weiBaoBuffData.Length;
                                    }

                                    var byteData = new byte[copyCount];
                                    Array.Copy(weiBaoBuffData, 0, byteData, 0, weiBaoBuffData.Length);
                                    Array.Copy(buffData, 0, byteData, weiBaoBuffData.Length, length);
                                    buffData = byteData;
                                    length += weiBaoBuffData.Length;
                                    // If the combined bytes still number fewer than 6, all of them
                                    // are kept and parsing waits for the next read.
                                    if (length < 6)
                                    {
                                        weiBaoBuffData = new byte[length];
                                        Array.Copy(buffData, i, weiBaoBuffData, 0, length);
                                        break;
                                    }

                                    weiBaoBuffData = null;
                                }
                                else if (length - i < 5)
                                {
                                    weiBaoBuffData = new byte[length - i];
                                    Array.Copy(buffData, i, weiBaoBuffData, 0, length - i);
                                    break;
                                }
                            }

                            if (isBufferData == false)
                            {
                                // Header: the type byte is at i, followed by four length bytes;
                                // after this block, i points at the first payload byte.
                                sendType = buffData[i];
                                i++;
                                byte[] bytes = {buffData[i], 0, 0, 0};
                                i++;
                                bytes[1] = buffData[i];
                                i++;
                                bytes[2] = buffData[i];
                                i++;
                                bytes[3] = buffData[i];
                                i++;
                                bufferCount = SocketTool.ByteToInt(bytes);
                                // The payload runs past this read, so the part present is saved
                                // and the next read continues the frame.
                                if (i + bufferCount > length)
                                {
                                    lastBuffData = new byte[length - i];
                                    lastCount = bufferCount;
                                    lastSendType = sendType;
                                    Array.Copy(buffData, i, lastBuffData, 0, lastBuffData.Length);
                                    isBufferData = true;
                                    break;
                                }
                                else
                                {
                                    buffer = new byte[bufferCount];
                                    Array.Copy(buffData, i, buffer, 0, buffer.Length);
                                }
                            }
                            else
                            {
                                // Continuation runs at the start of a read, so i is 0. If the
                                // bytes still missing exceed this whole read, all of it is
                                // appended and parsing waits again.
                                if (lastCount - lastBuffData.Length > length)
                                {
                                    byte[] mergedBuffer = new byte[lastBuffData.Length + length];
                                    Array.Copy(lastBuffData, 0, mergedBuffer, 0, lastBuffData.Length);
                                    Array.Copy(buffData, 0, mergedBuffer, lastBuffData.Length, length);
                                    lastBuffData = mergedBuffer;
                                    break;
                                }
                                else if (lastBuffData != null)
                                {
                                    // Otherwise the frame is completed: bufferCount is the missing
                                    // part, so the loop then advances i past it to the next frame.
                                    // Example: lastCount 10000 with 6000 held takes 4000 bytes
                                    // from this read.
                                    isBufferData = false;
                                    sendType = lastSendType;
                                    buffer = new byte[lastCount];
                                    bufferCount = lastCount - lastBuffData.Length;
                                    Array.Copy(lastBuffData, 0, buffer, 0, lastBuffData.Length);
                                    Array.Copy(buffData, i, buffer, lastBuffData.Length, bufferCount);
                                }
                            }

                            SendDataType sendDataType = (SendDataType) sendType;
                            // Data payloads are gzip-compressed; other types are passed on as
                            // received.
                            if (sendDataType == SendDataType.Data)
                            {
                                using (System.IO.MemoryStream inputMs = new System.IO.MemoryStream(buffer))
                                {
                                    using (System.IO.MemoryStream outputMs = new System.IO.MemoryStream())
                                    {
                                        using (System.IO.Compression.GZipStream gzipStream =
                                               new System.IO.Compression.GZipStream(inputMs,
                                                   System.IO.Compression.CompressionMode.Decompress))
                                        {
                                            gzipStream.CopyTo(outputMs);
                                        }

                                        buffer = outputMs.ToArray();
                                    }
                                }
                            }

                            switch (sendDataType)
                            {
                                // A ShakeHands reply completes the pending Connect; its payload is
                                // not checked.
                                case SendDataType.ShakeHands:
                                    IsConnection = true;
                                    isAwaitReConnect = false;
                                    _cTask.SetResult();
                                    LogTool.Log("握手成功");
                                    break;
                                case SendDataType.Data:
                                    client?.ReceiveData(buffer);
                                    break;
                            }
                        }       
                    }
                    catch (Exception e)
                    {
                        LogTool.Exception(e);
                    }
                }
                catch (Exception e)
                {
                    break;
                }
                
                Thread.Sleep(1);
            }

            // When the loop ends the link is marked down. If the handshake never arrived, Connect
            // is released with serveError set instead of waiting forever.
            IsConnection = false;
            disconnect = true;
            if (!_cTask.IsCompleted)
            {
                serveError = true;
                _cTask.SetResult();
            }
            LogTool.Log("服务器执行完毕");
        }

        /// <summary>
        /// Builds the frame: the type byte, then the payload length from IntToByte in bytes 1 to 4,
        /// then the payload. Example: an 8-byte player id becomes a 13-byte frame. Send errors are
        /// only logged.
        /// </summary>
        public void SendToServer(SendDataType sendDataType, byte[] buffer)
        {
            byte[] data = new byte[buffer.Length + 5];
            data[0] = (byte) sendDataType;
            var lengthBytes = SocketTool.IntToByte(buffer.Length);
            data[1] = lengthBytes[0];
            data[2] = lengthBytes[1];
            data[3] = lengthBytes[2];
            data[4] = lengthBytes[3];
            Array.Copy(buffer, 0, data, 5, buffer.Length);
            try
            {
                socket.Send(data);
            }
            catch (Exception e)
            {
                LogTool.Exception(e);
            }
        }

        public void Finish()
        {
            isFinish = true;
        }

        /// <summary>
        /// Closing the socket makes a blocked Receive in TheUpdate throw and end the loop, and the
        /// null socket also stops it at the next check.
        /// </summary>
        public void Dispose()
        {
            socket?.Close();
            socket?.Dispose();
            socket = null;
            _receiveThread = null;
        }
    }
}
