using Bramevan.Core;
using CombatLibrary.CombatLibrary.CombatCore.Utility;
using UnityEngine;
using Utility;

/// <summary>
/// Fresh engine loop and runtime for a test: the engine is reset, EventSystem, StaticUpdater and
/// what hangs on it are new, a GameStart is created and one frame runs.
/// </summary>
public static class TestRuntime
{
    public static GameStart Start()
    {
        EngineLoop.Reset();
        EventSystem.Instance.Dispose();
        StaticUpdater.Instance = null;
        GameObjectDestroyPool.Instance = null;
        Singleton<AssetBundleLoadManager>.Instance = null;
        GameStart start = new GameObject("GameStart").AddComponent<GameStart>();
        EngineLoop.Tick();
        return start;
    }
}
