using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 生成中的一个格子
/// </summary>
public class WFXMapInfo
{
    /// <summary>
    /// 在当前生成网格中的坐标
    /// </summary>
    public int x;

    public int y;

    /// <summary>
    /// 世界格子坐标
    /// </summary>
    public int px;

    public int py;

    /// <summary>
    /// 生成的地块实例
    /// </summary>
    public GameObject tileObject;

    /// <summary>
    /// 放置的地块名，空表示未放置
    /// </summary>
    public string currShowName;

    /// <summary>
    /// 被邻居排除的地块名
    /// </summary>
    public List<string> excludeName = new List<string>();

    /// <summary>
    /// 候选地块名
    /// </summary>
    public List<string> showName = new List<string>();

    /// <summary>
    /// 回退时禁用的地块名
    /// </summary>
    public List<string> huiTuiName = new List<string>();
}
