/*
 * Event data type that carries a single isFullShow flag.
 */
using Core.Utility.Event;

namespace Core.Event.Event
{
    public class RefreshFullEventData:EventDataBasic<RefreshFullEventData>
    {
        public bool isFullShow;
    }
}
