/*
 * Changes the tutorial supporter's face when the player crosses this trigger. Depending on the two
 * flags, this happens on entry, on exit, or both. It writes a sprite name into TutorialController,
 * which the supporter board reads. Each direction fires at most once.
 */
using UnityEngine;

// サポーターの表情切り替え
public class ActionKamenController : MonoBehaviour
{
	/// <summary>
	/// Picks an entry of actionKamenSprite counting from 1, so it must lie between 1 and 3.
	/// </summary>
	public int actionKamenNo = 1; // 表示するテキスト
	public bool actionEntry = true; // 入った時にスタート
	public bool actionExit = false; // 抜けた時にスタート

	private string[] actionKamenSprite = new string[]
	{
		"tutorial_action_1",
		"tutorial_action_2",
		"tutorial_action_3"
	};

	// チュートリアル制御
	private TutorialController tutorial;

	private bool entryTrigger = false;
	private bool exitTrigger = false;

	void Start()
	{
		tutorial = GameObject.Find("TutorialController").GetComponent<TutorialController>();
	}

	// 入った時の判定
	void OnTriggerEnter2D(Collider2D other)
	{
		// 入り済みはスル〜
		if (entryTrigger)
		{
			return;
		}

		// プレイヤー以外は処理を抜ける
		if (other.tag != "Player")
		{
			return;
		}

		// 開始設定
		if (actionEntry)
		{
			entryTrigger = true;
			tutorial.supporterViewSpriteName = actionKamenSprite[actionKamenNo-1];
		}
	}

	// 抜けた時の判定
	void OnTriggerExit2D(Collider2D other)
	{
		// 抜け済みはスル〜
		if (exitTrigger)
		{
			return;
		}

		// プレイヤー以外は処理を抜ける
		if (other.tag != "Player")
		{
			return;
		}

		// 開始設定
		if (actionExit)
		{
			exitTrigger = true;
			tutorial.supporterViewSpriteName = actionKamenSprite[actionKamenNo-1];
		}
	}
}
