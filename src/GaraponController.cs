/*
 * Runs the post-battle prize screen. Start caches the UI root and ad background and preloads an
 * interstitial, and GaraponStart hides the result dialog and starts the Garapon object.
 * ClickOKButton queues the rank-up dialog and ends the network session; when the last dialog
 * closes, interstitial ads are tried before RefCache is cleared and the Menu scene loads. Values
 * reach other dialogs through RefCache keys, and on Android the back key acts on whichever screen
 * is open.
 */
using UnityEngine;

public class GaraponController : MonoBehaviour
{
		public GameObject resultDialog;
		private GameObject garapon;
		
		// レベルアップ値
		public bool isLevelUp;
		
		public int medalAmount;
		
		public int rankBonusRate;
		
		// 昇格したランク
		public int rank;
		
		// 獲得したクーポン数
		public int garaponCoupon;
		
		// インタースティシャル広告用のUI(Dialog)
		public GameObject intersBG;
	
	/// <summary>
	/// Flags that steer the back key; this class sets garaponStart itself and only resets the other
	/// two.
	/// </summary>
	public bool garaponStart;
	public bool btlTotalResult;
	public bool garaponResult;
	
	// Results表示前に表示するインタースティシャル広告
	public object runAdsList;
	// OKボタンフラグ
	private bool clickGaraPonResultOKBtn;
	private SessionController sessionController;
		
		private void Start ()
		{
			
				RefCache.Set("UI Root", GameObject.Find("UI Root"));

				// [広告] レイヤーシフト
				intersBG.SetActive(false);
				// [広告] ref登録
				RefCache.Set("runResultIntersBG", intersBG);
			
                AdMob.LoadInter(AdMob.AdType.BattleResultInter);
			
			
				GameObject gamedata = GameObject.Find ("GameData");
				// Title is requested when GameData is missing, but the rest of Start still runs.
				if (gamedata == null) {
						SceneLoader.LoadLevel ("Title");
				}
		
		garaponStart = false;
		btlTotalResult = false;
		garaponResult = false;
		clickGaraPonResultOKBtn = false;
				
		// ネットワーク切断処理をDisconnectControllerにイベントを送るのでクリアする
		var sessionControllerObject = GameObject.Find("SessionController");
		
		if (sessionControllerObject != null)
		{
			sessionController = sessionControllerObject.GetComponent<SessionController>();
			// Peer disconnects no longer reach the handler assigned before this scene.
			sessionController.onPeerDisconnected = null;
		}
		}

		private void Update()
		{
		UpdateBackKeyState();
		}
		
		private void OnDestroy()
		{
			AssetLoader.UnloadAll();
			AudioPlayer.ClearCache();
		}
		
	public void GaraponStart()
	{
		garaponStart = true;
		resultDialog.SetActive(false);
		// StartGaraponAnimation uses this cached reference, so GaraponStart must run first.
		garapon = GameObject.Find("Garapon");
		GaraponScript garaponSc = garapon.GetComponent<GaraponScript>();
		garaponSc.GaraponStart ();
		}
	
	public void ShowGaraponButton()
	{
		resultDialog.SetActive(true);
	}
	
	public void ShowGaraponMore(int count)
	{
		// GaraponMore reads this key in Awake to show the count.
		RefCache.Set("GaraponMore.count.ToString", count.ToString());
		RunDialogController.SetOnClosedLastDialog(null);
		RunDialogController.ShowDialogImmediate("Battle/Garapon/GaraponMore", null);
	}
	
	public void StartGaraponAnimation()
	{
		// ガラポンの中でＳＥを鳴らしているので止めない
        GaraponScript garaponSc = garapon.GetComponent<GaraponScript>();
		garaponSc.StartAnimation ();
	}
		
		// OKボタンが押されたら
		public void ClickOKButton()
		{
		// Switches the back key from pressing OK to closing the rank-up modal.
		clickGaraPonResultOKBtn = true;
			
			if (isLevelUp) {
			RefCache.Set("runRankUpMedalAmount", medalAmount);
			RefCache.Set("runRankUpRank", rank);
			RefCache.Set("runRankUpRankBonusRate", rankBonusRate);
			RunDialogController.Enqueue("RunDialog/RankUp");
			}

			if (runAdsList != null) {
				RefCache.Set("RunAdsList", runAdsList);
			}

			if (!garapon) {
				garapon = GameObject.Find("Garapon");
			}

			// [広告] OnClose設定
			RunDialogController.SetOnClosedLastDialog(() => {
				// [広告] 広告表示
				RunResultIntersAd ();
			});

			// [広告] 広告ダイアログ表示
			RunDialogController.ShowDialog(garapon);
		
			// The SessionController object is destroyed along with the session.
			if (sessionController != null)
			{
				sessionController.EndSession();
				
				Destroy(sessionController.gameObject);
			}
			
			PlayersManager playersManager = PlayersManager.instance;
			playersManager.missionDataReset();
			playersManager.nowBattleFlg = false;
			
			

		}
		
		private void UpdateBackKeyState()
		{

			if (Application.platform != RuntimePlatform.Android) {
				return;
			}

			if (!Input.GetKeyDown(KeyCode.Escape)) {
				return;
			}
			// 戦績オープン中はそれを閉じる
			if (!garaponStart && btlTotalResult) {
				
				// An open total-result view wins over the prize result, which wins over the
				// rank-up modal.
				GameObject btlTotalResultObj = GameObject.Find ("BattleTotalResult");
				BattleTotalResult battleTotalResult = btlTotalResultObj.GetComponent<BattleTotalResult> ();
				battleTotalResult.CloseResult ();

			}else if(garaponResult && !clickGaraPonResultOKBtn){
				// ガラポンを引かなくて経験値ランクアップがあったらOKボタン扱い
				ClickOKButton();
			}else if(isLevelUp && clickGaraPonResultOKBtn ){
				// 経験値アップU帯が表示されているならそれを閉じる
				var rankUpModal = GameObject.Find("rankUpModalName");
				if (rankUpModal) {
					RankUpController rankUpModalSc = rankUpModal.GetComponent<RankUpController> ();
					rankUpModalSc.OnClickButton1();
				}
				
			}
		}

		// インタースティシャル広告展開時のパラメータ値
		protected System.Collections.Generic.List<RunSceneController.ResultIntersAdType> RunAdsList()
		{    
			var adsList = new System.Collections.Generic.List<RunSceneController.ResultIntersAdType>();

			// import広告リスト
			if (RefCache.Contains("RunAdsList")) {
				// Expects a List<object>; each entry becomes an ad type via ToInt. With no key the
				// list is empty and ShowIntersAd goes straight to AdEnd.
				var adNoList = (System.Collections.Generic.List<object>)(RefCache.Get <object>("RunAdsList"));
				// (int)タイプにして再格納
				adsList = adNoList.ConvertAll( o => (RunSceneController.ResultIntersAdType)o.ToInt());
			}

			return adsList;
		}


		// リザルト時のインタースティシャル広告展開
		protected void RunResultIntersAd()
		{
			StartCoroutine(ShowIntersAd (RunAdsList ()));
		}

		// インタースティシャル広告展開
		private System.Collections.IEnumerator ShowIntersAd(
			System.Collections.Generic.List<RunSceneController.ResultIntersAdType> adList)
		{
			yield return null;

			// 広告枠あり
			if (adList.Count > 0) {

				foreach (var adType in adList) {
					System.Action actionAd = ShowAction(adType);
					
					// 該当の広告なしの場合
					if (actionAd == null) {
						continue;
					}
					
					// The loop waits until AdClosed or AdFailed sets isAdClosed; a clean close
					// stops trying, and a failure moves on to the next type.
					isAdClosed = false;
					isAdFailed = false;
					
					// 広告表示
					actionAd.Invoke();
					
					while (!isAdClosed) {
						yield return null;
					}
					
					// 失敗していたら次の広告展開
					if (!isAdFailed) {
						break;
					}
					
				} // end: Foreach
			} // end: if


			// 全て展開し終えたらメニューに遷移する
			AdEnd();
		}

		private void AdEnd()
		{
			// Clears every cached value, including the UI root stored by Start.
			RefCache.Clear ();
			SceneLoader.LoadLevel("Menu");
		}


		// インタースティシャル広告展開しきったかフラグ
		private bool isAdClosed;
		// インタースティシャル広告が取得出来なかった場合の失敗フラグ
		private bool isAdFailed;

		// 広告が閉じられた
		private void AdClosed()
		{
			isAdClosed = true;
		}

		// 広告展開失敗
		private void AdFailed ()
		{
			isAdFailed = true;
			isAdClosed = true;
		}

		private System.Action ShowAction(RunSceneController.ResultIntersAdType adType)
		{
			// Only AdMob has an action; any other type returns null and is skipped.
			switch (adType) {
				// Google AdMob
			case RunSceneController.ResultIntersAdType.AdMob:
				return ShowAdMob;
			}
			return null;
		}

		// Google AdMob 取得、取得出来ない場合は前面に出す
		private void ShowAdMob()
		{
			var UIRoot = RefCache.Get <GameObject>("UI Root");
			var AdMobTransform = UIRoot.transform.Find ("GoogleAdMob__");
			AdMobTransform.GetComponent<AdMob> ().RequestInter (AdMob.AdType.BattleResultInter);
		}
	
	
}
