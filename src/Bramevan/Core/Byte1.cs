/*
 * Fixed-size structs with no members except private fields that nothing reads; each type is useful
 * only for its byte size. Each holds either one primitive (byte, short, int or long for 1, 2, 4 or
 * 8 bytes) or two copies of the next smaller struct. From Byte16 up, the size doubles at each
 * step: Byte32 = 2 × Byte16 = 4 × Byte8 = 32 bytes.
 */
namespace Bramevan.Core
{
    /// <summary>
    /// One byte wide. Byte2 below gets its two bytes from a single short instead of two Byte1
    /// fields.
    /// </summary>
    internal struct Byte1
    {
        private byte a;
    }

    internal struct Byte2
    {
        private short a;
    }

    /// <summary>
    /// 长度为8的Byte数组
    /// </summary>
    internal struct Byte8
    {
        // ReSharper disable once NotAccessedField.Local
        private long a1;
    }

    /// <summary>
    /// 长度为16的Byte数组
    /// </summary>
    internal struct Byte16
    {
        private Byte8 a1;
        private Byte8 a2;
    }

    /// <summary>
    /// 长度为32的Byte数组
    /// </summary>
    internal struct Byte32
    {
        private Byte16 a1;
        private Byte16 a2;
    }

    /// <summary>
    /// 长度为64的Byte数组
    /// </summary>
    internal struct Byte64
    {
        private Byte32 a1;
        private Byte32 a2;
    }

    /// <summary>
    /// 长度为4的Byte数组
    /// </summary>
    internal struct Byte4
    {
        // ReSharper disable once NotAccessedField.Local
        private int a1;
    }


    /// <summary>
    /// Two Byte64 halves make 128 bytes. The same doubling carries on through Byte256, Byte512,
    /// Byte1024, Byte2048 and Byte4096 up to Byte8192, which is 8192 bytes.
    /// </summary>
    internal struct Byte128
    {
        private Byte64 a1;
        private Byte64 a2;
    }


    internal struct Byte256
    {
        private Byte128 a1;
        private Byte128 a2;
    }


    internal struct Byte512
    {
        private Byte256 a1;
        private Byte256 a2;
    }


    internal struct Byte1024
    {
        private Byte512 a1;
        private Byte512 a2;
    }

    internal struct Byte2048
    {
        private Byte1024 a1;
        private Byte1024 a2;
    }


    internal struct Byte4096
    {
        private Byte2048 a1;
        private Byte2048 a2;
    }

    internal struct Byte8192
    {
        private Byte4096 a1;
        private Byte4096 a2;
    }
}
