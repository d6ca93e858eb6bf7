/*
 * Loads atlas textures from asset bundles listed in the asset_bundle_version master data and swaps
 * them into UIAtlas materials. Start keeps only bundles whose type appears in the priority table,
 * sorts them, and fills a queue. A coroutine waits waitFrames frames, then drives two workers over
 * that shared queue so two bundles load at once. Subclasses supply LoaderFactory, usually through
 * CreateLoader, giving each bundle a Loader that maps atlas prefabs to texture names. The static
 * isFinishLoad flag reports when loading has ended.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

// ATLASのアセットバンドルからテクスチャーのロードが終わるまで画面を抑える
public abstract class AtlasLoaderBase : MonoBehaviour {
	/// <summary>
	/// Frames to wait before loading begins; 0 starts on the coroutine's first step.
	/// </summary>
	public int waitFrames = 0;
	
	/// <summary>
	/// Only bundle types listed here are loaded, and lower numbers load first, e.g. L10nImage (0)
	/// before SupporterImage (20).
	/// </summary>
	private static readonly Dictionary<AssetBundleVersion.TYPE, int> priority = new Dictionary<AssetBundleVersion.TYPE, int> {
		{ AssetBundleVersion.TYPE.L10nImage,            0 },
		{ AssetBundleVersion.TYPE.L10nLang,             1 },
		{ AssetBundleVersion.TYPE.L10nLang2,            2 },
		{ AssetBundleVersion.TYPE.L10nMenu,             3 },
		{ AssetBundleVersion.TYPE.L10nModal,            4 },
		
		{ AssetBundleVersion.TYPE.L10nBargainImage,     5 },
		{ AssetBundleVersion.TYPE.L10nBattleImage,      6 },
		{ AssetBundleVersion.TYPE.L10nEventMissionImage,7 },
		{ AssetBundleVersion.TYPE.L10nGachaImage,       8 },
		{ AssetBundleVersion.TYPE.L10nItemImage,        9 },
		{ AssetBundleVersion.TYPE.L10nMissionImage,     10 },
		{ AssetBundleVersion.TYPE.L10nRankingImage,     11 },
		{ AssetBundleVersion.TYPE.L10nResultImage,      12 },
		{ AssetBundleVersion.TYPE.L10nSessionImage,     13 },
		{ AssetBundleVersion.TYPE.L10nSkillImage,       14 },
		{ AssetBundleVersion.TYPE.L10nYellImage,        15 },
		
		{ AssetBundleVersion.TYPE.CosplayImage,         16 },
		{ AssetBundleVersion.TYPE.AdultHiroshiImage,    17 },
		{ AssetBundleVersion.TYPE.AdultMisaeImage,      18 },
		{ AssetBundleVersion.TYPE.AdultActionKamenImage, 19 },
		{ AssetBundleVersion.TYPE.SupporterImage,       20 },
	};
	
	/// <summary>
	/// Static so other code can poll it; Start sets it to false until the load ends or this
	/// component is destroyed.
	/// </summary>
	public static  bool isFinishLoad { get; private set; }
	private string baseURL           { get { return Config.Get("Url", "AssetBundle"); } }
	private Queue<AssetBundleVersion> queue { get; set; }
	private List<AssetBundleVersion> list { get; set; }
	
	void Awake () {
		AtlasCleaner.ForceClean();
	}
	
	void Start () {
		List<AssetBundleVersion> assetBundleList
			= GameData.masterData.GetList("asset_bundle_version").ConvertAll(o => (AssetBundleVersion)o);

		this.list = assetBundleList
			.Where(abv => priority.ContainsKey(abv.type_id))
			.OrderBy(abv => this.GetPriority(abv))
			.ToList();

		// Both workers dequeue from this one queue, so each bundle is handled by exactly one
		// worker; list is kept for unloading in OnDestroy.
		this.queue = new Queue<AssetBundleVersion>(this.list);
		
		isFinishLoad = false;
		
		// Started by name so that StopCoroutine("LoadAtlasAsync") in OnDestroy can stop it.
		StartCoroutine("LoadAtlasAsync", waitFrames);
	}
	
	void OnDestroy() {
		StopCoroutine("LoadAtlasAsync");
		
		isFinishLoad = true;
		
		// Unloads every listed bundle, including ones the queue never reached.
		foreach (AssetBundleVersion abv in this.list) {
			AssetLoader.Unload(abv.bundle_name);
		}
	}
	
	private IEnumerator LoadAtlasAsync(int wait) {
		using (new ObjectDisposer(this))
		using (new ScopeGuard(() => isFinishLoad = true)) {
			for (int i = 0; i < wait; i++) {
				yield return null;
			}
			
			// 並列でロード処理を実行
			var coroutine0 = LoadAtlasAsyncCoroutine();
			// Plain enumerators, not Unity coroutines, advanced by hand below; with five bundles
			// queued, each worker takes the next one as its loader finishes.
			var coroutine1 = LoadAtlasAsyncCoroutine();

			yield return null;

			bool isRunning0;
			bool isRunning1;
			// Each frame steps both workers once and loops while either still has work.
			do {
				isRunning0 = coroutine0.MoveNext();
				isRunning1 = coroutine1.MoveNext();
				yield return null;
			} while(isRunning0 || isRunning1);
			
			coroutine0.Dispose(); coroutine0 = null;
			coroutine1.Dispose(); coroutine1 = null;
			
			yield return null;
			// The sweep runs after all bundles finish, and the coroutine waits for it before
			// leaving the block.
			AssetSweeper.UnloadUnusedAssets();
			while (AssetSweeper.isRunning) {
				yield return null;
			}
		}
	}

	/// <summary>
	/// 非同期でアトラスファイルのロード
	/// </summary>
	private IEnumerator<object> LoadAtlasAsyncCoroutine() {
		while (queue.Count > 0) {
			var abv = queue.Dequeue();
			var loader = LoaderFactory(abv);
			// A null loader is skipped without a frame yield, so the worker takes the next bundle
			// at once.
			if (loader == null) {
				continue;
			}

			yield return null;

			// The first call starts the request; it returns true until OnSucceed or OnFailed marks
			// the loader complete.
			while (loader.Downloading()) {
				yield return null;
			}
		}
	}

	protected abstract Loader LoaderFactory(AssetBundleVersion abv);

	private int GetPriority(AssetBundleVersion abv) {
		return priority[abv.type_id];
	}

	/// <summary>
	/// loadAtlas maps a Resources path of an atlas prefab to the texture asset name inside the
	/// bundle.
	/// </summary>
	protected Loader CreateLoader (AssetBundleVersion abv, Dictionary<string, string> loadAtlas) {
		return new Loader(this.baseURL, abv.bundle_name, abv.version, abv.checksum, loadAtlas);
	}

	/// <summary>
	/// Calls to these compile away unless ATLAS_LOADER_BASE_LOGOUT is defined.
	/// </summary>
	[Conditional("ATLAS_LOADER_BASE_LOGOUT")] static void Logout(object message) {}
	[Conditional("ATLAS_LOADER_BASE_LOGOUT")] static void Logout(object message, Object context) {}

	protected class Loader {
		public int errorCount { get; private set; }

		private int version;
		private int checksum;
		
		private bool complete;
		private bool downloading;
		
		private string url = string.Empty;
		private string bundleName = string.Empty;

		/// <summary>
		/// Keyed by lowercase texture name to match bundle asset names; one texture can feed
		/// several atlases.
		/// </summary>
		private Dictionary<string, List<UIAtlas>> atlasCache = new Dictionary<string, List<UIAtlas>>();

		public Loader(string baseURL, string bundle, int versionNo, int checksum, Dictionary<string, string> loadAtlas) {
			this.url = baseURL;
			this.bundleName = bundle;
			this.version = versionNo;
			this.checksum = checksum;

			this.downloading = false;
			// An empty map marks the loader complete, so the first Downloading call returns false
			// without any request.
			this.complete = loadAtlas.Count == 0;
			this.errorCount = 0;
			
			foreach (var pair in loadAtlas) {
				var atlasPrefab = Resources.Load<GameObject>(pair.Key);
				var atlas = atlasPrefab.GetComponent<UIAtlas>();
				var key = pair.Value.ToLower();
				
				// ダミーテクスチャは一応残しておくように変更。
				// 機種やOS版によってはエラーに見えてしまうケースはあるかもですが、
				// スマートフォンによるクラッシュ対策となります。（2015/12/24の検証では実機によっては起こるかもしれない症状を確認）
				RefCache.Set(pair.Key, atlas);
				
				if (!this.atlasCache.ContainsKey(key)) {
					this.atlasCache[key] = new List<UIAtlas>();
				}
				this.atlasCache[key].Add(atlas);
			}
		}
		
		/***************************************************************************
		@brief
		
		@fn public bool Downloading() 
		
		@retval bool
			true:: ダウンロードが実行中
			false:: ダウンロードが終了
		@exception
		***************************************************************************/
		public bool Downloading() {
			if (this.downloading) { return true;  }
			if (this.complete)    { this.Clear(); return false; }
			AssetLoader.LoadAsync(this.url, this.bundleName, this.version, this.checksum, OnSucceed, OnFailed);
			this.downloading = true;
			return true;
		}
		
		/// <summary>
		/// Runs when Downloading first sees complete: drops the atlas lists and unloads the bundle.
		/// </summary>
		private void Clear() {
			foreach (var texture in this.atlasCache) {
				texture.Value.Clear();
			}
			this.atlasCache.Clear();
			this.atlasCache = null;
			AssetLoader.Unload(bundleName);
		}

		/// <summary>
		/// Pauses a frame per asset, skips names not in atlasCache, then loads the texture
		/// asynchronously; "ui/foo.png" is matched as "foo".
		/// </summary>
		private IEnumerator SetTexture(AssetBundle bundle) {
			foreach (var path in bundle.GetAllAssetNames()) {
				yield return null;

				var assetName = System.IO.Path.GetFileNameWithoutExtension(path);
				if (!this.atlasCache.ContainsKey(assetName)) {
					continue;
				}

				var request = bundle.LoadAssetAsync<Texture2D>(assetName);
				yield return request;

				var newTexture = request.asset as Texture2D;
				request = null;

				if (newTexture == null) {
					continue;
				}

				foreach(var atlas in this.atlasCache[assetName]) {
					var oldTexture = atlas.spriteMaterial.mainTexture;
					atlas.spriteMaterial.mainTexture = newTexture;
					atlas.MarkAsChanged();
					
					if (oldTexture == null) {
						continue;
					}
					
					// クロスプロモーションで取得するアトラスの場合はダミーテクスチャの参照を消さない
					// 本来は手動でUnloadする箇所も、UnloadUnusedAssetsで何秒後かにGCとして横取りしている様子
					// タイミングのばらつきやコストを考えると、残しておくのが望ましい感じ。
					if (oldTexture.name.Equals("atlas_dummy")) {
						continue;
					}
					
					// Frees the replaced texture and yields one frame per unload.
					Resources.UnloadAsset(oldTexture);
					yield return null;
				}

				yield return null;
			}
		}

		/// <summary>
		/// アセットファイルの読み込み成功
		/// </summary>
		/// <param name="bundle"></param>
		/// <param name="fromCache"> キャッシュから取得した場合は false 、ローカルから取得した場合は true。アセットバンドルはキャッシュを持たせないことを推奨。 </param>
		private IEnumerator OnSucceed(AssetBundle bundle, bool fromCache) {
			// complete is set only after the texture swap finishes, so Downloading keeps returning
			// true during the swap.
			yield return CoroutineProxy.ExecutionBeyondScene(SetTexture(bundle), null);
			
			this.complete = true;
			this.downloading = false;
		}

		/// <summary>
		/// アセットファイルの読み込み失敗
		/// </summary>
		/// <param name="errorMessage"> エラーを管理サーバーに投げるのであれば不要 </param>
		private void OnFailed(string errorMessage) {
			// A failure also counts as complete, so the worker moves on; errorCount records the
			// failure.
			this.complete = true;
			this.downloading = false;
			this.errorCount++;
		}
	}
}
