/*
 * Full-screen processing overlay for store transactions: Awake stretches the background and its
 * BoxCollider to the screen's pixel size and fills two warning labels. Start runs Loading to turn
 * on the native activity indicator, and OnDestroy turns it off, so it stays on exactly as long as
 * the dialog lives.
 */
using UnityEngine;
using System.Collections;

public class StoreTransactionBack : DialogBase
{
	protected override void Awake ()
	{
		Vector3 dialogSize = new Vector3(Screen.width, Screen.height, 1.0f);
		GameObject dialogBg = transform.Find( "DialogBG" ).gameObject;
		dialogBg.transform.localScale = dialogSize;
		dialogBg.GetComponent<BoxCollider>().size = dialogSize;
		UILabel label01 = transform.FindChild( "Label1" ).GetComponent<UILabel>();
		UILabel label02 = transform.FindChild( "Label2" ).GetComponent<UILabel>();
		
		label01.text = L10n.Get( "処理中…\n必ず電波状態のよいところで行ってください。" );
		label02.text = L10n.Get( "アプリの終了およびスリープを行わないでください。" );
	}
	
	protected override void Start ()
	{
		StartCoroutine( "Loading" );
	}

	public override void Close ( GameObject go )
	{
		base.Close(go);
	}
	
	private void OnDestroy ()
	{
		Handheld.StopActivityIndicator();
	}
	
	private IEnumerator Loading ()
	{
		Handheld.SetActivityIndicatorStyle( AndroidActivityIndicatorStyle.Small );
		Handheld.StartActivityIndicator();
		// The coroutine ends after this wait, leaving the indicator running until OnDestroy.
		yield return new WaitForSeconds( 0 );
	}
}
