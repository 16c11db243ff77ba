/// <summary>
/// Handle whose UnRegister call undoes a registration, such as the one IEasyEvent.Register returns.
/// </summary>
public interface IUnRegister
{
    void UnRegister();
}
