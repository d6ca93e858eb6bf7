/*
 * Loads a localized loading texture into the atlas material. It then shows a slider together with
 * a percentage built from three digit sprites. SetSliderValue is the only entry point, and it
 * redraws the digits only when the value actually changes.
 */
using UnityEngine;

public class DownloadProgress : MonoBehaviour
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

	private void Awake()
	{
		// The texture name comes from L10n, while the atlas prefab path stays fixed. The same
		// atlas therefore shows whichever localized texture is loaded.
		string text = $"Atlas/{L10n.Get("Loading_jp")}";
		string path = "Atlas/L10n/Loading_jp";
		Texture2D mainTexture = Resources.Load<Texture2D>(text);
		GameObject gameObject = Resources.Load<GameObject>(path);
		gameObject.GetComponent<UIAtlas>().spriteMaterial.SetTexture("_MainTex", mainTexture);
	}

	private void Start()
	{
		slider = base.transform.Find("SliderView").GetComponent<UISlider>();
		loadNum1 = base.transform.Find("Sprite1").GetComponent<UISprite>();
		loadNum10 = base.transform.Find("Sprite10").GetComponent<UISprite>();
		loadNum100 = base.transform.Find("Sprite100").GetComponent<UISprite>();
		SetSliderValue(0f);
	}

	private void UpdatePercentNumber()
	{
		// displayValue starts at -1, so the first call always draws. Later calls skip work when
		// the whole percent is unchanged.
		int i = Mathf.FloorToInt(slider.value * 100f);
		if (i == displayValue)
		{
			return;
		}
		displayValue = i;
		// For example, 0.57 gives 57: ones "7", tens "5", hundreds "None". A value of 1.0 gives
		// 100: ones "0", tens "0", hundreds "1". Leading zero digits are set to "None".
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

	public void SetSliderValue(float value)
	{
		if (slider.value != value)
		{
			slider.value = value;
			UpdatePercentNumber();
		}
	}
}
