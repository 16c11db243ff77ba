/*
 * Tests for the TCP game client, the little-endian helpers, the download helper and the
 * certificate check. The client runs either against TcpGameServer, which records the frames it
 * receives, or against a raw TcpListener that plays the server side by hand. Frames as built here
 * are one type byte, a four-byte little-endian body length, then the body. The handshake body is
 * the eight-byte id given to Connect.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Core.AssetLoadTool.Asset;
using Core.KCPTool;
using GameServer;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Polls up to 400 times at 5 ms, about two seconds. It checks once more at the end so that a
    /// success during the last wait still counts.
    /// </summary>
    private static bool WaitFor(Func<bool> done)
    {
        for (int i = 0; i < 400 && !done(); i++)
        {
            Thread.Sleep(5);
        }
        return done();
    }

    [Fact]
    public async Task TcpClientConnectsAfterHandshakeAndFramesReachServer()
    {
        using var server = new TcpGameServer();
        var endPoint = new IPEndPoint(IPAddress.Loopback, server.Port);
        var client = new TCPClient();
        try
        {
            // The second argument, 7, reaches the server as the handshake body.
            await client.Connect(endPoint, 7, null).WaitAsync(TimeSpan.FromSeconds(3));
            Assert.True(client.IsConnection);

            // 300000 bytes cycling from 0 to 255, far larger than the other frames, which must
            // still arrive whole as one frame body.
            var big = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            client.SendToServer(SendDataType.Heartbeat, new byte[] { 9 });
            client.SendToServer(SendDataType.Data, big);
            // ReConnect sends a GetGameFrameByte frame whose body is the Connect id 7 as a long,
            // followed by 42 as an int.
            client.ReConnect(endPoint, 42);
            // Four frames arrive in send order: handshake, heartbeat, data and the ReConnect
            // frame.
            Assert.True(WaitFor(() => server.Frames.Length == 4));

            var frames = server.Frames;
            Assert.Equal((byte)SendDataType.ShakeHands, frames[0].type);
            Assert.Equal(7L, SocketTool.ByteToLong(frames[0].body));
            Assert.Equal(new byte[] { 9 }, frames[1].body);
            Assert.Equal((byte)SendDataType.Data, frames[2].type);
            Assert.Equal(big, frames[2].body);
            Assert.Equal((byte)SendDataType.GetGameFrameByte, frames[3].type);
            Assert.Equal(SocketTool.LongToByte(7).Concat(SocketTool.IntToByte(42)), frames[3].body);
        }
        finally
        {
            client.Dispose();
        }
    }

    [Fact]
    public async Task TcpClientMarksItselfDisconnectedWhenServerCloses()
    {
        using var server = new TcpGameServer();
        var client = new TCPClient();
        try
        {
            await client.Connect(new IPEndPoint(IPAddress.Loopback, server.Port), 1, null).WaitAsync(TimeSpan.FromSeconds(3));
            server.Close();
            // The client notices the closed socket on its own; the test only polls the flag.
            Assert.True(WaitFor(() => client.disconnect));
            Assert.False(client.IsConnection);
        }
        finally
        {
            client.Dispose();
        }
    }

    [Fact]
    public async Task TcpClientConnectReturnsWithErrorFlagsWithoutServer()
    {
        // Binding to port 0 yields a free port, and stopping the listener leaves nothing listening
        // there.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var endPoint = (IPEndPoint)listener.LocalEndpoint;
        listener.Stop();
        var client = new TCPClient();
        // Connect completes without throwing and reports the failure through serveError and
        // disconnect.
        await client.Connect(endPoint, 1, null).WaitAsync(TimeSpan.FromSeconds(3));
        Assert.True(client.serveError);
        Assert.True(client.disconnect);
    }

    [Fact]
    public async Task TcpClientReadsHandshakeSplitAcrossReads()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var client = new TCPClient();
        try
        {
            var connect = client.Connect((IPEndPoint)listener.LocalEndpoint, 3, null);
            using var socket = listener.AcceptSocket();
            // 13 bytes in all: the type byte, four length bytes holding 8, and an eight-byte body
            // holding the id 3.
            var reply = new byte[] { (byte)SendDataType.ShakeHands }.Concat(SocketTool.IntToByte(8)).Concat(SocketTool.LongToByte(3)).ToArray();
            // Part of the head, the rest of it with part of the body, then the rest of the body.
            foreach (var piece in new[] { reply[..3], reply[3..8], reply[8..] })
            {
                socket.Send(piece);
                Thread.Sleep(50);
            }
            await connect.WaitAsync(TimeSpan.FromSeconds(3));
            Assert.True(client.IsConnection);
        }
        finally
        {
            client.Dispose();
            listener.Stop();
        }
    }

    /// <summary>
    /// Keeps the last data the client hands over.
    /// </summary>
    private class DataClient : IClient
    {
        public byte[] Data;
        public int GetGameFrame() => 0;
        public void ReceiveData(byte[] data) => Data = data;
    }

    [Fact]
    public async Task TcpClientHandsDataFramesToItsClient()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var client = new TCPClient();
        var receiver = new DataClient();
        try
        {
            var connect = client.Connect((IPEndPoint)listener.LocalEndpoint, 3, receiver);
            using var socket = listener.AcceptSocket();
            var zipped = new MemoryStream();
            using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
            {
                // The data body is gzip-compressed. ReceiveData gets 5, 6, 7, so the client
                // decompresses it first.
                gzip.Write(new byte[] { 5, 6, 7 });
            }
            var body = zipped.ToArray();
            // The handshake and the data frame go out in one send, so the client must split them
            // by their length fields.
            socket.Send(new byte[] { (byte)SendDataType.ShakeHands }.Concat(SocketTool.IntToByte(8)).Concat(SocketTool.LongToByte(3))
                .Append((byte)SendDataType.Data).Concat(SocketTool.IntToByte(body.Length)).Concat(body).ToArray());
            await connect.WaitAsync(TimeSpan.FromSeconds(3));
            Assert.True(WaitFor(() => receiver.Data != null));
            Assert.Equal(new byte[] { 5, 6, 7 }, receiver.Data);
        }
        finally
        {
            client.Dispose();
            listener.Stop();
        }
    }

    [Fact]
    public void SocketToolConvertsLittleEndian()
    {
        // 257 is 0x0101, and the low byte comes first: 1, 1, 0, 0.
        Assert.Equal(new byte[] { 1, 1, 0, 0 }, SocketTool.IntToByte(257));
        Assert.Equal(-5, SocketTool.ByteToInt(SocketTool.IntToByte(-5)));
        Assert.Equal(long.MinValue + 3, SocketTool.ByteToLong(SocketTool.LongToByte(long.MinValue + 3)));
        Assert.Equal(8, SocketTool.LongToByte(1).Length);
    }

    [Fact]
    public void WXDownloadReportsFileAndMissingFile()
    {
        EngineLoop.Reset();
        // A throwaway listener finds a free port for the HttpListener.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using var http = new HttpListener();
        http.Prefixes.Add($"http://127.0.0.1:{port}/");
        http.Start();
        new Thread(() =>
        {
            try
            {
                // The loop ends when GetContext throws after the listener is disposed. The empty
                // catch lets the background thread finish quietly.
                while (http.IsListening)
                {
                    var context = http.GetContext();
                    // Answers 200 only for /file.txt and 404 for anything else. Both replies carry
                    // the same three bytes, so only the status decides the callback.
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/file.txt" ? 200 : 404;
                    context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();

        bool? file = null, missing = null;
        WXDownload.Instance.DownLoad($"http://127.0.0.1:{port}/file.txt", "file.txt", ok => file = ok);
        WXDownload.Instance.DownLoad($"http://127.0.0.1:{port}/none.txt", "none.txt", ok => missing = ok);
        // RunUntil keeps ticking until both callbacks have reported.
        Assert.True(EngineLoop.RunUntil(() => file != null && missing != null));
        Assert.True(file);
        Assert.False(missing);
    }

    private class CertificateProbe : CustomCertificateHandler
    {
        /// <summary>
        /// Calls ValidateCertificate from a subclass so the test can pass it raw bytes.
        /// </summary>
        public bool Check(byte[] data) => ValidateCertificate(data);
    }

    [Fact]
    public void CertificateHandlerRefusesEmptyGarbledAndSelfSigned()
    {
        var probe = new CertificateProbe();
        Assert.False(probe.Check(null));
        Assert.False(probe.Check(new byte[0]));
        Assert.False(probe.Check(new byte[] { 1, 2, 3 }));

        using var rsa = RSA.Create(2048);
        var request = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // This certificate is valid from a day ago to a day ahead and well formed. It is still
        // self-signed, so it must be refused.
        using var selfSigned = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        Assert.False(probe.Check(selfSigned.RawData));
    }
}
