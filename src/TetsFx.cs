/*
 * When A is pressed after this object has moved more than one unit from the position of the last
 * accepted press, cuts a 6 by 10 window of cells around it from MyWfx's finished map and passes it
 * to NewShengCheng to fill the gaps.
 */
using System.Collections.Generic;
using UnityEngine;

public class TetsFx : MonoBehaviour
{
    public MyWFX MyWfx;

    private Vector3 lastPos;
    void Start()
    {
    }

    void Update()
    {
        
        if (Input.GetKeyDown(KeyCode.A))
        {
            if ((transform.position - lastPos).sqrMagnitude > 1)
            {
                // The position is truncated, then integer-divided by 10: x 37.5 gives 3, so the
                // window spans world cells 1 to 6.
                var cellX = (int)transform.position.x / 10;
                var cellY = (int)transform.position.z / 10;
                var width = 6;
                var height = 10;
                var wFxMapInfos = new WFXMapInfo[width,height];
                var huiTuiMap =new  List<WFXMapInfo>();
                for (int i = 0; i < width; i++)
                {
                    for (int j = 0; j < height; j++)
                    {
                        // Offsets run from -2 to 3 in x and from -3 to 6 in y.
                        var nowX = cellX + i-2;
                        var nowY = cellY + j-3;
                        var index = nowX * 10000 + nowY;
                        WFXMapInfo map=null;
                        var resultMap = new WFXMapInfo();
                        // Existing cells get window indices but keep px and py, and they go on the
                        // undo stack, so backtracking may lift them too.
                        if (MyWfx.currAllMapName.TryGetValue(index, out map))
                        {
                            wFxMapInfos[i, j] =map;
                            map.x = i;
                            map.y = j;
                            huiTuiMap.Add(map);
                        }
                        else
                        {
                            // New cells keep world coordinates so that their pieces land in the
                            // right place.
                            resultMap.x = i;
                            resultMap.y = j;
                            resultMap.px = nowX;
                            resultMap.py = nowY;
                            wFxMapInfos [i,j]= resultMap;
                        }
                    }
                }
                MyWfx.NewShengCheng(wFxMapInfos,huiTuiMap,width,height);
                lastPos = transform.position;
            }
        }
    }
}
