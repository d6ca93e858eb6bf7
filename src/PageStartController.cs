/*
 * Starts the tutorial caption when the player crosses this trigger, calling StartPage without a
 * page number on entry, exit, or both per the flags, each at most once. The page choice is left to
 * the CaptionController on the TutorialController object.
 */
using UnityEngine;

// キャプション表示
public class PageStartController : MonoBehaviour
{
	public bool actionEntry = true; // 入った時にスタート
	public bool actionExit = false; // 抜けた時にスタート

	// キャプション制御
	private CaptionController caption;

	private bool entryTrigger = false;
	private bool exitTrigger = false;

	void Start()
	{
		caption = GameObject.Find("TutorialController").GetComponent<CaptionController>();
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
			caption.StartPage();
			entryTrigger = true;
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
			caption.StartPage();
			exitTrigger = true;
		}
	}
}
