/*
 * Runs the title scene as a chain of states. The first steps are Construct, Initialize and
 * AtlasReset. Construct sets the frame rate and audio mutes, finds GameData, the UI root and the
 * progress bar, and loads the banner. Initialize plays a random title call. AtlasReset is a
 * coroutine that swaps every listed atlas texture for a dummy and unloads the old one. WaitLogin
 * then polls gameData.loginSuccess. Next comes Download, which runs only when IsDownload reports
 * one is needed, or WaitLoadLevel, which loads Menu and destroys this object. The order matters:
 * uiRoot is found in Construct, and LoadTitleTexture and DownloadEnter depend on it.
 */
using System.Collections;
using UnityEngine;

public class TitleSceneController : DownloadBase
{
	private enum State {
		Construct,		// コンストラクタ
		Initialize,		// 初期化処理開始
		AtlasReset,		// アトラス破棄
		WaitLogin,		// ログイン終了待ち
		Download,		// データダウンロード
		WaitLoadLevel,	// レベルロード待ち
	}
	
	/// <summary>
	/// Kept when already assigned; otherwise ConstructEnter looks it up on the GameData object.
	/// </summary>
	public GameData				gameData			= null;		// PhotonServerでSetしておく
	private StateMachine<State>	stateMachine		= null;		// ステートマシーン
	private DownloadController	downloader			= null;		// ダウンローダー
	private DownloadProgress	progress			= null;		// プログレスバー
	private GameObject 			uiRoot				= null;		// UIルート

	/// <summary>
	/// 初期化
	/// </summary>
	private	void	Awake() {
		// ステートマシン生成
		stateMachine = new StateMachine<State>();
		// Construct, Initialize and AtlasReset have only an enter handler, which itself sets the
		// next state, while WaitLogin and Download advance from the handler polled each frame.
		stateMachine.Add(State.Construct	, ConstructEnter	, null				, null);
		stateMachine.Add(State.Initialize	, InitializeEnter	, null				, null);
		stateMachine.Add(State.AtlasReset	, AtlasResetEnter	, null				, null);
		stateMachine.Add(State.WaitLogin	, null				, WaitLoginUpdate	, null);
		stateMachine.Add(State.Download		, DownloadEnter		, DownloadUpdate	, null);
		stateMachine.Add(State.WaitLoadLevel, WaitLoadLevelEnter, null				, null);
		// 開始
		stateMachine.SetState(State.Construct);
	}

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	private void	Update() {
		stateMachine.Update();
	}

	/// <summary>
	/// コンストラク開始
	/// </summary>
	private void ConstructEnter() {
		Application.targetFrameRate = 60;

		// BGM、SE、音声の再設定 memo:バックグラウンドから再実行されたときは設定されないため。
		AudioPlayer.muteBGM	= GameData.soundSetting == 0;
		AudioPlayer.muteSE	= GameData.seSetting    == 0;
		AudioPlayer.muteVOICE = GameData.voiceSetting == 0;

		// ゲームデータ
		gameData = gameData ?? GameObject.Find("GameData").GetComponent<GameData>();

		// UIルートの取得
		uiRoot = GameObject.Find("UI Root");

		// プログレス
		progress = uiRoot.transform.Find("DownloadProgress").GetComponent<DownloadProgress>();

		// 表示テクスチャロード
		LoadTitleTexture();

		// デバッグビルド以外はデバッグリンク削除
		if (!Debug.isDebugBuild) {
			Destroy(GameObject.Find("DebugLink"));
		}

		// 次のステートへ
		stateMachine.SetState(State.Initialize);
	}

	/// <summary>
	/// 初期化開始
	/// </summary>
	private void InitializeEnter() {
		// 音声再生
		switch (Random.Range(0, 5)) {
		// The integer Random.Range excludes its upper bound, so one of cases 0 to 4 is picked with
		// equal chance.
		case 0: AudioUtil.PlayVoice("title_call"); break;
		case 1: AudioUtil.PlayVoice("kamen_titlecall"); break;
		case 2: AudioUtil.PlayVoice("misae_titlecall"); break;
		case 3: AudioUtil.PlayVoice("hiroshi_titlecall"); break;
		case 4:
			AudioUtil.PlaySingleVoice("titlecall_1");
			AudioUtil.PlayDelayedVoice("titlecall_2", 1.2f);
			break;
		default: AudioUtil.PlayVoice("title_call"); break;
		}

		// 次のステートへ
		stateMachine.SetState(State.AtlasReset);
	}

	/// <summary>
	/// アトラス再読み込み開始
	/// </summary>
	private void AtlasResetEnter() {
		// Started by name so the atlas work spreads over frames; the coroutine itself sets
		// WaitLogin when done.
		StartCoroutine("AtlasResetImpl");
	}

	/// <summary>
	/// ログイン終了待ち更新
	/// </summary>
	private void WaitLoginUpdate() {
		// ログイン処理が終了しているかをチェック
		if (!gameData.loginSuccess) {
			// Nothing here times out: the state stays put until loginSuccess turns true.
			return;
		}

		// 初回起動チェック済みとして記録
		GameData.userData.additionalStore["firstcheck"] = true;

		// ダウンロードチェック
		if (IsDownload()) {
			// プログレスを表示
			progress.gameObject.SetActive(true);
			// ステート更新
			stateMachine.SetState(State.Download);
			// Returning keeps the WaitLoadLevel switch below from replacing Download.
			return;
		}

		// ステート更新
		stateMachine.SetState(State.WaitLoadLevel);
	}

	/// <summary>
	/// ダウンロード開始
	/// </summary>
	private void DownloadEnter() {
		// ダウンローダーを生成してみる
		GameObject go = Instantiate(Resources.Load<GameObject>("Prefabs/DownloadController")) as GameObject;
		// DownloadUpdate polls this controller every frame for progress and completion.
		this.downloader = go.GetComponent<DownloadController>();
		// ダウンローダーの設定
		this.downloader.downloadView	= uiRoot;
	}

	/// <summary>
	/// ダウンロード更新
	/// </summary>
	private void DownloadUpdate() {
		// プログレスを更新
		progress.SetSliderValue(downloader.Progress());

		// ダウンロードが終了しているかをチェック
		if (!downloader.IsFinishedDownload()) {
			// The bar is updated before the finish check, so the last progress value is shown too.
			return;
		}

		// ステート更新
		stateMachine.SetState(State.WaitLoadLevel);
	}

	/// <summary>
	/// レベルロード待ち開始
	/// </summary>
	private void WaitLoadLevelEnter() {
		// メニューシーンをロードする
		SceneLoader.LoadLevel("Menu");

		// ゲームオブジェクトを破棄する
		Destroy(gameObject);
	}

	/// <summary>
	/// 処理実装をコルーチンで
	/// </summary>
	private IEnumerator AtlasResetImpl() {
		Texture2D dummyTexture = Resources.Load<Texture2D>("Sprites/atlas_dummy");

		// Atlases are handled in groups of four per frame. With 10 paths, 10 >> 2 = 2 groups cover
		// indices 0 to 7, with a yield after each group.
		int lengthDiv4 = UIAtlasPathList.pathList.Length >> 2;
		for (int di=0; di<lengthDiv4; ++di)
		{
			int baseIndex = di << 2;
			for (int i=0; i<4; ++i)
			{
				// アトラスを再度ロード
				UIAtlas atlas = LoadUIAtlas(UIAtlasPathList.pathList[baseIndex + i]);
				// An atlas already holding the dummy is skipped, so a repeated run never unloads
				// the dummy itself.
				Texture oldTexture = atlas.spriteMaterial.GetTexture("_MainTex");
				// 既に破棄されているのなら何もしない
				if (oldTexture == dummyTexture)
					continue;

				// テクスチャ設定して再描画を促す
				atlas.spriteMaterial.SetTexture("_MainTex", dummyTexture);
				atlas.MarkAsChanged();

				// テクスチャを破棄
				if (oldTexture != null)
					Resources.UnloadAsset(oldTexture);
			}
			yield return null;
		}

		// The leftover 0 to 3 paths start at lengthDiv4 << 2; with 10 paths that is indices 8 and
		// 9, done without an extra yield.
		for (int i=lengthDiv4 << 2; i<UIAtlasPathList.pathList.Length; ++i)
		{
			// アトラスを再度ロード
			UIAtlas atlas = LoadUIAtlas(UIAtlasPathList.pathList[i]);
			Texture oldTexture = atlas.spriteMaterial.GetTexture("_MainTex");
			// 既に破棄されているのなら何もしない
			if (oldTexture == dummyTexture)
				continue;

			// テクスチャ設定して再描画を促す
			atlas.spriteMaterial.SetTexture("_MainTex", dummyTexture);
			atlas.MarkAsChanged();

			// テクスチャを破棄
			if (oldTexture != null)
				Resources.UnloadAsset(oldTexture);
		}

		// One more frame passes before WaitLogin, even when the path count is a multiple of four.
		yield return null;

		// ステート更新
		stateMachine.SetState(State.WaitLogin);
	}

	/// <summary>
	/// Acts only in debug builds: it clears the stored DebugApiUrl preference and reloads the Title
	/// scene.
	/// </summary>
	public void OnClickDebug()
	{
		if (Debug.isDebugBuild)
		{
			GamePlayerPrefs.Delete(GamePlayerPrefs.DebugApiUrl);
			SceneLoader.LoadLevel("Title");
		}
	}

	private void LoadTitleTexture()
	{
		// 言語設定状態 (未選択のときは、とりあえず日本語ということで)
		LanguageSelectBase.Lang lang = GamePlayerPrefs.KeyExists(GamePlayerPrefs.Language)
			? (LanguageSelectBase.Lang)GamePlayerPrefs.Get(GamePlayerPrefs.Language).ToInt()
				: LanguageSelectBase.Lang.Ja;

		// テクスチャファイル名
		string titleImage = "title_image{0}";
		// Only Spanish has its own banner; every other language, the Japanese fallback included,
		// gives title_imageEn.
		switch (lang)
		{
		case LanguageSelectBase.Lang.Es:
			titleImage = string.Format(titleImage, "Es");
			break;

		default:
			titleImage = string.Format(titleImage, "En");
			break;
		}

		// 参照を取得して、新しくロードしたテクスチャを代入
		UITexture titleBanner = uiRoot.transform.FindChild("Camera/PanelMain/Texture").GetComponent<UITexture>();
		// The current texture is taken before reassignment so it can be released once the widget
		// holds the new one.
		Texture bannerTexture = titleBanner.mainTexture;
		titleBanner.mainTexture = Resources.Load<Texture2D>(string.Format("Top/{0}", titleImage));
		Resources.UnloadAsset(bannerTexture);
	}

	/// <summary>
	/// 指定されたアトラスの読み込み
	/// </summary>
	/// <param name='path'>
	/// アトラスのResourcesからのパス
	/// </param>
	private UIAtlas LoadUIAtlas(string path)
	{
		// The prefab asset is not instantiated, so AtlasResetImpl edits the UIAtlas on the loaded
		// asset itself.
		GameObject atlas = Resources.Load<GameObject>(path);
		return atlas.GetComponent<UIAtlas>();
	}
}
