/*
 * Holds the state of one package deal as parsed from the server response, and derives its sprite
 * names. Initialize with null resets it to an inactive deal. With a response it marks the deal
 * active and copies the id, price, limit time, costume ID list, newcomer flag, name and view type.
 * The sprite properties are recomputed from the view type on every read.
 */
using System.Collections.Generic;

/// <summary>
/// スターターセットの状態.
/// </summary>
public class StarterSetController {
	/// <summary>
	/// 種別.
	/// </summary>
	public enum PackageViewType : int {
		StarterSet 		= 1,	//!< 初回購入.
		OtokuSet 		= 2,	//!< おトク.
		FukubukuroSet 	= 3,	//!< 福袋.
	}

	public bool isActive { get; private set; }
	public int id { get; private set; }
	public int price { get; private set; }
	/// <summary>
	/// StarterSet compares this with Util.CurrentTime to expire the deal.
	/// </summary>
	public int limitTime { get; private set; }
	public Dictionary<string, object> cosplayIdList { get; private set; }
	public bool forNewcomer { get; private set; }
	public string starterSetName { get; private set; }
	public PackageViewType viewType { get; private set; }
	public string buttonSpriteName {
		get {
			return GetButtonSpriteName ();
		}
	}
	public string backgroundSpriteName {
		get {
			return GetBackgroundSpriteName ();
		}
	}
	public string buyButtonSpriteName {
		get {
			return GetBuyButtonSpriteName ();
		}
	}
	public List<string> buttonListSpriteName {
		get {
			return GetListButtonSpriteName ();
		}
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize() {
		Initialize (null);
	}
	public void Initialize(Dictionary<string, object> response) {
		if (response == null) {
			isActive = false;
			id = 0;
			price = 0;
			limitTime = 0;
			cosplayIdList = null;
			forNewcomer = false;
			starterSetName = string.Empty;
			viewType = PackageViewType.StarterSet;
		} else {
			isActive = true;
			id = response["id"].ToInt();
			price = response["price"].ToInt();
			limitTime = response["limit_time"].ToInt();
			// When the key is absent, cosplayIdList keeps the value it had before this call.
			if (response.ContainsKey("check_cosplay_id_list")) {
				cosplayIdList = response ["check_cosplay_id_list"] as Dictionary<string,object>;
			}
			// Only the value 1 counts as for newcomers.
			forNewcomer = response["for_newcomer"].ToInt() == 1;
			starterSetName = response["name"].ToString();
			viewType = (PackageViewType)response["view_type"].ToInt();
		}
	}

  	/// <summary>
  	/// 表示画像のIDを取得する.
  	/// </summary>
  	/// <returns>The sprite view identifier.</returns>
  	private int GetSpriteViewId() {
  		// Sprite numbers do not follow the enum values. OtokuSet maps to 3 and FukubukuroSet to 2;
  		// StarterSet and any other value map to 1.
  		switch (viewType) {
  		case PackageViewType.OtokuSet:
  			return 3;
  		case PackageViewType.FukubukuroSet:
  			return 2;
  		default:
  			return 1;
  		}
  	}

  	/// <summary>
  	/// ボタンの画像のキーを取得する.
  	/// </summary>
  	/// <returns>The button sprite name.</returns>
  	private string GetButtonSpriteName () {
  		// Example: an OtokuSet deal yields starter_set_3_l_jp here, set_3 for the background and
  		// starter_set_3_jp for the buy button.
  		return string.Format("starter_set_{0}_l_jp", GetSpriteViewId ());
  	}

  	/// <summary>
  	/// ボタン背景の画像のキーを取得する.
  	/// </summary>
  	/// <returns>The background sprite name.</returns>
  	private string GetBackgroundSpriteName () {
  		return string.Format("set_{0}", GetSpriteViewId ());
  	}

  	/// <summary>
  	/// 購入ボタンの画像のキーを取得する.
  	/// </summary>
  	/// <returns>The buy button sprite name.</returns>
  	private string GetBuyButtonSpriteName () {
  		return string.Format("starter_set_{0}_jp", GetSpriteViewId ());
  	}

    /// <summary>
    /// ボタンのリストのキーを取得する.
    /// </summary>
    /// <returns>The list button sprite name.</returns>
    private List<string> GetListButtonSpriteName(){
  		// Two variants with suffixes a and b, e.g. starter_set_1_l_jp_a and starter_set_1_l_jp_b
  		// for a starter set.
  		List<string> list = new List<string> ();
  		list.Add(string.Format("starter_set_{0}_l_jp_a", GetSpriteViewId ()));
  		list.Add(string.Format("starter_set_{0}_l_jp_b", GetSpriteViewId ()));
  		return list;
  	}
}
