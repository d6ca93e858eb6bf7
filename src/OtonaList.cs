using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// List of the adults who can cheer, opened from the cheering seats. Each card seats its adult on a
/// free seat or takes them off, and opens their skill list. Closing calls refreshYellList so the
/// seat rows are rebuilt.
/// </summary>
public class OtonaList : DialogBase
{
	/// <summary>おとな情報</summary>
	public GameObject otonaStatusPrefab;

	public DelegateRefreshYellList refreshYellList = null;

	private List<OtonaStatus> listOtonaStatus = new List<OtonaStatus>();

	protected override void Start()
	{
		// 閉じるボタン
		GameObject buttonClose = transform.FindChild("BG/ButtonClose").gameObject;
		UIEventListener.Get(buttonClose).onClick = Close;

		// おとなを並び順に表示
		List<Dictionary<string, string>> adultBases = new List<Dictionary<string, string>>(GameData.masterData.GetList("adult_base"));
		adultBases.Sort((a, b) => a["sort"].ToInt() - b["sort"].ToInt());
		GameObject grid = transform.FindChild("BG/ScrollView/Grid").gameObject;
		foreach (AdultBase adultBase in adultBases)
		{
			GameObject obj = (GameObject)Instantiate(otonaStatusPrefab);
			obj.transform.parent = grid.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = new Vector3(1, 1, 1);
			obj.transform.localRotation = Quaternion.identity;

			OtonaStatus otonaStatus = obj.GetComponent<OtonaStatus>();
			otonaStatus.adultBase = adultBase;
			otonaStatus.isSeatSitDown = true;
			otonaStatus.isOpenSkillList = true;
			otonaStatus.onClickSeatSitDown = OnClickSeatSitDown;
			otonaStatus.onClickSkillList = OnClickSkillList;
			otonaStatus.Draw();
			listOtonaStatus.Add(otonaStatus);
		}
		grid.GetComponent<UIGrid>().repositionNow = true;
	}

	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		if (refreshYellList != null)
		{
			refreshYellList();
		}
		base.Close(go);
	}

	/// <summary>
	/// A seat taken or freed changes what the other cards may do, so every card is redrawn.
	/// </summary>
	public void OnClickSeatSitDown(AdultBase adultBase)
	{
		Refresh();
	}

	public void OnClickSkillList(AdultBase adultBase)
	{
		GameObject dialog = DialogController.Open(gameObject, "Yell/SkillList", true);
		SkillList skillList = dialog.transform.FindChild(DialogBase.childName).GetComponent<SkillList>();
		skillList.adultBase = adultBase;
		skillList.refreshYellList = refreshYellList;
		// 装備したスキルが変わるので描き直す
		skillList.onClickSkillListClose = Refresh;
		skillList.Draw();
	}

	private void Refresh()
	{
		foreach (OtonaStatus otonaStatus in listOtonaStatus)
		{
			otonaStatus.Refresh();
		}
	}
}
