/*
 * Substitutes each byte through a 256-entry table, keyRqust for encoding and keyRespons for
 * decoding, and returns a new array of the same length without changing the input.
 */
using System.Security.Cryptography;

namespace Core.Utility
{
    public class SafeTool
    {
        // 256-entry substitution table (placeholder)
        static byte[] keyRqust = new byte[256];

        // 256-entry substitution table (placeholder)
        static byte[] keyRespons = new byte[256];

        public static byte[] KeyEncryption(byte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // A byte is 0 to 255, so it always indexes inside the table.
                result[i] = keyRqust[data[i]];
            }
            return result;
        }

        public static byte[] KeyDecryption(byte[] data)
        {
            byte[] result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = keyRespons[data[i]];
            }
            return result;
        }
    }                                           
}
