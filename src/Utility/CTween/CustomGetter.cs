/*
 * Parameterless delegate returning a T; it is covariant, so a string getter can be used where an
 * object getter is expected.
 */
namespace Utility.CTween
{
    public delegate T CustomGetter<out T>();
}
