/*
 * A ScriptableObject asset holding named sheets of subtitle rows; both nested classes are marked
 * serializable so their lists are saved with the asset.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアルの字幕（XLSから作るデータ）
/// 1行が1ページ。words は L10n のキー。
/// </summary>
public class TutorialText : ScriptableObject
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
		public string words;
	}
}
