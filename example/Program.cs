using System;
using System.Collections.Generic;
using UnityEngine;

// Does the engine's part: builds the scene the engine would load, then ticks frames on the
// stand-in's frame loop until the map generator is done, and prints the map's cells.
public static class Program
{
    public static void Main()
    {
        new GameObject("GameStart").AddComponent<GameStart>();

        // Blank placeholder tiles: a straight piece and a corner, each allowed beside either.
        var tiles = new List<GameObject> { new GameObject("zhixian"), new GameObject("wanjiao") };
        var config = ScriptableObject.CreateInstance<MapConfig>();
        foreach (var tile in tiles)
        {
            tile.SetActive(false);
            config.allMapInfo.Add(new TileMapInfo { root = tile, gailu = tile.name == "zhixian" ? 2 : 1, zuo = tiles, you = tiles, shang = tiles, xia = tiles });
        }

        var mapObject = new GameObject("Map");
        mapObject.SetActive(false);
        var map = mapObject.AddComponent<MyWFX>();
        map.MapConfig = config;
        map.w = 6;
        map.h = 4;
        map.suijiShu = 7;
        map.isRun = true;
        mapObject.SetActive(true);

        bool done = EngineLoop.RunUntil(() => map.currAllMapName.Count == map.w * map.h, 10000);
        Console.WriteLine(done ? "Map generated:" : "Map not finished:");
        for (int y = map.h - 1; y >= 0; y--)
        {
            var row = new List<string>();
            for (int x = 0; x < map.w; x++)
            {
                row.Add((map.WfxMapInfos[x, y].currShowName ?? "-").PadRight(8));
            }
            Console.WriteLine(string.Join(" ", row));
        }
    }
}
