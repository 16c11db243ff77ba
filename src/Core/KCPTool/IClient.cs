namespace Core.KCPTool
{
    public interface IClient
    {
        /// <summary>
        /// Returns the frame as an int, the same type ReConnect and AddServerConnection take.
        /// </summary>
        int GetGameFrame();

        /// <summary>
        /// Takes the body of each Data frame from the server, decompressed, on the connection's
        /// receive thread.
        /// </summary>
        void ReceiveData(byte[] data);
    }
}
