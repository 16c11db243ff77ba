/*
 * Hides the object on Init and shows it again after delayTime seconds (scaled by 1000 for the
 * timer), first clearing any TrailRenderer so old trail points are dropped.
 */
using Bramevan.Core;
using UnityEngine;


[AddComponentMenu("特效脚本/延迟显示/延迟显示")]
public class DelayShow : MonoBehaviour
{
    public float delayTime = 0f;

    public void Init()
    {
        this.gameObject.SetActive(false);
        TimerComponent.Instance.AddTimer((int)(delayTime * 1000f), () =>
        {
            var t = this.gameObject.GetComponent<TrailRenderer>();
            if (t != null)
            {
                t.Clear();
            }
            this.gameObject.SetActive(true);
        },1);
    }
}
