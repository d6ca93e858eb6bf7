/*
 * Builds the final battle ranking screen and passes the local player's coupon to the garapon
 * controller. Update calls Initialize on each frame until it has run once. Initialize creates one
 * ResultUserList row per battleResult entry under the grid, plays the jingle and a voice, and
 * marks the screen ready. CloseResult ignores calls until then; after that it starts the garapon
 * and hides the screen.
 */
using UnityEngine;

public class BattleTotalResult : MonoBehaviour {
	public GaraponController garapon;
	public UIGrid grid;

	bool initialized = false;

	// Use this for initialization
	void Start () {
		// DEBUGボタンはProduction用では表示しない
		var debugBtn = this.transform.Find("DebugBtn");
		// The debug child is hidden only in non-debug builds, and only if it exists.
		if (debugBtn && !UnityEngine.Debug.isDebugBuild) {
			debugBtn.gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () {

		if (!initialized) {
			Initialize ();
		}
	}

	void Initialize() {
		PlayersManager playersManager = PlayersManager.instance;

		var playersResult = playersManager.battleResult;
		foreach(var b in playersResult.Values) {
			GameObject obj	= Instantiate(Resources.Load("Prefabs/Dialog/Battle/ResultUserList"))	as GameObject;
			obj.transform.parent		= grid.transform;
			obj.transform.localScale		= new Vector3(1, 1, 1);
			
			var list = obj.GetComponent<ResultUserList>();
			list.SetStatus(b.rank, b.slot, b.cosplayID, b.myself, b.name, b.stampNum);
			grid.Reposition();
			// Only the local player's entry sets the coupon, converting its rank through
			// GetGaraponNo.
			if (b.myself) {
				garapon.garaponCoupon = GetGaraponNo(b.rank);
			}
		}

		AudioPlayer.StopBGM();
		AudioPlayer.PlayOneShotBGM("Jingle_BattleTotalResult");

		AudioUtil.RandomPlayDelayedVoice(AudioUtil.Words.BattleTotalResult, 2f);

		initialized = true;

		garapon.btlTotalResult = true;
	}

	public void CloseResult() {
		if (!initialized) {
			return;
		}
		AudioPlayer.PlaySE ("Select");
		garapon.GaraponStart();
		this.gameObject.SetActive(false);
	}	
	public void DebugBack() {
		SceneLoader.LoadLevel("Menu");
	}
	
	private int GetGaraponNo(int rank) {
		//取得したガラポンクーポンを、クーポンコードに当てはめてガラポンスクリプトに渡してあげる
		var playersManager = PlayersManager.instance;
		// Ranks are counted up from the bottom of the connected players: with four connected, rank
		// 0 gives no 4 and the rank1 coupon; with three connected, rank 0 gives no 3 and the rank2
		// coupon. Values outside 1 to 4 return 0.
		int count = playersManager.playersStatus.Count - playersManager.disConnectedSlot.Count;
		int no = (count - rank);
		switch (no) {
				case 1:
					return playersManager.battleCoupon["rank4"].ToInt();
				case 2:
					return playersManager.battleCoupon["rank3"].ToInt();
				case 3:
					return playersManager.battleCoupon["rank2"].ToInt();
				case 4:
					return playersManager.battleCoupon["rank1"].ToInt();
				default:
					return 0;
		}
	}
}
