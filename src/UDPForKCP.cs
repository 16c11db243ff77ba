/*
 * Carries KCP over a UdpClient. The constructor binds the local port, optionally connects to the
 * remote endpoint, creates Kcp with the conversation id, and starts a thread that passes each
 * received datagram to kcp.Input. Kcp calls Output to send segments to EndPoint. SendAsync queues
 * data into kcp, and ReceiveAsync polls TryRecv until a full message arrives.
 */
using System;
using System.Buffers;
using System.Net;
using System.Net.Sockets;
using System.Net.Sockets.Kcp;
using System.Net.Sockets.Kcp.SimpleSegManager;
using System.Threading;

public class UDPForKCP : IKcpCallback, System.IDisposable
{
    private UdpClient client;
    private Thread _udpClientThread;
    public int myPort;
    public int ycPort;
    public bool isLockSend;
    public object LockObject;
    public bool isConnect;

    public UDPForKCP()
    {
       
    }

    public UDPForKCP(int port, uint conv) : this(port, null, conv)
    {
        
    }

    public UDPForKCP(int port, IPEndPoint endPoint, uint conv)
    {
        myPort = port;
        client = new UdpClient(port);
        if (endPoint != null)
        {
            client.Connect(endPoint);
            isConnect = true;
        }
        this._kcp = new Kcp(conv, this);
        // NoDelay(1, 40, 2, 0): nodelay on, a 40 ms internal interval, fast resend after 2 skipped
        // acks, and congestion control left on.
        kcp.NoDelay(1, 40, 2, 0); //fast模式。
        this.EndPoint = endPoint;
      
        _udpClientThread = new Thread(BeginRecv);
        _udpClientThread.Start();
    }

    private Kcp _kcp;
    public Kcp kcp => _kcp;
    public IPEndPoint EndPoint { get; set; }

    public void Output(IMemoryOwner<byte> buffer, int avalidLength)
    {
        // Output is dropped while no EndPoint is set.
        if (EndPoint == null)
        {
            return;
        }

        // Copies the valid bytes before disposing the owner, so the send does not use memory that
        // Kcp may reuse.
        byte[] datagram = buffer.Memory.Span.Slice(0, avalidLength).ToArray();
        buffer.Dispose();

        // When isLockSend is set, LockObject must be assigned first, because lock throws on null.
        if (isLockSend)
        {
            lock (LockObject)
            {
                // A connected client sends to its own endpoint, and takes none here.
                client.Send(datagram, datagram.Length, isConnect ? null : EndPoint);
            }       
        }
        else
        {
            if (isConnect)
            {
                client.Send(datagram, datagram.Length);
            }
            else
            {
                client.Send(datagram, datagram.Length, EndPoint);
            }
        }

    }


    public async void SendAsync(byte[] datagram, int bytes)
    {
        kcp.Send(datagram.AsSpan().Slice(0, bytes));
    }

    public byte[] ReceiveAsync()
    {
        // Returns a new array per message. If Dispose clears the thread field during the 5 ms
        // polling, it returns null instead.
        var (buffer, length) = kcp.TryRecv();
        while (buffer == null)
        {
            Thread.Sleep(5);
            if (_udpClientThread == null)
                return null;
            (buffer, length) = kcp.TryRecv();
        }

        using (buffer) return buffer.Memory.Span.Slice(0, length).ToArray();
    }

    /// <summary>
    /// Runs until Dispose clears the thread field; what the freed client or kcp then throws is
    /// caught here, since nothing outside an async void method can catch it.
    /// </summary>
    private async void BeginRecv()
    {
        while (_udpClientThread != null)
        {
            try
            {
                var udpReceiveResult = await client.ReceiveAsync();

                kcp.Input(udpReceiveResult.Buffer);
            }
            catch
            {
            }
        }
    }




    public void Dispose()
    {
        // Cleared first so BeginRecv stops looping and any waiting ReceiveAsync returns null on
        // its next check.
        _udpClientThread = null;
        client?.Dispose();
        kcp?.Dispose();
        client = null;
        _kcp = null;
    }
}
