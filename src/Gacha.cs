/*
 * Shows a two-column gacha screen: the normal column is priced from the medal master record and
 * the premium column from the coin master record. Start zeroes the stored pack counts, calls the
 * inherited RefreshGachaMaster, wires the button handlers and hides every buy button. Update waits
 * for the inherited isApplyGachaData flag, runs Draw once, then clears the flag. Draw picks the
 * records, lays out single and pack buttons, fills labels and bargain badges, and only then sets
 * isClick. Each buy handler checks isClick and the record's time window before opening the confirm
 * dialog with a count of 1 or the pack size.
 */
using UnityEngine;
using System.Collections.Generic;

public class Gacha : GachaDialog {
	// Members

	private GachaMaster gachaMasterMedal = null;
	private GachaMaster gachaMasterCoin = null;

	/// <summary>
	/// Pack sizes from LastGachaCount with the Many count type. A value of 0 or 1 keeps the pack
	/// button hidden in Draw.
	/// </summary>
	private int gachaPackMedal = 0;
	private int gachaPackCoin = 0;

	// Flag

	private bool isClick = false;

	// UI Members

	private GameObject buttonNGacha1;
	private GameObject buttonNGacha5;
	private GameObject buttonPGacha1;
	private GameObject buttonPGacha5;

	private UILabel NGacha1Price;
	private UILabel NGacha5Price;
	private UILabel PGacha1Price;
	private UILabel PGacha5Price;


	/// <summary>
	/// Awake this instance.
	/// </summary>
	protected override void Awake()
	{
		GameObject buttonFreeItemGet = transform.Find("BG/ButtonFreeItemGet").gameObject;
		GameObject buttonCosplay = transform.Find("BG/ButtonCosplay").gameObject;
		// Awake runs before Start, so the 150-unit left shift of the cosplay button is already
		// applied when Start looks the buttons up.
		if ( !GameData.adData.free_item_metaps )	{
			buttonFreeItemGet.SetActive( false );
			//ボタンをずらす。ネットワーク量を減らすために同じものを使用する仕様
			buttonCosplay.transform.localPosition += new Vector3(-150, 0, 0);
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start () {
		// 動作初期化
		this.isClick = false;

		// ガシャパック初期化
		GameData.userData.additionalStore[Api.Key.GachaLastCountMedal] = 0;
		GameData.userData.additionalStore[Api.Key.GachaLastCountCoin] = 0;

		// Update draws only once isApplyGachaData becomes true. Until then the buy buttons set up
		// below stay hidden and isClick stays false, so every handler returns early.
		this.RefreshGachaMaster();

		GameObject BG = transform.FindChild("BG").gameObject;
		GameObject cosplay = BG.transform.FindChild("ButtonCosplay").gameObject;
		GameObject close = BG.transform.FindChild("ButtonClose").gameObject;
		GameObject gachaList = BG.transform.FindChild("ButtonGachaList").gameObject;

		UIEventListener.Get( cosplay ).onClick = this.Cosplay;
		UIEventListener.Get( close ).onClick = this.OnClickClose;
		UIEventListener.Get( gachaList ).onClick = this.OnClickGachaPrize;

		// GameObject 読み込み
		buttonNGacha1 = BG.transform.FindChild("BGNormal/NGacha1").gameObject;
		NGacha1Price = buttonNGacha1.transform.FindChild("Price").GetComponent<UILabel>();

		UIEventListener.Get( buttonNGacha1 ).onClick = this.NormalGachaOne;
		// Each buy button starts hidden; Draw activates the single buttons and, when a pack
		// applies, the pack buttons.
		buttonNGacha1.SetActive( false );

		buttonPGacha1 = BG.transform.FindChild("BGPremium/PGacha1").gameObject;
		PGacha1Price = buttonPGacha1.transform.FindChild("Price").GetComponent<UILabel>();

		UIEventListener.Get( buttonPGacha1 ).onClick = this.PremiumGachaOne;
		buttonPGacha1.SetActive( false );

		// [ガシャパック]機能は、[ガシャパック]がONの場合のみ使用する

		buttonNGacha5 = BG.transform.FindChild("BGNormal/NGacha5").gameObject;
		NGacha5Price = buttonNGacha5.transform.FindChild("Price").GetComponent<UILabel>();

		UIEventListener.Get( buttonNGacha5 ).onClick = this.NormalGachaMany;
		buttonNGacha5.SetActive( false );

		buttonPGacha5 = BG.transform.FindChild("BGPremium/PGacha5").gameObject;
		PGacha5Price = buttonPGacha5.transform.FindChild("Price").GetComponent<UILabel>();

		UIEventListener.Get( buttonPGacha5 ).onClick = this.PremiumGachaMany;
		buttonPGacha5.SetActive( false );
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update () {

		// ガシャデータ取得待ち
		if( this.isApplyGachaData == false ) return;

		// 表示作成
		this.Draw();

		// 動作初期化
		this.isApplyGachaData = false;
	}


	/// <summary>
	/// Draw this instance.
	/// </summary>
	private void Draw(){

		// Both records are cleared so a later Refresh picks again instead of keeping stale
		// records.
		this.gachaMasterMedal = null;
		this.gachaMasterCoin = null;

		List<Dictionary<string, string>> records = GameData.masterData.GetList("gacha_master");
		// The loop cast turns each dictionary into a GachaMaster. Only the first enabled record of
		// each type in list order is kept, and other types are ignored.
		foreach(GachaMaster rec in records){
			if(rec.isEnable()){
				switch(rec.GetEnumGachaType()){
				case GachaMaster.GachaType.Coin:
					if(this.gachaMasterCoin == null){
						this.gachaMasterCoin = rec;
					}
					break;
				case GachaMaster.GachaType.Medal:
					if(this.gachaMasterMedal == null){
						this.gachaMasterMedal = rec;
					}
					break;
				default:break;
				}
			}
		}

		// Both columns need a record; if either type has no enabled entry, the dialog closes
		// without showing anything.
		if(this.gachaMasterMedal == null || this.gachaMasterCoin == null){
			Close(gameObject);
			return;
		}

		// ガシャパック情報

		this.gachaPackMedal = LastGachaCount(this.gachaMasterMedal, GachaDataApply.GachaCountType.Many);
		this.gachaPackCoin = LastGachaCount(this.gachaMasterCoin, GachaDataApply.GachaCountType.Many);

		// ガシャパック表示

		// ノーマルガシャ
		if( GameData.userData.GetBool(Api.Key.GachaPackEnable) && this.gachaPackMedal > 1 ){

			// Pack price is capped by settlement_num. Example: price 100, settlement_num 5, pack
			// 10 gives 100 * 5 = 500; with pack 3 it gives 300.
			NGacha5Price.text = (this.gachaMasterMedal.price * Mathf.Min(this.gachaMasterMedal.settlement_num, this.gachaPackMedal)).ToString();

			GameObject counter = buttonNGacha5.transform.FindChild("Counter").gameObject;
			// A single-digit count moves the counter to (-45, 26); two or more digits keep its
			// prefab position.
			if(10 > this.gachaPackMedal){
				counter.transform.localPosition = new Vector3(-45f, 26f, 0f);
			}
			counter.GetComponent<AtlasNumber>().number = this.gachaPackMedal;

			this.buttonNGacha5.SetActive( true );

			// With the pack button visible, the single button moves to x = -105 at its current y;
			// otherwise it is centred at x = 0.
			Vector3 pos = new Vector3(-105, buttonNGacha1.transform.localPosition.y, 0);
			buttonNGacha1.transform.localPosition = pos;

		}else{

			// ガシャパック情報が存在しない場合は、ボタンを隠す
			this.buttonNGacha5.SetActive( false );

			// ノーマルガシャボタン(1回)を中央に移動
			Vector3 pos = new Vector3(0, buttonNGacha1.transform.localPosition.y, 0);
			buttonNGacha1.transform.localPosition = pos;
		}

		// プレミアムガシャ
		if( GameData.userData.GetBool(Api.Key.GachaPackEnable) && this.gachaPackCoin > 1 ){

			// Premium pack price is price times the pack size. Example: price 300 and pack 10 give
			// 3000.
			PGacha5Price.text = (this.gachaMasterCoin.price * this.gachaPackCoin).ToString();

			GameObject counter = buttonPGacha5.transform.FindChild("Counter").gameObject;
			if(10 > this.gachaPackCoin){
				counter.transform.localPosition = new Vector3(-45f, 26f, 0f);
			}
			counter.GetComponent<AtlasNumber>().number = this.gachaPackCoin;

			this.buttonPGacha5.SetActive( true );

			Vector3 pos = new Vector3(-105, buttonNGacha1.transform.localPosition.y, 0);
			buttonPGacha1.transform.localPosition = pos;

		}else{

			this.buttonPGacha5.SetActive( false );

			Vector3 pos = new Vector3(0, buttonNGacha1.transform.localPosition.y, 0);
			buttonPGacha1.transform.localPosition = pos;
		}

		// The single-pull prices and buttons are shown whenever both records exist, whatever the
		// pack state.
		NGacha1Price.text = this.gachaMasterMedal.price.ToString();
		this.buttonNGacha1.SetActive( true );

		PGacha1Price.text = this.gachaMasterCoin.price.ToString();
		this.buttonPGacha1.SetActive( true );

		// 必ずレア以上の当たりがあるかどうか
		bool isMustRare = false;
		// One prize with rare equal to 4 in the coin record's box is enough to pick the premium
		// label with the red text.
		List<Dictionary<string, string>> listGachaBoxPrize = gachaMasterCoin.GetListGachaBoxPrize();
		foreach(GachaBoxPrize rec in listGachaBoxPrize){
			if(rec.rare == 4){
				isMustRare = true;
				break;
			}
		}

		UILabel textNormal = this.transform.FindChild("BG/BGNormal/Label").GetComponent<UILabel>();
		UILabel textPremium = this.transform.FindChild("BG/BGPremium/Label").GetComponent<UILabel>();

		// The bracketed hex prefix and the closing [-] are NGUI colour markup kept inside the
		// lookup key.
		textNormal.text = L10n.Get("[4d2c03]ノーマル・レアのコスプレが手に入るゾ！[-]");
		if(isMustRare){
			textPremium.text = L10n.Get("[ff1800]必ずレア以上！ちょ～激レアゲットのチャンス！[-]");
		}else{
			textPremium.text = L10n.Get("[4d2c03]レア・激レアのコスプレが手に入るゾ！[-]");
		}

		// Badges are refreshed before isClick turns true, so taps are accepted only after the
		// whole screen is drawn.
		this.BargainStatusRefresh();

		// 動作初期化
		this.isClick = true;
	}

	/// <summary>
	/// Public redraw. It picks the records again and may close the dialog if one type is no longer
	/// enabled.
	/// </summary>
	public void Refresh()
	{
		Draw();
	}

	private void BargainStatusRefresh()
	{
		// Both badges start hidden on every call, so they show only when the checks below pass.
		GameObject premium = this.transform.FindChild("BG/BGPremium/Tention").gameObject;
		GameObject normal = this.transform.FindChild("BG/BGNormal/Tention").gameObject;
		premium.SetActive(false);
		normal.SetActive(false);

		BargainStatus status = new BargainStatus();
		if( status.IsBargainEnable() ){
			// Badges are considered only while bargains are enabled and the daily total maximum is
			// not reached.
			if(!status.IsTotalPointDailyMax()){
				Dictionary<int, int> CountList = status.GetListBargainPointCount();
				List<Dictionary<string, string>> ListBargainPoint = GameData.masterData.GetList("bargain_point");

				// プレミアムにダッシュ追加
				Dictionary<string,string> rec = ListBargainPoint.Find( d => d["type"].ToInt() == 1 );
				bool isShowPremium = false;
				int count = 0;
				if( rec != null ){
					BargainPoint e = new BargainPoint( rec );

					// A daily_limit of 0 always shows the badge. Otherwise it shows while today's
					// count is below the limit. Example: limit 3 shows at count 2 and hides at
					// count 3. A missing count counts as 0.
					if(e.daily_limit == 0){
						isShowPremium = true;
					}else{
						count = ( CountList.ContainsKey(e.type) ) ? CountList[e.type] : 0 ;
						if( e.daily_limit > count ){
							isShowPremium = true;
						}
					}

					if(isShowPremium){
						UILabel label2 = premium.transform.FindChild("Label2").GetComponent<UILabel>();
						UILabel label3 = premium.transform.FindChild("Label3").GetComponent<UILabel>();
						// The larger of min_point and max_point is shown, so the label gives the
						// best case.
						label2.text = string.Format("{0}pt", Mathf.Max(e.min_point,e.max_point));
						label3.text = L10n.Format("ゲット！{0}", e.DailyLimitText());

						premium.SetActive(true);
					}
				}

				// ノーマルは普通を追加
				isShowPremium = false;
				// The flag and count are reset so the normal badge does not inherit the premium
				// result.
				count = 0;

				Dictionary<string,string> rec2 = ListBargainPoint.Find( d => d["type"].ToInt() == 13 );
				if( rec2 != null ){
					BargainPoint e = new BargainPoint( rec2 );

					if(e.daily_limit == 0){
						isShowPremium = true;
					}else{
						count = ( CountList.ContainsKey(e.type) ) ? CountList[e.type] : 0 ;
						if( e.daily_limit > count ){
							isShowPremium = true;
						}
					}

					if(isShowPremium){
						UILabel label2 = normal.transform.FindChild("Label2").GetComponent<UILabel>();
						UILabel label3 = normal.transform.FindChild("Label3").GetComponent<UILabel>();
						label2.text = string.Format("{0}pt", Mathf.Max(e.min_point,e.max_point));
						label3.text = L10n.Format("ゲット！{0}", e.DailyLimitText());
						normal.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Opens the cosplay dialog under PanelMenu, attaches a Cosplay component to its child, then
	/// closes this dialog.
	/// </summary>
	public void Cosplay(GameObject go)
	{
		// ダイアログ作成 コスプレ選択
		if( !this.IsClickButton() ) return;

		GameObject menu = GameObject.Find("PanelMenu");
		GameObject go2 = DialogController.Open( menu, "Cosplay" );
		Transform t = go2.transform.FindChild( DialogBase.childName );
		t.gameObject.AddComponent<Cosplay>();

		// 本ダイアログ消去
		this.Close( go );
	}

	public void OnClickClose(GameObject go)
	{
		AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.Close);

		// 本ダイアログ消去
		Close( gameObject ); // 引数で渡された GameObject は、パネルだったり Window だったり親変わっているので、自分自身を消す
	}

	/// <summary>
	/// The single pulls pass a count of 1; the pack handlers pass the stored pack size.
	/// </summary>
	private void NormalGachaOne(GameObject go)
	{
		if( !this.IsClickButton() ) return;
		if(!this.CheckGachaTimeOver(this.gachaMasterMedal, this.gameObject)) return;

		// 確認ダイアログ作成
		this.OpenDialogGachaConfirm( this.gameObject, gachaMasterMedal, 1 );
	}

	private void NormalGachaMany(GameObject go)
	{
		if( !this.IsClickButton() ) return;
		if(!this.CheckGachaTimeOver(this.gachaMasterMedal, this.gameObject)) return;

		// With a pack size of 0 the tap does nothing.
		if( this.gachaPackMedal > 0){

			// 確認ダイアログ作成
			this.OpenDialogGachaConfirm( this.gameObject, gachaMasterMedal, this.gachaPackMedal );
		}

	}

	private void PremiumGachaOne(GameObject go)
	{
		if( !this.IsClickButton() ) return;
		if(!this.CheckGachaTimeOver(this.gachaMasterCoin, this.gameObject)) return;

		// 確認ダイアログ作成
		this.OpenDialogGachaConfirm( this.gameObject, gachaMasterCoin, 1 );
	}

	private void PremiumGachaMany(GameObject go)
	{
		if( !this.IsClickButton() ) return;
		if(!this.CheckGachaTimeOver(this.gachaMasterCoin, this.gameObject)) return;

		if( this.gachaPackCoin > 0){

			// 確認ダイアログ作成
			this.OpenDialogGachaConfirm( this.gameObject, this.gachaMasterCoin, this.gachaPackCoin );
		}
	}

	/// <summary>
	/// ボタンが押せるかどうかのフラグ
	/// </summary>
	/// <returns><c>true</c>, if click button was ised, <c>false</c> otherwise.</returns>
	private bool IsClickButton()
	{
		// The flag is false from Start until the end of Draw, which blocks all handlers while the
		// master data is pending.
		return this.isClick;
	}

	public void OnClickFreeItemGet(){

		if( !this.IsClickButton() ) return;
	}

	/// <summary>
	/// Util.CheckRatioCaReward chooses which of the two wall methods runs.
	/// </summary>
	private void ShowAndroidOfferWall(){
		if(Util.CheckRatioCaReward()){
			this.ShowCaRewardWall();
		}else{
			this.ShowMetapsWall();
		}
	}

	// メタップスアイテムウォール
	private void ShowMetapsWall(){
	}

	private void ShowCaRewardWall(){
	}

	public void OnClickGachaPrize(GameObject go){
		if( !this.IsClickButton() ) return;

		AudioPlayer.PlaySE("Select");

		// Opens the prize list as a child of this dialog, hands it both chosen records and then
		// calls its Draw, because the records are set only after it opens.
		GameObject gachaList = DialogController.Open( this.gameObject, "Gacha/GachaList" );
		GachaList component = gachaList.transform.FindChild( DialogBase.childName ).GetComponent<GachaList>();
		component.gachaMasterCoin = this.gachaMasterCoin;
		component.gachaMasterMedal = this.gachaMasterMedal;
		component.Draw();
	}
}
