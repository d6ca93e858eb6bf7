/*
 * Shows a dialog that previews the equipped cosplay card and up to three recommended cosplays from
 * the galaxy_recommend master list, then equips the chosen one when start is pressed. Awake sets
 * recommendCosplayId to the equipped card ID. Start wires the buttons, draws that card in the
 * CosplayBox and runs ShowRecommend to fill the Cos1 to Cos3 slots. Tapping an owned recommended
 * slot redraws the preview and replaces recommendCosplayId. OnClickStart then writes that ID into
 * user data through ChengeCosplay before invoking moveToGame.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;

public class GalaxyRecommendView : DialogBase {
	/// <summary>
	/// Invoked by OnClickStart after the selection has been written to user data, with no null
	/// check, so it must be set before start can be pressed.
	/// </summary>
	public System.Action moveToGame;
	/// <summary>
	/// Optional callback, run by Close before the base dialog closes.
	/// </summary>
	public System.Action closeFunc;

	/// <summary>
	/// Card ID that OnClickStart will equip. It starts as the equipped card, so pressing start
	/// without tapping a recommendation re-equips the same card.
	/// </summary>
	int recommendCosplayId;

	
	// ------------------------------
	// MonoBehaviour
	// ------------------------------
	/// <summary>
	/// 初期化
	/// </summary>
	protected override void Awake()
	{
		// 表示テキスト
		UILabel label2 = transform.FindChild("InnerBG/Label").GetComponent<UILabel>();
		label2.text = L10n.Get("タップでコスプレするゾ！");

		recommendCosplayId = GameData.userData.GetInt(Api.Key.EquipCardID);
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	protected override void Start()
	{
		// イベントハンドラ
		GameObject buttonCancel = transform.FindChild("button1").gameObject;
		GameObject buttonOk = transform.FindChild("ButtonUfoStart").gameObject;
		UIEventListener.Get(buttonCancel).onClick = this.Close;
		UIEventListener.Get(buttonOk).onClick = this.OnClickStart;


		ViewCosplay(GameData.userData.GetInt(Api.Key.EquipCardID));

		// データ表示
		StartCoroutine("ShowRecommend");
	}

	/// <summary>
	/// 並び順の表示
	/// </summary>
	IEnumerator ShowRecommend()
	{
		var cosplays = GameData.masterData.GetList("cosplay_base");
		var recommends = GameData.masterData.GetList("galaxy_recommend");
		var userCards = GameData.userData.GetList(Api.Key.Card);

		// Slot index for the Cos{n} children. It starts at 1 and the loop stops once slot 3 is
		// filled, so at most three recommendations appear. Records with no matching cosplay_base
		// row do not use up a slot.
		int cnt = 1;
		foreach(GalaxyRecommend recommend in recommends)
		{
			// Master rows hold string values, so the int mainId is compared in its string form.
			var cosplayRecord = cosplays.Find(d => d["card_id"] == recommend.mainId.ToString());
			if (cosplayRecord == null)
			{
				continue;
			}
			var cosplayBase = (CosplayBase)cosplayRecord;

			var userCard = userCards.Find(d => d["id"].ToString() == cosplayBase.card_id.ToString());
			GameObject cosplayImg = transform.FindChild(string.Format("InnerBG/Cos{0}/Sprite", cnt)).gameObject;

			// Only cards the user owns get a click handler and full colour here. Unowned ones are
			// drawn at half brightness and get no handler.
			if (userCard != null)
			{
				GameObject button = transform.FindChild(string.Format("InnerBG/Cos{0}", cnt)).gameObject;
				// The record is stored on the slot so OnClickRecommendCosplay can read its mainId
				// back from the clicked object.
				button.GetComponent<GalaxyRecommendData>().recommend = recommend;
				
				UIEventListener.Get(button).onClick = OnClickRecommendCosplay;
				cosplayImg.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 1f);		
			}
			else
			{
				cosplayImg.GetComponent<UISprite>().color = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1.0f);
			}

			AtlasChangeCosplay.Draw(cosplayImg, cosplayBase, AtlasChangeCosplay.TYPE.Icon);
			
			cosplayImg.SetActive(true);
			if (++cnt > 3)
			{
				break;
			}
		}

		// All work happens in the first step; the coroutine ends without waiting.
		yield break;
	}

	/// <summary>
	/// クリック：コスプレ
	/// </summary>
	public void OnClickRecommendCosplay(GameObject go)
	{
		GalaxyRecommendData galaxyRecommendData = go.GetComponent<GalaxyRecommendData>();


		ViewCosplay(galaxyRecommendData.recommend.mainId);
		recommendCosplayId = galaxyRecommendData.recommend.mainId;
		
	}
	/// <summary>
	/// Fills the CosplayBox with the card image, the two name parts and the rarity sprite from
	/// master data. The level comes from the user's own card record. The user card is matched on
	/// its numeric id, while the master row is matched on the string form.
	/// </summary>
	void ViewCosplay(int cosplayId)
	{
		var cosplays = GameData.masterData.GetList("cosplay_base");

		var cosplayBase = (CosplayBase)cosplays.Find(d => d["card_id"] == cosplayId.ToString());
		var userCards = GameData.userData.GetList(Api.Key.Card);

		var userCard = userCards.First(d => d["id"].ToInt() == cosplayId);
		if (userCard == null)
		{
			return;
		}

		GameObject cosplayImage = transform.FindChild("CosplayBox/CosplayImage").gameObject;
		UILabel nameFirst = transform.FindChild("CosplayBox/NameFirst").GetComponent<UILabel>();
		UILabel nameLast = transform.FindChild("CosplayBox/NameLast").GetComponent<UILabel>();
		UISprite rare = transform.FindChild("CosplayBox/RareImage").GetComponent<UISprite>();
		AtlasNumber level = transform.FindChild("CosplayBox/LevelBG/Level").GetComponent<AtlasNumber>();

		AtlasChangeCosplay.Draw(cosplayImage, cosplayBase, AtlasChangeCosplay.TYPE.Enable);
		nameFirst.text = cosplayBase.name1;
		nameLast.text = cosplayBase.name2;
		rare.spriteName = cosplayBase.imgRare;
		level.number = userCard["lv"].ToInt();

		cosplayImage.SetActive(true);
	}

	/// <summary>
	/// Writes the selected card into the equip slot of user data. If the selected card is the one
	/// in the mutate slot, the previously equipped card moves into the mutate slot, so the two
	/// slots swap rather than hold the same card. Example: equip 10, mutate 20, select 20 gives
	/// equip 20, mutate 10.
	/// </summary>
	void ChengeCosplay(int selectCosplayId)
	{
		int equipCosplayId = GameData.userData.GetInt(Api.Key.EquipCardID);
		int mutateCosplayId = GameData.userData.GetInt(Api.Key.MutateCardID);

		var userCards = GameData.userData.GetList(Api.Key.Card);

		var selectUserCard = userCards.Find(d => d["id"].ToInt() == selectCosplayId);


		var equipUserCard = userCards.Find(d => d["id"].ToInt() == equipCosplayId);

		// A selection the user does not own leaves user data unchanged.
		if (selectUserCard != null)
		{
			GameData.userData.Set(Api.Key.EquipCardID, selectUserCard["id"]);
			GameData.userData.Set(Api.Key.EquipCardLevel, selectUserCard["lv"]);
			if (selectCosplayId == mutateCosplayId)
			{
				GameData.userData.Set(Api.Key.MutateCardID, equipUserCard["id"]);
				GameData.userData.Set(Api.Key.MutateCardLevel, equipUserCard["lv"]);
			}
			
		}
	}
	// ------------------------------
	// Controller
	// ------------------------------
	public void OnClickStart(GameObject go)
	{
		// The selection is written before moveToGame so the next screen reads the updated equip
		// card.
		ChengeCosplay(recommendCosplayId);
		moveToGame();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public override void Close(GameObject go)
	{
		if (closeFunc != null)
		{
			closeFunc();
		}
		base.Close(go);
	}
}
