namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// 内部配置
    /// </summary>
    public interface IKcpSetting
    {
        /// <summary>
        /// 更新ICALL
        /// Interval 毫秒时间间隔
        /// </summary>
        /// <param name="interval"></param>
        /// <returns></returns>
        int Interval(int interval);

        /// <summary>
        /// 快速模式
        /// 当发现缺少一个按序的“分片”，那么立刻重传。而传统的KCP则会让后面的包不断ACK标记前面这个包（但是只有间隔比resendskip大才会实际重传）
        /// <para>1. nodelay 0：正常模式 或者 快速模式。 默认是正常模式</para>
        /// <para>2. interval 50：定时器的最小间隔时间，interval越大依赖kcp定时器越多、则会导致发送机会处理越少丢失机会越多</para>
        /// <para>3. resend 0：默认关闭快速重传。resend设置为0表示遇到重复的ACK时起不到快速重传的作用。如果设置2那么遇到2个重复的ACK时会快速重传</para>
        /// <para>4. nc 0：默认关闭拥塞控制（拥塞控制用于保护网络整体安全）。如果你希望保护网络，则可以设置为1，传统TCP会要求这个 </para>
        /// </summary>
        /// <param name="nodelay"></param>
        /// <param name="interval"></param>
        /// <param name="resend"></param>
        /// <param name="nc"></param>
        /// <returns></returns>
        int NoDelay(int nodelay, int interval, int resend, int nc);

        /// <summary>
        /// 设置MTU维护缓冲区 大小
        /// </summary>
        /// <param name="mtu"></param>
        /// <returns></returns>
        int SetMtu(int mtu = 1400);

        /// <summary>
        /// 发送窗口和接收窗口设置
        /// <para>窗口的意思是一次性能发送和接收多少个kcp包，此值默认设置为32和128</para>
        /// <para>比如设置发送窗口是10，那么超过10就会发送等待，收到ACK才从发送缓冲区、等待队列中删除该包并向等待队列中移动一个包到发送缓冲区</para>
        /// <para>这个窗口设置会限制其他控制：滑动窗口控制</para>
        /// </summary>
        /// <param name="sndwnd"></param>
        /// <param name="rcvwnd"></param>
        /// <returns></returns>
        int WndSize(int sndwnd = 32, int rcvwnd = 128);
    }
}
