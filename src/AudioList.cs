/*
 * Serialized audio data, grouped into named sheets of entries with a name, path, version and
 * checksum. AudioUtil looks up its "voice" sheet by name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 音声一覧（XLSから作るデータ）
/// シート名は "bgm"・"se"・"voice"。version が 0 の音声は Resources から、それ以外はアセットバンドルから読む。
/// </summary>
public class AudioList : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet>();

	[System.SerializableAttribute]
	public class Sheet
	{
		public string name = string.Empty;
		public List<Param> list = new List<Param>();
	}

	[System.SerializableAttribute]
	public class Param
	{
		public string name;
		public string path;
		public int version;
		public int checksum_android;
	}
}
