using System;

/// <summary>
/// 事件0参数
/// </summary>
public class EasyEvent : IEasyEvent
{
    /// <summary>
    /// Starting with an empty lambda keeps the field non-null, so Trigger with no listeners does
    /// nothing.
    /// </summary>
    private Action mOnEvent = () => { };

    /// <summary>
    /// 注册回调
    /// 等同于监听
    /// </summary>
    /// <param name="onEvent">回调</param>
    /// <returns>用于反注册的对象</returns>
    public IUnRegister Register(Action onEvent)
    {
        mOnEvent += onEvent;
        // The token removes this exact delegate instance.
        return new CustomUnRegister(() => { UnRegister(onEvent); });
    }

    /// <summary>
    /// 取消注册回调
    /// </summary>
    /// <param name="onEvent"></param>
    public void UnRegister(Action onEvent)
    {
        // Removal takes out the last matching entry. A delegate registered twice fires twice and
        // needs two removals.
        mOnEvent -= onEvent;
    }

    public void Trigger()
    {
        mOnEvent?.Invoke();
    }
}

/// <summary>
/// 事件1参数
/// </summary>
/// <typeparam name="T"></typeparam>
public class EasyEvent<T> : IEasyEvent
{
    private Action<T> mOnEvent = e => { };

    /// <summary>
    /// 注册回调
    /// 等同于监听
    /// </summary>
    /// <param name="onEvent">回调</param>
    /// <returns>用于反注册的对象</returns>
    public IUnRegister Register(Action<T> onEvent)
    {
        // Removing first makes re-registering the same delegate leave a single subscription,
        // unlike the other variants here.
        mOnEvent -= onEvent;
        mOnEvent += onEvent;
        return new CustomUnRegister(() => { UnRegister(onEvent); });
    }

    /// <summary>
    /// 取消注册回调
    /// </summary>
    /// <param name="onEvent"></param>
    public void UnRegister(Action<T> onEvent)
    {
        mOnEvent -= onEvent;
    }

    public void Trigger(T t)
    {
        mOnEvent?.Invoke(t);
    }

    public void Close()
    {
        // After Close, Trigger is a no-op through ?., and a later Register starts a fresh
        // invocation list.
        mOnEvent = null;
    }

    IUnRegister IEasyEvent.Register(Action onEvent)
    {
        // The parameterless callback is wrapped in a new lambda. Only the returned token can
        // remove it, since UnRegister(Action<T>) never matches the wrapper.
        return Register(_ => onEvent());
    }
}

/// <summary>
/// 事件2参数
/// </summary>
/// <typeparam name="T"></typeparam>
/// <typeparam name="K"></typeparam>
public class EasyEvent<T, K> : IEasyEvent
{
    private Action<T, K> mOnEvent = (t, k) => { };

    /// <summary>
    /// 注册回调
    /// 等同于监听
    /// </summary>
    /// <param name="onEvent">回调</param>
    /// <returns>用于反注册的对象</returns>
    public IUnRegister Register(Action<T, K> onEvent)
    {
        // No duplicate check here: registering the same delegate twice makes it fire twice per
        // Trigger.
        mOnEvent += onEvent;
        return new CustomUnRegister(() => { UnRegister(onEvent); });
    }

    /// <summary>
    /// 取消注册回调
    /// </summary>
    /// <param name="onEvent"></param>
    public void UnRegister(Action<T, K> onEvent)
    {
        mOnEvent -= onEvent;
    }

    public void Trigger(T t, K k)
    {
        mOnEvent?.Invoke(t, k);
    }

    IUnRegister IEasyEvent.Register(Action onEvent)
    {
        // As with the one-argument variant, only the returned token removes this wrapper.
        return Register((_, __) => onEvent());
    }
}

/// <summary>
/// 事件3参数
/// </summary>
/// <typeparam name="T"></typeparam>
/// <typeparam name="K"></typeparam>
/// <typeparam name="S"></typeparam>
public class EasyEvent<T, K, S> : IEasyEvent
{
    private Action<T, K, S> mOnEvent = (t, k, s) => { };

    /// <summary>
    /// 注册回调
    /// 等同于监听
    /// </summary>
    /// <param name="onEvent">回调</param>
    /// <returns>用于反注册的对象</returns>
    public IUnRegister Register(Action<T, K, S> onEvent)
    {
        mOnEvent += onEvent;
        return new CustomUnRegister(() => { UnRegister(onEvent); });
    }

    /// <summary>
    /// 取消注册回调
    /// </summary>
    /// <param name="onEvent"></param>
    public void UnRegister(Action<T, K, S> onEvent)
    {
        mOnEvent -= onEvent;
    }

    public void Trigger(T t, K k, S s)
    {
        mOnEvent?.Invoke(t, k, s);
    }

    IUnRegister IEasyEvent.Register(Action onEvent)
    {
        return Register((_, __, ___) => onEvent());
    }
}
