/*
 * Fills a w by h grid with tile prefabs from MapConfig so that each piece sits next to pieces that
 * the side lists of its neighbours allow, and places them in the scene one at a time. StartMap
 * seeds the start cell, then the ShengChengMap coroutine repeats a pass. In each pass, Run and
 * SetHind walk the grid from cell (0,0) and narrow the candidate names of its empty cells, then
 * RandMap gives the empty cell with the fewest candidates a weighted random piece. Placed cells
 * are pushed on _huiTuiMap, and when some cell is left with no candidates the last placed cell is
 * popped and its piece is banned there. A finished grid is indexed into currAllMapName, and
 * NewShengCheng resumes work on a grid built elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

public class MyWFX : MonoBehaviour
{
    public MapConfig MapConfig;

    public int w;

    public int h;

    private int[,] _indexCount;


    /// <summary>
    /// Replaced by MapConfig.allMapInfo in StartMap; pieces are matched everywhere by the name of
    /// their root prefab.
    /// </summary>
    public List<TileMapInfo> allMapInfo = new List<TileMapInfo>();

    /// <summary>
    /// Indexed [x, y] with x in [0, w) and y in [0, h); a cell's x and y are its grid indices,
    /// while px and py give its place in the world.
    /// </summary>
    public  WFXMapInfo[,] WfxMapInfos;

    /// <summary>
    /// World spacing: a cell's piece is placed at (px * xJg, 0, py * yJg).
    /// </summary>
    public float xJg;
    public float yJg;
    
    public int startX;
    public int startY;

    /// <summary>
    /// Seed for System.Random, so the same seed and config repeat the same sequence of picks.
    /// </summary>
    public int suijiShu;
    private Random _random;

    /// <summary>
    /// When set, the coroutine runs to the end; when clear, it stops after each placement and a
    /// mouse click starts the next step.
    /// </summary>
    public bool isRun;

    /// <summary>
    /// Cells already visited in the current constraint pass, cleared at the start of each pass.
    /// </summary>
    private List<WFXMapInfo> currFindMap = new List<WFXMapInfo>();
    /// <summary>
    /// Undo stack of cells in the order their pieces were placed; backtracking pops the last one.
    /// </summary>
    private List<WFXMapInfo> _huiTuiMap= new List<WFXMapInfo>();

    /// <summary>
    /// Keyed by px * 10000 + py of each cell of the last finished grid.
    /// </summary>
    public Utility.Map<int, WFXMapInfo> currAllMapName = new Utility.Map<int, WFXMapInfo>();
    
    private void Start()
    {
        StartMap();
    }

    [ContextMenu("测试生成.")]
    public void StartMap()
    {
        _random = new Random(suijiShu);
        // A second run starts afresh: the last grid's pieces leave the scene, its cells the undo stack.
        if (WfxMapInfos != null)
        {
            foreach (var old in WfxMapInfos)
            {
                if (old.tileObject != null)
                {
                    Destroy(old.tileObject);
                }
            }
        }
        _huiTuiMap.Clear();
        // A fresh cell's world position equals its grid index.
        WfxMapInfos = new WFXMapInfo[w, h];
        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                WfxMapInfos[i, j] = new WFXMapInfo();
                WfxMapInfos[i, j].x = i;
                WfxMapInfos[i, j].y = j;
                WfxMapInfos[i, j].px = i;
                WfxMapInfos[i, j].py = j;
            }
        }

        allMapInfo = this.MapConfig.allMapInfo;
        
        // With a defName, RandMap sets the start cell's piece to "zhixian" directly, without
        // looking at weights or bans.
        RandMap(startX, startY, "zhixian");
        
        for (int i = 0; i < allMapInfo.Count; i++)
        {
            if (allMapInfo[i].root.name.Equals("zhixian"))
            {
                WfxMapInfos[startX, startY].tileObject = GameObject.Instantiate(allMapInfo[i].root);
                WfxMapInfos[startX, startY].tileObject.transform.position = new Vector3(startX * xJg, 0, startY * yJg);
                break;
            }
        }
        // The start cell goes first on the stack, so backtracking can pop and ban it as well.
        _huiTuiMap.Add(WfxMapInfos[startX, startY]);
        StartCoroutine(ShengChengMap());
    }

    /// <summary>
    /// Takes over the given grid and stack; cells that already carry a currShowName are kept and
    /// constrain their neighbours, and w and h must match the array because every loop uses them.
    /// </summary>
    public void NewShengCheng(WFXMapInfo[,] WfxMapInfos,List<WFXMapInfo> huiTuiMap,int w,int h)
    {
        this.w = w;
        this.h = h;
        _huiTuiMap = huiTuiMap;
        this.WfxMapInfos = WfxMapInfos;
        StartCoroutine(ShengChengMap());
    }
    private void Update()
    {
        if (isRun)
            return;
        if (Input.GetMouseButtonDown(0))
        {
         
            // In step mode each click runs one placement or one backtrack.
            StartCoroutine(ShengChengMap());
        }
    }

    private bool isHuiTui;
    IEnumerator ShengChengMap()
    {
        var isFinish = false;
        while (true)
        {
            
            // Each pass rebuilds the constraints from scratch: exclusions and candidates are
            // cleared, while placed pieces and huiTuiName bans stay.
            isHuiTui = false;
            currFindMap.Clear();
            for (int i = 0; i < w; i++)
            {
                for (int j = 0; j < h; j++)
                {
                    var cell = WfxMapInfos[i,j];
                    cell.excludeName.Clear();
                    cell.showName.Clear();
                }
            }
            // The walk reaches every cell through its neighbours unless a dead end sets isHuiTui
            // first.
            Run(0, 0);
            if (isHuiTui)
            {
                // An empty stack leaves nothing to undo, so generation gives up.
                if (_huiTuiMap.Count <= 0)
                {
                    Debug.Log("没有有效数据生成地图");
                    yield break;
                }
                var lastMap = _huiTuiMap[_huiTuiMap.Count - 1];
                Debug.Log("回退"+ lastMap.x+"__"+ lastMap.y);
                // Banning the piece makes the next pick on this cell differ; its tileObject stays
                // in the scene until the cell is filled again.
                lastMap.huiTuiName.Add(lastMap.currShowName);
                lastMap.currShowName = null;
                _huiTuiMap.Remove(lastMap);
            }
            else
            {
                // Placed cells are skipped, and the strict < keeps the first cell found on ties:
                // counts 3 at (0,1) and 2 at (2,0) pick (2,0).
                var hasEmptyCell = false;
                WFXMapInfo minMap = null;
                var currMin = int.MaxValue; 
                for (int i = 0; i < w; i++)
                {
                    for (int j = 0; j < h; j++)
                    {
                        var tempMap = WfxMapInfos[i, j];
                        if (string.IsNullOrEmpty(tempMap.currShowName))
                        {
                            hasEmptyCell = true;
                            if (tempMap.showName.Count < currMin)
                            {
                                minMap = tempMap;
                                currMin = tempMap.showName.Count;
                            }
                        }
                    }
                }


                if(!hasEmptyCell)
                {
                    isFinish = true;
                    break;
                }

                if (minMap != null)
                {
                    // RandMap fails when every piece is excluded or banned on this cell, or when
                    // only zero-weight pieces remain.
                    if (!RandMap(minMap.x, minMap.y))
                    {
                        if (_huiTuiMap.Count <= 0)
                        {
                            Debug.Log("没有有效数据生成地图");
                            yield break;
                        }
                        else
                        {
                            
                            // As in the branch above, the top cell's piece is banned and the cell
                            // is emptied and popped.
                            var lastMap = _huiTuiMap[_huiTuiMap.Count - 1];
                            lastMap.huiTuiName.Add(lastMap.currShowName);
                            lastMap.currShowName = null;
                            _huiTuiMap.Remove(lastMap);
                            continue;
                        }
                    }
                    GameObject root = null;
                    for (int i = 0; i < allMapInfo.Count; i++)
                    {
                        if (allMapInfo[i].root.name.Equals(minMap.currShowName))
                        {
                            root = allMapInfo[i].root;
                            break;
                        }
                    }

                    // A piece left behind by an earlier backtrack is removed before the new one is
                    // placed.
                    if (minMap.tileObject != null)
                    {
                        Destroy(minMap.tileObject);
                    }
                    minMap.tileObject = GameObject.Instantiate(root);
                    minMap.tileObject.transform.position = new Vector3(minMap.px * xJg, 0, minMap.py * yJg);
                
                    // Yields one frame, so the pieces appear one by one.
                    yield return new WaitForSeconds(0);
                    
                    if (!_huiTuiMap.Contains(minMap))
                    {
                        _huiTuiMap.Add(minMap);
                    }
                    else
                    {
                        Debug.Log("重复数据");
                        yield break;

                    }
                }

                // In step mode the loop ends after one placement with isFinish still false.
                if (!isRun)
                {
                    break;
                }

                minMap = null;
            }
        }

        // An early end leaves currAllMapName as it was.
        if (!isFinish)
        {
            yield break;
        }
        
        Debug.Log("循环完成");

        for (int i = 0; i < w; i++)
        {
            for (int j = 0; j < h; j++)
            {
                var tempMap = WfxMapInfos[i, j];
                // For example, px 3 and py 7 give key 30007.
                var index = tempMap.px * 10000 + tempMap.py;
                currAllMapName[index] = tempMap;
            }
        }
        
        yield break;

    }

    /// <summary>
    /// Candidates skip names excluded by neighbours in this pass and names banned by backtracking;
    /// max is the sum of their gailu weights.
    /// </summary>
    private bool RandMap(int x,int y,string defName=null)
    {
        
        var cell = WfxMapInfos[x, y];

        List<TileMapInfo> candidates=new List<TileMapInfo>();
        int max = 0;
        for (int i = 0; i < allMapInfo.Count; i++)
        {
            var tile = allMapInfo[i];
            if (!cell.excludeName.Contains(tile.root.name)&&!cell.huiTuiName.Contains(tile.root.name))
            {
                max += tile.gailu;
                candidates.Add(tile);
            }
        }

        if (candidates.Count <= 0)
        {
            return false;
        }
        if (string.IsNullOrEmpty(defName))
        {
            // ramdx falls in [0, max); with weights 2 and 3 (max 5), 0..1 picks the first piece
            // and 2..4 the second.
            int ramdx = _random.Next(0,max);
            var index = 0;
            for (int i = 0; i < candidates.Count; i++)
            {
                index += candidates[i].gailu;
                if (ramdx < index)
                {
                    cell.currShowName = candidates[i].root.name;
                    return true;
                }
            }
            // Only zero-weight pieces are left, and those are never drawn.
            return false;
        }
        else
        {
            cell.currShowName = defName;
        }

        return true;
    }

    private void Run(int x, int y)
    {
        // After a dead end the recursion unwinds without further work.
        if (isHuiTui)
        {
            return;
        }
        WFXMapInfo cell = WfxMapInfos[x,y];
        // Each cell is processed at most once per pass.
        if (currFindMap.Contains(cell))
        {
            return;
        }
        currFindMap.Add(cell);
        var currShowName = cell.currShowName;
        //判断自己的上下左右
        List<TileMapInfo> candidates=new List<TileMapInfo>();
        // A placed cell offers only its own piece; an empty one offers every piece not yet
        // excluded.
        if (!string.IsNullOrEmpty(currShowName))
        {
            for (int i = 0; i < allMapInfo.Count; i++)
            {
                var tile = allMapInfo[i];
                if (currShowName.Equals(tile.root.name))
                {
                    candidates.Add(tile);
                }
            }
        }
        else
        {
            if (cell.excludeName.Count > 0)
            {
                for (int i = 0; i < allMapInfo.Count; i++)
                {
                    var tile = allMapInfo[i];
                    if (!cell.excludeName.Contains(tile.root.name))
                    {
                        candidates.Add(tile);
                    }
                }
            }
            else
            {
                candidates.AddRange(allMapInfo);
            }
        }

        // The type picks which side list of the candidates is read; "up" is y + 1.
        var leftOk = SetHind(x - 1, y, candidates,0);
        var rightOk = SetHind(x + 1, y, candidates,1);
        var upOk = SetHind(x, y + 1, candidates,2);
        var downOk = SetHind(x, y - 1, candidates,3);
        

        // The flag is set only after all four sides are handled, so each side is still narrowed.
        if (!leftOk || !rightOk || !upOk || !downOk)
        {
            isHuiTui = true;
        }
    }

    /// <summary>
    /// 设置位置数据
    /// </summary>
    /// <param name="type">0左边 1右边 2上边 3下边</param>
    private bool SetHind(int x, int y, List<TileMapInfo> candidates,int type)
    {
        // Sides outside the grid always fit and end the walk there.
        if (x < 0 || x >= w || y < 0 || y >= h)
        {
            return true;
        }

        var myMap = WfxMapInfos[x, y];
        // Placed neighbours are not narrowed but are still walked.
        if (string.IsNullOrEmpty(myMap.currShowName))
        {
            // The union of the names that any candidate allows on this side, minus the neighbour's
            // excluded and banned names: if A's list is {C} and B's list is {C, D} with D banned,
            // the union is {C}.
            List<string> goCurrAllName = new List<string>();
            for (int i = 0; i < candidates.Count; i++)
            {

                var tileMapEx = candidates[i];
                List<GameObject> allowedOnSide = null;
                switch (type)
                {
                    case 0:
                        allowedOnSide = tileMapEx.zuo;
                        break;
                    case 1:
                        allowedOnSide = tileMapEx.you;
                        break;
                    case 2:
                        allowedOnSide = tileMapEx.shang;
                        break;
                    case 3:
                        allowedOnSide = tileMapEx.xia;
                        break;
                }
                for (int j = 0; j < allowedOnSide.Count; j++)
                {
                    if (!myMap.excludeName.Contains(allowedOnSide[j].name)&&!myMap.huiTuiName.Contains(allowedOnSide[j].name))
                    {
                        if (!goCurrAllName.Contains(allowedOnSide[j].name))
                        {
                            goCurrAllName.Add(allowedOnSide[j].name);
                        }
                    }
                }




            }

            // Pieces outside the union stay excluded for the rest of the pass, so exclusions from
            // several neighbours add up.
            for (int i = 0; i < allMapInfo.Count; i++)
            {

                var tile = allMapInfo[i];
                if (!myMap.excludeName.Contains(tile.root.name))
                {
                    if (!goCurrAllName.Contains(tile.root.name))
                    {
                        myMap.excludeName.Add(tile.root.name);
                        if (myMap.showName.Contains(tile.root.name))
                        {
                            myMap.showName.Remove(tile.root.name);
                        }
                    }
                }
            }

  
            // A dead end returns false without walking into that neighbour.
            if (goCurrAllName.Count <= 0 && string.IsNullOrEmpty(myMap.currShowName))
            {
                Debug.Log("没有可选的图" + x + "___" + y + "___" + type);
                return false;
            }

            for (int i = 0; i < goCurrAllName.Count ; i++)
            {
                if (!myMap.showName.Contains(goCurrAllName[i]))
                {
                    myMap.showName.Remove(goCurrAllName[i]);
                }
            }




            // showName is what ShengChengMap counts when it picks the next cell; since the union
            // already skips earlier exclusions, it reflects every side handled so far.
            myMap.showName = goCurrAllName;
        }

        Run(x, y);
        return true;
    }
}
