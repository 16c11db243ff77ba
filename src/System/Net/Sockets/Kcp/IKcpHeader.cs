namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// The header fields are conv 4, cmd 1, frg 1, wnd 2, ts 4, sn 4, una 4 and len 4 bytes. That
    /// totals 24, the minimum packet size noted for IKcpCallback. conv must match on both ends.
    /// Only len has no setter. sn, una and ts are uint, so they wrap at 2^32.
    /// </summary>
    public interface IKcpHeader
    {
        /// <summary>
        /// conv会话编号, 两端一致
        /// </summary>
        uint conv { get; set; }

        /// <summary>
        /// 命令类型，四种命令类型：
        /// <para>1. IKCP_CMD_PUSH(82)代表发送数据</para>
        /// <para>2. IKCP_CMD_ACK(83)代表确认收到数据</para>
        /// <para>3. IKCP_CMD_WASK(84)代表询问对方窗口大小</para>
        /// <para>4. IKCP_CMD_WINS(85)代表告诉对方自己的窗口大小</para>
        /// <para>这其实都好理解，收到对方发来的PUSH需要回应ACK，收到对方发来ASK需要回应WINS。</para>
        /// </summary>
        byte cmd { get; set; }

        /// <summary>
        /// 代表分片剩余的数量
        /// <para>假设如果要发180字节，每个KCP包最大载荷是50（默认是1400，我改小了看着方便），</para>
        /// <para>那么需要切分为4个包，每个小包就是1个分片。</para>
        /// <para>四个分片从前发送分别是：3，2，1，0 </para>
        /// <para>最后一个分片的frg必是0，这样对方才能知道一个数据一结尾了</para>
        /// </summary>
        byte frg { get; set; }

        /// <summary>
        /// 发送端本地接收窗口大小
        /// </summary>
        ushort wnd { get; set; }

        /// <summary>
        /// 发送时刻
        /// </summary>
        uint ts { get; set; }

        /// <summary>
        /// 分片编号sn
        /// </summary>
        uint sn { get; set; }

        /// <summary>
        /// 确认接收，远端已经实际收到了小于这个una的包
        /// <para>表示我期望的下一个包的sn是这个</para>
        /// <para>`snd_una` of B = `rcv_nxt` of A</para>
        /// <para>假设A向B发送2个kcp用户包，序列号是0和1，每个包载荷50个字节，</para>
        /// <para>B收到0号包时，即是收到50字节时，立刻给A回应ACK seq 1</para>
        /// <para>seq 1代表我想收到1号包（给发送者），即告诉A 0号包我已经确认成功接收。</para>
        /// <para>而此时B收到1号包，进行一样的操作ACK seq 2回应给A。</para>
        /// <para>Kcp会对重复的kcp包（重发，但也会收到ACK回应，但是由于回应没及时发送，</para>
        /// <para>超时导致发送端认为这个分片丢包了）会进行丢弃，虽然接收到并且会回应ACK</para>
        /// </summary>
        uint una { get; set; }

        /// <summary>
        /// 代表这个包的长度
        /// </summary>
        public uint len { get; }
    }
}
