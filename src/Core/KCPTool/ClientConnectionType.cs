/*
 * Client transport kinds with fixed values: Null is 0, UDP is 1, TCP is 2.
 */
namespace Core.KCPTool
{
    /// <summary>
    /// 客户端连接类型
    /// </summary>
    public enum ClientConnectionType
    {
        Null = 0,
        UDP = 1,
        TCP = 2,
    }
}
