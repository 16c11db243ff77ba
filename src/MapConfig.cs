/*
 * Holds the list of tile types that map generation picks from.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地图生成配置：所有可用的地块
/// </summary>
public class MapConfig : ScriptableObject
{
    public List<TileMapInfo> allMapInfo = new List<TileMapInfo>();
}
