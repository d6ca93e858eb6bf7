/*
 * Plays the gacha box-opening sequence and then passes the results to a result dialog. The caller
 * fills gachaResult, gachaMaster, parentObject and the callbacks, then calls SetGachaResult. That
 * starts a coroutine which builds the per-card rarity array, loads the shared animation atlas and
 * requests the language atlas from an asset bundle. Once the loader is idle it sets
 * setGachaResult, so Update starts driving the timer. CardFlyOut and Grade arm the timer, which
 * after waiting_time shows the rare or the normal flash. ShowCard opens the single or the many
 * result dialog, unloads both textures and closes this dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GachaAni : DialogBase
{
	public enum Type
	{
		Normal_Gacha = 0,
		Premium_Gacha = 1
	}

	/// <summary>
	/// Indexed by rarity: 0 and 1 both map to card_n, and Grade clamps values above 4 to card_ur.
	/// </summary>
	public string[] card_grade = new string[]{ "card_n", "card_n", "card_r", "card_sr", "card_ur" };

	private float timer = 0;

	private bool start_timer = false;

	private bool setGachaResult = false;

	public List<Dictionary<string,object>> gachaResult;

	public GameObject parentObject;

	public GachaMaster gachaMaster;

	public int gachaNum = 0;

	public ClickCloseGachaResult clickCloseGachaResult;

	public ViewGachaRetry viewGachaRetry;

	//立ち絵クリアチャレンジ用フラグ
	public bool isPremiumGacha;

	//変形ガチャかどうか
	public bool isMutateGacha;

	/// <summary>
	/// Seconds, counted by Timer from the moment the timer is armed, before the flash effect
	/// appears.
	/// </summary>
	public float waiting_time;

	private GameObject toys_out;

	private GameObject toys;
	
	private GameObject cards;

	//カードの親オブジェを取得
	private GameObject bgObj;

	//レアカードの存在チェック
	private bool grade_check;
	
	//ガシャテクスチャ
	private Texture2D gachaAnimationTexture;
	private Texture2D gachaLanguageTexture;

	//ガシャテクスチャアトラス
	private UIAtlas gachaAnimationTextureAtlas;
	private UIAtlas gachaLanguageTextureAtlas;

	//アプリ終了フラグ用コンポーネント
	private MenuSceneQuit menuQuit;

	//カード配列
	private int[] card_array;

	//カードシートオブジェクト（１０枚分）
	private string[] card_sheet = new string[]{ "Cards/Card1", "Cards/Card2", "Cards/Card3", "Cards/Card4", "Cards/Card5",
												"Cards/Card6", "Cards/Card7", "Cards/Card8", "Cards/Card9", "Cards/Card10","Cards/Card11" };


	protected override void Start ()
	{
		GameObject root = GameObject.Find("UI Root");
		// quitStop is set here and cleared only on the single-result path of ShowCard.
		menuQuit = root.GetComponent<MenuSceneQuit>();
		menuQuit.quitStop = true;
	
		int depth = transform.parent.GetComponent<UIPanel>().depth;
		bgObj = transform.FindChild("BG").gameObject;
		// The BG panel sits three depth steps above the parent panel, so the animation draws over
		// it.
		bgObj.GetComponent<UIPanel>().depth = depth + 3;
	}

	protected override void Update ()
	{
		// Nothing runs until a result is assigned and the texture setup has finished.
		if(gachaResult == null)return;
		if(!setGachaResult)return;
		Timer ();
	}

	/// ボックスがジャンプして出てくるまでのタイマー
	///
	///
	///
	private void Timer()
	{
		if(!start_timer){
			return;
		}else{
			timer += Time.deltaTime;
			// Timer adds each frame's deltaTime. Example: waiting_time 1.5 at 60 fps fires after
			// about 90 frames. start_timer turns off first, so the branch runs once.
			if(timer > waiting_time){
				start_timer = false;

				//レアカード以上が存在していたらゴールドゲージのアニメーション有効
				if(grade_check){
					bgObj.transform.Find("Rare_animation").gameObject.SetActive(true);
					bgObj.transform.Find("Rare_animation").GetComponent<Animator>().enabled = true;

					AudioUtil.RandomPlaySingleVoice(AudioUtil.Words.SayGachaGrare);

					bgObj.transform.Find("Whith_sur").gameObject.SetActive(true);
				}else{

					bgObj.transform.Find("Whith_n").gameObject.SetActive(true);
				}
			}
		}
	}

	/// BOXのアニメーションを開始する
	/// BOXのタッチ禁止
	/// UIの表示をオフ
	public void BoxJumpAniStart()
	{
		// Starts the jump and shadow animations, then removes the touch target and the shaking box
		// so no further tap can restart the sequence.
		bgObj.transform.FindChild("ToyBox_jump").gameObject.SetActive(true);
		bgObj.transform.FindChild("Shadow").GetComponent<Animator>().enabled = true;

		//ゴミギリBOXが飛び出すまで触らせない
		bgObj.transform.FindChild("TouchButton").gameObject.SetActive(false);
		bgObj.transform.FindChild("ToyBox_shake").gameObject.SetActive(false);
	}

	/// カードが飛び出すアニメーションの処理
	///
	///
	///
	public void CardFlyOut()
	{
		// Shows the ejected toys, then sets card sprites by rarity and arms the flash timer.
		bgObj.transform.FindChild("Toys_out").gameObject.SetActive(true);
		
		//グレードのチェック　スプライト切り替え
		Grade ();

		//切り替えるまでのタイマー開始
		start_timer = true;
	}

	/// Shows the card.
	/// ボックスの中からカードを引き出す
	public void ShowCard()
	{
		bgObj.transform.FindChild("Toys_out/Toys").gameObject.SetActive(false);
		bgObj.transform.FindChild("Cards").gameObject.SetActive(false);

		// ダイアログ読み込み
		if(gachaResult.Count == 1){
			// A single result opens GachaResult; more results take the GachaManyResult branch
			// below.
			GameObject gachaResultObject = DialogController.Open(parentObject, "Gacha/GachaResult");
			Transform t = gachaResultObject.transform.FindChild(DialogBase.childName);
			GachaResult gr = t.GetComponent<GachaResult>();
			gr.gachaResult = gachaResult;
			gr.parentObject = parentObject;
			gr.gachaMaster = gachaMaster;
			gr.gachaNum = gachaNum;

			//全部のデータを渡す
			gr.totalGachaResult = gachaResult;

			// 変形ガチャ単体用コールバック設定
			if(isMutateGacha){
				// A mutate gacha takes its close and retry callbacks from the InfoMutate component
				// on parentObject instead of the fields.
				InfoMutate info = parentObject.GetComponent<InfoMutate>();
				gr.clickCloseGachaResult = new ClickCloseGachaResult( info.OnClickCloseMutate );
				gr.viewGachaRetry = new ViewGachaRetry( info.ViewGachaRetry );

			}else{
				gr.clickCloseGachaResult = clickCloseGachaResult;
				gr.viewGachaRetry = viewGachaRetry;
				gachaResultObject.SetActive( true );
			}

			//GachaResult ダイアログ表示中はクイットさせない
			//isMutateGacha 変形ガチャのときもアプリ終了判定させない
			//If文 単体ガシャのみ起動中止処理
			menuQuit.quitStop = false;
		}else{

			// Several results open GachaManyResult, which receives one prefab per card below.
			GameObject gachaResultObject = DialogController.Open( parentObject, "Gacha/GachaManyResult" );
			Transform t = gachaResultObject.transform.FindChild( DialogBase.childName );
			GachaManyResult gr = t.GetComponent<GachaManyResult>();

			gr.parentObject = parentObject;
			gr.gachaMaster = gachaMaster;
			gr.gachaNum = gachaNum;
			gr.clickCloseGachaResult = clickCloseGachaResult;
			gr.viewGachaRetry = viewGachaRetry;

			// Display order number, starting at 1 and advancing only for entries that are shown.
			int rank = 1;

			//以下カードをレアリティごとにグループ分けする処理
			List<Dictionary<string,object>> gR = new List<Dictionary<string,object>>();
			foreach (Dictionary<string,object> item in gachaResult) 
			{
				// Each entry is copied, so summing item_num below leaves the entries in
				// gachaResult untouched for the display loop.
				gR.Add(new Dictionary<string,object>(item));
			}
			List<Dictionary<string,object>> list = new List<Dictionary<string,object>>();
			List<int> oldCosItemList = new List<int>();
			bool checkFalg = false;

			foreach (Dictionary<string,object> item in gR) 
			{
				checkFalg = false;
				foreach (Dictionary<string,object> item2 in list) 
				{
					// Entries with the same item_id merge into one. Example: item 7 with item_num
					// 1, after 3 and item_num 2, after 4 becomes item_num 3, after 4.
					if(item2["item_id"].ToInt() == item["item_id"].ToInt()){
                        int item_num = item["item_num"].ToInt() + item2["item_num"].ToInt();
  						item2["item_num"] = item_num;
						item2["after"] = Mathf.Max(item["after"].ToInt(), item2["after"].ToInt());
						checkFalg = true;
						break;
					}
				}
				if(!checkFalg){
					//被ってなかった場合初めてのコスプレか初めて持っているアイテムとしてリストに追加する
					list.Add(item);
				}
				//beforeがないか0の場合は初めて手に入るパーツなので、比較用のリストに追加　これだけでは初めて手に入るかどうがわからないので別で判別する
				if(!item.ContainsKey ("before") || item["before"].ToInt() == 0){
					// An item id can be added more than once; the check below only tests
					// membership.
					oldCosItemList.Add (item["item_id"].ToInt ());
				}
			}
			
			//↑処理のリストを表示オブジェクトにぶっこんでいきます
			bool isNew = false;
			// The display loop walks the original results, so every drawn card gets its own slot.
			// Entries without "kind" are skipped and do not use a rank.
			foreach (Dictionary<string,object> data in gachaResult)
			{
				if(!data.ContainsKey("kind")){
				}else{
					//初めて手に入る物かどうかのレアリティ表示にされると困るのでチェック
					isNew = false;
					int itemId = data["item_id"].ToInt();
					foreach(int oldItemId in oldCosItemList)
					{
						//先ほど作った初めて手に入る物リストと比較する
						if(oldItemId != itemId){
						}else{
							//でてきたカードと一致する物があるか確認
							isNew = true;
						}
					}

					RewardView rewardView = new RewardView(data["item_id"].ToInt(), data["kind"].ToInt(), data["item_num"].ToInt());
					gr.makePrefab
					(
						rank,										// ランク 1～
						getRank(data["rare"].ToInt()),
						(int)rewardView.rewardKind,					// アイテム種別コード ItemType.Kind
						rewardView.rewardItemId,					// アイテムマスターID
						data["rare"].ToInt (),						// レアリティ
						data.ContainsKey("after") ? data["after"].ToInt() : 0,		// 所持枚数
						data.ContainsKey("before") ? data["before"].ToInt() : 0,		// 所持枚数
						getRecommend(rewardView),					// おすすめテキスト
						isNew															//表示フラグ
					);
					rank ++;
				}
			}

			gr.initWithPosition();	// 位置調整

			gachaResultObject.SetActive( true ); // ここまでやっておいて……最後に

			// totalGachaResult receives the merged list only after playback has started.
			gr.startPlay();  // 演出開始

			//ここで引いたガチャの結果をガチャリストにも渡す
			gr.totalGachaResult = list;
		}

		//ガシャ用テクスチャをリソースからアンロードする
		UnloadGachaTexture(ref gachaAnimationTextureAtlas,ref gachaAnimationTexture);
		UnloadGachaTexture(ref gachaLanguageTextureAtlas,ref gachaLanguageTexture);

		// A full collection runs only when Util.TrueOrFalse(0.5f) returns true, after both
		// textures are released.
		if (Util.TrueOrFalse (0.5f)) {
			System.GC.Collect ();
		}

		Close(gameObject);
	}

	/// グレードのチェック　spriteの切り替え
	/// 
	/// 
	public void Grade()
	{
		int i = 0;
		// i is declared outside the loop, so after it ends i equals card_array.Length and the
		// Cards animator is enabled every time. Example: {1, 3, 2} gives card_n, card_sr, card_r
		// and sets grade_check, because 3 > 2.
		for (; i < card_array.Length; i++) {
			bgObj.transform.Find(card_sheet[i]).gameObject.SetActive(true);
			bgObj.transform.Find(card_sheet[i]).GetComponent<UISprite>().spriteName = card_grade[Mathf.Min(card_array[i], card_grade.Length - 1)];

			//レアカード登場時点で他のカードの存在がチェックされたら以降はチェックしない仕様へ
			if(card_array[i] > 2 && !grade_check)
				grade_check = true;
		}

		if (i == card_array.Length) {
			bgObj.transform.Find("Cards").GetComponent<Animator>().enabled = true;
		}

		start_timer = true;
	}



	/// <summary>
	/// Always goes through the coroutine version; SetGachaResultJA runs only from OnFailed.
	/// </summary>
	public void SetGachaResult()
	{
		//ここの処理は重いので、タイムアウトしないように非同期処理に切り替えました
		SetGachaResultL10N();
	}


	/// ガシャのテクスチャをロードする
	/// 
	/// 
	private void LoadGachaTexture(string path,out UIAtlas atlas,out Texture2D texture)
	{
		// The atlas prefab and the texture share one Resources path. The texture is bound to the
		// atlas material, and MarkAsChanged makes widgets using the atlas refresh.
		GameObject gachaAtlasObj = Resources.Load<GameObject> (path);
		texture = Resources.Load<Texture2D> (path);
		atlas = gachaAtlasObj.GetComponent<UIAtlas> ();
		atlas.spriteMaterial.mainTexture = texture;
		atlas.MarkAsChanged ();
	}

	/// ガシャのテクスチャをアンロードする
	/// 
	/// 
	private void UnloadGachaTexture(ref UIAtlas atlas,ref Texture2D texture)
	{
		// The material reference is cleared before the texture is unloaded. The ref parameters
		// null the caller's fields.
		atlas.spriteMaterial.mainTexture = null;
		Resources.UnloadAsset (texture);

		atlas = null;
		texture = null;
	}


	/// 背景テクスチャの名を定義したリストからガシャタイプで選ぶ
	/// 
	/// 
	private string GetBackgroundSpriteName()
	{
		// Only the Coin type uses the premium background; every other type gets the normal one.
		return this.gachaMaster.GetEnumGachaType() != GachaMaster.GachaType.Coin ? "back_normal_set" : "back_premium_set";
	}



	/// ガシャ処理
	///
	/// 注意：重い
	private void SetGachaResultJA()
	{
		//カード表示アニメのカード配列（レアリティデータの格納）
		card_array = new int[gachaResult.Count];

		// Synchronous path: the same steps as the coroutine, but the language atlas is loaded from
		// Resources.
		for (int i = 0; i < gachaResult.Count; i++){
			card_array [i] = gachaResult [i] ["rare"].ToInt ();
		}

		//ガシャ用テクスチャを読み込ませる
		LoadGachaTexture ("Atlas/Gacha/GachaAnimation", out gachaAnimationTextureAtlas, out gachaAnimationTexture);

		LoadGachaTexture ("Atlas/L10n/Gacha/GachaAnimation_jp", out gachaLanguageTextureAtlas, out gachaLanguageTexture);

		transform.Find ("BG").GetComponent<UISprite> ().spriteName = GetBackgroundSpriteName ();

		setGachaResult = true;
	}

	/// L10N対応版
	/// SetGachaResultJAとロジック内容は同じ
	private void SetGachaResultL10N()
	{
		//コルーチンを起動する前に既存のコルーチンがあれば停止させる
		StopCoroutine ("SetGachaResultL10NImpl");
		// The coroutine is started by name so that StopCoroutine can stop an earlier run by the
		// same name.
		StartCoroutine ("SetGachaResultL10NImpl");
	}

	/// ガシャ処理、L10N対応の為コルーチンで処理く
	///
	#region Coroutine
	private IEnumerator SetGachaResultL10NImpl()
	{
			// Lang特有のリソースを処理
			AssetBundleVersion abv = GameData.masterData.GetAssetBundleVersion (L10n.Get("UIAtlasGacha"));
			// The bundle load runs asynchronously, and the steps below continue while it loads,
			// one per frame.
			Util.AssetBundleLoadAsync (abv, OnSucceed, OnFailed);

			yield return null;

			//ガシャ処理の重いところを非同期処理に回し、処理する単位を小さくして更新が止まらないように後で更新します。
			card_array = new int[gachaResult.Count];

			for (int i = 0; i < gachaResult.Count; i++){
				card_array [i] = gachaResult [i] ["rare"].ToInt ();
			}

			yield return null;

			//ガシャ用テクスチャを読み込ませる
			LoadGachaTexture ("Atlas/Gacha/GachaAnimation", out gachaAnimationTextureAtlas, out gachaAnimationTexture);

			yield return null;

			transform.Find ("BG").GetComponent<UISprite> ().spriteName = GetBackgroundSpriteName ();

			// After each single-frame step, the coroutine waits until AssetLoader reports idle. If
			// OnFailed already ran SetGachaResultJA, the flag is already set by then.
			yield return null;

			// Langテクスチャのロード完了待ち
			while (AssetLoader.isRunning)
			{
				yield return null;
			}

			setGachaResult = true;

			yield break;
	}

	private void OnSucceed(AssetBundle bundle, bool fromCache)
	{
		// Langテクスチャを読み込む
		gachaLanguageTexture = bundle.LoadAsset<Texture2D>(L10n.Get("GachaAnimation_jp"));

		// The atlas prefab comes from Resources, while its texture comes from the downloaded
		// bundle.
		GameObject gachaAtlasObj = Resources.Load<GameObject> ("Atlas/L10n/Gacha/GachaAnimation_jp");
		gachaLanguageTextureAtlas = gachaAtlasObj.GetComponent<UIAtlas> ();
		gachaLanguageTextureAtlas.spriteMaterial.mainTexture = gachaLanguageTexture;
		gachaLanguageTextureAtlas.MarkAsChanged ();
	}

	private void OnFailed(string errorMessage)
	{
		//原因は特定できてませんがたまになぜか終了してしまうのでとりあえずやっておきます
		SetGachaResultJA();
	}
	#endregion


	/// 配置図を想像して計算する必要あり
	/// 見た目はこんな作りです
	/// 金>ダイヤ>ハートシールド
	///
	protected int getRank(int rare)
	{
		// N maps to 3, R to 2, and SR, SSR and SP to 1; any other value gives 4.
		int rank = 0;
		switch((CosplayBase.Rare)rare){
			case CosplayBase.Rare.N:		rank = 3;break;
			case CosplayBase.Rare.R:		rank = 2;break;
			case CosplayBase.Rare.SR:
			case CosplayBase.Rare.SSR:
			case CosplayBase.Rare.SP: 		rank = 1;break;
			default:						rank = 4;break;
		}
		return rank;
	}

	/// おすすめ文章
	///
	/// アイテム種別によって違う文章になるので、メソッドで切り分け
	protected string getRecommend(RewardView rewardView)
	{
		// オススメ文章を作る
		switch(rewardView.rewardKind){

		// Cosplay items show both names on two lines, Adult items show the item name, and other
		// kinds show an empty string.
		case ItemType.Kind.Cosplay:
			CosplayBase cosplay = rewardView.GetMasterCosplayBase();
			return string.Format("{0}\n{1}", cosplay.name1, cosplay.name2);

		case ItemType.Kind.Adult:
			AdultEffect adult = rewardView.GetMasterAdultEffect();
			return adult.item_name;

		default:
			return string.Empty;
		}
	}
}
