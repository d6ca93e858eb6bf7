/*
 * Share dialog for a run result, driven by two RefCache flags that ResultController sets and
 * OnDestroy removes. The Line, Twitter and Facebook buttons pick a new-record or unchanged-record
 * message for that network, open the share, then send a score message request. The close button
 * hands control back to RunDialogController.
 */
using UnityEngine;
using System.Collections;

public class ResultShareController : DialogBase
{

	bool trigger = false;
	
	bool isNewRecord {
		get {
			return RefCache.Get<string> ("ResultShareController.isScoreUpdate.ToString").ToBool ();
		}
	}

	bool usingAd {
		get {
			return RefCache.Get<string> ("ResultShareController.UsedGoogleAdMob.ToString").ToBool ();
		}
	}

	protected override void Awake ()
	{
		// The result banner is hidden while this dialog is open and requested again on close, but
		// only when the flag says ads were in use.
		if (usingAd) {
			AdMob.HideBanner (AdMob.AdType.ResultBanner);
		}
		
		UILabel label1 = transform.Find ("Label1").GetComponent<UILabel> ();
		label1.text = L10n.Get ("この中からえらんでね！");
		
		StartCoroutine ("ResourcesUnloadUnusedAssets");
	}
	
	void OnDestroy ()
	{
		RefCache.Remove ("ResultShareController.isScoreUpdate.ToString");
		RefCache.Remove ("ResultShareController.UsedGoogleAdMob.ToString");
	}
	
	public void OnClickButton1 ()
	{
		OnClickCloseButton ();
	}
	
	public void OnClickCloseButton ()
	{
		if (trigger) {
			return;
		}
		// Unlike the share buttons, this path never clears trigger, because ShowDialog destroys
		// this object.
		trigger = true;
		
		if (usingAd) {
			AdMob.RequestBanner (AdMob.AdType.ResultBanner);
		}
		
		RunDialogController.ShowDialog (gameObject);
	}
	
	public void OnClickLineButton ()
	{
		if (trigger) {
			return;
		}
		trigger = true;
		
		// The same flag selects the message text for every network; only the SNSType differs.
		if (isNewRecord) {
			SnsPlugin.LineStart (SNSMessage.GetRecordUpdateSNSMessage (SNSMessage.SNSType.Line));
		} else {
			SnsPlugin.LineStart (SNSMessage.GetRecordStaySNSMessage (SNSMessage.SNSType.Line));
		}
		
		StartCoroutine ("SendScoreMessage");
	}
	
	public void OnClickTwitterButton ()
	{
		if (trigger) {
			return;
		}
		trigger = true;
		
		if (isNewRecord) {
			SnsPlugin.TwitterStart (SNSMessage.GetRecordUpdateSNSMessage (SNSMessage.SNSType.Twitter));
		} else {
			SnsPlugin.TwitterStart (SNSMessage.GetRecordStaySNSMessage (SNSMessage.SNSType.Twitter));
		}
		
		StartCoroutine ("SendScoreMessage");
	}
	
	public void OnClickFacebookButton ()
	{
		if (trigger) {
			return;
		}
		trigger = true;
		
		if (isNewRecord) {
			SnsPlugin.FacebookStart (SNSMessage.GetRecordUpdateSNSMessage (SNSMessage.SNSType.Facebook));
		} else {
			SnsPlugin.FacebookStart (SNSMessage.GetRecordStaySNSMessage (SNSMessage.SNSType.Facebook));
		}
		
		StartCoroutine ("SendScoreMessage");
	}
	
	IEnumerator SendScoreMessage ()
	{
		RequestController request = RequestController.Create (Api.RequestApi.BargainScoreMessage);
		request.errorDialogParent = gameObject;
		// Both error dialogs are turned off, so a failed request just skips the status update
		// without telling the user.
		request.openErrorDialogHttp = false;
		request.openErrorDialogApi = false;
		
		yield return StartCoroutine (request.SendRequest ());
		
		if (!request.error) {
			BargainStatus.UpdateBargainStatusFromApiResult (request.apiResult);
		}
		
		// Clearing trigger only here keeps the share buttons locked until the request has
		// finished, whether it succeeded or failed.
		trigger = false;		
	}
	
	IEnumerator ResourcesUnloadUnusedAssets ()
	{
		for (int i = 0; i < 8; ++i) {
			yield return null;
		}
		
		if (AssetSweeper.isRunning) {
			yield break;
		}
        
		AssetSweeper.UnloadUnusedAssets ();
	}
}
