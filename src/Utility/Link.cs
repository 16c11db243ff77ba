/*
 * Plain struct pairing an integer HashCode with an integer Next.
 */
namespace Utility
{
    internal struct Link
    {
        public int HashCode;
        public int Next;
    }
}
