/*--------------------------------------
 ユーザー登録確認
--------------------------------------*/
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Confirmation dialog for the chosen name. UserRegistController sets inputName after opening it,
/// and OK sends the Register request. Once gameData reports a successful login, the dialog moves
/// the scene to Tutorial.
/// </summary>
public class UserRegistConfirm : DialogBase
{
	public string 	inputName;
	bool 			setName 		= false;
	/// <summary>
	/// Set once registration starts and never cleared; it blocks both Close and a second OK.
	/// </summary>
	bool 			registStart;
	
	/// <summary>
	/// Stops Update from loading Tutorial more than once.
	/// </summary>
	private bool		isLoadLevel;
	private GameData 	gameData = null;

	protected override void Awake()
	{
		var closeButton = gameObject.transform.FindChild("ButtonClose").gameObject;
		UIEventListener.Get(closeButton).onClick = Close;

		GameObject button = gameObject.transform.FindChild("ButtonOk").gameObject;
		UIEventListener.Get(button).onClick = ConfirmOk;

		gameData = GameObject.Find("GameData").gameObject.GetComponent<GameData>();

		UILabel label = transform.FindChild("BG/2D Sprite/Label").GetComponent<UILabel>();
		label.text = L10n.Get("※なまえを決め直したいときは\n「もどる」を押すんだゾ！");
	}

	protected override void Update()
	{
		// inputName arrives from outside after Awake, so the label fills on a later Update.
		// setName stays false for an empty name, which keeps ConfirmOk from acting.
		if(inputName != null && !setName) {
			var labelObj = GameObject.Find("LabelInputName");
			UILabel label = labelObj.GetComponent<UILabel>();
			label.text = inputName;
			if(inputName.Length > 0) {
				setName = true;
			}
		}

		// ロード中か
		if (this.isLoadLevel)
			return;

		// ログイン成功をチェック
		if (!this.gameData.loginSuccess)
			return;

		// フラグを立てておく
		this.isLoadLevel = true;

		// チュートリアルシーンをロードする
		SceneLoader.LoadLevel("Tutorial");
	}

	public override void Close(GameObject go)
	{
		if (!registStart)
		{
			AudioUtil.PlayVoice(AudioUtil.Words.ShinchanSayBack);
			base.Close(go);
		}
	}

	public void ConfirmOk(GameObject go) {
		if(setName && !registStart) {
			registStart	= true;
			AudioPlayer.PlaySE("Select");
			StartCoroutine("RegistExec");
		}
	}


	private IEnumerator RegistExec()
		{
			Dictionary<string, string> dataSet = new Dictionary<string, string>();
			dataSet["userName"] = inputName;

			var req = RequestController.Create(Api.RequestApi.Register, dataSet);
			req.errorDialogParent = gameObject;
			yield return StartCoroutine(req.SendRequest());

			// A failed Register returns to Title; otherwise ReLogin runs and Update waits for
			// loginSuccess.
			if (req.error) {
				// タイトルに戻る
				SceneLoader.LoadLevel("Title");
				yield break;
			}

			// 再ログイン
			gameData.ReLogin(true);
	}
}
