/*
 * Runs the registration scene. It first clears the stored player id and auth code. Without a
 * stored language it moves to LanguageSelect; with one it fetches the terms and shows them. Update
 * swaps the disagree button for Agree once ScrollViewController raises scrollEnd. Agreeing shows
 * the name panel. A submitted name is trimmed and checked with the NgWord request, and an accepted
 * name is handed to the UserRegistConfirm dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserRegistController : MonoBehaviour
{
	public GameObject	panelMain;
	public GameObject	Kiyaku;
	public GameObject	Regist;

	private GameObject	Agree;
	private GameObject	nonAgree;
	private GameObject	ngWordAlert;

	/// <summary>
	/// Blocks a second submit while Load runs. It is cleared on empty input, on a rejected word and
	/// after the confirm dialog opens, but not on the way to Title.
	/// </summary>
	private bool	isRegist		= false;
	/// <summary>
	/// Update ignores scrollEnd until Initialize has found the Agree and nonAgree buttons, which
	/// are null before.
	/// </summary>
	private bool 	isInitialize	= false;
	private bool 	isAgree			= false;
	private string 	terms			= null;

	/*--------------------------
	 初期化
	--------------------------*/
	void Awake() {
		// The flag is static, so it would otherwise carry over from an earlier scroll.
		ScrollViewController.scrollEnd = false;

		// PlayerIdの削除
		if(GamePlayerPrefs.KeyExists(GamePlayerPrefs.PlayerId)) {
			GamePlayerPrefs.Delete(GamePlayerPrefs.PlayerId);
		}
		// 認証コードのチェック
		if(GamePlayerPrefs.KeyExists(GamePlayerPrefs.CheckAuthCode)) {
			GamePlayerPrefs.Delete(GamePlayerPrefs.CheckAuthCode);
		}
		
		gameObject.AddComponent<UserRegistAtlasSettings>();

		StartCoroutine("LanguageSelectCheck");
	}

	/// <summary>
	/// 言語選択状態チェック
	/// </summary>
	private IEnumerator LanguageSelectCheck() {
		// シーンの切り替え中だったら1フレーム待つ
		if (SceneLoader.isLoading) yield return null;

		// A scene switch in progress delays this check by only one frame. A missing language sends
		// the flow to LanguageSelect before any terms request.
		if (GamePlayerPrefs.KeyExists(GamePlayerPrefs.Language))
		{
			// 利用規約の取得
			RequestController req = RequestController.Create(Api.RequestApi.LocalizeTerms);
			req.errorDialogParent = GameObject.Find("UI Root");
			yield return StartCoroutine(req.SendRequest());

			if (req.error)
			{
				// タイトルに戻る
				SceneLoader.LoadLevel("Title");
				yield break;
			}

			terms = req.apiResult["terms"].ToString();
			
			yield return null;

			this.Initialize();
		}
		else
		{
			// 言語選択されていない場合は、言語選択画面へ移行
			SceneLoader.LoadLevel("LanguageSelect");
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Initialize()
	{
		// 入力パネルを隠す
		this.Regist.SetActive(false);

		// 各文言取得
		UILabel termsTitle = this.Kiyaku.transform.FindChild("BG/2D Sprite/ScrollView/LabelTitle").GetComponent<UILabel>();
		UILabel termsBody = this.Kiyaku.transform.FindChild("BG/2D Sprite/ScrollView/LabelBody").GetComponent<UILabel>();
		termsTitle.text = L10n.Get("利用規約");
		termsBody.text = this.terms;

		UILabel inputNameButton = this.Regist.transform.FindChild("BG/2D Sprite/InputName/Label").GetComponent<UILabel>();
		UILabel precautionNameLabel = this.Regist.transform.FindChild("BG/Label").GetComponent<UILabel>();
		inputNameButton.text = L10n.Get("全角最大１０文字まで");
		precautionNameLabel.text = L10n.Get("※なまえはあとからでも変えられるゾ");

		// BGM、SE、音声の再設定 memo:バックグラウンドから再実行されたときは設定されないため。
		AudioPlayer.muteBGM = GameData.soundSetting == 0;
		AudioPlayer.muteSE	= GameData.seSetting    == 0;
		AudioPlayer.muteVOICE = GameData.voiceSetting == 0;

		AudioPlayer.PlayBGM("Menu");

		GameObject spriteObj = GameObject.Find("UI Root/Camera/Anchor/PanelMain/Sprite").gameObject;
		spriteObj.SetActive(false);
		// This sprite is shown only when ralbenorId is empty.
		if(GameData.ralbenorId == string.Empty) {
			spriteObj.SetActive(true);
		}

		// 各ボタンを表示
		this.panelMain.SetActive(true);
		this.Kiyaku.SetActive(true);

		// ラベルの高さを調整
		UIWidget label = termsBody.GetComponent<UIWidget>();
		// The collider is sized to the text once, then auto resizing is switched off so the height
		// set below stays.
		label.ResizeCollider();
		label.autoResizeBoxCollider = false;

		// BoxCollider調整
		BoxCollider labelCollider = termsBody.GetComponent<BoxCollider>();
		Vector4 clipRegion = this.Kiyaku.transform.FindChild("BG/2D Sprite/ScrollView").GetComponent<UIPanel>().baseClipRegion;
		// baseClipRegion.w is the clip height. For short terms the collider is stretched to it and
		// centered half of it down, so the whole visible area can be dragged. With a clip height
		// of 600 and a collider 200 tall, the collider becomes 600 tall with center y -300.
		if(clipRegion.w > labelCollider.size.y) {
			labelCollider.center	= new Vector3(labelCollider.center.x, ((clipRegion.w / 2)*-1), labelCollider.center.z);
			labelCollider.size		= new Vector3(labelCollider.size.x, clipRegion.w, labelCollider.size.z);
		}

		// ボタンの初期化
		this.Agree		= this.Kiyaku.transform.FindChild("BG/ButtonAgree").gameObject;
		this.nonAgree	= this.Kiyaku.transform.FindChild("BG/ButtonNonAgree").gameObject;
		// Disagree shows until scrolling reaches the end; Update then swaps in Agree, and isAgree
		// stops further checks.
		this.Agree.SetActive(false);
		this.nonAgree.SetActive(true);
		this.isInitialize = true;
	}

	void Update () {
		if(isAgree) return;
		if(!isInitialize) return;

		if(ScrollViewController.scrollEnd) {
			this.nonAgree.SetActive(false);
			this.Agree.SetActive(true);
			isAgree = true;
		}
	}

	/*--------------------------
	 利用規約に合意
	--------------------------*/
	public void OnClickAgree() {
		this.Kiyaku.SetActive(false);
		this.Regist.SetActive(true);
		AudioPlayer.PlaySingleSE("Select");
		
		// The alert is looked up only here, so OnSubmitRegist's empty-name path relies on
		// OnClickAgree having run first.
		if(ngWordAlert == null) {
			ngWordAlert = GameObject.Find("NgWordAlert");
		}
		if(ngWordAlert) {
			ngWordAlert.SetActive(false);
		}
	}
		
	/*--------------------------
	 ニックネーム登録
	--------------------------*/
	public void OnSubmitRegist() {
		if(isRegist) return;
		isRegist = true;

		var userNameObj	= GameObject.Find("InputName");
		var input = userNameObj.GetComponent<UIInput>();

		string inputName = input.value;
		inputName = Util.Trim(inputName);

		// An empty trimmed name shows the alert and clears isRegist so the user can retry.
		if(inputName.Length > 0) {
			AudioPlayer.PlaySingleSE("Select");
			StartCoroutine("Load", inputName);
		} else {
			AudioPlayer.PlaySingleSE("Error");
			ngWordAlert.GetComponent<UILabel>().text = L10n.Get("※なまえがはいってないゾ！");
			ngWordAlert.SetActive(true);
			isRegist = false;
		}
	}

	public void OnClickBack() {
		// Reuses the agree path, so it shows the name panel with the alert hidden.
		this.OnClickAgree();
	}

	/*--------------------------
	その他ゲームデータボタン
	--------------------------*/
	public void OnClickRalbenorLoginButton() {
		// ダイアログパスを生成
		var dialog = GameObject.Find("PanelMain");
		// ダイアログを開く
		DialogController.Open(dialog, "Option/DataMigration/DataMigrationInput" , false);
	}


	private IEnumerator Load(string inputName)
	{
		Dictionary<string, string> dataSet = new Dictionary<string, string>();
		dataSet["word"] = inputName;

		var req = RequestController.Create(Api.RequestApi.NgWord, dataSet);
		// Standard error dialogs for API failures are turned off so an NG word rejection can
		// appear in the alert label.
		req.openErrorDialogApi = false;
		req.errorDialogParent = GameObject.Find("PanelMain");
		yield return StartCoroutine(req.SendRequest());

		if(req.error) {
			// Only an ApiFailed error with NgWordReject keeps the user here; any other error type
			// or code reloads Title.
			if(req.errorType == RequestError.Type.ApiFailed) {
				Api.FailedCode code = req.apiFailedCode;
				if(code==Api.FailedCode.NgWordReject) {
					if(ngWordAlert) {
						ngWordAlert.GetComponent<UILabel>().text = L10n.Get("※そのなまえはつかえないゾ！");
						ngWordAlert.SetActive(true);
					}
					isRegist = false;
					yield break;
				}
			}
			
			// タイトルに戻る
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		if(ngWordAlert) {
			ngWordAlert.SetActive(false);
		}
		
		OpenConfirm(inputName);
		// Cleared after the dialog opens, so a new submit works once it is closed.
		isRegist = false;
	}

	/*--------------------------
	 ニックネーム登録確認
	--------------------------*/
	private void OpenConfirm(string inputName) {
		// ダイアログパスを生成
		var dialog = GameObject.Find("PanelMain");
		// ダイアログを開く
		var newDialog = DialogController.Open(dialog, "UserRegist/Confirm" , false);
		// ダイアログ情報を渡す
		var script = newDialog.transform.FindChild(DialogBase.childName).GetComponent<UserRegistConfirm>();
		// The script sits under DialogBase.childName in the opened dialog, and the name is handed
		// over after Open returns.
		script.inputName	= inputName;
	}
}
