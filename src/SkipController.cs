/*
 * On click, loads Menu when MenuAccession in the user's additional store parses as true, and
 * Download otherwise or when the key is absent.
 */
using UnityEngine;

/// <summary>
/// ボタンのClickに応じてLevelの遷移をするクラス
/// </summary>
public class SkipController : MonoBehaviour {
	bool trigger = false;
	public void OnClickSkipToMenu() {
		// trigger makes the skip run at most once per component instance.
		if (trigger) {
			return;
		}
		AudioUtil.PlaySingleVoice("say_tutorial_skip");
		AudioPlayer.volumeSE = 1f;
		trigger = true;
		bool MenuAccession = false;
		if (GameData.userData.additionalStore.ContainsKey(Api.AdditionalStoreKey.MenuAccession)) {
			MenuAccession = bool.Parse(GameData.userData.additionalStore[Api.AdditionalStoreKey.MenuAccession].ToString());
		}
		if (!MenuAccession) {
			SceneLoader.LoadLevel("Download");
		}
		else {
			SceneLoader.LoadLevel("Menu");
		}
	}
}
