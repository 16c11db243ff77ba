/*
 * Same shape as ISynchronizeEntity (one read-write integer synchronizeGuid) but a separate type.
 */
namespace Core.Synchronize
{
    public interface ISynchronizeShowEntity
    {
        int synchronizeGuid { get; set; }
    }
}
