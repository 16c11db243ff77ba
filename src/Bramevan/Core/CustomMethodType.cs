/*
 * Lists five lifecycle method kinds: Awake, Update, LateUpdate, Dispose and Destroy.
 */
namespace Bramevan.Core
{
    public enum CustomMethodType
    {
        Awake,
        Update,
        LateUpdate,
        Dispose,
        Destroy,
    }
}
