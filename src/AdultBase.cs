/*
 * Holds one adult character row parsed from a record of strings, and maps its id to the sprite
 * names used to draw it. The id is parsed as an int and cast to AdultChara, whose values are 1000,
 * 2000 and 3000.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdultBase : RecordBase<AdultBase> {

	public enum AdultChara : int {
		Hiroshi = 1000,
		Misae = 2000,
		ActionK = 3000,
	}

    public AdultBase(Dictionary<string, string> record) {
		// The cast does not check the value, so an id such as 4000 is stored as is, and the sprite
		// methods below fall through to their default names for it.
		this.adult_id = (AdultChara)int.Parse(record["adult_id"]);
		this.name = record["name"];
        this.sort = int.Parse(record["sort"]);
		this.new_flg = int.Parse(record["new_flg"]);
    }

	public AdultChara adult_id {
		get;
		private set;
	}

	public string name {
		get;
		private set;
	}

	public int sort {
		get;
		private set;
	}

	public int new_flg {
		get;
		private set;
	}

	public AdultChara getAdultId () {
		return this.adult_id;
	}

	/// <summary>
	/// Any id outside the three enum members returns "None".
	/// </summary>
	public string SpriteNameChara() {
		switch(this.adult_id) {
			case AdultChara.Hiroshi : return "otona_chr1";
			case AdultChara.Misae : return "otona_chr2";
			case AdultChara.ActionK : return "otona_chr3";
		}

		return "None";
	}

	/// <summary>
	/// With isBgOn false, every character gets "mod_18". With isBgOn true, Misae (2000) gets
	/// "mod_16", and an unknown id falls back to "mod_18" again.
	/// </summary>
	public string GetBgSpriteName(bool isBgOn = false) {
		if(!isBgOn) {
			return "mod_18";
		}

		switch(this.adult_id) {
			case AdultChara.Hiroshi : return "mod_15";
			case AdultChara.Misae : return "mod_16";
			case AdultChara.ActionK : return "mod_17";
		}

		return "mod_18";
	}

    public static implicit operator AdultBase(Dictionary<string, string> record) {
        return new AdultBase(record);
    }
}
