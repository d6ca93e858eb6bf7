/*
 * Shows one supporter card. Draw first copies callbacks and flags from the caller. SetStatus then
 * finds the user's owned character row and the supporter_effect and effect_base master rows, fills
 * in the names and image, and hides both lock panels. After that, Draw shows either the unlocked
 * panel with its effect and level, or the locked panel with a price. The formated flag makes the
 * lookups run once per Draw. Clicking the status area changes the equipped character in user data
 * and asks the caller to reload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SupporterStatus : MonoBehaviour {
    public Dictionary<string, object> supporterStatus; // 個人情報
    public SupporterBase supporterBase; // マスタ
    public SupporterEffect supporterEffect; // マスタ
    public EffectBase effectBase; // マスタ
    public GameObject dialogParent;
    public ClickReloadSupporter clickReload;
    public ClickUnLockSupporter clickUnLock;
    public ClickLevelSupporter clickLevel;
    
    public bool unlockCondition;//解放可能か
    public bool isUnClickLocked;//ロックモーションを表示するか
	
	private bool formated = false;//Drawだけでいいからほかではいらないようにする
	
	private GameObject locked;//ロック状態
	private GameObject unlocked;//ロックじゃ状態
	private GameObject detailButton;//もっと見るボタン
	private UISprite lv1;//レベルUI1の位
	private UISprite lv10;//レベルUI10の位
	private UISprite selectedBG;//背景(選択時と未選択時の見た目用)
	private GameObject selectedStatus;//ステータス部分(Statusを選択で変更モードへ)
	private UISprite selectedStatusBG;//ステータス部分背景(選択時と未選択時の見た目用)
	public bool isChange = true;//変更していいか
	private bool isLocked = true;//ロックされてるか
	private bool isHas = false;//もってるか
	private bool isNew = false;//New?
	private bool trigger;
	
	/// <summary>
	/// Falls back to 1000 when no supporterBase has been assigned; GetRare below falls back to 1 in
	/// the same way.
	/// </summary>
	public int GetSupporterId() {
		return supporterBase == null ?  1000 : supporterBase.character_id;
	}

	public int GetRare() {
		return supporterBase == null ?  1 : supporterBase.rare;
	}

	public bool IsHasSupporter() {
		return this.isHas;
	}
	public bool IsNew() {
		return this.isNew;
	}

	public void Draw(bool isChange, Otomo otomo, bool unlockCondition, bool isHas) {
		this.isChange = isChange;
		this.clickReload = otomo.Reload;
		this.clickUnLock = otomo.OnClickUnlock;
		this.clickLevel = otomo.OnClickLevel;
		this.unlockCondition = unlockCondition;
		this.isHas = isHas;
		Draw();
	}

	public void Draw() {
		// Clearing formated makes SetStatus redo its lookups, so a redraw picks up changed user
		// data.
		formated = false;
		this.SetStatus();
		this.SelectedStatus();
		if (!isLocked) {
			this.ViewUnLocked();
		} else {
			this.ViewLocked();
			UIEventListener.Get(this.detailButton).onClick = this.OtomoDetail;
			this.detailButton.SetActive(true);
		}
	}

	/// <summary>
	/// データのセットのみ.
	/// 表示系は後続メソッドで行う
	/// </summary>
	private void SetStatus() {
		//2度目もしない
		if(formated){
			return;
		}
		
		// for Status
		List<Dictionary<string, object>> characters = GameData.userData.GetList(Api.Key.Character);
		// The owned row is matched on id against character_id; when no row is found, isLocked
		// stays true and the locked view is chosen.
		supporterStatus = characters.Find(d => (int.Parse(d["id"].ToString()) == supporterBase.character_id));


		List<Dictionary<string, string>> supporter_effects = GameData.masterData.GetList("supporter_effect");
		supporterEffect = (SupporterEffect)supporter_effects.Find(d => int.Parse(d["character_id"]) == supporterBase.character_id);

		List<Dictionary<string, string>> effect_bases = GameData.masterData.GetList("effect_base");
		// Only effect1 decides the effect_base row, and with it the icon shown on the unlocked
		// panel.
		effectBase = (EffectBase)effect_bases.Find(d => int.Parse(d["effect_id"]) == (int)supporterEffect.effect1);

		// for Other
		detailButton = this.transform.FindChild("ButtonDetail").gameObject;
		if (supporterStatus != null) {
			isLocked = false;
		}
		// for Other
		GameObject charaImage = this.transform.FindChild("CharaImage").gameObject;
		AtlasChangeSupporter.Draw(charaImage, supporterBase, AtlasChangeSupporter.TYPE.Enable);
		
		// When a first name exists, CharaName2 shows it at font size 24 and moves to y 160, and
		// CharaName3 shows the name; otherwise CharaName2 shows the name alone.
		if(supporterBase.firstname!=string.Empty){
			this.transform.FindChild("CharaName2").GetComponent<UILabel>().fontSize = 24;
			this.transform.FindChild("CharaName2").GetComponent<UILabel>().text = supporterBase.firstname;
			this.transform.FindChild("CharaName3").GetComponent<UILabel>().text = supporterBase.name;
			this.transform.FindChild("CharaName2").transform.localPosition = new Vector3(0, 160, 0);
		}
		else{
			this.transform.FindChild("CharaName2").GetComponent<UILabel>().text = supporterBase.name;
		}
		this.transform.FindChild("CharaRare").GetComponent<UISprite>().spriteName = supporterBase.imgRare;
		if(supporterBase.new_flg > 0){
			this.gameObject.transform.FindChild("IconNew").gameObject.SetActive(true);
			this.isNew = true;
		}
		
		this.locked = this.transform.FindChild("Locked").gameObject;
		this.unlocked = this.transform.FindChild("UnLocked").gameObject;

		// Both panels start hidden; ViewUnLocked or ViewLocked then activates one of them.
		this.locked.SetActive(false);
		this.unlocked.SetActive(false);
		
		//selected初期化
		this.selectedBG  = this.gameObject.GetComponent<UISprite>();//背景とってくる
		this.selectedStatus = this.gameObject.transform.FindChild("UnLocked/Status").gameObject;//変更用status

		this.selectedStatusBG = this.gameObject.transform.FindChild("UnLocked/Status/Background").GetComponent<UISprite>();//変更用背景とってくる
		
		UIEventListener.Get(this.selectedStatus).onClick = this.Change;

		formated = true;
	}

	private void ViewUnLocked() {
		if (!formated) {
			this.SetStatus();//未初期化なら初期化する
		}
		
		this.unlocked.transform.FindChild("EffectImage").GetComponent<UISprite>().spriteName = this.effectBase.sprite;
		this.unlocked.transform.FindChild("EffectLabel").GetComponent<UILabel>().text = this.supporterBase.summary;
		    // Lv
		
		    // 一の位
			UISprite lv1 = this.unlocked.transform.FindChild("LvGauge/Sprite1").GetComponent<UISprite>();
		
		    // 十の位
			UISprite lv10 = this.unlocked.transform.FindChild("LvGauge/Sprite10").GetComponent<UISprite>();
			lv10.gameObject.SetActive(false);

			// The level is split by the characters of its string. For lv 27, Sprite10 shows
			// score_num_2 and Sprite1 shows score_num_7. Below 10, only Sprite1 is set and
			// Sprite10 stays hidden.
			string lv = this.supporterStatus["lv"].ToString();
			if (int.Parse(lv) >= 10) {
				lv10.spriteName = string.Format("score_num_{0}", lv.Substring(0, 1));
				lv1.spriteName = string.Format("score_num_{0}", lv.Substring(1, 1));
				lv10.gameObject.SetActive(true);
			}
			else {
				lv1.spriteName = string.Format("score_num_{0}", lv);
			}

		    //Lv変更用ボタン
		    GameObject button_plus = this.unlocked.transform.FindChild("LvGauge/ButtonPlus").gameObject;
		    //ボタン用イベント登録
		    UIEventListener.Get(button_plus).onClick = this.OtomoLevel;
		
		    //使う奴には持たせる
		    this.unlocked.SetActive(true);
		    // Reaching this view sets isHas regardless of the value passed to Draw.
		    this.isHas = true;//持ってるの
	}
	
	private void ViewLocked() {
		if(this.formated == false){
			this.SetStatus();//未初期化なら初期化する
		}

		GameObject lockBox = this.locked.transform.FindChild("Lock_box").gameObject;
		GameObject lockBox2 = this.locked.transform.FindChild("Lock_box2").gameObject;		
		GameObject statusLock = this.locked.transform.FindChild("StatusLock").gameObject;
		
		lockBox.SetActive(false);
		lockBox2.SetActive(false);
		statusLock.SetActive(false);

		// One of three lock variants is shown. isUnClickLocked takes precedence over
		// unlockCondition, and the non-unlockable variant also hides the Lock object.
		if(this.isUnClickLocked){
			//持ってるけど選択不能
			statusLock.SetActive(true);
		}else if(this.unlockCondition){
			//まだ持ってない(解放可能)
			lockBox.transform.FindChild("PriceLabel").GetComponent<UILabel>().text = this.supporterBase.medal_price.ToString();
    	    lockBox.SetActive(true);

    	    UIEventListener.Get(lockBox).onClick = this.OtomoDetail;
		}else{
			//まだ持ってない(解放不可)
			lockBox2.transform.FindChild("PriceLabel").GetComponent<UILabel>().text = this.supporterBase.medal_price.ToString();
			lockBox2.SetActive(true);
			this.locked.transform.FindChild("Lock").gameObject.SetActive(false);

			UIEventListener.Get(lockBox2).onClick = this.OtomoDetail;
		}
		
		this.locked.SetActive(true);
	}
    
    /// <summary>
    /// OtomoLevel acts only on unlocked cards, and OtomoDetail only on locked ones; both pass the
    /// supporter and unlockCondition to the clickLevel callback.
    /// </summary>
    public void OtomoLevel(GameObject go) {
		if (this.isLocked) {
			return;
		}
		this.clickLevel(this.supporterBase, this.unlockCondition);
	}

	public void OtomoDetail(GameObject go) {
		if (!this.isLocked) {
			return;
		}
		this.clickLevel(this.supporterBase, this.unlockCondition);
	}

	/// <summary>
	/// trigger is cleared by the coroutine callback after the 0.5 second wait, so clicks during
	/// that window are ignored.
	/// </summary>
	public void Change(GameObject go) {
		if (this.trigger) return;
		this.trigger = true;
		if (this.isLocked) {
			return;
		}
		if (this.isChange) {
			return;
		}
		// Setting isChange makes later clicks return early until Draw is called with false again.
		this.isChange = true;
		//自分の場合
		if (this.isSelected()) {
			GameData.userData.Set(Api.Key.EquipCharacterID, 0);
			GameData.userData.Set(Api.Key.EquipCharacterLevel, 0);
		}
		else {
			AudioUtil.PlayVoice("say_equip_otomo");
			GameData.userData.Set(Api.Key.EquipCharacterID, supporterStatus["id"]);
			GameData.userData.Set(Api.Key.EquipCharacterLevel, supporterStatus["lv"]);
		}
		this.clickReload();
		CoroutineProxy.Execution(
			this.WaitCoroutine(), 
			()=>{this.trigger = false;}
		);
	}

	/// <summary>
	/// Compares strings because the equipped id is read with GetString, while the row's id is an
	/// object.
	/// </summary>
	private bool isSelected() {
		return 
			this.supporterStatus != null  && 
			this.supporterStatus["id"].ToString() == GameData.userData.GetString(Api.Key.EquipCharacterID);
	}

	private void SelectedStatus() {
		if (this.isSelected()) {
			this.selectedBG.spriteName = "crewbox_selected";
			this.selectedStatusBG.spriteName = "crew_selected_jp";
		}
		else {
			this.selectedBG.spriteName = "crewbox";
			this.selectedStatusBG.spriteName = "crew_select_jp";
		}
	}
    
    //0.5秒待たせる
    private IEnumerator WaitCoroutine() {
  		yield return new WaitForSeconds(0.5f);
  		yield break;
  	}
}
