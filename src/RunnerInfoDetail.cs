/*
 * Shows another player's profile with level, nickname, high score, league class, costume character
 * and companions, and lets the local user send a friend request or remove an existing friend.
 * SetData finds or creates the two model factories, stores the values and calls Draw, which fills
 * the labels and starts the asynchronous model loads. Apply, Delete and Close share the isExec
 * flag, so once one starts the others are ignored until a request coroutine clears it at its end.
 * A failed friend request or friend inquiry loads the Title scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

public class RunnerInfoDetail : DialogBase
{
	public string userId = "0";

	public ClickReload clickReload; // リロードのデリゲート

	private GameObject bg;

	private GameObject buttonClose;
	private GameObject buttonApply;
	private GameObject buttonDelete;

	private PlayerFactory playerFactory;
	private SupporterFactory supporterFactory;
	private string nickName	= string.Empty;
	private int level;

	private int cosplayID;
	private int cosplayLv;
	private int supporterID;
	private int supporterLv;
	private long hiPoint;
	private string rankClass = string.Empty;
	private GameObject[] supporterObjectList;

	/// <summary>
	/// Guard shared by Close, Apply and Delete; it is set on entry and cleared only near the end of
	/// a successful StatusRequest or StatusRemove.
	/// </summary>
	private bool isExec;

	private enum ResultStatus : int {
		Friend = 1,
		New = 2,
		NotFound = 9,
	}

	public GameObject playerObject{ get; private set; }
	public GameObject supporterObject{ get; private set; }
	
	protected override void Awake() {
		this.bg = this.transform.FindChild("BG").gameObject;
		this.buttonClose  = this.bg.transform.FindChild("ButtonClose").gameObject;
		this.buttonApply  = this.bg.transform.FindChild("ButtonApply").gameObject;
		this.buttonDelete = this.bg.transform.FindChild("ButtonDelete").gameObject;

		// Created empty under BG; the companion models themselves are tracked in
		// supporterObjectList.
		this.supporterObject = new GameObject("Otomo");
		this.supporterObject.transform.parent = this.bg.transform;
	}

	public void SetData(string userId, int lv, int cosplayID, int cosplayLv, string name, int supporterID, int supporterLv, string hiPoint, string rankClass) {
		//シーンの取得
		if (GameObject.Find("SessionSceneController") != null) {
			var battleScene = GameObject.Find("SessionSceneController").gameObject;
			playerFactory = battleScene.GetComponent<PlayerFactory>();
			supporterFactory = battleScene.GetComponent<SupporterFactory>();
		} else {
			GameObject go;
			if(GameObject.Find("SessionData") == null) {
				go = new GameObject("SessionData");
			} else {
				go = GameObject.Find("SessionData").gameObject;
			}
			if(!go.GetComponent<PlayerFactory>()) go.AddComponent<PlayerFactory>();
			if(!go.GetComponent<SupporterFactory>()) go.AddComponent<SupporterFactory>();
			playerFactory = go.GetComponent<PlayerFactory>();
			supporterFactory = go.GetComponent<SupporterFactory>();
		}
		this.userId = userId;
		this.level = lv;
		this.cosplayID = cosplayID;
		this.cosplayLv = cosplayLv;
		this.nickName = name;
		this.supporterID = supporterID;
		this.supporterLv = supporterLv;
		// hiPoint arrives as a string and must parse as a long.
		this.hiPoint = long.Parse(hiPoint);
		this.rankClass = rankClass;
		Draw();
	}

	private void Draw() {
		//---------------------------
		// ランク
		//---------------------------
		GameObject label = bg.transform.FindChild("RankBG/LabelLevel").gameObject;
		label.GetComponent<AtlasNumber>().number = level;
		// Shifts the level number left by its digit count: 5 goes to x -25, 42 to -12.5, and 100
		// or more keeps the prefab position.
		if(level < 10) {
			label.transform.localPosition = new Vector3(-25, 0, 0);
		} else if(level < 100) {
			label.transform.localPosition = new Vector3(-12.5f, 0, 0);
		}
		//---------------------------
		// ニックネーム
		//---------------------------
		UILabel label2 = bg.transform.FindChild("Nickname").GetComponent<UILabel>();
		label2.text = nickName;
		//---------------------------
		// ハイスコア
		//---------------------------
		GameObject scoreBG = bg.transform.FindChild("HighScore").gameObject;
		scoreBG.SetActive(true);
		UILabel score = bg.transform.FindChild("HighScore/HighPoint").GetComponent<UILabel>();
		score.gameObject.SetActive(true);
		// The pattern adds group separators and no decimals: 1234567 shows as 1,234,567.
		score.text = string.Format("{0:#,0}",this.hiPoint);
		//---------------------------
		// 冒険クラス
		//---------------------------
		GameObject leagueBG = bg.transform.FindChild("League").gameObject;
		GameObject rankClassObject = bg.transform.FindChild("Class").gameObject;
		GameObject rankClassName = bg.transform.FindChild("ClassName").gameObject;
		
		// For a league user the class panel is shown only when a league_base entry's id matches
		// rankClass; with no match the panel keeps its prefab state.
		if (GameData.userData.GetBool(Api.Key.IsUserLeague)) {

			var leagues = GameData.masterData.GetList("league_base");
			LeagueBase lb = (LeagueBase)leagues.Find(d => d["id"].ToString() == rankClass);
			if(lb != null) {
				leagueBG.SetActive(true);
				rankClassObject.SetActive(true);
				rankClassName.SetActive(true);
				rankClassObject.GetComponent<UISprite>().spriteName = lb.IcoName;
				rankClassName.GetComponent<UILabel>().text = lb.name;
			}
		} else {
			leagueBG.SetActive(false);
			rankClassObject.SetActive(false);
			rankClassName.SetActive(false);
		}

		//---------------------------
		// コスプレ
		//---------------------------
		SetCosplay();
		//---------------------------
		// おとも
		//---------------------------
		SetSupporter();
		//---------------------------
		List<Dictionary<string, object>> dic = GameData.userData.GetFriendList(Api.Key.Friend);
		// Whether userId is already in the friend list decides which button appears: Delete for a
		// friend, Apply otherwise.
		Dictionary<string, object> friend = dic.Find (d => d["user_id"].ToString().Equals(userId));
		if(friend != null) {
			this.buttonDelete.SetActive(true);
			UIEventListener.Get(buttonDelete).onClick = this.Delete;
		} else {
			this.buttonApply.SetActive(true);
			UIEventListener.Get(buttonApply).onClick = this.Apply;
		}
		UIEventListener.Get(buttonClose).onClick = this.Close;

		this.bg.SetActive(true);
	}

	private void NotFoundClose() {
		this.Close (this.gameObject);
	}

	private void SetCosplay() {
		// The costume model loads asynchronously; when it arrives, any earlier model is destroyed
		// and the new one is placed under BG on layer 17 at a fixed offset and scale. The labels
		// below are filled at once from the cosplay_base entry whose card_id matches.
		this.playerFactory.CreateMenuAsync(cosplayID, 
		(prefabs) => {
			if(playerObject != null) {
				GameObject.Destroy(playerObject);
			}
			this.playerObject = prefabs;
			playerObject.transform.FindChild("SpriteBase/Sprite").gameObject.layer = 17;
			playerObject.transform.parent = this.bg.transform;
			playerObject.transform.localPosition = new Vector3(80, -120, 0);
			playerObject.transform.localScale = new Vector3(27, 27, 0);
		}, 
		(errorMessage) => {
		});
		CosplayBase cb = ((CosplayBase) GameData.masterData.GetList("cosplay_base").Find (s => int.Parse(s["card_id"]) == cosplayID));
		UILabel labelCharaLevel = bg.transform.FindChild("LabelCharaLevel").GetComponent<UILabel>();
		UILabel labelCharaName = bg.transform.FindChild("LabelCharaName").GetComponent<UILabel>();
		UISprite rareBadge = bg.transform.FindChild("RareBadge").GetComponent<UISprite>();
		labelCharaLevel.text = L10n.Format("Lv.{0}", cosplayLv);
		labelCharaName.text = cb.name;
		rareBadge.spriteName = string.Format("rare_{0}star", cb.rare);
	}

	private void SetSupporter() {
		// Models from an earlier call are destroyed first, so a redraw does not stack companions.
		if(this.supporterObjectList != null && this.supporterObjectList.Length>0) {
			for (int i = 0; i < this.supporterObjectList.Length; i++) {
				GameObject.Destroy (this.supporterObjectList[i]);
				this.supporterObjectList[i] = null;
			}
		}
		UILabel labelOtomoLevel = bg.transform.FindChild("LabelOtomoLevel").GetComponent<UILabel>();
		UILabel labelOtomoName = bg.transform.FindChild("LabelOtomoName").GetComponent<UILabel>();
		// A supporterID of zero or less means no companion: both labels are blanked and no model
		// is loaded.
		if(this.supporterID <= 0) {
			labelOtomoLevel.text = string.Empty;
			labelOtomoName.text = string.Empty;
			return;
		}
		SupporterBase sbase = (SupporterBase) GameData.masterData.GetList("supporter_base").Find(s => int.Parse(s["character_id"]) == supporterID);
		
		int[] suppoters = sbase.SupporterIdList();
		// The id list is reversed before layout, so its last id is drawn leftmost.
		Array.Reverse(suppoters);
		
		float positionX = -90;
		int intervalSize = 70;
		
		// Spacing tightens with the count: one companion sits at x -90, two at -100 and -30, and
		// three at -120, -65 and -10.
		if(suppoters.Length>1) {
			positionX = -100;
		}
		if(suppoters.Length>2) {
			positionX = -120;
			intervalSize = 55;
		}	
		
		this.supporterObjectList = new GameObject[suppoters.Length];
		for (int i = 0; i < suppoters.Length; i++) {
			int value = suppoters[i];
			// Position and index are copied on each pass, so each asynchronous callback places its
			// model in its own slot; entries stay null until their load completes.
			int positionXCopy = (int)positionX+intervalSize*i;
			int index = i;
			supporterFactory.CreateMenuAsync(value,
				(prefabs) => {
					prefabs.layer = 17;
					prefabs.transform.parent = this.bg.transform;
					prefabs.transform.localScale = new Vector3(27, 27, 0);
					prefabs.transform.localPosition = new Vector3(positionXCopy, -90,  0);
					supporterObjectList[index] = prefabs;
			}, 
			(errorMessage) => {
			});
		}
		labelOtomoName.text = sbase.imgCharaNameAll;
		labelOtomoLevel.text = L10n.Format("Lv.{0}", this.supporterLv);		
	}
	
	
	/// <summary>
	/// プレイヤーと
	/// おともを
	/// ダイアログを閉じるタイミングで非表示にしてあげる
	/// </summary>
	private void SetDisabled() {
		if (playerObject != null) {
			playerObject.SetActive(false);
		}
		if (supporterObjectList != null && supporterObjectList.Length > 0) {
			foreach (GameObject obj in supporterObjectList) {
				if (obj != null) {
					obj.SetActive(false);				
				}
			}
		}
	}

	public override void Close(GameObject go) {
		// 多重処理防止.
		if(!this.isExec) {
			this.isExec = true;
			// The reload delegate runs before the models are hidden and the dialog closes; later
			// calls are ignored because isExec stays set.
			if(clickReload != null) clickReload();
				
			SetDisabled ();
			base.Close(go);
			
		}
	}

	public void Apply(GameObject go) {
		if(!this.isExec) {
			this.isExec = true;
			SetDisabled();
			
			// 通信成功ならリクエストリセットして友達一覧でリロードする
			StartCoroutine("StatusRequest");
		}
	}

	public void Delete(GameObject go) {
		if(!this.isExec) {
			this.isExec = true;
			StartCoroutine("StatusRemove");
		}
	}

	private IEnumerator StatusRequest() {
		var dataSet = new Dictionary<string, object>();
		// The request carries a one-element user_ids list holding this dialog's userId.
		var user_ids = new List<object>(){userId};
		dataSet["user_ids"] = user_ids;
		var req	= RequestController.Create(Api.RequestApi.FriendRequest, dataSet);
		req.errorDialogParent = this.gameObject;
		yield return StartCoroutine(req.SendRequest());
		// A failed request abandons the dialog and loads the Title scene.
		if(req.error) {
			SceneLoader.LoadLevel ("Title");
			yield break;
		}
		
		// だいあろごご開けてねん
		GameObject dailog = DialogController.Open(GameObject.Find("PanelDialog(Clone)"), "FriendList/Result", false);
		// The result dialog opens under PanelDialog(Clone) when that succeeds, and falls back to
		// the BattleTotalResult object.
		if(dailog == null) {
			dailog = DialogController.Open(GameObject.Find("BattleTotalResult"), "FriendList/Result", false);
		}
		// The child is renamed so the next line can find it by a fixed name.
		dailog.transform.FindChild(DialogBase.childName).name	= "ApplyDialogChild";
		var fr = dailog.transform.FindChild("ApplyDialogChild").GetComponent<FriendResult>();
		fr.ResultStatusKey = FriendResult.ResultStatus.Apply;
		fr.clickReload = clickReload;
		if(req.apiResult.ContainsKey ("user_details")) {
			fr.resultDetails = req.apiResult["user_details"] as List<object>;
		}

		// ここもうひとつ
		req = RequestController.Create(Api.RequestApi.FriendInquiry);
		// A second request refreshes the stored friend info before the result dialog is drawn.
		req.errorDialogParent = this.gameObject;
		yield return StartCoroutine(req.SendRequest());
		if(req.error) {
			SceneLoader.LoadLevel ("Title");
			yield break;
		}
		GameData.userData.SetFriendInfo(req.apiResult);
		// isExec is cleared before closing; base.Close is called directly, so clickReload does not
		// run on this path, unlike the Close override.
		this.isExec = false;
		fr.Draw();
		
		base.Close(this.gameObject);
		yield return 0;
	}

	private IEnumerator StatusRemove() {
		var dataSet = new Dictionary<string, object>();
		dataSet["type"] = "remove";
		var user_ids = new List<object>(){userId};
		dataSet["user_ids"] = user_ids;
		// The removal uses type remove with the same one-id list format as StatusRequest.
		var req	= RequestController.Create(Api.RequestApi.FriendUpdate, dataSet);
		req.errorDialogParent = this.gameObject;
		yield return StartCoroutine(req.SendRequest());

		// 通信成功ならリクエストリセットして友達一覧でリロード
		req	= RequestController.Create(Api.RequestApi.FriendInquiry);
		req.errorDialogParent = this.gameObject;
		yield return StartCoroutine(req.SendRequest());
		if(req.error) {
			SceneLoader.LoadLevel ("Title");
			yield break;
		}
		GameData.userData.SetFriendInfo(req.apiResult);
		// isExec is cleared first so the Close override below passes its guard and runs
		// clickReload.
		this.isExec = false;
		SetDisabled();
		Close(this.gameObject);
		yield return 0;
	}
}
