/*
 * Forwards Unity's OnAnimatorMove callback to an EasyEvent, and the GameObject extension gets or
 * adds that component and registers a handler, returning its IUnRegister.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Core.Triiger
{
    public class OnAnimatorMoveEvent : MonoBehaviour
    {
        private void OnAnimatorMove()
        {
            OnCollisionEnter2DEvent.Trigger();
        }

        public readonly EasyEvent OnCollisionEnter2DEvent = new EasyEvent();
    }

    public static class OnAnimatorMoveEventExtension
    {
        public static IUnRegister OnAnimatorMove(this GameObject self, Action onAnimatorMove)
        {
            return self.GetOrAddComponent<OnAnimatorMoveEvent>().OnCollisionEnter2DEvent.Register(onAnimatorMove);
        }
    }
}
