/*
 * Wraps one pooled GameObject for an object pool. SetGameObject attaches the object and looks up
 * its DelayHide component. ActiveObj and DormancyObj switch the object on and off, and DestroyObj
 * releases its AssetHandle and marks the wrapper destroyed. The position, scale and rotation
 * setters store the value in fields and also apply it when an object is attached, and the getters
 * return those stored values. Subclasses hook in through the protected Pro* methods, which the
 * public lifecycle methods call. DelayHide waits on the shared TimerComponent for the component's
 * delay time.
 */
using System;
using UnityEngine;
using Bramevan.Core;
namespace Bramevan.UTool
{
    //游戏对象池基础对象
    public class GObjectPoolBasic : IGObjectPoolInterface, IDisposable {
        public Transform transform
        {
            get
            {
                // Returns null instead of throwing while no GameObject is attached or after
                // DestroyObj has cleared it.
                if (own == null)
                {
                    return null;
                }
                return own.transform;
            }
        }
        public GameObject gameObject { get { return own; } }
        private GameObject _own;
        public GameObject own{ get{ return _own; } }
        public AssetHandle AssetHandle { get; set; }
        public TimerEntity DestroyTimer { get; set; }
        protected Vector3 _pos;//坐标
        protected Vector3 _scale; //缩放大小
        protected Vector3 _rotation;//旋转
        public string poolObjName { get; set; }
        public bool isUse { get; set; }
        public bool isDestroy { get; private set; }
        private DelayHide delayHide;
        //重置数据
        public virtual void ResetData()
        {
            //执行外部方法
            ProResetData();
        }
        //激活对象
        public virtual void ActiveObj()
        {
            own.SetActive(true);
            ProActiveObj();
        }
        //等待延迟隐藏时间
        public virtual async CTask DelayHide()
        {
            if (own != null && delayHide != null)
            {
                // delayTime is in seconds and WaitAsync takes milliseconds, so 0.25 becomes 250,
                // and the cast drops any fraction of a millisecond. With no object or no DelayHide
                // component, the task completes at once.
                await TimerComponent.Instance.WaitAsync((int)(delayHide.delayTime * 1000));
            }
        }
        //休眠对象
        public virtual void DormancyObj()
        {
            //执行外部方法
            ProDormancyObj();
            // The subclass hook runs while the object is still active, before it is hidden.
            own.SetActive(false);
        }
        //设置位置
        public void SetPosition(Vector3 pos)
        {
            _pos = pos;
            // The value is kept in _pos even when no object is attached, so GetPosition still
            // reports it.
            if (_own != null)
            {
                _own.transform.position = pos;
            }
        }
        //设置大小
        public void SetScale(Vector3 scale)
        {
            _scale = scale;
            if (_own != null)
            {
                _own.transform.localScale = scale;
            }
        }
        //设置物体层级
        public void SetParent(Transform root)
        {
            if (_own != null)
            {
                _own.transform.SetParent(root);
            }
        }
        //设置旋转
        public void SetRotation(Vector3 rotation)
        {
            _rotation = rotation;
            if (_own != null)
            {
                _own.transform.eulerAngles = rotation;
            }
        }

        //获取坐标信息
        public Vector3 GetPosition()
        {
            return this._pos;
        }
        //获取大小信息
        public Vector3 GetScale()
        {
            return this._scale;
        }
        //获取旋转信息
        public Vector3 GettRotation()
        {
            return this._rotation;
        }
        //设置激活
        public void SetActive(bool isActive) {
            _own.SetActive(isActive);
        }
        //销毁对象
        public virtual void DestroyObj()
        {
            if (AssetHandle != null)
            {
                AssetHandle.Release();
            }
            //执行外部方法
            ProOnDestroy();
            // Clearing _own makes transform, GetComponent and the setters skip the object from
            // here on. The hook above runs first, so it can still reach the object.
            _own = null;
            isDestroy = true;
        }
        //初始化对象
        public void SetGameObject(GameObject gameObject) {
            _own = gameObject;
            // The DelayHide lookup happens only here, so DelayHide() does not see a component
            // added later.
            delayHide = own.GetComponent<DelayHide>();
        }
        //获取指定组件
        public T GetComponent<T>()
        {
            if (_own != null)
            {
                return _own.GetComponent<T>();
            }
            else
            {
                return default(T);
            }
        }
        public virtual void Dispose()
        {
            
        }
        //重置函数
        protected virtual void ProResetData() { }
        //对象销毁函数
        protected virtual void ProOnDestroy() { }
        //休眠对象
        protected virtual void ProDormancyObj() { }
        //激活对象
        protected virtual void ProActiveObj() { }
        //预加载初始化
        public virtual void Preset() { }
    }
}
