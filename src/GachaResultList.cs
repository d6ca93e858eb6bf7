/*
 * Shows a closable dialog that lists gacha prizes. The caller assigns gachaResultList and then
 * calls Draw, which instantiates listPrefab once per record under the grid and hands that record
 * to the row's GachaResultListIn to render. Awake looks up the scroll view, the grid inside it and
 * the close button, so those hierarchy paths must exist.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaResultList : DialogBase 
{
    public GameObject listPrefab;
    private UIScrollView uiScrollView;
    private UIGrid    uiGrid;    

    public List<Dictionary<string,object>> gachaResultList;

    //--overide--//
    protected override void Awake()
    {
        uiScrollView = transform.FindChild("BG/InnerBG/ScrollView").GetComponent<UIScrollView>();
        uiGrid       = uiScrollView.transform.FindChild("GridGachaList").GetComponent<UIGrid>();

        GameObject button = transform.FindChild("ButtonClose").gameObject;
        UIEventListener.Get(button).onClick = Close;       
    }

    //--public method--//
    public void Draw()
    {                   
        SetGachaResultGridList(uiGrid, gachaResultList);
    }

    //--private method--//
    private void SetGachaResultGridList(UIGrid uiGrid, List<Dictionary<string,object>> listPrize) 
    {
        Vector3 vecPos = new Vector3(0f, 0f, 0f);
        Vector3 vecScale = new Vector3(1f, 1f, 1f);
        Quaternion qu = Quaternion.identity;

        // count starts at 1, so rows are named PrizeNo10001, PrizeNo10002 and so on in list order.
        // A null list throws here, and an empty one adds no rows.
        var  count = 1;
        foreach(var record in listPrize )
        {        
            GameObject viewList = GameObject.Instantiate(listPrefab) as GameObject;
            viewList.transform.parent = uiGrid.transform;
            viewList.transform.localPosition = vecPos;
            viewList.transform.localRotation = qu;
            viewList.transform.localScale    = vecScale;

            viewList.name = string.Format("PrizeNo{0}", 10000 + count);

            SetPrizeListIn(viewList, record);
            count++;
        }
        // This runs only after every row is added, so the scroll view is reset against the filled
        // grid.
        uiScrollView.ResetPosition();
    }

    private void SetPrizeListIn( GameObject viewList, Dictionary<string,object> record )
    {
        var panel = viewList.GetComponent<GachaResultListIn>();
        panel.gachaResultPrize = record;
        panel.Draw();
    }

    override public void Close(GameObject go)
    {
        AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
        base.Close(this.gameObject);
    }
}
