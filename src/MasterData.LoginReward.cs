/*
 * Parses one login reward row into read-only values: the item, kind and count granted for a given
 * number within the start_at to end_at window. Every column is mandatory. The implicit conversion
 * constructs a new record, so parse failures surface at the assignment.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoginReward: RecordBase<LoginReward>
{
	public DateTime start_at{ get; private set; }
	public DateTime end_at{ get; private set; }
	public int number{ get; private set; }
	public int item_id{ get; private set; }
	public int kind{ get; private set; }
	public int item_num{ get; private set; }
	public static implicit operator LoginReward(Dictionary<string, string> record)
	{
		return new LoginReward(record);	
	}

	public LoginReward(Dictionary<string, string> record)
	{
		start_at = DateTime.Parse(record["start_at"]);
		end_at = DateTime.Parse(record["end_at"]);
		number = Int32.Parse(record ["number"]);
		item_id = Int32.Parse(record ["item_id"]);
		kind = Int32.Parse(record ["kind"]);
		item_num = Int32.Parse(record ["item_num"]);
	}
}
