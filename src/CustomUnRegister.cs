/*
 * Wraps an action that UnRegister runs and then clears.
 */
using System;

/// <summary>
/// 自定义注销
/// </summary>
public struct CustomUnRegister : IUnRegister
{
    public CustomUnRegister(Action onUnRegister)
    {
        mOnUnRegister = onUnRegister;
    }

    private Action mOnUnRegister;
    public void UnRegister()
    {
        mOnUnRegister();
        mOnUnRegister = null;
    }
}
