/*
 * Lazily created singleton GameObject that tracks the current package deal. GetInstance builds the
 * object and its controller on first use. Update runs only while a deal is active and re-checks it
 * each frame. CheckStatus clears an expired deal and fetches a new one from the server.
 * RefreshStatus forces that reset and refetch, and Destroy tears the singleton down so the next
 * GetInstance builds a fresh one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スターターセット.
/// </summary>
public class StarterSet : MonoBehaviour {
	private static string bindObjectName = "StarterSetController__";
	private static GameObject self__;
	private static StarterSet starterset__;
	public GameObject parent;
	/// <summary>
	/// GameObject生成とinitialize依存のため.
	/// </summary>
	/// <returns>The instance.</returns>
	/// <param name="parent">Parent.</param>
	public static StarterSet GetInstance(GameObject parent) {
		// parent is set only when the instance is created, and later calls ignore their argument.
		if (starterset__ == null) {
			self__ = new GameObject (bindObjectName);
			self__.AddComponent<StarterSet> ();
			starterset__ = self__.GetComponent<StarterSet> ();
			starterset__.parent = parent;
		}
		return starterset__;
	}
	/// <summary>
	/// インスタンスの初期化.
	/// </summary>
	private static void UnInitialize() {
		if (self__) {
			Destroy (self__);
		}
		self__ = null;
		starterset__ = null;
	}
	/// <summary>
	/// 状態最新化.
	/// </summary>
	public static void RefreshStatus() {
		if (starterset__ == null) {
			return;
		}
		// スキップ設定
    	GameData.userData.additionalStore["isStarterSet"] = false;
        starterset__.starterSet.Initialize();
		starterset__.CheckStatus ();
	}
	/// <summary>
	/// 状態取得.
	/// </summary>
	/// <returns>The starter set instance.</returns>
	public static StarterSetController GetStarterSetController() {
		if (starterset__ == null) {
			// Without an instance, callers get a new inactive controller rather than null.
			return new StarterSetController();
		}
		return starterset__.starterSet;
	}
	public static void Destroy() {
        UnInitialize();
	}
	public StarterSetController starterSet { get; private set; }
	public bool isRequest { get; private set; }
	private void Awake() {
		starterSet = new StarterSetController ();
        starterSet.Initialize();
    }
    private void Start()
    {
        enabled = starterSet.isActive;
    }
    private void Update() {
		if (starterSet.isActive) {
			CheckStatus ();
		}
	}
	/// <summary>
	/// 状態確認.
	/// ステータスが有効でなければ取得に行く.
	/// </summary>
	public void CheckStatus() {
		if (isRequest) {
			return;
		}
		// An active deal whose limit time has passed is reset to inactive. It then falls through
		// to the request below in the same call.
		if (starterSet.isActive && starterSet.limitTime < Util.CurrentTime()) {
            starterSet.Initialize();
        	GameData.userData.additionalStore["isStarterSet"] = false;
		}
		if (!starterSet.isActive) {
			StartCoroutine ("RequestStarterSet");
		}
	}
	/// <summary>
	/// 状態取得.
	/// </summary>
	private IEnumerator RequestStarterSet() {
		isRequest = true;
		enabled = false;
		// isRequest blocks further CheckStatus calls, and the component stays disabled until the
		// response shows whether a deal is active.
		yield return new WaitForSeconds (0.25f);
		RequestController request = RequestController.Create(Api.RequestApi.GetPackageDeal);
		request.errorDialogParent = parent;
		request.openErrorDialogApi = false;
		yield return StartCoroutine (request.SendRequest ());
		// A failed request loads the UserRegist scene instead of retrying, and isRequest stays
		// set.
		if (request.error) {
			SceneLoader.LoadLevel ("UserRegist");
			yield break;
		}
		Dictionary<string, object> apiResult = request.apiResult;
		// Without a package_deal entry the controller keeps its inactive state and Update stays
		// off.
		if (apiResult.ContainsKey("package_deal")) {
			starterSet.Initialize((Dictionary<string,object>)apiResult["package_deal"]);
            GameData.userData.additionalStore["isStarterSet"] = starterSet.isActive;
            enabled = starterSet.isActive;
		}
		isRequest = false;
	}
}
