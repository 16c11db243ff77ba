namespace Bramevan.UTool
{
    /// <summary>
    /// Level is 0 and is the value of an unset field.
    /// </summary>
    public enum HeroUpType
    {
        Level,//等级
        Promote,//晋级
        BasicEquip,//基础装备
        SpecialEquip,//特殊装备
    }
}
