/*
 * Holds an offset and a base for the size formula given in the header, with no logic.
 */
using UnityEngine;


[AddComponentMenu("特效脚本/特效跟随体型大小")]
public class ParticleSystemSize : MonoBehaviour
{
    [Header("偏移值")]
    public float offValue;  
    [Header("基数（默认1） 大小公式：1+基数*(模型大小-1)")]
    public float cardinality = 1;
}
