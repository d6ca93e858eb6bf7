/*
 * Fills a UIGrid with one yellList instance per seat in the user's additional store and hands each
 * row its data and callbacks. Draw must run after Awake has found the grid. Draw also finds
 * PanelMenu, which later dialogs open under. Refresh rebuilds every row and is passed to the rows
 * and to the OtonaList and SkillList dialogs so they can redraw the list. isExec blocks re-entry
 * into the click handlers and Refresh while one of them runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class ViewYell : MonoBehaviour
{
	public GameObject yellList;
	private bool	isExec;
	private GameObject	panelMain;
	private UIGrid uiScrollGrid;

	//============ delegate ==========
	private void Awake(){
		uiScrollGrid = transform.FindChild("Grid").GetComponent<UIGrid>();

    }
    public void Draw()
    {
        panelMain = GameObject.Find("PanelMenu").gameObject;
        GameObject buttonSeatList = transform.FindChild("ButtonSeatList").gameObject;
        UIEventListener.Get(buttonSeatList).onClick = OnClickSeatList;
        DrawStart();
    }

    private void DrawStart()
    {
        SetAdultToSeat();
    }

    private void SetAdultToSeat()
    {
        Vector3 position = new Vector3(0f, 0f, 0f);
        Vector3 scale = new Vector3(1f, 1f, 1f);
        Quaternion rotation = Quaternion.identity;

        // 既存のおうえんせきを削除
        int childCount = uiScrollGrid.transform.childCount;
        if (childCount > 0)
        {
            for (int i = 0; i < childCount; i++)
            {
                // Destroy is deferred to the end of the frame, so GetChild(i) still sees the
                // original children as the loop advances.
                Destroy(uiScrollGrid.transform.GetChild(i).gameObject);
            }
        }

        // releaseInfo is cast to a dictionary only when a locked seat needs it; each of its values
        // must be a dictionary holding condition_status.
        object releaseInfo = GameData.userData.additionalStore[Api.Key.YellSeatReleaseInfo];
        Dictionary<string, object> releaseCondition = new Dictionary<string, object>();
        Dictionary<string, object> seatList = (Dictionary<string, object>)GameData.userData.additionalStore[Api.Key.YellSeat];
        foreach (KeyValuePair<string, object> seat in seatList)
        {
            GameObject listObj = Instantiate<GameObject>(yellList);
            listObj.transform.parent = uiScrollGrid.transform;
            listObj.transform.localPosition = position;
            listObj.transform.localScale = scale;
            listObj.transform.localRotation = rotation;

            ViewYellList viewYellList = listObj.GetComponent<ViewYellList>();
            viewYellList.panelMain = panelMain;
            // Seat keys are parsed as integers, and a non-numeric key makes int.Parse throw.
            viewYellList.index = int.Parse(seat.Key);
            viewYellList.seatInfo = (Dictionary<string, object>)seat.Value;
            viewYellList.refreshYellList = Refresh;
            viewYellList.onClickSeatList = OnClickSeatList;
            viewYellList.onClickSkillList = OnClickSkillList;

            AdultSeat adultSeat = new AdultSeat((Dictionary<string, object>)seat.Value);
            if (adultSeat.IsLocked())
            {
                // 解放条件を探す
                releaseCondition = new Dictionary<string, object>();
                // The scan skips conditions whose condition_status is 1, keeps the last other one
                // seen, and stops early when its key matches this seat. Worked example: for
                // entries A (status 1), B (status 0) and C (status 0), seat C gets C, and a seat
                // with no matching key also gets C, the last unmet one.
                foreach (KeyValuePair<string, object> release in (Dictionary<string, object>)releaseInfo)
                {
                    Dictionary<string, object> condition = (Dictionary<string, object>)release.Value;
                    if (ObjectExtensions.ToInt(condition["condition_status"]) == 1)
                    {
                        continue;
                    }
                    releaseCondition = condition;
                    if (release.Key == seat.Key)
                    {
                        break;
                    }
                }
                if (releaseCondition == null)
                {
                    continue;
                }
                viewYellList.releaseCondition = releaseCondition;
            }
            viewYellList.Draw();
        }
        // repositionNow makes the grid lay out its children again on its next update.
        uiScrollGrid.repositionNow = true;
    }

    //============ OnClick ===============
    public void OnClickSeatList(GameObject go)
    {
        OnClickSeatList();
    }

    public void OnClickSeatList()
    {
        if (isExec)
        {
            return;
        }
        isExec = true;
        AudioPlayer.PlaySingleSE("Select");
        // Passing true keeps the open animation when the effect setting allows it.
        GameObject dialog = DialogController.Open(panelMain, "Yell/OtonaList", true);
        OtonaList otonaList = dialog.transform.FindChild(DialogBase.childName).GetComponent<OtonaList>();
        otonaList.refreshYellList = Refresh;
        isExec = false;
    }

    public void OnClickSkillList(AdultBase adultBase)
    {
        if (isExec)
        {
            return;
        }
        isExec = true;
        // Only the three listed characters play a window-open voice; any other id opens the dialog
        // without one.
        switch (adultBase.getAdultId())
        {
            case AdultBase.AdultChara.Hiroshi:
                AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.HiroshiWindowOpen);
                break;
            case AdultBase.AdultChara.Misae:
                AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.MisaeWindowOpen);
                break;
            case AdultBase.AdultChara.ActionK:
                AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.KamenWindowOpen);
                break;
        }
        GameObject dialog = DialogController.Open(panelMain, "Yell/SkillList", true);
        SkillList skillList = dialog.transform.FindChild(DialogBase.childName).GetComponent<SkillList>();
        skillList.adultBase = adultBase;
        skillList.refreshYellList = Refresh;
        skillList.Draw();
        isExec = false;
    }

    public void Refresh()
    {
        if (isExec)
        {
            return;
        }
        isExec = true;
        SetAdultToSeat();
        isExec = false;
    }
}
