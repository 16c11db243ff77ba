/*
 * Raises OnCollisionExitEvent with the assigned Collider every time this component is disabled;
 * Collider may be null if never set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    public class ExitEventGameObject : MonoBehaviour
    {
        public Action<Collider> OnCollisionExitEvent;

        public Collider Collider;

        private void OnDisable()
        {
            OnCollisionExitEvent?.Invoke(Collider);
        }
    }
}
