/*
 * Static conversions between int or long values and byte arrays via BitConverter, so byte order is
 * the machine's; both clients use them for player ids, frame numbers and TCP length headers.
 */
using System;

namespace Core.KCPTool
{
    public class SocketTool
    {
        public static byte[] LongToByte(long number)
        {
            return BitConverter.GetBytes(number);
        }

        public static long ByteToLong(byte[] numberBytes)
        {
            return BitConverter.ToInt64(numberBytes, 0);
        }

        public static int ByteToInt(byte[] numberBytes)
        {
            return BitConverter.ToInt32(numberBytes, 0);
        }

        public static byte[] IntToByte(int number)
        {
            return BitConverter.GetBytes(number);
        }
        
        public static int ByteToInt(byte[] numberBytes, bool isReverse = false)
        {
            return BitConverter.ToInt32(numberBytes, 0);
        }
    }
}
