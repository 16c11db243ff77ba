/*
 * Plays the configured sound through the shared audio manager, once, when the component awakes.
 */
using UnityEngine;

namespace Core.Audio
{
    /// <summary>
    /// 在物体显示时播放音效
    /// </summary>
    [AddComponentMenu("特效脚本/音效/显示时播放音效")]
    public class AudioMono : MonoBehaviour
    {
        public string audioName;
        public bool isLoop;
        void Awake()
        {
            global::Utility.Singleton<AudioManager>.Instance.Play(audioName, isLoop);
        }
    }
}
