using UnityEngine;

/// <summary>
/// Barrierアイテムの取得動作
/// </summary>
public class ItemBarrierController : MonoBehaviour {

	/// <summary>
	/// プレイヤーが当たった場合
	/// </summary>
	/// <param name="other">当たった場所</param>
	void OnTriggerEnter2D(Collider2D other) {
		if(other.tag != "Player") {
			return;
		}

		// バリアモードにする
		PlayerController player = RefCache.Get<PlayerController>("PlayerController");
		// The barrier strength comes from the shared run parameters.
		player.StartBarrierMode(RunParameter.instance.barrierHP);

		// 効果音
		AudioPlayer.PlaySE("GetItem");

		// オブジェクトは消す
		this.gameObject.SetActive(false);
	}

} // class ItemBarrierController
