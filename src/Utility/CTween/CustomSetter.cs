/*
 * Delegate that takes one new value; it is contravariant, so an object setter can be used where a
 * string setter is expected.
 */
namespace Utility.CTween
{
    public delegate void CustomSetter<in T>(T pNewValue);
}
