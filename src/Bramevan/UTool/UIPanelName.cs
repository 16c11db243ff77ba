/*
 * Names the UI panels, with None as the default zero value.
 */
namespace Bramevan.UTool
{
    public enum UIPanelName
    {
        None,

        MainPanel,

        BagPanel,

        HeroPanel,

        SkillPanel,
    }
}
