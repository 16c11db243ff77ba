using UnityEngine;

namespace Core.AssetLoadTool.Asset
{
   /// <summary>
   /// 用于保存缓存池资产
   /// </summary>
   public class LoadInfoAsset
   {
      //platform 模式中加载次数
      public int count;
      //缓存的资产
      public Object asset;
   }
}
