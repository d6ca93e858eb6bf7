/*
 * Boots the galaxy scene. Without a "GameData" object it loads Title. Otherwise Start runs
 * RefreshGalaxyData, which first requests the master tables and stores the four galaxy_achieve
 * tables in GameData.masterData. It then requests the player's galaxy data, wraps it in GalaxyData
 * and hands it to GalaxyPanelMain. Any request error sends the player back to Title, and the
 * master tables are stored before GalaxyData is built.
 */
using UnityEngine;
using System.Collections;

public class GalaxySceneController : MonoBehaviour {

	/// <summary>
	/// Stays null until the second request succeeds.
	/// </summary>
	public GalaxyData galaxyData { get; private set; }

	private GalaxyPanelMain galaxyPanelMain;

	public GalaxySceneController() {
	}

	private void Awake() {
		if(GameObject.Find("GameData") == null) {
			// データを持っていない == 想定されない遷移なのでTitleに飛ばす
			SceneLoader.LoadLevel("Title");
			return;
		}

		galaxyPanelMain = GameObject.Find("PanelMain").GetComponent<GalaxyPanelMain>();
	}

	private void Start() {
		gameObject.AddComponent<AtlasSettings>();
		StartCoroutine("GalaxyDataChecker");
	}

	// ========================================初期化確認
	/// <summary>
	/// 情報更新
	/// </summary>
	private IEnumerator GalaxyDataChecker() {

		yield return StartCoroutine("RefreshGalaxyData");
		yield break;
	}

	/// <summary>
	/// 情報更新
	/// </summary>
	private IEnumerator RefreshGalaxyData() {

		// The panel is told a refresh is starting before either request is sent.
		galaxyPanelMain.StartRefreshGalaxyData();

		RequestController req = RequestController.Create(Api.RequestApi.GalaxyMasters);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if(req.error) {
			// エラーがあった場合はTitleに戻す
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		GameData.masterData.UpdateMasterData("galaxy_achieve_all", req.apiResult["galaxy_achieve_all"]);
		GameData.masterData.UpdateMasterData("galaxy_achieve_self", req.apiResult["galaxy_achieve_self"]);
		GameData.masterData.UpdateMasterData("galaxy_achieve_rewards_all", req.apiResult["galaxy_achieve_rewards_all"]);
		GameData.masterData.UpdateMasterData("galaxy_achieve_rewards_self", req.apiResult["galaxy_achieve_rewards_self"]);
		// The response is cleared once its tables are copied into the master data.
		req.apiResult.Clear();

		req = RequestController.Create(Api.RequestApi.GalaxyData);
		req.errorDialogParent = gameObject;
		yield return StartCoroutine(req.SendRequest());
		if(req.error) {
			// エラーがあった場合はTitleに戻す
			SceneLoader.LoadLevel("Title");
			yield break;
		}

		// 情報
		galaxyData = new GalaxyData(req.apiResult);

		// 詳細更新
		galaxyPanelMain.RefreshGalaxyData(galaxyData);

		// 通信終了
		req.apiResult.Clear();

		yield break;
	}

	/// <summary>
	/// パネルを更新
	/// </summary>
	public void RefreshPanelMain() {
		galaxyPanelMain.RefreshPanelMain();
	}
}
