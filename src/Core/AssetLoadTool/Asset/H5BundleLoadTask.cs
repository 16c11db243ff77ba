/*
 * Downloads an asset bundle over HTTP and hands the result to LoadFinish. StartLoad sends the
 * request, and all handling happens in the operation's completed callback. Status 200 passes the
 * handler's bundle on, even when it is null (that case is logged); any other status logs the error
 * and passes null.
 */
using Bramevan.UTool;
using UnityEngine.Networking;
using Utility;

namespace Core.AssetLoadTool.Asset
{
    public class H5BundleLoadTask : BundleLoadBasic
    {
        protected override void StartLoad()
        {
            LoadBudnel();
        }
        private void LoadBudnel()
        {
            // Plain string concatenation with no separator added, so h5Url has to end with its own
            // trailing slash.
            string url = Singleton<AssetBundleLoadManager>.Instance
                .h5Url + bundleName;

            UnityWebRequest webRequest = UnityWebRequestAssetBundle.GetAssetBundle(url);


            webRequest.SendWebRequest().completed += asyncOperation =>
            {
                if (webRequest.responseCode == 200)
                {
                    LogTool.Log("下载完成" + bundleName);
                    DownloadHandlerAssetBundle handlerAssetBundle =
                        webRequest.downloadHandler as DownloadHandlerAssetBundle;
                    if (handlerAssetBundle.assetBundle == null)
                    {
                        LogTool.Error(" budnle空的" + url + "__" +
                                      bundleName);
                    }

                    LoadFinish(handlerAssetBundle.assetBundle);
                }
                else
                {
                    LogTool.Error(url + "_____" + webRequest.error);
                    LoadFinish(null);
                }
                // Disposal comes only after LoadFinish returns, so the bundle is read from the
                // handler while the request is still alive.
                webRequest.Dispose();
            };
        }
    }
}
