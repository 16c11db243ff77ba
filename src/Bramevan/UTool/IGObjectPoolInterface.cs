using System;
using Bramevan.Core;
using UnityEngine;

namespace Bramevan.UTool
{
    /// <summary>
    /// 游戏物品数据池接口
    /// </summary>
    public interface IGObjectPoolInterface : IDisposable
    {
        /// <summary>
        /// 对象池对象的名字
        /// </summary>
        string poolObjName { get; set; }

        /// <summary>
        /// 对象池对象使用的状态句柄，为true表示正在使用
        /// 反之表示未使用
        /// </summary>
        bool isUse { get; set; }
        
        /// <summary>
        /// 是否被销毁
        /// </summary>
        bool isDestroy { get; }

        /// <summary>
        /// 资源加载返回的句柄
        /// </summary>
        AssetHandle AssetHandle { get; set; }
        
        /// <summary>
        /// 返回当前管理的UnityEngine.GameObject对象实例
        /// </summary>
        GameObject own { get; }

        /// <summary>
        /// 销毁延时器
        /// </summary>
        TimerEntity DestroyTimer { get; set; }

        /// <summary>
        /// 设置位置
        ///</summary>
        void SetPosition(Vector3 pos);

        /// <summary>
        /// 设置缩放大小
        ///</summary>
        void SetScale(Vector3 scale);

        /// <summary>
        /// 设置旋转
        /// </summary>
        void SetRotation(Vector3 rotation);

        /// <summary>
        /// 获取位置
        /// </summary>
        public Vector3 GetPosition();
        
        /// <summary>
        /// 获取大小
        /// </summary>
        public Vector3 GetScale();
        
        /// <summary>
        /// 获取欧拉角
        /// </summary>
        public Vector3 GettRotation();

        /// <summary>
        /// 显示与隐藏
        ///</summary>
        void SetActive(bool isActive);

        /// <summary>
        /// 延时隐藏对象
        ///</summary>
        CTask DelayHide();

        /// <summary>
        /// 回到默认状态
        /// </summary>
        void ResetData();

         /// <summary>
         /// 激活
         /// </summary>
         void ActiveObj();

         /// <summary>
         /// 休眠
         /// </summary>
         void DormancyObj();

         /// <summary>
         /// 销毁
         /// </summary>
         void DestroyObj();

        /// <summary>
        /// 从外部设置
        /// </summary>
        void SetGameObject(GameObject gameObject);

        /// <summary>
        /// 预设
        /// </summary>
        void Preset();
    }
}
