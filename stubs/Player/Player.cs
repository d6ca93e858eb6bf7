// Stands in for the Unity player, the host's part: it starts the engine stand-in (and the server
// stand-in unless given the address of one), fills the scene table, loads the first scene and runs
// frames. Typed commands stand in for the touch screen; scene loads and Debug.Log lines are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class Player : IDisposable
{
	// scene name → the controller classes that run it, each on its own root
	static readonly Dictionary<string, Type[]> scenes = new Dictionary<string, Type[]> {
		// QuitController (the back key's Quit on "UI Root", QuitController.cs:22) in each scene with no back-key script of its own
		{ "Title", new[] { typeof(TitleSceneController), typeof(GameData), typeof(QuitController) } },
		{ "Download", new[] { typeof(DownloadSceneController), typeof(QuitController) } },
		{ "LanguageSelect", new[] { typeof(LanguageSelect), typeof(QuitController) } },
		{ "UserRegist", new[] { typeof(UserRegistController), typeof(ScrollViewController), typeof(QuitController) } },
		{ "Tutorial", new[] { typeof(TutorialRunSceneController), typeof(TutorialController), typeof(GoToMenu), typeof(SkipController), typeof(PoolContainer) } },
		{ "Menu", new[] { typeof(MenuSceneController), typeof(MenuController) } },
		{ "Game", new[] { typeof(RunSceneController), typeof(PoolContainer) } },
		{ "EventUfo", new[] { typeof(GalaxySceneController), typeof(QuitController) } },
		{ "Session", new[] { typeof(SessionSceneController), typeof(SessionController) } },
		{ "PreBattle", new[] { typeof(PreBattleSceneController) } },
		{ "Battle", new[] { typeof(BattleSceneController), typeof(PoolContainer) } },
		{ "BattleResult", new[] { typeof(BattleTotalResult), typeof(GaraponController), typeof(GaraponCameraScript) } },	// the camera: GaraponScript.cs:21
		// the back key: the Menu's on the "UI Root" where BargainAnimation.cs:35-36, GachaAni.cs:78-79 and GachaManyResult.cs:181-182 find it,
		// the lobby's, PreBattle's and Battle's (QuitBase) on theirs, where the dialogs they close open (DialogController.cs:40); the lobby's first
		// battle tutorial opens under its own object (FirstBattleTutorial.cs:26), where SessionSceneQuit.cs:51 looks for it
		{ "Menu/UI Root", new[] { typeof(MenuSceneQuit) } },
		{ "Session/UI Root", new[] { typeof(SessionSceneQuit), typeof(FirstBattleTutorial) } },
		{ "PreBattle/UI Root", new[] { typeof(PreBattleSceneQuit) } },
		{ "Battle/UI Root", new[] { typeof(BattleSceneQuit) } },
	};

	// prefab path → the scripts the absent prefab holds that no caller adds
	static readonly Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]> {
		{ "Prefabs/Dialog/RunDialog/Result", new[] { typeof(ResultController) } },
		{ "Prefabs/Dialog/RunDialog/ResultShare", new[] { typeof(ResultShareController) } },
		{ "Prefabs/Dialog/RunDialog/RankUp", new[] { typeof(RankUpController) } },
		{ "Prefabs/Dialog/RunDialog/RankingUp", new[] { typeof(RankingUpController) } },
		{ "Prefabs/Dialog/RunDialog/MissionClear", new[] { typeof(MissionClearController) } },
		{ "Prefabs/Dialog/RunDialog/EventMissionClear", new[] { typeof(EventMissionClearController) } },
		{ "Prefabs/Dialog/RunDialog/EventMissionScore", new[] { typeof(EventMissionScoreController) } },
		{ "Prefabs/Dialog/RunDialog/DailyMissionClear", new[] { typeof(DailyMissionClearController) } },
		{ "Prefabs/Dialog/RunDialog/ResultUfoPoint1", new[] { typeof(GalaxyRunResult) } },
		{ "Prefabs/Dialog/RunDialog/ResultUfoPointOne", new[] { typeof(GalaxyRewardSelfClear) } },
		{ "Prefabs/Dialog/RunDialog/VideoAds", new[] { typeof(RunVideoAds) } },
		{ "Prefabs/Dialog/RunDialog/VideoAdsResult", new[] { typeof(RunVideoAdsResult) } },
		{ "Prefabs/Dialog/Battle/Garapon/GaraponMore", new[] { typeof(GaraponMore) } },
		{ "Prefabs/Dialog/Option/Option", new[] { typeof(Option) } },
		{ "Prefabs/Dialog/Option/LanguageSelect", new[] { typeof(LanguageOptionSelect) } },
		{ "Prefabs/Dialog/Gacha/LocalizeGacha", new[] { typeof(Gacha), typeof(GachaLocalize) } },
		{ "Prefabs/Dialog/Gacha/GachaNormalConfirm", new[] { typeof(GachaConfirmNormal) } },
		{ "Prefabs/Dialog/Gacha/GachaPremiumConfirm", new[] { typeof(GachaConfirmPremium) } },
		{ "Prefabs/Dialog/Gacha/GachaManyNormalConfirm", new[] { typeof(GachaConfirmManyNormal) } },
		{ "Prefabs/Dialog/Gacha/GachaManyPremiumConfirm", new[] { typeof(GachaConfirmManyPremium) } },
		{ "Prefabs/Dialog/Bargain/BargainTop", new[] { typeof(BargainTop) } },
		{ "Prefabs/Dialog/Bargain/BargainConfirm", new[] { typeof(BargainConfirm) } },
		{ "Prefabs/Dialog/Gold/GoldShop", new[] { typeof(GoldShop) } },
		{ "Prefabs/Dialog/Gold/GoldShortage", new[] { typeof(GoldShortage) } },
		{ "Prefabs/Dialog/Gold/GoldBuyError", new[] { typeof(GoldBuyError) } },
		{ "Prefabs/Dialog/Medal/MedalShop", new[] { typeof(MedalShop) } },
		{ "Prefabs/Dialog/Medal/MedalShortage", new[] { typeof(MedalShortage) } },
		{ "Prefabs/Dialog/Bag/BagShop", new[] { typeof(BagShop) } },
		{ "Prefabs/Dialog/Bag/BagShortage", new[] { typeof(BagShortage) } },
		{ "Prefabs/Dialog/Set/SetShop", new[] { typeof(SetShop) } },
		{ "Prefabs/Dialog/InBox/Present", new[] { typeof(InBoxPresent) } },
		{ "Prefabs/Dialog/InBox/Friend", new[] { typeof(InBoxFriend) } },
		{ "Prefabs/Dialog/Invite/Invite", new[] { typeof(Invite) } },
		{ "Prefabs/Dialog/Invite/Serial", new[] { typeof(Serial) } },
		{ "Prefabs/Dialog/Option/Configuration", new[] { typeof(Configuration) } },
		{ "Prefabs/Dialog/Option/Help", new[] { typeof(Help) } },
		{ "Prefabs/Dialog/Option/Info", new[] { typeof(Info) } },
		{ "Prefabs/Dialog/Option/Info/WebView", new[] { typeof(WebViewController) } },	// Info.cs:39
		{ "Prefabs/Dialog/Option/Log", new[] { typeof(Log) } },
		{ "Prefabs/Dialog/Option/Buy", new[] { typeof(Buy) } },
		{ "Prefabs/Dialog/Option/DataMigration/DataMigrationTop", new[] { typeof(DataMigrationTop) } },
		{ "Prefabs/Dialog/Option/DataMigration/DataMigrationOutput", new[] { typeof(DataMigrationOutput) } },
		{ "Prefabs/Dialog/Option/DataMigration/DataMigrationInput", new[] { typeof(DataMigrationInput) } },
		{ "Prefabs/Dialog/Option/DataMigration/DataMigrationFalse", new[] { typeof(DataMigrationFalse) } },
		{ "Prefabs/Dialog/Option/DataMigration/DataMigrationError", new[] { typeof(DataMigrationError) } },
		{ "Prefabs/Dialog/Ad/VideoAdsError", new[] { typeof(VideoAdsError) } },
		{ "Prefabs/Dialog/Error/Api/Maintenance", new[] { typeof(Maintenance) } },
		{ "Prefabs/Dialog/Error/Api/MasterVersionUp", new[] { typeof(MasterVersionUp) } },
		{ "Prefabs/Dialog/Error/Api/AccountBanned", new[] { typeof(AccountBanned) } },
		{ "Prefabs/Dialog/Debug/Debug", new[] { typeof(DebugController) } },
		{ "Prefabs/Dialog/Debug/Debug2", new[] { typeof(Debug2Controller) } },
		{ "Prefabs/Dialog/Debug/Debug3", new[] { typeof(Debug3Controller) } },
		{ "Prefabs/Dialog/Debug/Debug4", new[] { typeof(Debug4Controller) } },
		{ "Prefabs/Dialog/Option/SelectTutorial", new[] { typeof(SelectTutorial) } },
		{ "Prefabs/Dialog/Yell/ReleaseResult", new[] { typeof(YellReleaseResult) } },
		{ "Prefabs/Dialog/Mission/Mission", new[] { typeof(Mission) } },
		{ "Prefabs/Dialog/Mission/NextMission", new[] { typeof(NextMission) } },
		{ "Prefabs/Dialog/EventMission/EventMissionTop2", new[] { typeof(EventMissionTop2) } },
		{ "Prefabs/Dialog/Ranking/RankingReward", new[] { typeof(RankingReward) } },
		{ "Prefabs/Dialog/Ranking/RankingClass", new[] { typeof(RankingClass) } },
		{ "Prefabs/Dialog/Mutate/MutateMode", new[] { typeof(MutateModeController) } },
		{ "Prefabs/Dialog/Quit", new[] { typeof(Quit) } },
		// the battle tutorial's panel, which BattleTutorialButtonController.cs:11-25 and SessionSceneQuit.cs:51 find, with its buttons' handler
		{ "Prefabs/Dialog/Session/Tutorial/BattleTutorialPanel", new[] { typeof(BattleTutorialController), typeof(BattleTutorialButtonController) } },
		{ "Prefabs/Dialog/EventUfo/UfoTutorial", new[] { typeof(GalaxyTutorial) } },
	};

	// an object that the code finds by name → the object it sits under in the absent scene (null: in no scene, the game makes it)
	static readonly Dictionary<string, string> parents = new Dictionary<string, string> {
		// GachaDialog.cs:85 and DialogController.cs:40 look for the menu's dialogs under "UI Root"
		{ "PanelMenu", "UI Root" },
		// the scene's PauseButton (RunSceneController.cs:2415) sits under the run's UI camera (:2338), beside Board and CountRenderer (PauseButtonController.cs:73-83)
		{ "PauseButton", "RunUICamera" },
		// in no scene: the game makes it while a request is pending (RequestController.cs:54), and the back key waits while it is there (MenuSceneQuit.cs:44, QuitBase.cs:62)
		{ "RequestController", null },
	};

	// class → the inspector values that a job cannot run without, which only the absent scene or prefab sets
	static readonly Dictionary<Type, Action<Component>> inspector = new Dictionary<Type, Action<Component>> {
		// GroundController.cs:177 makes the ring of maxGroups slots and AppendGroup indexes it (:953); SetFirstGroup places two groups
		// and the Tutorial scene's generator reads the Tutorial-prefixed settings and groups (GroundController.cs:57-60, 167, 441-446)
		{ typeof(GroundController), c => { ((GroundController)c).maxGroups = 2; if (EngineHost.SceneName == "Tutorial") ((GroundController)c).filePrefix = "Tutorial"; } },
		// CameraController.cs:128-151 gives the camera the runner's x velocity and keeps it level itself: its body has no gravity
		{ typeof(CameraController), c => c.GetComponent<Rigidbody2D>().gravityScale = 0 },
		// SpriteCountNumber.cs:85/149/191 and SpriteNumber.cs:83 index the digit sprites with a digit
		{ typeof(SpriteCountNumber), c => ((SpriteCountNumber)c).numberSprite = EngineHost.Blanks<Sprite>(c, "numberSprite", 10) },
		{ typeof(SpriteNumber), c => ((SpriteNumber)c).numberSprite = EngineHost.Blanks<Sprite>(c, "numberSprite", 10) },
		// the page that Info's web view (Info.cs:39) loads from the API server (WebViewController.cs:73 loads nothing while it is empty):
		// the news (Info's title ttl_news_*), named as the code names its other pages (legal_funds.php, bargain.php); other web views
		// are given theirs by their dialogs' code or prefabs
		{ typeof(WebViewController), c => { if (c.transform.parent != null && c.transform.parent.gameObject.GetComponents<Info>().Length > 0) ((WebViewController)c).url = "news.php"; } },
		// only the run's Result dialog holds a ResultController (prefab table): a RecordPoint row's end looks for one on its parent
		// (SpriteCountNumber.cs:107/158), and the UFO rows' parents hold none (GalaxyPanelMain.cs:41-42, GalaxyResult.cs:22, GalaxyRunResult.cs:29)
		{ typeof(ResultController), null },
		// only the battle tutorial's panel holds a BattleTutorialController (prefab table): the lobby's back key looks for a showing one (SessionSceneQuit.cs:51)
		{ typeof(BattleTutorialController), null },
		// EventUfo's PanelMain sits under the scene's "UI Root", beside LoadingView and BG (GalaxyPanelMain.cs:569-574), as the Menu's LoadingView does (MenuController.cs:896)
		{ typeof(GalaxyPanelMain), c => c.transform.SetParent(GameObject.Find("UI Root").transform, false) },
		// PreBattleSceneController.cs:79 and ChangeTag (:110-118) index the slot objects with slot - 1 (two players' slots);
		// :168-185 fill the mission rows 0 to Count - 1 of missionMaxCount 3 (:83)
		{ typeof(PreBattleSceneController), c => { var p = (PreBattleSceneController)c;
			p.challengePlayerYou = EngineHost.Blanks<GameObject>(c, "challengePlayerYou", 2); p.challengePlayerOff = EngineHost.Blanks<GameObject>(c, "challengePlayerOff", 2);
			p.challengePlayerOn = EngineHost.Blanks<GameObject>(c, "challengePlayerOn", 2); p.challengePlayerOk = EngineHost.Blanks<GameObject>(c, "challengePlayerOk", 2);
			p.missionList = EngineHost.Blanks<GameObject>(c, "missionList", 3); } },
		// BattlePartResult.cs:110 and DisableDialog (:261) give each player of the round's ranking a row (two players)
		{ typeof(BattlePartResult), c => ((BattlePartResult)c).PlayersRanking = EngineHost.Blanks<BattleResultList>(c, "PlayersRanking", 2) },
		// BattleFireGaugeController.cs:129 swaps in the localized bundle's sprite named as the one that the scene gave the gauge
		{ typeof(BattleFireGaugeController), c => { var g = (BattleFireGaugeController)c; g.unrivalModeSprite = c.transform.Find("unrivalModeSprite").GetComponent<SpriteRenderer>(); g.unrivalModeSprite.sprite = EngineHost.Blanks<Sprite>(c, "unrivalMode", 1)[0]; } },
		// TutorialBase.cs:17-21 closes a tutorial with no pages; GalaxyTutorial.cs:15-19 has a word for each of five
		{ typeof(GalaxyTutorial), c => ((GalaxyTutorial)c).viewList = new List<GameObject>(EngineHost.Blanks<GameObject>(c, "page", 5)) },
		// GaraponScript.cs:20 turns the wheel under it, which holds GaraponMainScript and its Animator (garaponMainScript.cs:10-15)
		{ typeof(GaraponScript), c => c.transform.Find("Wheel").GetComponent<GaraponMainScript>() },
		// the wheel's clip drops a ball and then ends the turn: the events that GaraponMainScript (:24-31) forwards to GaraponScript.cs:37-48
		{ typeof(GaraponMainScript), c => c.GetComponent<Animator>().clipEvents = new[] { (1f, "tamaOut"), (2f, "tamaEndCheak") } },
	};

	public const string Help = "frames [N] | tap PATH [METHOD] | tap screen [FRAMES] | type PATH TEXT | pick PATH [ITEM] | drag PATH DY | tree [PATH] | send OBJECT METHOD [TEXT] | ralbenor ID | scene | back | quit";
	readonly GameServer.Server server;

	/// <summary>dataDir: the device's folder (persistentDataPath). serverAddress: a running server stand-in, else one is started.</summary>
	public Player(string dataDir, string serverAddress = null, bool debugBuild = false)
	{
		EngineHost.Reset();	// an earlier run in this process
		ResetStatics();
		EngineHost.Scenes.Clear();
		foreach (var s in scenes) EngineHost.Scenes.Add(s.Key, s.Value);
		EngineHost.Prefabs.Clear();
		foreach (var p in prefabs) EngineHost.Prefabs.Add(p.Key, p.Value);
		EngineHost.Parents.Clear();
		foreach (var p in parents) EngineHost.Parents.Add(p.Key, p.Value);
		EngineHost.Inspector.Clear();
		foreach (var i in inspector) EngineHost.Inspector.Add(i.Key, i.Value);
		Application.persistentDataPath = Path.GetFullPath(dataDir);
		Debug.isDebugBuild = debugBuild;
		if (serverAddress == null) { server = GameServer.Server.Start(); server.State.Load(ServerFile); }
		WWW.serverAddress = serverAddress ?? server.Address;
	}

	/// <summary>A new start of the app in this process: the game's static fields as a fresh process has them.</summary>
	public static void ResetStatics()
	{
		foreach (Type t in typeof(GameData).Assembly.GetTypes())
		{
			if (t.ContainsGenericParameters) continue;
			foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				if (!f.IsLiteral) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			if (t.TypeInitializer != null) t.TypeInitializer.Invoke(null, null);
		}
	}

	public GameServer.ServerState ServerState { get { return server == null ? null : server.State; } }

	public void Start(string scene = "Title") { EngineHost.LoadScene(scene); }

	/// <summary>Runs one typed command; returns what it prints (null after quit).</summary>
	public string Command(string line)
	{
		var args = Regex.Matches(line.Trim(), "\"[^\"]*\"|\\S+").Cast<Match>().Select(m => m.Value.Trim('"')).ToArray();
		if (args.Length == 0) return "";
		GameObject go = args.Length > 1 ? Find(args[1]) ?? (args[0] == "type" ? Field(args[1]) : null) : null;
		switch (args[0])
		{
			case "frames": EngineHost.RunFrames(args.Length > 1 ? int.Parse(args[1]) : 60); return "";
			case "scene": return Print(EngineHost.SceneName);
			// The touch screen itself (the run's jump): a finger down for FRAMES frames (default 1) at the centre.
			case "tap" when args.Length > 1 && args[1] == "screen": EngineHost.Touch(new Vector2(Screen.width / 2, Screen.height / 2), args.Length > 2 ? int.Parse(args[2]) : 1); return "";
			case "back": EngineHost.PressKey(KeyCode.Escape); return "";
			case "quit": return null;
			// The Ralbenor pages (the sign-in service, on the server stand-in): this device's user signs in with ID.
			case "ralbenor": using (var web = new System.Net.WebClient()) web.UploadValues(WWW.serverAddress + "/ralbenor/signin", new System.Collections.Specialized.NameValueCollection { { "uuid", Uuid.Get() }, { "ralbenor_id", args[1] } }); return "";
			case "tree": return Print(Tree(args.Length > 1 ? (go == null ? new GameObject[0] : new[] { go }) : EngineHost.Roots.Where(r => r.activeInHierarchy)));
		}
		if (go == null) return Print(args.Length > 1 ? "no active object at " + args[1] : Help);
		switch (args[0])
		{
			// A button wired in the absent scene data: METHOD is its UIButton.onClick target on PATH.
			case "tap": if (args.Length > 2) go.SendMessage(args[2]); else UICamera.Tap(go); return "";
			case "type": go.GetComponent<UIInput>().value = Rest(line); return "";
			// A popup list: tapped, then its item ITEM tapped; without ITEM its items are printed.
			case "pick":
				UIPopupList list = go.GetComponent<UIPopupList>();
				if (args.Length < 3 || !list.items.Contains(Rest(line))) return Print(string.Join("\n", list.items));
				list.value = Rest(line);
				return "";
			// A native plugin's UnitySendMessage, such as the URL scheme's call: METHOD of OBJECT with TEXT.
			case "send": go.SendMessage(args[2], args.Length > 3 ? args[3] : ""); return "";
			case "drag":
				UIScrollView view = go.GetComponent<UIScrollView>();
				view.MoveRelative(new Vector3(0, float.Parse(args[2]), 0));
				if (view.onDragFinished != null) view.onDragFinished();
				return "";
		}
		return Print(Help);
	}

	static string Print(string text) { Console.WriteLine(text); return text; }

	/// <summary>What a command line has after the command and its PATH.</summary>
	static string Rest(string line) { return Regex.Replace(line.Trim(), "^\\S+\\s+(\"[^\"]*\"|\\S+)\\s*", ""); }

	/// <summary>A field of blank content that the code has not looked up yet: the deepest object on the path finds the rest, as in the absent prefab.</summary>
	static GameObject Field(string path)
	{
		for (int i = path.LastIndexOf('/'); i > 0; i = path.LastIndexOf('/', i - 1))
		{
			GameObject at = Find(path.Substring(0, i));
			if (at != null) { Transform t = at.transform.Find(path.Substring(i + 1)); return t == null ? null : t.gameObject; }
		}
		return null;
	}

	/// <summary>An active object by its path from a root, or else from any object (as GameObject.Find finds a name): Root/Child/...; where names repeat, the first that has the whole path.</summary>
	public static GameObject Find(string path)
	{
		var roots = EngineHost.Roots.Where(r => r.activeInHierarchy).Select(r => r.transform);
		Transform t = Walk(roots, path.Split('/'), 0) ?? Walk(roots.SelectMany(r => r.GetComponentsInChildren<Transform>()), path.Split('/'), 0);
		return t == null ? null : t.gameObject;
	}

	static Transform Walk(IEnumerable<Transform> from, string[] parts, int i)
	{
		foreach (Transform t in from.Where(x => x.name == parts[i] && x.gameObject.activeSelf).ToArray())
		{
			Transform found = i + 1 == parts.Length ? t : Walk(t.Cast<Transform>(), parts, i + 1);
			if (found != null) return found;
		}
		return null;
	}

	/// <summary>The active objects with their components, label texts, input values and the sprites that the code gave a sprite renderer (a number's digits).</summary>
	public static string Tree(IEnumerable<GameObject> from)
	{
		var text = new StringBuilder();
		Action<Transform, int> write = null;
		write = (t, depth) =>
		{
			text.Append(' ', depth * 2).Append(t.name);
			var parts = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c =>
				c is UILabel ? "UILabel \"" + ((UILabel)c).text.Replace("\n", "\\n") + "\"" : c is UIInput ? "UIInput \"" + ((UIInput)c).value + "\"" :
				c is SpriteRenderer && ((SpriteRenderer)c).sprite != null ? "SpriteRenderer " + ((SpriteRenderer)c).sprite.name : c.GetType().Name);
			text.Append(" [").Append(string.Join(", ", parts)).AppendLine("]");
			foreach (Transform c in t) if (c.gameObject.activeSelf) write(c, depth + 1);
		};
		foreach (GameObject r in from) write(r.transform, 0);
		return text.ToString().TrimEnd();
	}

	// The started server's players stay beside the device's folder, so that a second start is the same player.
	string ServerFile { get { return Application.persistentDataPath.TrimEnd('/') + ".server.json"; } }

	public void Dispose() { if (server != null) { server.State.Save(ServerFile); server.Dispose(); } }

	public static int Main(string[] argv)
	{
		var args = new List<string>(argv);
		Func<string, string> option = name => { int i = args.IndexOf(name); if (i < 0 || i + 1 >= args.Count) return null; string v = args[i + 1]; args.RemoveRange(i, 2); return v; };
		string server = option("--server");
		string data = option("--data") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-player");
		bool debug = args.Remove("--debug");
		var settings = new List<string>();
		for (string set; (set = option("--set")) != null; ) settings.Add(set);
		using (var player = new Player(data, server, debug))
		{
			// a setting of the started server's data file, NAME or NAME.KEY=NUMBER (adult_enable=1, galaxy.enable=1, mutate_open_level=1)
			foreach (string set in settings)
			{
				string[] name = set.Split('=')[0].Split('.');
				var at = player.ServerState.Data;
				for (int i = 0; i < name.Length - 1; i++) at = (Dictionary<string, object>)at[name[i]];
				at[name[name.Length - 1]] = long.Parse(set.Split('=')[1]);
			}
			Console.WriteLine("data " + Application.persistentDataPath + ", server " + WWW.serverAddress + "; commands: " + Help);
			player.Start(args.Count > 0 ? args[0] : "Title");
			// standard input on its own thread: between commands, the frames that a connected device has begun before this one
			// (EngineHost.Behind), as two phones run at the same pace
			var typed = new Queue<string>();
			var ready = new System.Threading.Semaphore(0, int.MaxValue);
			new System.Threading.Thread(() => { string l; do { l = Console.ReadLine(); lock (typed) typed.Enqueue(l); ready.Release(); } while (l != null); }) { IsBackground = true }.Start();
			string line;
			while (!EngineHost.QuitRequested)
			{
				if (System.Threading.WaitHandle.WaitAny(new System.Threading.WaitHandle[] { EngineHost.Behind, ready }) == 0) { EngineHost.Frame(); continue; }
				lock (typed) line = typed.Dequeue();
				if (line == null) break;
				try { if (player.Command(line) == null) break; }
				catch (Exception e) { Console.WriteLine(e.Message + " (" + Help + ")"); }	// a mistyped command
			}
		}
		return 0;
	}
}
