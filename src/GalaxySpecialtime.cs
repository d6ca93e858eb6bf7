/*
 * Turns a daily special-time window, given as time-of-day strings, into Unix start and end times
 * and answers whether a moment falls inside it. The times are computed once in the constructor
 * from the current date, so the window stays fixed for the life of the object.
 */
using System;
using System.Collections.Generic;

public class GalaxySpecialtime : RecordBase<GalaxySpecialtime> {

    public int galaxyId { get; private set; }
	public int no { get; private set; }
	public string startTime  { get; private set; }
	public string endTime { get; private set; }
	public long startAtUnixTime { get; private set; }
	public long endAtUnixTime { get; private set; }

	public GalaxySpecialtime(Dictionary<string, string> record) {
		galaxyId = int.Parse (record["galaxy_id"]);
		no  	 = int.Parse (record["no"]);
		startTime  = record["start_time"];
		endTime = record["end_time"];
		SetUnixTime();
	}

	private void SetUnixTime() {
		var now = Util.DateTimeNow();
		var endComparete   = DateTime.Parse(String.Format("{0} {1}", now.ToString("yyyy/MM/dd"), endTime));
		// Once today's end has passed, tomorrow's window is used: at 23:00 with an end of "22:00",
		// both times fall on the next day.
		if (now > endComparete) {
			now = now.AddDays(1);
		}
		var startCompareteDate = DateTime.Parse(String.Format("{0} {1}", now.ToString("yyyy/MM/dd"), startTime));
		var endCompareteDate = DateTime.Parse(String.Format("{0} {1}", now.ToString("yyyy/MM/dd"), endTime));
		startAtUnixTime = Util.DateTimeToUnixTime(startCompareteDate);
		endAtUnixTime = Util.DateTimeToUnixTime(endCompareteDate);
	}

	public bool IsEnable() { return IsEnable((long) Util.CurrentTime());}
	public bool IsEnable(long unixtime) {
		// Half-open: true at the start second, false at the end second.
		return ( unixtime >= startAtUnixTime && endAtUnixTime > unixtime );
	}

	public long NextTimeStamp() { return NextTimeStamp((long) Util.CurrentTime());}
	/// <summary>
	/// Inside the window this returns its end, otherwise its start.
	/// </summary>
	public long NextTimeStamp(long unixtime) {
		if ( IsEnable( unixtime ) ) {
			return endAtUnixTime;
		} else {
			return startAtUnixTime;
		}
	}
	
	public static implicit operator GalaxySpecialtime(Dictionary<string, string> record){
		return new GalaxySpecialtime(record);
	}
}
