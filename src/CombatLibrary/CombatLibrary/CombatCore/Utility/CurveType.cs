/*
 * Two curve kinds, HYT and BSL, fixed to the values 0 and 1.
 */
namespace CombatLibrary.CombatLibrary.CombatCore.Utility
{
    public enum CurveType
    {
        HYT = 0,
        BSL = 1,
    }
}
