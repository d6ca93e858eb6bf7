/*
 * Supplies the lines for a tutorial built on TutorialBase. The constructor fills five lines keyed
 * 1 to 5, and ClickNextEvent shows the localized line for a page index, or clears the label for
 * any other index.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalaxyTutorial : TutorialBase {
	private UILabel labelWord;
	private Dictionary<int, string> words;

	public GalaxyTutorial() {
		Dictionary<int, string> w = new Dictionary<int, string>();
		// Text uses NGUI [rrggbb]…[-] colour tags. The keys are the page indexes that
		// ClickNextEvent receives.
		w.Add( 1, "[611c05]わたしも[ff1531]『UFO』[-]の大群に追われて逃げてきたの！\nたすけて！しんちゃん！[-]");
		w.Add( 2, "[611c05]ファイヤーモード中は[ff1531]『てきにむてき』[-]だったわね！\n[ff1531]『UFOpt』[-]は助けてもらった人たちからのお礼よ！[-]");
		w.Add( 3, "[611c05]ちょ～激レアコスプレは[ff1531]『みんなのUFOpt』[-]で1体、\n[ff1531]『あなたのUFOpt』[-]で1体の[ff1531]合計2体[-]ゲットできるわ！[-]");
		w.Add( 4, "[611c05][ff1531]『トクベツボーナス』[-]スキルをもったコスプレは\n[ff1531]『プレミアムコスプレガチャ』[-]でゲットできるのね！[-]");
		w.Add( 5, "[611c05][ff1531]『ともだち』[-]になると[ff1531]『バッグ』[-]も送りあえるし、いいことだらけね！\n[ff1531]みんなで協力[-]してたくさんUFOをげきたいしましょう！[-]");
		words = w;
	}

	protected override void Awake() {
		labelWord = transform.FindChild("blowoff/text").GetComponent<UILabel>();
		// labelWord is assigned before base.Awake, so it is already set when the base setup runs.
		base.Awake();
	}

	protected override void ClickNextEvent(int index) {
		if(words.ContainsKey(index)) {
			labelWord.text = L10n.Get(words[index]);
		} else {
			labelWord.text = string.Empty;
		}
	}
	
	protected override void ClickLastEvent() {
		base.ClickLastEvent();
	}
}
