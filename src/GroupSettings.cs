using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地面グループの配置設定（XLSから作るデータ）
/// シートは "First"・"Main"・"Fire"・"FromFire"・"Extra"。Main と Fire は1行が1レベル。
/// </summary>
public class GroupSettings : ScriptableObject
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
		public int requiredCount;		// 使用するグループの数
		public int needScore;			// このレベルになるのに必要なスコア
		public int needSweetsCount;		// このレベルになるのに必要なお菓子の数
		public float needMileage;		// このレベルになるのに必要な距離
		public float baseVelocityX;		// 基本の速度
	}
}
