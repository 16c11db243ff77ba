namespace Core.KCPTool
{
    public interface IClient
    {
        /// <summary>
        /// Returns the frame as an int, the same type ReConnect and AddServerConnection take.
        /// </summary>
        int GetGameFrame();
    }
}
