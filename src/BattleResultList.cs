/*
 * Fills one ranking row of the mission result dialog with the name, garapon count, costume icon,
 * mission value with its unit, mission-type icon, slot icon, leader or runner icon and rank icon.
 * The two SetParam overloads differ only in how the unit text of the mission value is built;
 * BattlePartResult calls the one taking a unit type.
 */
using UnityEngine;

public class BattleResultList : MonoBehaviour {
	
	/// <summary>プレイヤー名</summary>
	public UILabel userName;
	/// <summary>獲得したガラポン回数</summary>
	public UILabel garaponNum;
	/// <summary>コスプレのアイコン</summary>
	public UISprite cosIcon;
	/// <summary>ミッションの種類別アイコン</summary>
	public UISprite missionType;
	/// <summary>ミッションのカウント数</summary>
	public UILabel missionCount;
	/// <summary>プレイヤー番号アイコン</summary>
	public UISprite playerNum;
	/// <summary>リーダーかランナーかのアイコン</summary>
	public UISprite userType;
	/// <summary>ミッション順位別アイコン</summary>
	public UISprite rankSprite;	

	// Use this for initialization
	void Start () {
	}
	
	public void Initialize(){
		AtlasChangeCosplay.DrawCosplayId(cosIcon.gameObject, 2000, AtlasChangeCosplay.TYPE.Icon);
		userName.text = "hogehoge";
	}
	
	/// <summary>
	/// バトルリザルトに表示する各プレーヤーステータスセット
	/// </summary>
	/// <param name="name">名前</param>
	/// <param name="garaCnt">ガラポン回数</param>
	/// <param name="cosId">コスプレアイコン</param>
	/// <param name="misCnt">ミッション値</param>
	public void SetParam(string name, int garaCnt, int cosId, long misCnt, int missionId, int slot, string peerId, int rank) {
		userName.text = name;
		garaponNum.text = garaCnt.ToString ();
		AtlasChangeCosplay.DrawCosplayId(cosIcon.gameObject, cosId, AtlasChangeCosplay.TYPE.Icon);
		
		// 時間数をここで計算
		missionCount.text = misCnt.ToString() + Util.MissionUnitForBattle(missionId);
		
		// The mission icon comes from the current battle mission setting in PlayersManager, not
		// from the missionId parameter, which only picks the unit suffix.
		var playersManager	= PlayersManager.instance;
		int missionType = playersManager.nowBtlMissionSetting.mission_type_id;
		
		this.missionType.spriteName = string.Format("mission_{0}_jp", missionType);
		
		// Slot 2, for example, selects the sprite ico_2p.
		this.playerNum.spriteName = string.Format("ico_{0}p", slot.ToString());
		
		// The row whose peer id matches the session's server peer gets the leader icon; every
		// other row gets the runner icon.
		if(peerId.Equals(playersManager.session.serverPeer.peerID)) {
			this.userType.spriteName = string.Format("ico_leader_jp");
		} else {
			this.userType.spriteName = string.Format("ico_runner_jp");
		}
		
		// rank arrives already one-based from BattlePartResult, so the top player gets ico_rank1.
		this.rankSprite.spriteName = string.Format("ico_rank{0}", rank.ToString());
	}

	public void SetParam(string name, int garaCnt, int cosId, long misCnt, int missionId, int slot, string peerId, int rank, Util.MissionUnitType unitType) {
		userName.text = name;
		
		garaponNum.text = garaCnt.ToString ();
		
		// After the costume icon, the value text uses the unit string for unitType as a format
		// pattern with misCnt as argument {0}, where the other overload appends a suffix instead.
		AtlasChangeCosplay.DrawCosplayId(cosIcon.gameObject, cosId, AtlasChangeCosplay.TYPE.Icon);
		
		// 時間数をここで計算
		missionCount.text = string.Format(Util.MissionUnitFromUnitType(unitType), misCnt.ToString());
		
		var playersManager	= PlayersManager.instance;
		int missionType = playersManager.nowBtlMissionSetting.mission_type_id;
		
		this.missionType.spriteName = string.Format("mission_{0}_jp", missionType);
		
		this.playerNum.spriteName = string.Format("ico_{0}p", slot.ToString());
		
		if(peerId.Equals(playersManager.session.serverPeer.peerID)) {
			this.userType.spriteName = string.Format("ico_leader_jp");
		} else {
			this.userType.spriteName = string.Format("ico_runner_jp");
		}
		
		this.rankSprite.spriteName = string.Format("ico_rank{0}", rank.ToString());
	}
}
