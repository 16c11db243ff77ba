namespace Core.State
{
    /// <summary>
    /// Data handed to a state when it is entered.
    /// </summary>
    public interface IStateEnterData
    {
    }
}
