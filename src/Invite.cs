/*
 * Runs the invitation dialog, which shows the player's own ID and lets them enter another player's
 * ID once. Awake adjusts the layout from global flags and sets codeClear from stored user data.
 * Start reads codeClear to show either the live input or its greyed-out version, and it wires the
 * buttons. Submitting a code starts InputCodeExec, which runs these steps in order: switch to the
 * master server, call the invite API, record the invite time, refresh bargain and friend data,
 * open a PresentCommon dialog for the entered ID, refresh player info, and close. The isInputExec
 * flag blocks overlapping submissions while the coroutine runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Invite : DialogBase
{
	/// <summary>
	/// Set in Awake when user data already holds an InvitedAt value. Start reads it, so it must be
	/// settled before Start runs.
	/// </summary>
	public bool codeClear;
	private UIInput inputLabel;
	private GameObject inputError;
	private GameObject labelCp;
	/// <summary>
	/// Raised when a submission starts. It is lowered again on the paths that leave this dialog
	/// open for another try, and just before the final Close.
	/// </summary>
	private bool isInputExec;
	
	
	// 入力コードの最小文字数
	private int codeMinLength = 1;
	// 入力コードの最大文字数
	private int codeMaxLength = 8;
	
	protected override void Awake()
	{
		// The store share button always gets the Google Play sprite, whatever the platform.
		transform.Find("BG/Grid/04_AppStore/Background").transform.GetComponent<UISprite>().spriteName = "share_googleplay";
		
		// In this app-version mode the store button is hidden and the grid shifts 50 to the right
		// to close the gap. The InviteOff panel then replaces InviteOn.
		if (GameData.isReviewAppVersion) {
			transform.Find("BG/Grid/04_AppStore").gameObject.SetActive(false);
			transform.Find("BG/Grid").transform.localPosition += new Vector3(50, 0, 0);
			transform.FindChild("BG/InviteOff").gameObject.SetActive(true);
			transform.FindChild("BG/InviteOn").gameObject.SetActive(false);
		}
		
		// Any non-null InvitedAt counts as already invited. InputCodeExec writes this key after a
		// successful or tolerated invite.
		if (GameData.userData.GetString(Api.Key.InvitedAt) != null) {
			codeClear = true;
		}
		
		GameObject button1 = transform.Find("BG/ButtonFreeItemGet").gameObject;
		GameObject button2 = transform.Find("BG/ButtonInvite").gameObject;
		GameObject button3 = transform.Find("BG/ButtonSerial").gameObject;
		
		
		// When the free-item ad feature is off, its button is hidden and the other two buttons
		// each move 170 to the right.
		if (!GameData.adData.free_item_metaps) {
			button1.SetActive(false);
			button2.transform.localPosition += new Vector3(170, 0, 0);
			button3.transform.localPosition += new Vector3(170, 0, 0);
		}
		
	}
	
	protected override void Start()
	{
		GameObject closeButton = base.gameObject.transform.FindChild("BG/ButtonClose").gameObject;
		UIEventListener.Get(closeButton).onClick = Close;
		GameObject buttonSerial = base.gameObject.transform.FindChild("BG/ButtonSerial").gameObject;
		UIEventListener.Get(buttonSerial).onClick = Serial;
		
		UILabel labelCode = base.gameObject.transform.FindChild("BG/LabelCode").GetComponent<UILabel>();
		labelCode.text = GameData.userData.GetString(Api.Key.PlayerID);
		
		GameObject inputObj		= base.gameObject.transform.FindChild("BG/Input").gameObject;
		GameObject inputGrObj	= base.gameObject.transform.FindChild("BG/InputGr").gameObject;
		GameObject buttonObj	= base.gameObject.transform.FindChild("BG/ButtonSend").gameObject;
		GameObject buttonGrObj	= base.gameObject.transform.FindChild("BG/ButtonSendGr").gameObject;
		
		labelCp = base.gameObject.transform.FindChild("BG/LabelCp").gameObject;
		inputError = base.gameObject.transform.FindChild("BG/InputError").gameObject;
		inputError.SetActive(false);
		
		// Already invited: the live input and send button give way to grey copies. No click
		// handler is attached, and inputLabel stays unset.
		if (this.codeClear == true) {
			inputObj.SetActive(false);
			buttonObj.SetActive(false);
			
			labelCp.SetActive(false);
			
			inputGrObj.SetActive(true);
			buttonGrObj.SetActive(true);
		} else {
			labelCp.SetActive(true);
			
			inputObj.SetActive(true);
			buttonObj.SetActive(true);
			// InputCode is reachable only in this branch, which is also the only place inputLabel
			// is assigned.
			UIEventListener.Get(buttonObj).onClick	= InputCode;
			inputLabel = base.gameObject.transform.FindChild("BG/Input").GetComponent<UIInput>();
		}
		
		// 文言
		UILabel label7  = transform.FindChild("BG/LabelCp1").GetComponent<UILabel>();
		UILabel label8  = transform.FindChild("BG/LabelCp2").GetComponent<UILabel>();
		UILabel label9  = transform.FindChild("BG/LabelCp3").GetComponent<UILabel>();
		UILabel label12 = transform.FindChild("BG/Input/Label").GetComponent<UILabel>();
		
		UILabel label13 = transform.FindChild("BG/InputGr").GetComponent<UILabel>();
		UILabel label14 = transform.FindChild("BG/InputError").GetComponent<UILabel>();
		
		// The invite limit from text data fills the {0} placeholder.
		label7.text = L10n.Format("※招待できるのは{0}人までです", GameData.textData.invite_limit);
		label8.text = L10n.Get("忘れずにメモしておこう！");
		label9.text = L10n.Get("あなたのプレイヤーID");
		label12.text = L10n.Get("ここに相手のプレイヤーIDを入力してね");
		label13.text = L10n.Get("プレイヤーIDを入力済みです");
		label14.text = L10n.Get("※プレイヤーIDに誤りがあります");
		
		// labelCp holds the one-time-entry notice. InputCodeExec hides it whenever the inline
		// error label is shown.
		labelCp.GetComponent<UILabel>().text = L10n.Get("※プレイヤーIDの入力は1回のみ有効です");
	}
	
	public override void Close (GameObject go)//override関数Close
	{
		// Plays a random close voice before the shared close. Serial and InputCodeExec rely on
		// this difference.
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		
		base.Close(go);
	}
	
	public void OnClickLine()
	{
		SnsPlugin.LineStart(SNSMessage.GetInviteSNSMessage(SNSMessage.SNSType.Line));
	}
	
	public void OnClickTwitter()
	{
		SnsPlugin.TwitterStart(SNSMessage.GetInviteSNSMessage(SNSMessage.SNSType.Twitter));
	}
	
	public void OnClickFacebook()
	{
		SnsPlugin.FacebookStart(SNSMessage.GetInviteSNSMessage(SNSMessage.SNSType.Facebook));
	}
	
	public void OnClickStore()
	{
		Util.OpenStoreURL();
	}
	
	public void SendCodeToClipBoard()
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Copy);
		ClipBoard.SendClipBoard(GameData.userData.GetString(Api.Key.PlayerID));
	}
	
	public void Serial(GameObject go)
	{
		GameObject parentObj = GameObject.Find("PanelMenu").gameObject;
		DialogController.Open(parentObj, "Invite/Serial", false);
		
		// Calls base.Close rather than this class's Close, so no close voice plays when switching
		// to the serial dialog.
		base.Close(go);
	}
	
	public void InputCode(GameObject go)
	{
		// プレゼント受ける
		string inputValue = inputLabel.value;
		
		// Trimming happens before the length check. For example, "  1234  " becomes "1234" (4
		// characters) and passes. A 9-character ID or an empty one is ignored with no error shown.
		inputValue = Util.Trim(inputValue);
		
		if ((inputValue.Length >= codeMinLength) && (inputValue.Length <= codeMaxLength)){
			// The guard sits after the length check, so invalid input never touches the flag.
			if (isInputExec){
				return;
			}
			isInputExec = true;
			
			StartCoroutine("InputCodeExec", inputValue);
		}
	}
	
	private IEnumerator InputCodeExec(string inputValue)
	{
		// masterServer切り替え
		RequestController req = RequestController.Create(Api.RequestApi.MasterServer);
		// Errors from this request open their dialog over this one.
		req.errorDialogParent = base.gameObject;
		yield return StartCoroutine(req.SendRequest());
		// If the master-server switch fails, the flow reloads the Menu scene instead of
		// continuing.
		if (req.error) {
			SceneLoader.LoadLevel("Menu");
			yield break;
		}
		
		// ---------招待
		Dictionary<string, string> dataSet = new Dictionary<string, string>();
		dataSet["code"] = inputValue;
		
		req = RequestController.Create(Api.RequestApi.InviteCode, dataSet);
		req.errorDialogParent = base.gameObject;
		// Turned off because API failures are handled below with the inline error label.
		req.openErrorDialogApi = false;
		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			if (req.errorType == RequestError.Type.ApiFailed){
				// The "limit reached or already registered" code is treated as success. Flow falls
				// through to record InvitedAt and show the present.
				if (req.apiFailedCode == Api.FailedCode.InviteCodeLimitOrAlwaysRegist){
					// 入力済みエラーかつCPコードはエラーとなしとする
				}else{
					// Any other API failure swaps the notice for the error label and lowers the
					// guard, so the user can correct the ID and resend.
					labelCp.SetActive(false);
					inputError.SetActive(true);
					
					isInputExec = false;
					yield break;
				}
			}else {
				SceneLoader.LoadLevel("Menu");
				yield break;
			}
			// Reached only for the tolerated failure code, just before continuing down the success
			// path.
			isInputExec = false;
		}
		
		
		
		// ---------招待済みかどうか
		GameData.userData.Set(Api.Key.InvitedAt, Util.DateTimeNow());
		
		
		// req still holds the InviteCode response here, including in the tolerated-failure case.
		BargainStatus.UpdateBargainStatusFromApiResult(req.apiResult);
		
		
		// --------フレンド一覧情報取得　最新のIDでの表示を行うため一覧取得をApi
		req = RequestController.Create(Api.RequestApi.FriendInquiry);
		req.errorDialogParent = base.gameObject;
		yield return StartCoroutine(req.SendRequest());
		
		// A friend-list failure also reloads Menu, even though InvitedAt has already been written.
		if (req.error) {
			SceneLoader.LoadLevel("Menu");
			yield break;
		}
		
		Dictionary<string, object> apiResult = req.apiResult;
		GameData.userData.SetFriendInfo(apiResult);
		
		MenuController mc = GameObject.Find("MenuController").GetComponent<MenuController>();
		// After friend data is stored, MenuController reloads its friend display so the newest IDs
		// appear.
		mc.FriendInfoReload(true);
		
		
		// ---------ダイアログを開く
		GameObject parentObj = base.gameObject.transform.parent.gameObject.transform.parent.gameObject;
		// The present dialog opens under this dialog's grandparent, outside this dialog's own
		// container.
		GameObject dialog = DialogController.Open(parentObj, "Invite/PresentCommon", false);
		PresentCommon pc = dialog.transform.FindChild(DialogBase.childName).GetComponent<PresentCommon>();
		// userId lets PresentCommon.Accept open the invited player's detail page. itemId is left
		// at 0, so Draw hides the present image.
		pc.userId = int.Parse(inputValue);
		pc.Draw();
		
		
		// playerInfo更新
		yield return StartCoroutine(GameObject.Find("MenuController").GetComponent<MenuController>().PreUpdate());
		
		// The guard is lowered before this class's Close runs, which plays the close voice.
		isInputExec = false;
		Close(base.gameObject);
	}
	
	/// <summary>
	/// Handler with an empty body, so clicking it does nothing.
	/// </summary>
	public void OnClickFreeItemGet()
	{
		
	}

}
