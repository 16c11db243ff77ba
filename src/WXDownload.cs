/*
 * Sends a GET request, reports success or failure through a callback, then disposes the request;
 * the cache path helpers return the URL unchanged or the persistent data folder.
 */
using Utility;
using UnityEngine.Networking;
using UnityEngine;
using System;
using LitJson;

public class WXDownload : Singleton<WXDownload>
{
	
	public void DownLoad(string url, string fileName,Action<bool> finish)
	{
		UnityWebRequest webRequest= UnityWebRequest.Get(url);
		webRequest.downloadHandler = new DownloadHandlerBuffer();
		
		webRequest.SendWebRequest().completed += (operation) =>
		{
			if (webRequest.result==UnityWebRequest.Result.Success)
			{
				finish?.Invoke(true);
			}
			else
			{
				Debug.LogError(url+"下载失败"+ webRequest.result.ToString());
				finish?.Invoke(false);
			}
			webRequest.Dispose();
		};
	}

	public string GetCachePath(string url)
	{
		return url;
	}

	public string GetPluginCachePath()
	{
		return UnityEngine.Application.persistentDataPath;
	}

	

}
