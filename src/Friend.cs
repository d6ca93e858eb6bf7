/*
 * Holds one friendship row: the two user ids, a status among the FriendStatus values, and the time
 * from which sending opens. convert2Dictionary turns the parsed fields back into a dictionary and
 * keeps DateTime values as DateTime objects rather than strings.
 */
using System;
using System.Collections.Generic;

public class Friend : RecordBase<Friend> {
	public static string primaryKey = "id";
	public enum FriendStatus {
		Send 	= 1,
		Receive 	= 2,
		Friend 	= 3,
	}
	
	public int id    	{ get; private set; }
	public int owner_user_id { get; private set; }
	public int friend_user_id { get; private set; }
	public int status      { get; private set; }
	public DateTime send_open_at  { get; private set; }
	public DateTime created_at  { get; private set; }
	public DateTime updated_at  { get; private set; }
	
	/// <summary>
	/// Copy of friend_user_id set in the constructor, so code reading user_id gets the friend's id.
	/// </summary>
	public int user_id     { get; private set; }

	public Friend(Dictionary<string, string> record) {
		id       		= int.Parse(record["id"]);
		owner_user_id  	= int.Parse(record["owner_user_id"]);
		friend_user_id 	= int.Parse(record["friend_user_id"]);
		status			= int.Parse(record["status"]);
		send_open_at 	= DateTime.Parse(record["send_open_at"]);
		created_at	 	= DateTime.Parse(record["created_at"]);
		updated_at		= DateTime.Parse(record["updated_at"]);
		
		// for other api compatible
		user_id			= friend_user_id;
	}

	/// <summary>
	/// True only strictly after send_open_at, measured against Util.DateTimeNow.
	/// </summary>
	public bool isSendOepnEnable() {
		DateTime now  = Util.DateTimeNow();
		return now > send_open_at;
	}

	public bool isFriend() {
		// Send (1) and Receive (2) both return false; only status 3 counts.
		return status == (int)FriendStatus.Friend;
	}
	
	public Dictionary<string, object> convert2Dictionary() {
		var dict = new Dictionary<string, object>();
		dict.Add("id", id);
		dict.Add("owner_user_id", owner_user_id);
		dict.Add("friend_user_id", friend_user_id);
		dict.Add("status", status);
		dict.Add("send_open_at", send_open_at);
		dict.Add("created_at", created_at);
		dict.Add("updated_at", updated_at);
		dict.Add("user_id", user_id);
		
		return dict;
	}

	public static implicit operator Friend(Dictionary<string, string> record) {
		return new Friend(record);
	}
}
