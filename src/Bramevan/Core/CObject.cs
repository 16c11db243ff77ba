namespace Bramevan.Core
{
    /// <summary>
    /// 可放入CObjectPool的普通对象
    /// </summary>
    public abstract class CObject
    {
        //激活对象
        public abstract void ActiveObj();

        //休眠对象
        public abstract void DormancyObj();
    }
}
