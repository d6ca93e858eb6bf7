/*
 * Cycles through groups of GameObjects like a slideshow: every changeSecond seconds the active
 * group is deactivated and the next one activated, wrapping back to firstIndex after the last.
 * Callers reset with Refresh, add groups with AddReplaceList, then start with BeginDraw, which
 * leaves the component disabled when no group was added. Nothing is activated at the start. With
 * three groups, the first tick hides group 0 and shows group 1; later ticks show group 2, then
 * group 0 again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewReplaceList : MonoBehaviour
{
    private float changeSecond = 2;


    /// <summary>
    /// 描画を有効化するObject, 
    /// </summary>
    Dictionary<int, List <GameObject> > replaceList = new Dictionary<int, List <GameObject> >();
    
    /// <summary>
    /// enable()されたindex
    /// </summary>
    private int enableIndex;

    /// <summary>
    /// 先頭のIndex
    /// </summary>
    private int firstIndex;
   
    /// <summary>
    /// 経過した時間
    /// </summary>
    private float elpsedTime;
    
    /// <summary>
    /// 表示が有効かチェックする
    /// </summary>
    private bool isDraw;

    void Awake()
    {
        enableIndex = firstIndex;
    }

    public void AddReplaceList(List <GameObject>  addList)
    {
        // Keys follow insertion order starting at firstIndex, so the third group added gets
        // firstIndex + 2.
        int key = firstIndex + replaceList.Count;
        replaceList[key] = addList;
    }
    /// <summary>
    /// AddReplaceListの繰り返し開始処理
    /// </summary>
    public void Refresh()
    {
        isDraw = false;

        //状態をリセット
        foreach (KeyValuePair<int, List < GameObject >> kvp in replaceList )
        {
            // Groups are hidden before the dictionary is replaced, because afterwards nothing
            // references them to hide them.
            ObjectAvtiveStatus(kvp.Value, false);
        }

        elpsedTime = 0.0f;
        enableIndex = firstIndex;
        replaceList = new Dictionary<int, List <GameObject > >();

    }

    public void BeginDraw()
    {
        isDraw = true;
        enabled = CheckReplaceList();
    }

    bool CheckReplaceList()
    {
        if (0 < replaceList.Count)
        {
            return true;
        }

        return false;
    }


    void Update()
    {
        if (!isDraw)
        {
            return;
        }
        elpsedTime += Time.deltaTime;
        // Ticks only once the elapsed time strictly exceeds changeSecond; the elapsed time
        // restarts after each switch.
        if (changeSecond < elpsedTime)
        {
            foreach (KeyValuePair<int, List <GameObject>> kvp in replaceList )
            {
                if (kvp.Key != enableIndex)
                {
                    continue;
                }

                //ジュエル消す
                ObjectAvtiveStatus(kvp.Value, false);
            }
            enableIndex ++;
            if (replaceList.Count <= enableIndex )
            {
                enableIndex = firstIndex;
            }

            if (!CheckReplaceList())
            {
                enabled = false;
                return;
            }
            else 
            {   
                //ジェル表示
                ObjectAvtiveStatus(replaceList[enableIndex], true);
            }

            elpsedTime = 0.0f;
            
        }
    }

    /// <summary>
    /// GameObjectのアクティブ化
    /// </summary>
    /// <param name="listGameObject"></param>
    private void ObjectAvtiveStatus(List <GameObject> listGameObject, bool isActive = false)
    {
        foreach (GameObject go in listGameObject)
        {
            go.SetActive(isActive);
        }
    }
}
