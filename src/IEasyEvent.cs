/*
 * Event contract: Register takes a parameterless handler and returns an IUnRegister handle.
 */
using System;

public interface IEasyEvent
{
    IUnRegister Register(Action onEvent);
}
