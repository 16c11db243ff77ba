using System.Buffers;
namespace System.Net.Sockets.Kcp
{
    /// <summary>
    /// Segement Rent/Return
    /// </summary>
    public interface ISegmentManager<Segment> where Segment:IKcpSegment
    {
        /// <summary>
        /// rent segment and fill it
        /// </summary>
        /// <param name="appendDateSize">Data original populated size</param>
        Segment Alloc(int appendDateSize);
        /// <summary>
        /// The counterpart to Alloc. The generic constraint lets both work with any IKcpSegment
        /// type.
        /// </summary>
        void Free(Segment seg);
    }
}
