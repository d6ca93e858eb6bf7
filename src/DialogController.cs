/*
 * Creates dialogs from prefabs under Prefabs/Dialog and tracks NGUI panel depth in shared static
 * counters. Open resets the counters when no DialogBase remains under UI Root. MakeParent then
 * builds a PanelDialog wrapper that takes the next depth, and the requested prefab is placed
 * inside it. DepthDownAtClose recounts the live dialogs from the scene and resets depth once none
 * remain.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ダイアログの制御
/// </summary>
public class DialogController : MonoBehaviour {
	/// <summary>
	/// 現在の深度
	/// </summary>
	static int _dialogDepth = 10;
	/// <summary>
	/// 開かれたダイアログが開かれた時点での深度の最大値
	/// </summary>
	static int _dialogDepthMax = 0;
	/// <summary>
	/// 現在表示中のダイアログ参照数
	/// </summary>
	static int _dialogDepthAlive = 0;

	/// <summary>
	/// Maps a requested prefab path to a localized replacement; FindL10nPrefab returns the path
	/// unchanged when it has no entry.
	/// </summary>
	private static Dictionary<string, string> L10nPrefabs = new Dictionary<string, string>(){
		{ "Gacha/Gacha", "Gacha/LocalizeGacha" },
	};

	/// <summary>
	/// 開かれているパネルの階層値をリセットする.
	/// </summary>
	public static void RefreshDepth() {
		_dialogDepth = 10;
		_dialogDepthMax = 0;
		_dialogDepthAlive = 0;
	}

	public static void CheckOpenDialog() {
		DialogBase[] baseDialog = GameObject.Find("UI Root").GetComponentsInChildren<DialogBase>();
		if (baseDialog.Length == 0) {
			RefreshDepth();
		}
	}

	/// <summary>
	/// Prefabからダイアログを作成して表示する。
	/// </summary>
	/// <returns>The create.</returns>
	/// <param name="parentObject">Parent object.</param>
	/// <param name="partsPrefabPath">Parts prefab path.</param>
	public static GameObject Open( GameObject parentObject, string partsPrefabPath, bool isOpenAnimation = false) {

		GameObject makeParentObj = null;
		CheckOpenDialog();
		try
		{
			// 親を作る
			makeParentObj = MakeParent(parentObject);
			// The open animation component stays enabled only when the effect setting is non-zero
			// and isOpenAnimation is true; otherwise it is turned off.
			if (GameData.otherEffectSetting == 0) {
				makeParentObj.GetComponent<DialogInController>().enabled = false;
			} else if (!isOpenAnimation) {
				makeParentObj.GetComponent<DialogInController>().enabled = false;
			}

			partsPrefabPath = FindL10nPrefab (partsPrefabPath);
			Object prefab = Resources.Load(string.Format("Prefabs/Dialog/{0}", partsPrefabPath));
			if (prefab == null)
			{
				// A missing prefab becomes an exception, so the catch below destroys the wrapper
				// already made and Open returns null.
				throw new System.Exception();
			}

			// 作成
			GameObject dialog= Instantiate(prefab) as GameObject;
			// 名前を設定
			dialog.name = DialogBase.childName;

			// 制御のために最上位（PanelDialog）の子にファイル名をキーにした子を作成する。
			dialog.transform.parent = makeParentObj.transform;
			// 座標情報はmakeParentObj経由のものに置き換える
			Vector3 popPos = makeParentObj.transform.localPosition;
			Quaternion popRate = makeParentObj.transform.localRotation;
			Vector3 popScale = makeParentObj.transform.localScale;
			makeParentObj.transform.parent = parentObject.transform;

			makeParentObj.transform.localPosition = popPos;
			makeParentObj.transform.localRotation = popRate;
			makeParentObj.transform.localScale = popScale;

			return makeParentObj;
		}
		catch
		{
			if (makeParentObj != null)
			{
				Destroy(makeParentObj);
			}
		}

		return null;
	}

	/// <summary>
	/// ダイアログの親を作る
	/// </summary>
	/// <returns>The parent.</returns>
	/// <param name="parentObject">Parent object.</param>
	public static GameObject MakeParent(GameObject parentObject) {
		// 親の追加
		GameObject dialogParent = Instantiate(Resources.Load("Prefabs/Dialog/PanelDialog"), parentObject.transform.localPosition, parentObject.transform.localRotation) as GameObject;
		// Worked example: with _dialogDepth at 10, the wrapper gets depth 10, _dialogDepthMax
		// becomes 10 and _dialogDepth moves to 11 for the next dialog.
		_dialogDepthMax = _dialogDepth++;
		dialogParent.GetComponent<UIPanel>().depth = _dialogDepthMax;
		_dialogDepthAlive++;

		// 親のCollider制御
		Vector3 screenSize = new Vector3( (float)Screen.width, (float)Screen.height, 1.0f );
		GameObject dialogBG = dialogParent.transform.FindChild("DialogBG").gameObject;
		dialogBG.transform.localScale = screenSize;
		dialogBG.GetComponent<BoxCollider>().size = screenSize;
		return dialogParent;
	}

	/// <summary>
	/// ダイアログを閉じた時の処理。
	/// 深度値の処理
	/// </summary>
	public static void DepthDownAtClose( int depth, int childLength = 0) {
		// Depth steps back only when the closing dialog holds the latest depth handed out; closing
		// an older dialog leaves _dialogDepth unchanged.
		if (_dialogDepthMax == depth) {
			_dialogDepth--;
		}

		SetDialogDepthAlive();
		// The live count is rebuilt from the DialogBase components still in the scene, then the
		// closing dialog and its childLength children are subtracted; for example, 3 found with
		// childLength 1 leaves 1.
		_dialogDepthAlive -= 1 + childLength;

		if (_dialogDepthAlive < 1)
		{
			RefreshDepth();
		}
	}

	/// <summary>
	/// ダイアログの存在チェック
	/// </summary>
	private static void SetDialogDepthAlive() {
		DialogBase[] baseDialog = GameObject.Find("UI Root").GetComponentsInChildren<DialogBase>();
		_dialogDepthAlive = baseDialog.Length;
	}

	/// <summary>
	/// ダイアログが現在表示中かどうかのステータスを返します。
	/// </summary>
	/// <returns><c>true</c> if this instance is opened; otherwise, <c>false</c>.</returns>
	public static bool isOpened() {
		return _dialogDepthAlive > 0;
	}

	public static int AliveDialogCount() {
		return _dialogDepthAlive;
	}

	private static string FindL10nPrefab(string prefabName) {
		if (L10nPrefabs.ContainsKey (prefabName)) {
			return L10nPrefabs [prefabName];
		}
		return prefabName;
	}
}
