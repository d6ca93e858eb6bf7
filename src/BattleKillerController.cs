/*
 * Applies a hazard to any "Player"-tagged collider entering this trigger: an outright Kill when
 * forceKill is set, otherwise an ordinary Damage call.
 */
using UnityEngine;

//==================================================
/// <summary>
/// プレイヤ突き落とし時に増加するスコアの制御用クラス
/// </summary>
//==================================================
public class BattleKillerController : MonoBehaviour
{
	/// <summary>
	/// When true, contact calls Kill instead of Damage.
	/// </summary>
	public bool forceKill = false;

    //! Player着地で跳ねる遠さ
	public float hoppingForce = 15;



	// PlayerをKillする為の判定を変更(BoxCollider,isTrigger)
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.tag != "Player") { return;}

		var player = other.GetComponent<BattlePlayerController>();
		// The player component is used without a null check, so every object tagged Player needs a
		// BattlePlayerController.
		if( this.forceKill )
		{
			player.Kill();
		}
		else
		{
			player.Damage();
		}

	}

}
