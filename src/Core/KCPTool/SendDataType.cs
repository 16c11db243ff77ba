namespace Core.KCPTool
{
   /// <summary>
   /// 发送数据类型
   /// 发送字节第一位
   /// </summary>
   public enum SendDataType
   {
      /// <summary>
      /// 空的随便定义
      /// </summary>
      Null =0,
      /// <summary>
      /// 握手信息
      /// </summary>
      ShakeHands = 1, 
      
      /// <summary>
      /// 数据 
      /// </summary>
      Data = 2,      
      /// <summary>
      /// 数据分割
      /// </summary>
      Parted = 3,    
      /// <summary>
      /// 心跳
      /// </summary>
      Heartbeat = 4,
      /// <summary>
      /// 获取游戏帧数据
      /// </summary>
      GetGameFrameByte = 5,
   }
}
