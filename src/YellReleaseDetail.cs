/*
 * Shows the unlock condition for a locked seat and carries out the unlock. Confirm opens
 * Yell/Release with the same releaseCondition and with OnClickSeatGet as its callback. That
 * callback starts UnlockExe, which sends a master-server request and then the seat release
 * request, stores the returned coin totals and seat data, and closes this dialog. Any request
 * error loads the Title scene instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class YellReleaseDetail : DialogBase
{
	public Dictionary<string, object>		releaseCondition = new Dictionary<string, object>() {
		{ "condition", string.Empty },
		{ "condition_status", 0 },
		{ "counter", 0 },
		{ "limit", 0 },
		{ "coin", 0 },
		{ "explain", string.Empty },
		{ "explain_list", string.Empty },
		{ "counter_status", string.Empty },
		{ "sub_text1", string.Empty},
		{ "sub_text2", string.Empty},
	};
    public DelegateRefreshYellList refreshYellList;
	private bool isExec;
	protected override void Awake()
	{
		// Button
		GameObject buttonClose = transform.FindChild("BG/ButtonClose").gameObject;
		GameObject buttonRelease = transform.FindChild("BG/ButtonGet").gameObject;
		// ============================= Delegate 設定 ===================
		UIEventListener.Get(buttonClose).onClick = Close;
		UIEventListener.Get(buttonRelease).onClick = OnClickConfirm;
	}

	public void Draw() {
		UILabel labelExplain = transform.FindChild("BG/Bace/Explain/LabelExplain").GetComponent<UILabel>();
		UILabel labelStatus = transform.FindChild("BG/Bace/Explain/LabelStatus").GetComponent<UILabel>();
		UILabel labelPrice = transform.FindChild("BG/ButtonGet/PriceLabel").GetComponent<UILabel>();
		labelExplain.text = releaseCondition["explain"].ToString();
		labelStatus.text = releaseCondition["counter_status"].ToString();
		labelPrice.text = releaseCondition["coin"].ToString();
		// subTextHeaderCount counts the empty sub texts, and each one moves the explanation block
		// down 10 units.
		int subTextHeaderCount = 0;
		if (releaseCondition["sub_text1"].ToString() == string.Empty){
			subTextHeaderCount += 1;
		}
		else {
			UILabel labelSubText1 = transform.FindChild("BG/Text1/LabelSub1").GetComponent<UILabel>();
			labelSubText1.text = releaseCondition["sub_text1"].ToString();
		}
		if (releaseCondition["sub_text2"].ToString() == string.Empty){
			subTextHeaderCount += 1;
		}
		else {
			UILabel labelSubText2 = transform.FindChild("BG/Text1/LabelSub2").GetComponent<UILabel>();
			labelSubText2.text = releaseCondition["sub_text2"].ToString();
		}
		// Worked example: with both sub texts filled y is 5, with one empty it is -5, and with
		// both empty it is -15.
		transform.FindChild("BG/Bace").localPosition = new Vector3(0, (5 - subTextHeaderCount * 10), 0);
	}

	//=============== OnClick ===============
	public void OnClickConfirm(GameObject go)
	{
		if (isExec)
		{
			return;
		}
		isExec = true;
		// The release dialog opens as a child of this dialog, and its unlock callback comes back
		// here through OnClickSeatGet.
		GameObject dialog = DialogController.Open(gameObject, "Yell/Release");
		YellRelease release = dialog.transform.FindChild(DialogBase.childName).GetComponent<YellRelease>();
		release.releaseCondition = releaseCondition;
		release.onClickSeatGet = OnClickSeatGet;
		release.Draw();
		isExec = false;

	}

	public void OnClickSeatGet() {
		if (isExec)
		{
			return;
		}
		isExec = true;

		// The coroutine is started by name, so UnlockExe must keep that exact name.
		StartCoroutine("UnlockExe");
	}

	//=============== Event ===============
	public override void Close(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		base.Close(go);
	}

	//=============== 実処理 ===============
	IEnumerator UnlockExe()
	{

		// Master前処理
		RequestController req = RequestController.Create(Api.RequestApi.MasterServer);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if (req.error)
		{
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		// おうえんせき解放のリクエスト送信
		Dictionary<string, object> unLockInfo = new Dictionary<string, object>();
		// Only the condition field of releaseCondition is sent with the release request.
		unLockInfo["condition"] = releaseCondition["condition"];
		req = RequestController.Create(Api.RequestApi.YellSeatRelease, unLockInfo);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if (req.error)
		{
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		// 解放したおうえんせきの情報取得
		GameData.userData.Set(Api.Key.CoinGive, req.apiResult["coin_give"]);
		GameData.userData.Set(Api.Key.CoinPurchase, req.apiResult["coin_purchase"]);
		GameData.userData.Set(Api.Key.CoinSum, req.apiResult["coin_sum"]);
		GameData.userData.SetYellSeatInfo(req.apiResult);

		if (req.apiResult.ContainsKey("yell_seat_release_list"))
		{
			UserAdultData.SetYellSeatData( (List<object>)req.apiResult["yell_seat_release_list"] );
		}
		BargainStatus.UpdateBargainStatusFromApiResult(req.apiResult);

		base.Close(gameObject);
		// isExec is cleared only after success; on an error path the scene changes instead.
		isExec = false;
	}
}
