/*
 * Exploration UV kinds, pinned to explicit integer values 0 through 3.
 */
namespace Bramevan.UTool
{
    public enum UVTypeInExplore
    {
        None = 0,
        //轨迹
        Track = 1,
        //地图
        Map = 2,
        //警报
        Warn = 3,
    }
}
