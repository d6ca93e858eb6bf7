/*
 * One recommendation row for a galaxy: a kind and two ids, main and sub, each parsed as an
 * integer. Every key is required, so a missing or non-numeric value makes construction throw.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalaxyRecommend : RecordBase<GalaxyRecommend> {
	public GalaxyRecommend(Dictionary<string, string> record) {
		galaxyId  	 = int.Parse (record["galaxy_id"]);
		kind  		 = int.Parse(record["kind"]);
		mainId 	 	 = int.Parse (record["main_id"]);
		subId		 = int.Parse (record["sub_id"]);
	}

	public int galaxyId { get; private set; }
	public int kind { get; private set; }
	public int mainId { get; private set; }
	public int subId { get; private set; }
	
	public static implicit operator GalaxyRecommend(Dictionary<string, string> record){
		return new GalaxyRecommend(record);
	}
}
