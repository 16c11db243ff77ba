/*
 * Camera effects used in exploration: a shake or a zoom.
 */
namespace Bramevan.UTool
{
    public enum ExploreCameraEffectType
    {
        //抖动
        Shake,
        //放缩
        Zoom,
    }
}
