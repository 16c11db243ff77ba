// Stand-in for the game server: accepts one TCPClient on 127.0.0.1, keeps the frames it receives and answers the handshake.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public class TcpGameServer : IDisposable
    {
        private const byte ShakeHands = 1;
        private readonly TcpListener listener;
        private readonly List<(byte type, byte[] body)> frames = new List<(byte type, byte[] body)>();
        private TcpClient client;

        public int Port { get; }

        /// <summary>Frames received so far: type byte and body.</summary>
        public (byte type, byte[] body)[] Frames
        {
            get { lock (frames) return frames.ToArray(); }
        }

        public TcpGameServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                client = listener.AcceptTcpClient();
                var stream = client.GetStream();
                var head = new byte[5];
                while (true)
                {
                    // A frame is a type byte, a 4-byte little-endian body length, then the body.
                    stream.ReadExactly(head);
                    var body = new byte[BitConverter.ToInt32(head, 1)];
                    stream.ReadExactly(body);
                    lock (frames) frames.Add((head[0], body));
                    if (head[0] == ShakeHands)
                    {
                        var reply = new byte[head.Length + body.Length];
                        head.CopyTo(reply, 0);
                        body.CopyTo(reply, head.Length);
                        stream.Write(reply);
                    }
                }
            }
            catch (Exception)
            {
                // The connection or the listener was closed.
            }
        }

        /// <summary>Closes the connection to the client.</summary>
        public void Close()
        {
            client?.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            Close();
        }
    }
}
