using UnityEngine;
using Utility;

namespace Core.Audio
{
    /// <summary>
    /// Plays sounds loaded through the asset manager, each on an AudioSource of its own.
    /// </summary>
    public class AudioManager
    {
        public async void Play(string audioName, bool isLoop)
        {
            AssetHandle handle = await Singleton<AssetBundleLoadManager>.Instance.LoadAssetAsyncTask<AudioClip>(audioName);
            if (handle == null)
            {
                return;
            }

            AudioSource source = new GameObject(audioName).AddComponent<AudioSource>();
            source.clip = handle.AssetObject<AudioClip>();
            source.loop = isLoop;
            source.Play();
        }
    }
}
