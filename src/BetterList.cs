using System.Collections.Generic;

public class BetterList<T> : List<T>
{
    /// <summary>
    /// False while it is handed out by CombatListPool.
    /// </summary>
    public bool isNotPool = true;

    /// <summary>
    /// Managed thread id of the holder while handed out by CombatListPool, else 0.
    /// </summary>
    public int tranId;
}
