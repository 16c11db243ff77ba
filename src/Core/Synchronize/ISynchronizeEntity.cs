/*
 * Synchronized entity contract with a single read-write integer synchronizeGuid.
 */
namespace Core.Synchronize
{
    public interface ISynchronizeEntity
    {
        int synchronizeGuid { get; set; }
    }
}
