/*
 * Slides the object in world space from startPos to endPos over time seconds, scaled by speed, and
 * restarts from startPos after each pass while isLoop is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITweenPostion : MonoBehaviour
{
    public Vector3 startPos;
    public Vector3 endPos;
    public float speed = 1f;
    public float time = 1f;
    public bool isLoop = false;
    public void Start()
    {

        StartCoroutine(Move());
    }

    private IEnumerator Move()
    {
        float t = 0.0f;
        while (t < time)
        {
            t += Time.deltaTime * speed;
            // With time 2 and speed 1, one second in gives fraction 0.5, the midpoint; a final
            // overshoot past 1 is clamped by Lerp, so the object stops exactly at endPos.
            transform.position = Vector3.Lerp(startPos, endPos, t / time);
            yield return null;
        }
        if (isLoop)
        {
            StartCoroutine(Move());
        }
    }
}
