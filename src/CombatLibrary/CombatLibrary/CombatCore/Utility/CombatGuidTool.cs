using UnityEngine;

namespace CombatLibrary.CombatLibrary.CombatCore.Utility
{
    /// <summary>
    /// 战斗用guid获取类
    /// </summary>
    public class CombatGuidTool
    {
    }
}
