/*
 * Component that, when Unity destroys its GameObject, passes the stored IGObjectPoolInterface to
 * OnDestroyCallBack, or does nothing if no callback is set.
 */
using Bramevan.UTool;
using System;
using UnityEngine;

namespace CombatLibrary.CombatLibrary.CombatCore.Utility
{
    public class GameObjectEntity : MonoBehaviour
    {
        public IGObjectPoolInterface IgObjectPoolInterface;
        public Action<IGObjectPoolInterface> OnDestroyCallBack;
        void OnDestroy()
        {
            OnDestroyCallBack?.Invoke(IgObjectPoolInterface);
        }
    }
}
