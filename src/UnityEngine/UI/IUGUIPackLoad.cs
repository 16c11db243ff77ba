using System;
using System.Threading.Tasks;
using UnityEngine.U2D;


namespace UnityEngine.UI
{
    /// <summary>
    /// frame 包读取接口
    /// </summary>
    public interface IUGUIPackLoad:IDisposable
    {
        /// <summary>
        /// 初始化，有前后关系的 需要等待
        /// </summary>
        Task InitPack();
        
        /// <summary>
        /// 获取图集
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        SpriteAtlas GetSpriteAtlas(string name);
    }
}
