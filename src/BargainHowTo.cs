/*
 * Builds the bargain help dialog. Draw closes the dialog at once unless BargainStatus reports the
 * feature enabled. Otherwise it fills the labels with the setting's daily point cap and today's
 * collected total, then creates one row from howToInPrefab for every bargain_point master record.
 * Each row gets its earned count and whether the daily cap is reached. Close runs the
 * bargainRefresh callback, plays a close voice and then closes through DialogBase.
 */
using UnityEngine;

public class BargainHowTo : DialogBase
{
	public GameObject howToInPrefab;
	public BargainRefresh bargainRefresh;
	/// <summary>
	/// Set in Draw when today's total has reached the cap. Draw must set it before SetGlridList,
	/// because every row copies it into isIconCheck.
	/// </summary>
	private bool isDailyMaxTotalPoint;
	
	public void Draw()
	{
		var bargainStatus = new BargainStatus();
		if (!bargainStatus.IsBargainEnable())
		{
			Close(gameObject);
			return;
		}
		var setting = bargainStatus.GetBargainSetting();
		
		var buttonClose = transform.FindChild("ButtonClose").gameObject;
		UIEventListener.Get(buttonClose).onClick = Close;
		
		// The comparison is greater-or-equal, so a total exactly equal to the cap already counts
		// as reached.
		if (bargainStatus.GetUserBargainTotalPoint() >= setting.daily_max_total_point)
		{
			isDailyMaxTotalPoint = true;
		}
		
		var textView = transform.FindChild("BG/InnerBG/ScrollView/TextBody").gameObject;
		var dayPoint = textView.transform.FindChild("Label1").GetComponent<UILabel>();
		dayPoint.text = L10n.Format("※1日合計 {0}ptまでためることができます。", setting.daily_max_total_point);
		textView.transform.FindChild("Label3").GetComponent<UILabel>().text
			= L10n.Get("※「みさえテンション」は毎日AM6：00にリセットされます。");
		textView.transform.FindChild("Label4").GetComponent<UILabel>().text
			= L10n.Get("※ptが1日の上限に達している場合、受け取ることができません。");
		textView.transform.FindChild("Label5").GetComponent<UILabel>().text
			= L10n.Get("※1日の上限を超えてptを受け取る場合、端数は無効となります。");
		
		var dayPointText = transform.FindChild("BG/InnerBG/LabelTodayPoint").GetComponent<UILabel>();
		dayPointText.text = L10n.Format("（今日あつめたpt {0}/{1} ）",
			bargainStatus.GetUserBargainTotalPoint(),
			setting.daily_max_total_point);
		
		
		SetGlridList(bargainStatus.GetListBargainPointCount());
	}
	
	public override void Close(GameObject go)
	{
		if (bargainRefresh != null)
		{
			bargainRefresh();
		}
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close (gameObject);
	}
	
	private void SetGlridList(System.Collections.Generic.Dictionary<int, int> listBargainPointCount)
	{
		var gridList = transform.FindChild("BG/InnerBG/ScrollView/GridList").gameObject;
		var grid = gridList.GetComponent<UIGrid>();
		var i_Position = new Vector3(0f, 0f, 0f);
		var i_Scale = new Vector3(1f, 1f, 1f);
		var i_Rotate = Quaternion.identity;
		
		int indexNo = 1;
		
		foreach (BargainPoint bargainPoint in GameData.masterData.GetList("bargain_point"))
		{
			var i_Go = Instantiate ( howToInPrefab ) as GameObject ;
			i_Go.transform.parent = gridList.transform;
			i_Go.transform.localPosition = i_Position;
			i_Go.transform.localRotation = i_Rotate;
			i_Go.transform.localScale = i_Scale;
			// The 1000 offset gives names of equal length, so alphabetical order matches row order
			// up to 8999 rows: row 1 is "ListNo1001" and row 12 is "ListNo1012".
			i_Go.name = string.Format ("ListNo{0}", 1000+indexNo);
			
			var listIn = i_Go.GetComponent<BargainHowToIn>();
			listIn.bargainPoint = bargainPoint;
			listIn.indexNo = indexNo;
			// A type missing from the count dictionary is treated as earned zero times.
			listIn.bargainPointCount = listBargainPointCount.ContainsKey(bargainPoint.type)? listBargainPointCount[bargainPoint.type]: 0;
			listIn.isIconCheck = isDailyMaxTotalPoint;
			
			listIn.Draw();
			
			indexNo++;
		}
		
		// Asks the UIGrid to lay out the newly parented rows again.
		grid.repositionNow = true;
	}
}
