/*
 * Makes the player jump when it crosses this trigger by calling PlayerController.ForceJump once on
 * entry, once on exit, or both, as the two flags choose; the defaults jump on exit only.
 */
using UnityEngine;

public class ForceJumpController : MonoBehaviour {
	public bool actionEntry = false; // 入った時にスタート
	public bool actionExit = true; // 抜けた時にスタート

	private PlayerController player;

	// 入った抜けたの判定用
	private bool entryTrigger = false;
	private bool exitTrigger = false;

	void Start()
	{
		// The player must already exist at Start, since this tag lookup is done only here.
		player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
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
			player.ForceJump();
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
			player.ForceJump();
			exitTrigger = true;
		}
	}
}
