/*
 * Holds a load's completion callback, a Clock, a synchronous-mode flag and caller data. Dispose
 * clears the three references but leaves isUseSynchronous as it was.
 */
using System;
using Bramevan.Core;
using Object = UnityEngine.Object;

namespace Core.AssetLoadTool.Asset
{
    public class LoadAssetCallBackData : IDisposable
    {
        public Action<AssetHandle, object> loadEndCallBack;
        public Clock Clock;
        /// <summary>
        /// 是否使用同步加载模式
        /// </summary>
        public bool isUseSynchronous;

        public object userData;

        public void Dispose()
        {
            loadEndCallBack = null;
            Clock = null;
            userData = null;
        }
    }
}
