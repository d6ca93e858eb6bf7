/*
 * Download screen view. It sets a localized hint text, shows a slider with a three-digit
 * percentage, and every so often shows a random cosplay entry from master data. Its SetSliderValue
 * is called from outside. The cosplay rotation runs on its own frame counter in Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class Downloading : MonoBehaviour
{
	private UISlider slider;

	private int displayValue = -1;

	private UISprite loadNum1;

	private UISprite loadNum10;

	private UISprite loadNum100;

	private UISprite icon;

	private UISprite window;

	private UISprite chara;

	private UILabel word;

	private GameObject objNew;

	private GameObject objCosplay;

	private UILabel labelNameFirst;

	private UILabel labelNameLast;

	private GameObject objRare;

	private UILabel labelExplain;

	public int changeCosplayFrameCount = 120;

	private int displayRemainFrame;

	private void Awake()
	{
		UILabel component = base.transform.FindChild("Label/text").GetComponent<UILabel>();
		// The Japanese literal acts as the L10n key and may also contain markup.
		component.text = L10n.Get("新しいデータをダウンロードしているよ！\nつうしんかんきょうの良いところで待っててね！\n通信状況、回線、機種により時間がかかる場合があります。 [ffd800]目安時間：1～4分[-]");
	}

	private void Start()
	{
		slider = base.transform.Find("SliderView").GetComponent<UISlider>();
		loadNum1 = base.transform.Find("Sprite1").GetComponent<UISprite>();
		loadNum10 = base.transform.Find("Sprite10").GetComponent<UISprite>();
		loadNum100 = base.transform.Find("Sprite100").GetComponent<UISprite>();
		objNew = base.transform.FindChild("CosplayBoxBase/Background/New").gameObject;
		objCosplay = base.transform.FindChild("CosplayBoxBase/CosplayImage").gameObject;
		objRare = base.transform.FindChild("CosplayBoxBase/RareImage").gameObject;
		labelNameFirst = base.transform.FindChild("CosplayBoxBase/NameFirst").GetComponent<UILabel>();
		labelNameLast = base.transform.FindChild("CosplayBoxBase/NameLast").GetComponent<UILabel>();
		labelExplain = base.transform.FindChild("WordLabel").GetComponent<UILabel>();
		SetSliderValue(0f);
	}

	private void Update()
	{
		// The post-decrement means the counter must pass below zero. displayRemainFrame starts at
		// 0, so the first cosplay appears on the second frame. With the default of 120, each later
		// change comes 122 frames after the previous one.
		if (displayRemainFrame-- < 0)
		{
			SetCosplayView();
			displayRemainFrame = changeCosplayFrameCount;
		}
	}

	private void UpdatePercentNumber()
	{
		// Same digit split as the loading view. For example, 0.05 gives 5: ones "5", with tens and
		// hundreds "None".
		int i = Mathf.FloorToInt(slider.value * 100f);
		if (i == displayValue)
		{
			return;
		}
		displayValue = i;
		loadNum1.spriteName = $"score_num_{i % 10}";
		i /= 10;
		if (i > 0)
		{
			loadNum10.alpha = 1f;
			loadNum10.spriteName = $"score_num_{i % 10}";
			i /= 10;
		}
		else
		{
			loadNum10.spriteName = "None";
		}
		if (i > 0)
		{
			loadNum100.alpha = 1f;
			loadNum100.spriteName = $"score_num_{i}";
		}
		else
		{
			loadNum100.spriteName = "None";
		}
	}

	private void SetCosplayView()
	{
		List<Dictionary<string, string>> list = GameData.masterData.GetList("cosplay_base");
		// Random.Range with int arguments excludes the upper bound, so any row of cosplay_base can
		// be picked.
		CosplayBase cosplayBase = (CosplayBase)list[Random.Range(0, list.Count)];
		// The "new" badge is shown only when new_flg is above zero.
		if (cosplayBase.new_flg > 0)
		{
			objNew.SetActive(true);
		}
		else
		{
			objNew.SetActive(false);
		}
		AtlasChangeCosplay.Draw(objCosplay, cosplayBase, AtlasChangeCosplay.TYPE.Enable);
		objCosplay.SetActive(true);
		objRare.GetComponent<UISprite>().spriteName = cosplayBase.imgRare;
		objRare.SetActive(true);
		labelNameFirst.text = cosplayBase.name1;
		labelNameLast.text = cosplayBase.name2;
		labelExplain.text = cosplayBase.text;
	}

	public void SetSliderValue(float value)
	{
		// Redraws only on change, so calling this every frame from LateUpdate is cheap when
		// progress stalls.
		if (slider.value != value)
		{
			slider.value = value;
			UpdatePercentNumber();
		}
	}
}
