/*
 * Exchanges two variables' values through a temporary, using ref parameters.
 */
namespace Bramevan.Core
{
    public static class ObjectHelper
    {
        public static void Swap<T>(ref T a, ref T b)
        {
            T t = a;
            a = b;
            b = t;
        }
    }
}
