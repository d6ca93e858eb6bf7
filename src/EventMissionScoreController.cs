/*
 * Dialog that lists event mission scores from the dictionary cached under
 * "runEventMissionCurrentScore". It makes one prefab row per entry, with alternating backgrounds,
 * the value as label text and an icon named from the key. While the cached ad flag reads true, it
 * hides the result banner on Awake and requests the banner again when button 1 is pressed.
 * OnDestroy removes the flag so it does not carry over to a later dialog. A coroutine waits eight
 * frames, then unloads unused assets unless a sweep is already running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EventMissionScoreController : DialogBase
{
	private const string UsingAdKey = "EventMissionScoreController.usingGoogleAdMob.ToString";
	public GameObject missionScorePrefab;
	
	/// <summary>
	/// An absent key reads as false. EventMissionClearController stores "False" before opening this
	/// dialog.
	/// </summary>
	private bool usingAd
	{
		get
		{
			return RefCache.Contains(UsingAdKey) && RefCache.Get<string>(UsingAdKey).ToBool();
		}
	}

	protected override void Awake()
	{
		this.InitializeHideAd();
		this.InitializeList();
		base.StartCoroutine("ResourcesUnloadUnusedAssets");
	}

	private void OnDestroy()
	{
		RefCache.Remove(UsingAdKey);
	}

	public void OnClickButton1()
	{
		RunDialogController.ShowDialog(base.gameObject);
		if (this.usingAd)
		{
			AdMob.RequestBanner(AdMob.AdType.ResultBanner);
		}
	}

	private void InitializeHideAd()
	{
		if (this.usingAd)
		{
			AdMob.HideBanner(AdMob.AdType.ResultBanner);
		}
	}

	private void InitializeList()
	{
		Dictionary<string, object> dictionary = RefCache.Get<Dictionary<string, object>>("runEventMissionCurrentScore");
		Transform scrollView = base.transform.Find("ScrollView");
		UIGrid grid = scrollView.Find("GridList").GetComponent<UIGrid>();
		Vector3 localPosition = UnityEngine.Vector3.zero;
		Quaternion localRotation = UnityEngine.Quaternion.identity;
		Vector3 localScale = new UnityEngine.Vector3(1f, 1f, 1f);
		// Toggled after each row, so backgrounds run list_bg_1, list_bg_2, list_bg_1, and so on.
		bool isFirstBg = true;
		foreach (KeyValuePair<string, object> current in dictionary)
		{
			GameObject rowObject = UnityEngine.Object.Instantiate<GameObject>(this.missionScorePrefab);
			Transform rowTransform = rowObject.transform;
			rowTransform.parent = grid.transform;
			rowTransform.localPosition = localPosition;
			rowTransform.localRotation = localRotation;
			rowTransform.localScale = localScale;
			rowTransform.GetComponent<UISprite>().spriteName = (isFirstBg ? "list_bg_1" : "list_bg_2");
			rowTransform.Find("Label").GetComponent<UILabel>().text = current.Value.ToString();
			// The icon name comes from the entry key; for example, key "3" gives "mission_3_jp".
			rowTransform.Find("ImgIcon").GetComponent<UISprite>().spriteName = string.Format("mission_{0}_jp", current.Key);
			isFirstBg = !isFirstBg;
		}
		// The grid is repositioned now, and the scroll view is then reset to its
		// start.
		grid.Reposition();
		scrollView.GetComponent<UIScrollView>().ResetPosition();
		// Panel alpha is set to 1 only after layout and reset are done.
		scrollView.GetComponent<UIPanel>().alpha = 1f;
	}
	
	private IEnumerator ResourcesUnloadUnusedAssets()
	{
		for (int i = 0; i < 8; i++)
		{
			yield return null;
		}
		if (AssetSweeper.isRunning)
		{
			yield break;
		}
		AssetSweeper.UnloadUnusedAssets();
	}
}
