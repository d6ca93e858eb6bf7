/*
 * Runs a scene change as a coroutine that waits until AssetSweeper and AssetLoader both report
 * idle, then unloads unused assets and loads the named scene. A static isLoading flag allows one
 * load at a time, and the device activity indicator stays on from the request until the coroutine
 * ends.
 */
using System;
using System.Collections;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// 指定したLevelへのロード処理を行うクラスです。
/// アセットスイーパーの完了を待ってからロードを開始します。
/// </summary>
public class SceneLoader {
	public static bool isLoading { get; private set; }

	/// <summary>
	/// 指定したLevelのロードを開始します。
	/// </summary>
	/// <param name="level">遷移するLevel名</param>
	public static void LoadLevel(string level) {
		// A request made while a load is running is dropped, not queued.
		if (isLoading) {
			return;
		}
		isLoading = true;
		StartIndicator();
		CoroutineProxy.ExecutionBeyondScene(LoadLevelCoroutine(level));
	}

	private static IEnumerator LoadLevelCoroutine(string level) {
		// ScopeGuard runs OnComplete when the using block is left, resetting isLoading and
		// stopping the indicator.
		using (new ScopeGuard(OnComplete)) {
			// ゴミがまだ削除されていない場合は完了を待つ。
			while (AssetSweeper.isRunning) {
				yield return null;
			}

			// まだダウンロード中のものがあった場合は完了を待つ。
			while (AssetLoader.isRunning) {
				yield return null;
			}

			yield return Resources.UnloadUnusedAssets();

			SceneManager.LoadScene(level);
		}
	}

	private static void OnComplete() {
		isLoading = false;
		StopIndicator();
	}

	private static void StartIndicator() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
	}

	private static void StopIndicator() {
		Handheld.StopActivityIndicator();
	}

	[Conditional("ASSET_SWEEPER_LOGOUT")]
	private static  void Logout(object message) {
	}

	[Conditional("ASSET_SWEEPER_LOGOUT")]
	private static  void Logout(object message, Object context) {
	}
}
