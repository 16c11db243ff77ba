/*
 * Contract for an object that owns a List of IUnRegister handles.
 */
using System.Collections.Generic;

public interface IUnRegisterList
{
    List<IUnRegister> UnregisterList { get; }
}
