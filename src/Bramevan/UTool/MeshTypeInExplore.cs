namespace Bramevan.UTool
{
    public enum MeshTypeInExplore
    {
        /// <summary>
        /// Map is 1 and Track is 3 here, but UVTypeInExplore has Track 1 and Map 2. A cast between
        /// them mismatches.
        /// </summary>
        None,
        //地图
        Map,
        //水
        Water,
        //轨迹
        Track,
        //警报
        Warn,
    }
}
