/*
 * Draws a string as a row of SpriteRenderer children, one for each character, looking up each
 * character code in the fonts table. Start creates resurvedLength children and builds the code
 * lookup. Each text change lays the characters out left to right in pixel units, then shifts them
 * for the anchor. Children are added when a longer string needs them and are never removed;
 * surplus ones are deactivated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SpriteText : MonoBehaviourExtends
{
	/// <summary>
	/// Thirty pixels make one world unit, so a width of 15 px becomes 0.5 units.
	/// </summary>
	private const float MeterPerPix = 30f;

	public enum Anchor
	{
		Left,
		Center,
		Right
	}

	[Serializable]
	public class FontInfo
	{
		public int code;
		public Sprite sprite;
		public int width;
		public int offset;
	}

	public int textWidthPixels{ get; private set; } // 現在の横ピクセル幅

	public int          sortingOrder = 0;
	public string       sortingLayer = "Default";

	public int          resurvedLength = 4;      // あらかじめ生成しておく

	public FontInfo[]	fonts;					// フォント情報
	public Anchor	    anchor;					// 表示アンカー

	List<SpriteRenderer> textChars;
	Dictionary<int, FontInfo> fontCache;

	string text__ = string.Empty;

	public string text
	{ 
		get { return GetText (); }
		set { SetText (value); }
	}

	void Awake()
	{
		textChars = new List<SpriteRenderer>(resurvedLength);
		fontCache = new Dictionary<int, FontInfo>(fonts.Length);
	}

	void Start()
	{
		Initialize ();
	}

	string GetText()
	{
		return text__;
	}

	void SetText(string value)
	{
		// Text set before Start is only stored, because ApplyText returns while fontCache is
		// empty; Initialize then lays it out.
		if (this.text__.Equals (value)) {
			return;
		}

		this.text__ = value;
		ApplyText ();
	}

	void Initialize()
	{
		// char用の配列作成
		for (int i = 0; i < resurvedLength; ++i) {
			textChars.Add (CreateSpriteRenderer ("char" + i));
		}

		// FontInfoからDictionaryへ
		for (int i = 0; i < fonts.Length; ++i) {
			fontCache [fonts [i].code] = fonts [i];
		}

		ApplyText ();
	}

	void ApplyText()
	{
		if (fontCache.Count == 0) {
			return;
		}

		// The children grow to fit the longest string set so far; a later shorter string reuses
		// them.
		if (text__.Length > textChars.Count) {
			for(int i = textChars.Count; i < text__.Length; ++i) {
				textChars.Add (CreateSpriteRenderer ("char" + i));
			}
		}

		// 中途半端は非表示
		for (int i = text__.Length; i < textChars.Count; ++i) {
			textChars [i].gameObject.SetActive (false);
		}

		textWidthPixels = 0;

		// フォント情報
		for (int i = 0; i < text__.Length; ++i) {
			textChars [i].gameObject.SetActive (true);

			int code = text__ [i];

			// フォントキャラの情報
			if (!fontCache.ContainsKey (code)) {
				textChars [i].GetComponent<Renderer> ().enabled = false;
				continue;
			}

			FontInfo info = fontCache [code];

			// スプライト未割り当ての場合は描画をオフ
			if (info.sprite) {
				textChars [i].sprite = info.sprite;
				textChars [i].GetComponent<Renderer> ().enabled = true;
			} else {
				textChars [i].GetComponent<Renderer> ().enabled = false;
			}

			// 現在文字の原点
			Vector3 pos = this.transform.position;

			// 文字＝画像の描画位置を設定
			pos.x += (textWidthPixels + Mathf.Floor (info.width / 2f) + info.offset + 0.5f) / MeterPerPix;

			// 現在の横幅蓄積
			textWidthPixels += info.width;

			textChars[i].transform.position = pos;
		}

		float harf;

		switch (this.anchor) {
		// left
		case Anchor.Left:
			break;

		// センタリング調整は文字描画後でどんな文字（サイズのものが組み合わさっても）
		case Anchor.Center:
			// With a total width of 21 px, every glyph moves left by (10 + 0.5) / 30 = 0.35 units.
			harf = (Mathf.Floor(textWidthPixels / 2f) + 0.5f) / MeterPerPix;

			for (int i = 0; i < this.text__.Length; ++i) {
				Vector3 pos = textChars [i].transform.position;
				pos.x -= harf;
				textChars [i].transform.position = pos;
			}
			break;

		// 同上
		case Anchor.Right:
			// Right anchoring moves every glyph left by the full width, so the text ends at the
			// origin.
			harf = (textWidthPixels + 0.5f) / MeterPerPix;

			for (int i = 0; i < this.text__.Length; ++i) {
				Vector3 pos = textChars [i].transform.position;
				pos.x -= harf;
				textChars [i].transform.position = pos;
			}
			break;
		}
	}

	SpriteRenderer CreateSpriteRenderer (string name)
	{
		GameObject obj = new GameObject (name);
		SpriteRenderer renderer = obj.AddComponent<SpriteRenderer> ();

		// 表示順設定は自身と一緒
		obj.transform.parent = this.transform;

		// スプライトの表示順
		renderer.sortingOrder = sortingOrder;
		renderer.sortingLayerName = sortingLayer;

		return renderer;
	}

}
