/*
 * Holds localized strings keyed by TextKey. Records arrive as a list of objects, are converted to
 * string-keyed dictionaries and folded into one lookup table. GetText reads that table and returns
 * an empty string for keys that were never loaded.
 */
using UnityEngine;
using System.Collections.Generic;

public class Language
{
	public enum Country
	{
		JP = 1,
		US = 2,
		ES = 3,
	}

	public enum TextKey
	{
		ERROR_TYPE_7001 = 7001,
		ERROR_TYPE_7002 = 7002,
		ERROR_TYPE_7003 = 7003,
		ERROR_TYPE_7004 = 7004,
		ERROR_TYPE_7005 = 7005,
		ERROR_TYPE_7006 = 7006,
		ERROR_TYPE_7007 = 7007,
		
		ERROR_TYPE_8001 = 8001,
		ERROR_TYPE_8002 = 8002,
		ERROR_TYPE_8003 = 8003,
		ERROR_TYPE_8004 = 8004,

		ERROR_TYPE_9001 = 9001,
		ERROR_TYPE_9002 = 9002,
		ERROR_TYPE_9003 = 9003,
	}

	private Dictionary<TextKey, string> localizeLanguage = new Dictionary<TextKey, string>();

	public Language(List<object> records)
	{
		List<Dictionary<string, object>> list = Util.ConvertListObjectToDictionary(records);
		UpdateLanguage(list);
	}

	public void UpdateLanguage(List<Dictionary<string, object>> records)
	{
		foreach(Dictionary<string, object> record in records)
		{
			// Each record's "code" is parsed as an int and cast to TextKey even when no enum
			// member matches. A repeated code overwrites the earlier text.
			localizeLanguage[(TextKey)int.Parse(record["code"].ToString())] = record["text"].ToString();
		}
	}

	public string GetText(TextKey key)
	{
		if(localizeLanguage.ContainsKey(key))
		{
			return localizeLanguage[key];
		}
		else
		{
			return string.Empty;
		}
	}
}
