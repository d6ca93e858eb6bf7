/*
 * One shared galaxy achievement step: the point threshold for step no of a galaxy, how many points
 * remain to reach it, and its reward rows from "galaxy_achieve_rewards_all", matched as strings on
 * galaxy id and step number.
 */
using UnityEngine;
using System.Collections.Generic;

public class GalaxyAchieveAll : RecordBase<GalaxyAchieveAll> {
	public GalaxyAchieveAll(Dictionary<string, string> record) {
		galaxyId  	 	= int.Parse (record["galaxy_id"]);
		no  			= int.Parse (record["no"]);
		thresholdPoint  = long.Parse(record["threshold_point"]);
	}

	public int galaxyId { get; private set; }
	public int no { get; private set; }
	public long thresholdPoint { get; private set; }

	public long LastPoint(long currentPoint) {
		long result = thresholdPoint - currentPoint;
		// Never negative: a threshold of 1000 with 750 points gives 250, and with 1200 points
		// gives 0.
		return ( result <= 0 ) ? 0 : result;
	}

	public List<Dictionary<string, string>> Rewards() {
		var datas = GameData.masterData.GetList("galaxy_achieve_rewards_all");
		var data  = datas.FindAll(m => m["galaxy_id"] == galaxyId.ToString() && m["achieve_no"]  == no.ToString());
		if (data != null) {
			return data;
		}

		return null;
	}

	public static implicit operator GalaxyAchieveAll(Dictionary<string, string> record){
		return new GalaxyAchieveAll(record);
	}
}
