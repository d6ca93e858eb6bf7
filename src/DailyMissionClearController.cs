/*
 * Builds the daily mission clear screen in Awake from the mission dictionary cached under
 * "runDailyCurrentMission". It shows the recorded result in one of two number layouts, adds a
 * mission sheet prefab as a child, sets the note text, and may play a completion voice. The voice
 * plays only while the RefCache skip flag is absent or false. After playing, the flag is set, so
 * later screens that read the same cached flag stay silent. A coroutine then waits eight frames
 * and asks AssetSweeper to unload unused assets, unless a sweep is already running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class DailyMissionClearController : MonoBehaviour
{
	public GameObject missionSheetPrefab;

	/// <summary>
	/// Backed by a RefCache string rather than a field, so the value outlives this component
	/// instance.
	/// </summary>
	private bool isSkipVoice
	{
		get
		{
			return this.GetSkipVoice();
		}
		set
		{
			this.SetSkipVoice(value);
		}
	}

	private void Awake()
	{
		Dictionary<string, object> dictionary = RefCache.Get<Dictionary<string, object>>("runDailyCurrentMission");
		this.InitializeResult(dictionary);
		this.InitializeSheet(dictionary);
		this.InitializeNote();
		if (!this.isSkipVoice)
		{
			// Frame-count parity picks one of two voice lines.
			if (Time.frameCount % 2 == 0)
			{
				AudioUtil.PlaySingleVoice("say_mission_complete_a");
			}
			else
			{
				AudioUtil.PlaySingleVoice("say_mission_complete_b");
			}
			this.isSkipVoice = true;
		}
		base.StartCoroutine("ResourcesUnloadUnusedAssets");
	}

	public void OnClickButton1()
	{
		RunDialogController.ShowDialog(base.gameObject);
	}

	private bool GetSkipVoice()
	{
		// The Contains check makes an absent key read as false instead of fetching a missing
		// entry.
		return RefCache.Contains("MissionClearController.skipVoice") && RefCache.Get<string>("MissionClearController.skipVoice").ToBool();
	}

	private void SetSkipVoice(bool value)
	{
		RefCache.Set("MissionClearController.skipVoice", value.ToString());
	}

	private void InitializeResult(Dictionary<string, object> data)
	{
		long record = RefCache.Get<object>("runDailyMissionResult").ToLong();
		// For mission type 20 the record is held in tenths and shown with one decimal digit. For
		// example, 123 splits into integer part 12 and decimal digit 3.
		if (data["mission_type_id"].ToInt() == 20)
		{
			base.transform.Find("recordPoint1").gameObject.SetActive(false);
			int integerPart = Mathf.FloorToInt(record / 10f);
			SpriteNumber integerNumber = base.transform.Find("recordPoint2").GetComponent<SpriteNumber>();
			integerNumber.number = integerPart;
			long decimalPart = record % 10L;
			SpriteNumber decimalNumber = base.transform.Find("recordPoint2Decimal").GetComponent<SpriteNumber>();
			decimalNumber.number = decimalPart;
		}
		else
		{
			base.transform.Find("recordPoint2").gameObject.SetActive(false);
			base.transform.Find("recordPoint2Decimal").gameObject.SetActive(false);
			base.transform.Find("recordPoint2DecimalPoint").gameObject.SetActive(false);
			SpriteNumber recordNumber = base.transform.Find("recordPoint1").GetComponent<SpriteNumber>();
			recordNumber.number = record;
		}
		UISprite unitSprite = base.transform.FindChild("unit").GetComponent<UISprite>();
		// The unit_type is zero-padded to two digits, so unit type 5 gives the sprite name
		// "unit_05_jp".
		unitSprite.spriteName = string.Format("unit_{0:D2}_jp", data["unit_type"].ToInt());
	}

	private void InitializeSheet(Dictionary<string, object> data)
	{
		GameObject sheetObject = UnityEngine.Object.Instantiate<GameObject>(this.missionSheetPrefab);
		sheetObject.transform.parent = base.transform;
		sheetObject.transform.localPosition = new Vector3(0f, -5f, 0f);
		sheetObject.transform.localRotation = Quaternion.identity;
		sheetObject.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
		TweenScale sheetTween = sheetObject.transform.FindChild("Sheet").GetComponent<TweenScale>();
		// Enabling the TweenScale starts the sheet's scale animation, and the "Sheet/Get" child is
		// switched on before the sheet is filled with data.
		sheetTween.enabled = true;
		GameObject getObject = sheetObject.transform.FindChild("Sheet/Get").gameObject;
		getObject.SetActive(true);
		DailyMissionSheet missionSheet = sheetObject.GetComponent<DailyMissionSheet>();
		missionSheet.SetMissionSheet(data);
	}

	private void InitializeNote()
	{
		base.transform.Find("note1").GetComponent<UILabel>().text = L10n.Get("ごほうびはじゅしん箱で受け取れるゾ！");
	}
	
	private IEnumerator ResourcesUnloadUnusedAssets()
	{
		// The sweep waits eight frames after Awake and is skipped when another sweep is already
		// running, so two never overlap.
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
