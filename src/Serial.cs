/*
 * Runs the serial-code entry dialog, a sibling of the invite dialog with buttons to switch to it
 * or open the news dialog. Start shows the code input unless codeClear is set. A trimmed,
 * non-empty code starts InputCodeExec, which switches to the master server and posts the code to
 * the same InviteCode endpoint the invite flow uses. On failure it maps the API failure code to an
 * inline message. On success it opens PresentCommon with no user ID, refreshes player info, and
 * closes. The isInputExec flag prevents overlapping submissions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Serial : DialogBase
{
	public bool codeClear;
	/// <summary>
	/// Never assigned here, so it stays 0 and the check in InputCode accepts any non-empty trimmed
	/// code.
	/// </summary>
	private int codeMinLength;
	
	private UIInput inputLabel;
	private GameObject inputError;
	private GameObject labelCp;
	private bool isInputExec;
	
	protected override void Awake()
	{
		GameObject button1 = transform.Find("BG/ButtonFreeItemGet").gameObject;
		GameObject button2 = transform.Find("BG/ButtonInvite").gameObject;
		GameObject button3 = transform.Find("BG/ButtonSerial").gameObject;
		
		// Same rule as the invite dialog: with the free-item feature off, its button hides and the
		// other two shift 170 to the right.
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
		
		GameObject inviteButton = base.gameObject.transform.FindChild("BG/ButtonInvite").gameObject;
		UIEventListener.Get(inviteButton).onClick = Invite;
		
		GameObject newsButton = base.gameObject.transform.FindChild("BG/ButtonNews").gameObject;
		UIEventListener.Get(newsButton).onClick = News;
		
		GameObject inputObj		= base.gameObject.transform.FindChild("BG/Input").gameObject;
		GameObject buttonObj	= base.gameObject.transform.FindChild("BG/ButtonSend").gameObject;
		GameObject buttonGrObj	= base.gameObject.transform.FindChild("BG/ButtonSendGr").gameObject;
		
		this.labelCp = base.gameObject.transform.FindChild("BG/LabelCp").gameObject;
		labelCp.SetActive(true);
		inputError = base.gameObject.transform.FindChild("BG/InputError").gameObject;
		inputError.SetActive(false);
		
		// When codeClear is set, only the grey send button is switched on. No send handler is
		// attached, and inputLabel stays unset.
		if (this.codeClear == true) {
			buttonGrObj.SetActive(true);
		} else {
			inputObj.SetActive(true);
			buttonObj.SetActive(true);
			
			UIEventListener.Get(buttonObj).onClick	= InputCode;
			inputLabel = base.gameObject.transform.FindChild("BG/Input").GetComponent<UIInput>();
		}
		
		// ---------文言
		UILabel label8  = transform.FindChild("BG/LabelCp2").GetComponent<UILabel>();
		UILabel label12 = transform.FindChild("BG/Input/Label").GetComponent<UILabel>();
		
		// In this dialog, labelCp carries a "details here" text rather than a one-time notice.
		this.labelCp.GetComponent<UILabel>().text = L10n.Get("詳しくはこちら！");
		label8.text  = L10n.Get("※既にレベルMAXのコスプレ報酬は無効となります。ご了承下さい。");
		label12.text = L10n.Get("ここにシリアルコードを入力してね");
	}
	
	public override void Close (GameObject go)//override関数Close
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);
		
		base.Close(go);
	}
	
	public void Invite(GameObject go)
	{
		GameObject parentObj = GameObject.Find("PanelMenu").gameObject;
		DialogController.Open(parentObj, "Invite/Invite", false);
		
		// base.Close skips this class's close voice when switching to the invite dialog.
		base.Close(go);
	}
	
	public void News(GameObject go)
	{
		// Opens the info dialog on top without closing this one.
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Notice);
		GameObject parentObj = GameObject.Find("PanelMenu");
		DialogController.Open(parentObj, "Option/Info", false);
	}
	
	public void InputCode(GameObject go)
	{
		// プレゼント受ける
		string inputValue = inputLabel.value;
		
		inputValue = Util.Trim(inputValue);
		
		// Unlike the invite dialog there is no upper length limit, and too-short input shows the
		// error label. For example, "   " trims to "" (length 0) and is rejected.
		if (inputValue.Length > codeMinLength){
			if (isInputExec){
				return;
			}
			isInputExec = true;
			
			StartCoroutine("InputCodeExec", inputValue);
		} else {
			labelCp.SetActive(false);
			inputError.SetActive(true);
		}
	}
	
	private IEnumerator InputCodeExec(string inputValue)
	{
		// masterServer切り替え
		RequestController req = RequestController.Create(Api.RequestApi.MasterServer);
		req.errorDialogParent = base.gameObject;
		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			SceneLoader.LoadLevel("Menu");
			yield break;
		}
		
		// ---------cp非無効の招待---------
		Dictionary<string, string> dataSet = new Dictionary<string, string>();
		dataSet["code"] = inputValue;
		
		req = RequestController.Create(Api.RequestApi.InviteCode, dataSet);
		req.errorDialogParent = base.gameObject;
		// Disabled because API failures are reported below through the inline error label.
		req.openErrorDialogApi = false;
		yield return StartCoroutine(req.SendRequest());
		if (req.error) {
			if (req.errorType == RequestError.Type.ApiFailed){
				UILabel lc = inputError.GetComponent<UILabel>();
				// Failure-code mapping: the two over-limit or already-received codes say "already
				// entered", the two already-used codes say "used", and every other code says
				// "invalid".
				switch(req.apiFailedCode){
					case Api.FailedCode.InviteCodeCpOverLimit:
						lc.text = L10n.Get("※シリアルコードは既に入力済みです");
						break;
					case Api.FailedCode.InviteCodeSerialAlwaysReceive:
						lc.text = L10n.Get("※シリアルコードは既に入力済みです");
						break;
					case Api.FailedCode.InviteCodeCpAlwaysUse:
						lc.text = L10n.Get("※使用済みのシリアルコードです");
						break;
					case Api.FailedCode.InviteCodeSerialAlwaysUse:
						lc.text = L10n.Get("※使用済みのシリアルコードです");
						break;
					default:
						lc.text = L10n.Get("※このシリアルコードは無効です");
						break;
				}
				labelCp.SetActive(false);
				inputError.SetActive(true);
			}else {
				// Non-API errors reload the Menu scene. The guard is lowered afterwards for both
				// kinds of failure.
				SceneLoader.LoadLevel("Menu");
			}
			
			isInputExec = false;
			yield break;
		}
		
		
		// ---------ダイアログを開く
		GameObject parentObj = base.gameObject.transform.parent.gameObject.transform.parent.gameObject;
		// Opened under this dialog's grandparent, as in the invite flow. itemId and userId stay 0,
		// so Draw hides the image and Accept only closes.
		GameObject dialog = DialogController.Open(parentObj, "Invite/PresentCommon", false);
		PresentCommon pc = dialog.transform.FindChild(DialogBase.childName).GetComponent<PresentCommon>();
		pc.Draw();
		
		
		// playerInfo更新
		yield return StartCoroutine(GameObject.Find("MenuController").GetComponent<MenuController>().PreUpdate());
		
		// The guard is lowered, then this class's Close plays the close voice and closes.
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
