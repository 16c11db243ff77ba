/*
 * Puts each recycled CObject to sleep with DormancyObj and then keeps it in one shared list held
 * by the singleton.
 */
using System.Collections.Generic;
using Utility;

namespace Bramevan.Core
{
    /// <summary>
    /// 普通对象池
    /// </summary>
    public class CObjectPool : Singleton<CObjectPool>
    {
        private readonly List<CObject> _objects = new List<CObject>();

        //休眠并放回池子
        public void Recycle(CObject obj)
        {
            obj.DormancyObj();
            _objects.Add(obj);
        }
    }
}
