using System;

namespace Utility
{
    /// <summary>
    /// Holds the callbacks run once every frame by GameStart.
    /// </summary>
    public class StaticUpdater : Singleton<StaticUpdater>
    {
        private Action _renderUpdate;

        public void AddRenderUpdateCallBack(Action callBack)
        {
            _renderUpdate += callBack;
        }

        public void RemoveRenderUpdateCallBack(Action callBack)
        {
            _renderUpdate -= callBack;
        }

        public void RenderUpdate()
        {
            _renderUpdate?.Invoke();
        }
    }
}
