/*
 * Drives the pre-battle loading screen: it fills a cosplay window and a supporter window with up
 * to three battle-effect slots each, shows a percentage counter from a slider, and fades the
 * windows in. Start reads the equipped card and character from GameData and fills both windows
 * once. After that, outside code calls SetSliderValue to report progress. Update, running each
 * frame, redraws the digits through Drow, counts down to the fade, raises the shared SpriteAlpha,
 * and deactivates the screen once loading is complete and more than three seconds have passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleLoading : MonoBehaviour
{
	private const float MIN_LOAD_TIME = 3f;

	public UILabel cosplaySkillLabel;

	public Transform charaBox;

	public UISprite cosplayIcon;

	public UILabel supporterSkillLabel;

	public UISprite supporterIcon;

	public GameObject supporterWindow;

	public GameObject loading;

	public GameObject waitLoading;

	private UISlider slider;

	private UISprite loadNum1;

	private UISprite loadNum10;

	private UISprite loadNum100;

	/// <summary>
	/// Becomes true once viewCounter reaches zero, and from then on lets SpriteAlpha rise every
	/// frame.
	/// </summary>
	private bool viewEffectFlg;

	/// <summary>
	/// Shared alpha for the three window sprites; it starts at 0 and is capped at 1 in Update.
	/// </summary>
	private float SpriteAlpha;

	public UISprite charaBoxSprites;

	public UISprite cosWindowSprites;

	public UISprite supWindowSprites;

	private List<Dictionary<string, string>> dictCosplayEffect = new List<Dictionary<string, string>>();

	/// <summary>
	/// Keyed by supporter slot 1 to 3, matching effect4, effect5 and effect6; a key exists only
	/// when that effect id is positive.
	/// </summary>
	private Dictionary<int, EffectBase> listEffectBaseBattle = new Dictionary<int, EffectBase>();

	private Dictionary<int, List<EffectView>> listEffectViewBattle = new Dictionary<int, List<EffectView>>();

	/// <summary>
	/// Amount added to the alpha each frame after the countdown; at 0.1 the windows reach full
	/// opacity in ten frames.
	/// </summary>
	public float viewSpeed = 0.1f;

	/// <summary>
	/// Number of frames Update waits before the fade-in starts; it is decremented once per frame.
	/// </summary>
	public int viewCounter = 100;

	/// <summary>
	/// Set true only at the end of Start, after both windows have been filled.
	/// </summary>
	public bool loadingView { get; private set; }

	/// <summary>
	/// Sets the wait text and both "no skill" labels to localized strings from L10n.Get.
	/// </summary>
	private void Awake()
	{
		UILabel waitLabel = base.transform.FindChild("WaitLabel").GetComponent<UILabel>();
		UILabel cosplayLabel = base.transform.FindChild("CosplayWindow/Label").GetComponent<UILabel>();
		UILabel supporterWordLabel = base.transform.FindChild("SupporterWindow/WordLabel").GetComponent<UILabel>();
		waitLabel.text = L10n.Get("ほかのランナーがOKするまでまってね！");
		cosplayLabel.text = L10n.Get("みんなでランのスキルを持ってないゾ");
		supporterWordLabel.text = L10n.Get("みんなでランのスキルを持ってないゾ");
	}

	private void Start()
	{
		// slider is only assigned here, so SetSliderValue and Update depend on Start having run
		// first.
		slider = loading.transform.Find("SliderView").GetComponent<UISlider>();
		loadNum1 = loading.transform.Find("Sprite1").GetComponent<UISprite>();
		loadNum10 = loading.transform.Find("Sprite10").GetComponent<UISprite>();
		loadNum100 = loading.transform.Find("Sprite100").GetComponent<UISprite>();
		cosplaySkillLabel.gameObject.SetActive(value: false);
		supporterSkillLabel.gameObject.SetActive(value: false);
		loading.SetActive(value: false);
		waitLoading.SetActive(value: true);
		Color color = new Color(1f, 1f, 1f, 0f);
		charaBoxSprites.color = color;
		cosWindowSprites.color = color;
		supWindowSprites.color = color;
		// Passing 0 keeps the wait panel visible, since the swap to the counter needs a positive
		// value.
		SetSliderValue(0f);
		SetCosplay();
		SetSupporter();
		loadingView = true;
	}

	/// <summary>
	/// The first positive value hides the wait panel and shows the loading counter; later calls
	/// only move the slider.
	/// </summary>
	public void SetSliderValue(float value)
	{
		slider.value = value;
		if (value > 0f && waitLoading.activeSelf)
		{
			waitLoading.SetActive(value: false);
			loading.SetActive(value: true);
		}
	}

	private void SetCosplay()
	{
		int cosplayId = GameData.userData.GetInt(Api.Key.EquipCardID);
		// Keeps only the cosplay_effect rows whose card_id string matches the equipped card id.
		dictCosplayEffect = GameData.masterData.GetList("cosplay_effect").FindAll((Dictionary<string, string> d) => d["card_id"] == cosplayId.ToString());
		List<Dictionary<string, string>> list = GameData.masterData.GetList("effect_base");
		Dictionary<int, EffectBase> battleEffects = new Dictionary<int, EffectBase>();
		foreach (CosplayEffect cosplayEffect in dictCosplayEffect)
		{
			int effect_id = cosplayEffect.effect_id;
			// An effect_id of 0 marks an empty effect row and is skipped.
			if (int.Parse(effect_id.ToString()) == 0)
			{
				continue;
			}
			EffectBase data = (EffectBase)list.Find((Dictionary<string, string> d) => d["effect_id"] == cosplayEffect.effect_id.ToString());
			if (cosplayEffect.isBattleEffect())
			{
				// Only battle effects are kept, keyed by the cosplay effect row id, so a repeated
				// id overwrites the earlier entry.
				battleEffects[cosplayEffect.id] = data;
			}
		}
		List<EffectView> effectViews = new List<EffectView>();
		int slot = 1;
		foreach (KeyValuePair<int, EffectBase> item in battleEffects)
		{
			effectViews = item.Value.GetListEffectView();
			foreach (EffectView effectView in effectViews)
			{
				// Once all three slots are used, break leaves only the inner loop, so each later
				// effect's views are skipped straight away.
				if (slot > 3)
				{
					break;
				}
				GameObject obj = GameObject.Find($"CosplayWindow/Effect{slot}");
				BattleEffectViewSetting(obj, effectView, item.Value);
				slot++;
			}
		}
		// slot still at 1 means no battle effect was shown, so the "no skill" label appears.
		if (slot == 1)
		{
			cosplaySkillLabel.gameObject.SetActive(value: true);
		}
		// Any slots left unfilled, from slot up to 3, are hidden.
		for (int i = slot; i < 4; i++)
		{
			GameObject gameObject = GameObject.Find($"CosplayWindow/Effect{i}");
			gameObject.SetActive(value: false);
		}
		AtlasChangeCosplay.DrawCosplayId(cosplayIcon.gameObject, cosplayId, AtlasChangeCosplay.TYPE.Icon);
		CosplayBase cosplayBase = (CosplayBase)GameData.masterData.GetList("cosplay_base").Find((Dictionary<string, string> s) => int.Parse(s["card_id"]) == cosplayId);
		GameObject charaObject = charaBox.Find("chara").gameObject;
		UISprite rankSprite = charaBox.Find("rank").GetComponent<UISprite>();
		UILabel nameLabel = charaBox.Find("name").GetComponent<UILabel>();
		AtlasChangeCosplay.DrawCosplayId(charaObject, cosplayId, AtlasChangeCosplay.TYPE.Enable);
		rankSprite.spriteName = cosplayBase.imgRare;
		nameLabel.text = $"{cosplayBase.name1}\n{cosplayBase.name2}";
		Dictionary<string, object> listValue = GameData.userData.GetListValue(Api.Key.Card, "id", cosplayBase.card_id.ToString());
		GameObject levelBG = charaBox.transform.FindChild("LevelBG").gameObject;
		GameObject level1 = levelBG.transform.FindChild("Level1").gameObject;
		GameObject level10 = levelBG.transform.FindChild("Level10").gameObject;
		// The level digits and their background appear only if the user owns this card; otherwise
		// levelBG keeps its scene state.
		if (listValue != null)
		{
			level10.SetActive(value: false);
			// Two-digit levels are split into digit sprites; for example lv 23 gives score_num_2
			// in the tens place and score_num_3 in the ones place, while lv 7 shows score_num_7
			// with the tens place hidden.
			if (int.Parse(listValue["lv"].ToString()) >= 10)
			{
				level10.GetComponent<UISprite>().spriteName = $"score_num_{listValue["lv"].ToString().Substring(0, 1)}";
				level1.GetComponent<UISprite>().spriteName = $"score_num_{listValue["lv"].ToString().Substring(1, 1)}";
				level10.SetActive(value: true);
			}
			else
			{
				level1.GetComponent<UISprite>().spriteName = $"score_num_{listValue["lv"].ToString()}";
			}
			level1.SetActive(value: true);
			levelBG.SetActive(value: true);
		}
	}

	private void SetSupporter()
	{
		int supporterId = GameData.userData.GetInt(Api.Key.EquipCharacterID);
		// Ids below 1000 hide the whole supporter window and skip the effect lookups.
		if (supporterId < 1000)
		{
			supporterWindow.SetActive(value: false);
			return;
		}
		SupporterEffect supporterEffect = (SupporterEffect)GameData.masterData.GetList("supporter_effect").Find((Dictionary<string, string> e) => int.Parse(e["character_id"]) == supporterId);
		List<Dictionary<string, string>> list = GameData.masterData.GetList("effect_base");
		AtlasChangeSupporter.DrawSupporterId(supporterIcon.gameObject, supporterId, AtlasChangeSupporter.TYPE.Icon);
		// A missing first effect (effect4) hides slot 1 and is the only case that shows the
		// supporter "no skill" label.
		if (supporterEffect.effect4 > 0)
		{
			int effect_id = (int)supporterEffect.effect4;
			listEffectBaseBattle[1] = (EffectBase)list.Find((Dictionary<string, string> d) => d["effect_id"] == effect_id.ToString());
			listEffectViewBattle[1] = listEffectBaseBattle[1].GetListEffectView();
		}
		else
		{
			GameObject gameObject = GameObject.Find("SupporterWindow/Effect1");
			gameObject.SetActive(value: false);
			supporterSkillLabel.gameObject.SetActive(value: true);
		}
		if (supporterEffect.effect5 > 0)
		{
			int effect_id2 = (int)supporterEffect.effect5;
			listEffectBaseBattle[2] = (EffectBase)list.Find((Dictionary<string, string> d) => d["effect_id"] == effect_id2.ToString());
			listEffectViewBattle[2] = listEffectBaseBattle[2].GetListEffectView();
		}
		else
		{
			GameObject gameObject2 = GameObject.Find("SupporterWindow/Effect2");
			gameObject2.SetActive(value: false);
		}
		if (supporterEffect.effect6 > 0)
		{
			int effect_id3 = (int)supporterEffect.effect6;
			listEffectBaseBattle[3] = (EffectBase)list.Find((Dictionary<string, string> d) => d["effect_id"] == effect_id3.ToString());
			listEffectViewBattle[3] = listEffectBaseBattle[3].GetListEffectView();
		}
		else
		{
			GameObject gameObject3 = GameObject.Find("SupporterWindow/Effect3");
			gameObject3.SetActive(value: false);
		}
		// Views fill window slots in order from 1, stopping after three, whichever supporter
		// effects they came from.
		int num = 1;
		foreach (KeyValuePair<int, List<EffectView>> item in listEffectViewBattle)
		{
			foreach (EffectView item2 in item.Value)
			{
				if (num > 3)
				{
					break;
				}
				GameObject obj = GameObject.Find($"SupporterWindow/Effect{num}");
				// The effect base is looked up by item.Key, the effect this view came from, while
				// the running slot number only picks the window slot.
				BattleEffectViewSetting(obj, item2, listEffectBaseBattle[item.Key]);
				num++;
			}
		}
	}

	/// <summary>
	/// Fills one effect slot: its own sprite takes the category sprite, the TextFull child takes
	/// comment2, and the Image child takes the battle category image.
	/// </summary>
	private void BattleEffectViewSetting(GameObject parentEffect, EffectView effectView, EffectBase effectBase)
	{
		UISprite component = parentEffect.GetComponent<UISprite>();
		component.spriteName = effectView.CategorySpriteName();
		GameObject gameObject = parentEffect.transform.FindChild("TextFull").gameObject;
		UILabel component2 = gameObject.GetComponent<UILabel>();
		component2.GetComponent<UILabel>().text = effectView.comment2;
		GameObject gameObject2 = parentEffect.transform.FindChild("Image").gameObject;
		UISprite component3 = gameObject2.GetComponent<UISprite>();
		component3.spriteName = effectView.BattleCategoryImageSpriteName();
	}

	private void Update()
	{
		// Drow runs before the alpha is raised, so each new alpha first shows on the next frame.
		Drow();
		// Time.time counts seconds since the game started, so the screen closes only when the
		// slider is full and more than three seconds have passed in all.
		if (Time.time > 3f && slider.value >= 1f)
		{
			base.gameObject.SetActive(value: false);
		}
		// Once the counter hits zero it stays there and the flag stays set.
		if (viewCounter <= 0)
		{
			viewEffectFlg = true;
		}
		else
		{
			viewCounter--;
		}
		if (viewEffectFlg)
		{
			SpriteAlpha += viewSpeed;
			if (SpriteAlpha > 1f)
			{
				SpriteAlpha = 1f;
			}
		}
	}

	private void Drow()
	{
		// The slider fraction becomes a whole percentage padded to three digits; for example 0.57
		// gives "057", so the hundreds place shows None, the tens place score_num_5 and the ones
		// place score_num_7.
		int value = Mathf.FloorToInt(slider.value * 100f);
		string text = value.ToString("D3");
		// Leading zeros are blanked with the "None" sprite, while the ones digit is always drawn,
		// so 0 shows a single zero.
		if (value < 100)
		{
			loadNum100.spriteName = "None";
		}
		else
		{
			loadNum100.alpha = 1f;
			loadNum100.spriteName = $"score_num_{text.Substring(0, 1)}";
		}
		if (value < 10)
		{
			loadNum10.spriteName = "None";
		}
		else
		{
			loadNum10.alpha = 1f;
			loadNum10.spriteName = $"score_num_{text.Substring(1, 1)}";
		}
		loadNum1.spriteName = $"score_num_{text.Substring(2, 1)}";
		// Applies the alpha that Update has built up to all three window sprites every frame.
		Color color = new Color(1f, 1f, 1f, SpriteAlpha);
		charaBoxSprites.color = color;
		cosWindowSprites.color = color;
		supWindowSprites.color = color;
	}
}
