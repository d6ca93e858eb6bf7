/*
 * Runs the tutorial's UI side. Until it is ready, each frame it fetches the scene, touch and
 * player from RefCache, hides the pause button and disables player input. Once the scene reports
 * initialized, it sets the default face and stops retrying. Afterwards it fills the supporter
 * board with the caption text and the face name ActionKamenController writes. While timeScale is
 * 0, it shows the tap hand and resumes play on a new touch.
 */
using UnityEngine;

// チュートリアル制御
public class TutorialController : MonoBehaviour
{
	public Transform supporterViewTransform;
	public Transform handTransform;
	public string supporterViewSpriteName { get; set; } // サポーター表示用に切り替える内容

	public PauseButtonController pauseButton { get; private set; }
	public RunSceneController scene { get; private set; }
	public CaptionController caption { get; private set; }
	public TouchController touch { get; private set; }
	public SupporterView supporterView { get; private set; }

	bool initialized;

	void Update()
	{
		if (!initialized)
		{
			scene = RefCache.Get<RunSceneController>("RunSceneController");
			touch = RefCache.Get<TouchController>("TouchController");
			PlayerController player = RefCache.Get<PlayerController>("PlayerController");
			if (!scene || !touch || !player)
			{
				return;
			}

			// ポーズボタン非表示
			GameObject go = GameObject.Find("PauseButton");
			pauseButton = go.GetComponent<PauseButtonController>();
			go.GetComponent<BoxCollider>().enabled = false;
			go.GetComponent<SpriteRenderer>().enabled = false;

			// プレイヤー入力を停止
			player.disableInput = true;

			caption = GetComponent<CaptionController>();

			// The steps above repeat every frame until the scene finishes initializing.
			if (!scene.initialized)
			{
				return;
			}

			// サポーターの初期顔
			supporterViewSpriteName = "tutorial_action_1";

			// 表示初期化完了状態
			initialized = true;
			return;
		}

		UpdateSupporterView();

		if (Time.timeScale == 0f)
		{
			// タイムスケールが0のときのみ、タッチでポーズを開放
			if (touch.isBegin)
			{
				pauseButton.ForcePlayQuick();
			}

			handTransform.gameObject.SetActive(true); // タップ用の手を表示
		}
		else
		{
			handTransform.gameObject.SetActive(false); // タップ用の手を非表示
		}
	}

	void UpdateSupporterView()
	{
		if (!supporterView)
		{
			// The first call only fetches the SupporterView, so the board is drawn from the next
			// frame on.
			supporterView = supporterViewTransform.GetComponent<SupporterView>();
			return;
		}

		if (!initialized || !caption.started)
		{
			return;
		}

		supporterViewTransform.gameObject.SetActive(true); // サポーターボード表示
		supporterView.SetViewData(caption.text, supporterViewSpriteName); // 描画情報の設定
	}
}
