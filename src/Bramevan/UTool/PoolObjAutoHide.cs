/*
 * Wraps one pooled GameObject, and DelayHide is an inspector component giving a per-prefab delay.
 * SetGameObject must run first because the setters and lifecycle methods dereference the held
 * object. ActiveObj caches the DelayHide component, which the async DelayHide method later awaits.
 * DestroyObj releases the asset handle and marks the wrapper destroyed, while Dispose only drops
 * the object reference.
 */
using Bramevan.Core;
using System;
using UnityEngine;

namespace Bramevan.UTool
{
    [AddComponentMenu("特效脚本/延迟隐藏/特效延迟隐藏")]
    public class DelayHide : MonoBehaviour
    {
        /// <summary>
        /// Seconds; the pool converts it to milliseconds when waiting.
        /// </summary>
        public float delayTime = 0;
    }

    /// <summary>
    /// 物体池子,所有资源文件中预制体的module
    /// </summary>
    public class GameObjectPool : IGObjectPoolInterface, IDisposable
    {
        DelayHide _delayHide;

        GameObject _own;

        /// <summary>
        /// Cached values that the getters return instead of reading the transform, so they reflect
        /// only what was set through this wrapper.
        /// </summary>
        protected Vector3 _pos;
        protected Vector3 _scale;
        protected Vector3 _rotation;
        public string poolObjName { get; set; }

        public bool isUse { get; set; }

        public bool isDestroy { get; private set; }

        public AssetHandle AssetHandle { get; set; }

        public GameObject own
        {
            get { return _own; }
        }

        public void SetPosition(Vector3 pos)
        {
            _pos = pos;
            _own.transform.position = pos;
        }

        public void SetScale(Vector3 scale)
        {
            _scale = scale;
            _own.transform.localScale = scale;
        }

        public void SetRotation(Vector3 rotation)
        {
            _rotation = rotation;
            _own.transform.eulerAngles = rotation;
        }

        public Vector3 GetPosition()
        {
            return _pos;
        }

        public Vector3 GetScale()
        {
            return _scale;
        }

        /// <summary>
        /// Returns the cached euler angles from SetRotation.
        /// </summary>
        public Vector3 GettRotation()
        {
            return _rotation;
        }

        public void SetActive(bool isActive)
        {
            _own.SetActive(isActive);
        }

        public async CTask DelayHide()
        {
            // Completes immediately if ActiveObj found no DelayHide; e.g. delayTime 1.5 waits 1500
            // ms, and the fractional millisecond part is truncated.
            if (_delayHide != null) await TimerComponent.Instance.WaitAsync((int)(_delayHide.delayTime * 1000));
        }

        public TimerEntity DestroyTimer { get; set; }

        public virtual void ResetData()
        {
            // Detaches from any parent so the object sits at the scene root while idle.
            own.transform.SetParent(null);
        }

        public virtual void ActiveObj()
        {
            // Looked up on every activation, so a DelayHide added or removed between uses is
            // picked up.
            _delayHide = own.GetComponent<DelayHide>();
            own.SetActive(true);
        }

        public virtual void DormancyObj()
        {
            own.SetActive(false);
        }

        public virtual void DestroyObj()
        {
            AssetHandle?.Release();
            // The GameObject reference is kept, so Dispose is still needed to drop it.
            isDestroy = true;
        }

        public virtual void SetGameObject(GameObject gameObject)
        {
            _own = gameObject;
        }

        public virtual void Preset()
        {
        }

        public virtual void Dispose()
        {
            _own = null;
        }
    }
}
