using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一种地块：预制体、随机权重和四个方向允许相邻的地块
/// </summary>
[Serializable]
public class TileMapInfo
{
    /// <summary>
    /// 地块预制体，其名字即地块名
    /// </summary>
    public GameObject root;

    /// <summary>
    /// 随机权重
    /// </summary>
    public int gailu;

    /// <summary>
    /// 左边允许的地块
    /// </summary>
    public List<GameObject> zuo = new List<GameObject>();

    /// <summary>
    /// 右边允许的地块
    /// </summary>
    public List<GameObject> you = new List<GameObject>();

    /// <summary>
    /// 上边（y+1）允许的地块
    /// </summary>
    public List<GameObject> shang = new List<GameObject>();

    /// <summary>
    /// 下边（y-1）允许的地块
    /// </summary>
    public List<GameObject> xia = new List<GameObject>();
}
