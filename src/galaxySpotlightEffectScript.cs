using UnityEngine;

/// <summary>
/// Spotlight effect of the galaxy result. Each onAnimeStart plays the light once from the start;
/// when it has played, callbackFunc is called.
/// </summary>
public class galaxySpotlightEffectScript : MonoBehaviour {
	public System.Action callbackFunc;
	private TweenAlpha thisTween;

	void Awake () {
		thisTween = gameObject.GetComponent<TweenAlpha>();
		// Stopped until onAnimeStart, so the light does not play when the dialog opens.
		thisTween.enabled = false;
		thisTween.SetOnFinished(onAnimeEnd);
	}

	public void onAnimeStart()
	{
		thisTween.ResetToBeginning();
		thisTween.PlayForward();
	}

	void onAnimeEnd()
	{
		if (callbackFunc != null)
		{
			callbackFunc();
		}
	}
}
