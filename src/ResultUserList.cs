/*
 * Fills one row of the final ranking list from a player's rank, slot, costume, name and stamp
 * count, and shows the garapon coupon code that matches that rank.
 */
using UnityEngine;

public class ResultUserList : MonoBehaviour {
	//順位表し
	public UISprite rank;
	//プレイヤースロット
	public UISprite slotNo;
	//リーダーかそうでないのか
	public UISprite position;
	//アイコン
	public UISprite icon;
	//プレイヤースロットによって背景変えてあげます
	public UISprite bg;
	//名前
	public UILabel nameLable;
	//ガラポンナンバー
	public UILabel stamp;
	//ガラポンコード
	public UILabel garaponNo;
	//自分にかぶさるアイコン
	public GameObject yourself;
	public int slot;
	
	public void SetStatus(int rank, int slot, int cosplayID, bool myself, string name, int stampNum) {
		// rank is zero-based, so rank 0 selects ico_rank1 and the background listbox_1p; the
		// background follows the rank, not the slot.
		this.rank.spriteName	= string.Format("ico_rank{0}", rank + 1);
		this.slotNo.spriteName	= string.Format("ico_{0}p", slot);
		this.bg.spriteName		= string.Format("listbox_{0}p", rank + 1);
		// Here the leader icon depends on slot 1, not on the peer id as in BattleResultList.
		if(slot == 1) {
			this.position.spriteName = "ico_leader_jp";
		} else {
			this.position.spriteName = "ico_runner_jp";
		}
		AtlasChangeCosplay.DrawCosplayId(icon.gameObject, cosplayID, AtlasChangeCosplay.TYPE.Icon);
		this.nameLable.text		= name;
		this.yourself.SetActive(myself);
		this.garaponNo.text		= GetGaraponNo (rank);
		// Substring(11) drops the first 11 characters of the formatted text, the length of the key
		// prefix number/unit.
		this.stamp.text			= L10n.Format("number/unit{0}{1}", stampNum, L10n.Get("こ")).Substring(11);
		this.slot = slot;
	}
	
	/// <summary>
	/// 通信してるユーザー数から順位で引いてインデックスに変換後
	/// 該当するガラポンコードを返す
	/// </summary>
	private string GetGaraponNo(int rank) {
		var playersManager = PlayersManager.instance;
		int count = playersManager.playersStatus.Count - playersManager.disConnectedSlot.Count;
		// Same mapping as BattleTotalResult.GetGaraponNo: with four connected, rank 0 gives no 4
		// and the rank1 code. It returns the coupon as text, and an empty string outside 1 to 4.
		int no = (count - rank);
		switch (no) {
		case 1:
			return playersManager.battleCoupon["rank4"].ToString();
		case 2:
			return playersManager.battleCoupon["rank3"].ToString();
		case 3:
			return playersManager.battleCoupon["rank2"].ToString();
		case 4:
			return playersManager.battleCoupon["rank1"].ToString();
		default:
			return string.Empty;
		}
	}
}
