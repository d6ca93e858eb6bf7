using System;
using System.Collections;

using UnityEngine;


public class AssetSweeper {

	public static bool isRunning { get; private set; }
	
	
	public static void UnloadUnusedAssets () {
		if (isRunning) return;
		isRunning = true;
		CoroutineProxy.ExecutionBeyondScene(UnloadCoroutine());
	}
	
	private static IEnumerator UnloadCoroutine () {
		while (AssetLoader.isRunning) {
			yield return null;
		}
		yield return Resources.UnloadUnusedAssets();
		isRunning = false;
		yield return null;
	}

	[System.Diagnostics.Conditional ("ASSET_SWEEPER_LOGOUT")]
	static void Logout (object message) {
		#if ASSET_SWEEPER_LOGOUT
		Debug.Log (string.Format ("AssetSweeper {0}", message));
		#endif
	}

	[System.Diagnostics.Conditional ("ASSET_SWEEPER_LOGOUT")]
	static void Logout (object message, UnityEngine.Object context) {
		#if ASSET_SWEEPER_LOGOUT
		Debug.Log (string.Format ("AssetSweeper {0}", message), context);
		#endif
	}
}
