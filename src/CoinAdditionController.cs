/*
 * Holds one coin-addition bonus. Without a response it resets to an inactive, empty state; with
 * one it turns active and reads id, limit_time and addition_amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoinAdditionController {

	public bool isActive { get; private set; }
	public int id { get; private set; }
	public int limitTime { get; private set; }
	public List<object> amountList{ get; private set; }

	public void Initialize()
	{
		Initialize (null);
	}
	
	public void Initialize(Dictionary<string, object> response)
	{
		if (response == null) {
			isActive = false;
			id = 0;
			limitTime = 0;
			amountList = new List<object>();
			return;
		}

		isActive = true;
		id = response ["id"].ToInt ();
		limitTime = response ["limit_time"].ToInt ();
		// The "as" cast yields null when addition_amount is not a List<object>, so amountList can
		// be null while isActive is true.
		amountList = response ["addition_amount"] as List<object>;
	}
}
