/*
 * Holds seven on/off advertising switches read from a record of string keys to boxed values. The
 * constructor copies each entry into a property that can only be set inside the class, so a record
 * is read-only once built. The implicit conversion lets a dictionary be assigned straight to an
 * AdData variable, which runs the same constructor.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 広告の開発レコードクラス.
/// </summary>
public class AdData : RecordBase<AdData> {
    /// Constructors
    public AdData(){}
    public AdData(Dictionary<string, object> record) {
        // An empty or null record returns early and leaves every switch at false. Otherwise all
        // seven keys must be present, because a missing key throws, and each value must be a boxed
        // bool or its cast throws.
        if(record == null || record == null || record.Count == 0) return;
        // 値のセット
        this.resalt_banner    = (bool)record["resalt_banner"];
        this.pause_banner      = (bool)record["pause_banner"];
        this.result_inters     = (bool)record["result_inters"];
        this.menu_inters       = (bool)record["menu_inters"];
        this.free_item_metaps = (bool)record["free_item_metaps"];
        this.push_back_inters = (bool)record["push_back_inters"];
        this.pause_inters = (bool)record["pause_inters"];
    }
	/* プロパティ */
	private bool _resalt_banner;
	public bool resalt_banner {
		get { return this._resalt_banner; }
		private set { this._resalt_banner = value; }
	}
	private bool _pause_banner;
	public bool pause_banner {
		get { return this._pause_banner; }
		private set { this._pause_banner = value; }
	}
	private bool _result_inters;
	public bool result_inters {
		get { return this._result_inters; }
		private set { this._result_inters = value; }
	}
	private bool _menu_inters;
	public bool menu_inters {
		get { return this._menu_inters; }
		private set { this._menu_inters = value; }
	}
	private bool _free_item_metaps;
	public bool free_item_metaps {
		get { return this._free_item_metaps; }
		private set { this._free_item_metaps = value; }
	}
	private bool _push_back_inters;
	public bool push_back_inters {
		get { return this._push_back_inters; }
		private set { this._push_back_inters = value; }
	}
	private bool _pause_inters;
	public bool pause_inters {
		get { return this._pause_inters; }
		private set { this._pause_inters = value; }
	}
/// <summary>
/// Each conversion builds a new AdData, so an empty or null dictionary gives an AdData with all
/// switches false rather than a null reference.
/// </summary>
public static implicit operator AdData(Dictionary<string, object> record) {
    return new AdData(record);
}
}
