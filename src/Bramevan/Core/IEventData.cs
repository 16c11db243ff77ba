/*
 * Contract for event data objects, each of which must implement Recycle.
 */
namespace Bramevan.Core
{
        public interface IEventData
        {
                /// <summary>
                /// 回收
                /// </summary>
                void Recycle();
        }
}
