/*
 * Reads one run group row whose column names come from the member names of the Key enum.
 */
using UnityEngine;
using System.Collections.Generic;

public class RunGroupIndex : RecordBase<RunGroupIndex>
{
	enum Key
	{
		index_no = 0,
		name = 1,
	}
	
	public int index { get; private set; }
	public string name { get; private set; }
	
	public static implicit operator RunGroupIndex(Dictionary<string, string> record)
	{
		return new RunGroupIndex(record);	
	}
	
	public RunGroupIndex(Dictionary<string, string> record)
	{
		// Key.index_no.ToString() yields "index_no", so the index property is filled from that
		// column.
		index = record[ Key.index_no.ToString() ].ToInt();
		name = record[ Key.name.ToString() ];
	}
}
