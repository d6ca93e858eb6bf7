/*
 * One reward row for a shared galaxy achievement step, tied to that step by galaxy_id and
 * achieve_no, with no numbering the reward within the step. The item is given as an item id, a
 * kind and a count.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalaxyAchieveRewardsAll : RecordBase<GalaxyAchieveRewardsAll> {
	/// <summary>
	/// Static and writable, so every row shares one value.
	/// </summary>
	public static int bestRewardNo = 1;
	
	public GalaxyAchieveRewardsAll(Dictionary<string, string> record) {
		galaxyId  = int.Parse (record["galaxy_id"]);
		achieveNo = int.Parse (record["achieve_no"]);
		no  	  = int.Parse (record["no"]);
		itemId 	  = int.Parse (record["item_id"]);
		kind 	  = int.Parse (record["kind"]);
		itemNum   = int.Parse (record["item_num"]);
	}

	public int galaxyId { get; private set; }
	public int achieveNo { get; private set; }
	public int no { get; private set; }
	public int itemId { get; private set; }
	public int kind { get; private set; }
	public int itemNum { get; private set; }

	public static implicit operator GalaxyAchieveRewardsAll(Dictionary<string, string> record){
		return new GalaxyAchieveRewardsAll(record);
	}

}
