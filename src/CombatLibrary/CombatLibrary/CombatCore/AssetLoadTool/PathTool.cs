/*
 * Singleton that names the asset-bundle folder for the running platform and builds the
 * StreamingAssets and persistent-data paths beneath it, for example streamingAssetsPath +
 * "/Android" on Android. md5Name holds the file name md5File.txt.
 */
using UnityEngine;
using Utility;

namespace CombatLibrary.CombatLibrary.CombatCore.AssetLoadTool
{
    public class PathTool : Singleton<PathTool>
    {
        //平台名称
        public string platformName;

        //streamingassets目录下资源的路径
        public string bundleStreamingAssetsPath;
        //persistent目录下资源的路径
        public string bundlePersistentAssetsPath;

        //md5文件名
        public string md5Name = "md5File.txt";

        public PathTool()
        {
            platformName = GetPlatformFolderForAssetBundles();
            bundleStreamingAssetsPath = Application.streamingAssetsPath + "/" + platformName;
            bundlePersistentAssetsPath = Application.persistentDataPath + "/" + platformName;
        }

        /// <summary>
        /// 获取平台名
        /// </summary>
        /// <returns></returns>
        public static string GetPlatformFolderForAssetBundles()
        {
            // Only the five listed player platforms get their own folder name; the editor and
            // every other platform map to "Unknown".
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WebGLPlayer:
                    return "WebPlayer";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
                case RuntimePlatform.OSXPlayer:
                    return "OSX";
                default:
                    return "Unknown";
            }
        }
    }
}
