/*
 * MonoBehaviour that starts the runtime on Awake and pumps it each frame. It creates the timer and
 * coroutine-lock entities, then initialises tweens and animation curves. Each frame it runs the
 * event system's Update and the StaticUpdater callbacks, then the event system's LateUpdate.
 */
using Bramevan.Core;
using Bramevan.UTool;
using UnityEngine;
using Utility;
using Utility.CTween;
using Utility.UITool;

/// <summary>
/// Sets the runtime going and pumps it every frame.
/// </summary>
public class GameStart : MonoBehaviour
{
    private void Awake()
    {
        Create(new TimerComponent());
        Create(new CoroutineLockComponent());
        CustomTweenManager.Init();
        AnimationCurveManager.Instance.Init();
    }

    private static void Create(Entity entity)
    {
        EventSystem.Instance.RegisterSystem(entity);
        // Registers before Awake, the same order Entity.AddChildWithId uses.
        EventSystem.Instance.Awake(entity);
    }

    private void Update()
    {
        EventSystem.Instance.Update();
        // Runs after the entity updates, so timers fire before the asset tasks that
        // AssetBundleLoadManager registers here.
        StaticUpdater.Instance.RenderUpdate();
    }

    private void LateUpdate()
    {
        EventSystem.Instance.LateUpdate();
    }
}
