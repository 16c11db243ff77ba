namespace Bramevan.UTool
{
    public enum HeroUpResultType
    {
        None,
        ExpNotEnough,//经验不足
        SelfNotEnough,//自身不足
        ResNotEnough,//资源不足
        MaxLv,//满级
        MaxStar,//满星
        /// <summary>
        /// Success is 6, and failure reasons sit on both sides of it. Testing "value &lt; Success"
        /// does not detect failure.
        /// </summary>
        Success,//成功

        MainLevelNotEnough,//主角等级不足
        NeedOpenPreUI,//需要首先打开升级UI
        
        PlayUpgradeEftFirst,//先播放升级特效
        PlayPromoteEftFirst,//先播放晋级特效
    }
}
