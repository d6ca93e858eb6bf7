/*
 * Plays voice clips through AudioPlayer, either by exact name or by a Words value. A Words value
 * maps to a base name taken from baseNames or made by turning its PascalCase name into snake_case.
 * The Random methods choose one matching entry from the AudioList voice sheet. Each word's matches
 * are found on first use and kept in groups.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// ボイス再生の補助
/// 単語（Words）ごとのボイスは AudioList の "voice" シートから引く。
/// 単語の基本名（例: Close は "say_close"、GoldBall は "gold_ball"）と同じ名前、
/// または基本名に "_a"・"_1" のような英字1文字か数字の接尾辞を付けた名前のボイスがその単語の候補になる。
/// </summary>
public static class AudioUtil
{
	public enum Words
	{
		AloneRun,
		AloneRunStart,
		Back,
		Bag,
		Bargain,
		BattleRun,
		BattleTotalResult,
		BuyInformation,
		Close,
		Copy,
		Cosplay,
		CosplayChange,
		EntryRival,
		Friend,
		FriendApply,
		FriendRequest,
		FriendSearchResult,
		GachaCall,
		GoldBall,
		Help,
		HiroshiRun,
		HiroshiSelectSkill,
		HiroshiWindowOpen,
		InsertNotice,
		KamenRun,
		KamenSelectSkill,
		KamenWindowOpen,
		LoginBonus,
		Medal,
		MisaeRun,
		MisaeSelectSkill,
		MisaeWindowOpen,
		Normal,
		NormalGacha,
		Notice,
		Option,
		PremiumGacha,
		Present,
		Ralbenor,
		RankUp,
		Ranking,
		RankingResult,
		Rare,
		ReceiveBox,
		ResultHiScore,
		ResultNormalScore,
		RunPause,
		SRare,
		SSRare,
		SayDetail,
		SayGachaGrare,
		SayGohoubi,
		SayMission,
		SaySelectCosplay,
		SayUfo,
		SelectBarrier,
		SelectRocket,
		SendBag1,
		SendBag2,
		ShinchanSayBack,
		Special,
		Supporter,
		Tap,
		Tutorial,
	}

	/// <summary>
	/// 単語名をそのまま小文字・アンダースコア区切りにしたものと異なる基本名
	/// </summary>
	private static readonly Dictionary<Words, string> baseNames = new Dictionary<Words, string>()
	{
		{ Words.Back, "say_back" },
		{ Words.Close, "say_close" },
		{ Words.Cosplay, "say_cosplay" },
		{ Words.KamenRun, "actionkamen_run" },
		{ Words.Notice, "say_notice" },
		{ Words.Tutorial, "say_tutorial" },
	};

	/// <summary>
	/// Created on first lookup and filled once per word, empty lists included. Entries are never
	/// rebuilt.
	/// </summary>
	private static Dictionary<Words, List<string>> groups;

	public static void PlayVoice(string name)
	{
		AudioPlayer.PlayVOICE(name);
	}

	/// <summary>
	/// Plays the base name itself, never a variant; for example, Close plays "say_close".
	/// </summary>
	public static void PlayVoice(Words words)
	{
		PlayVoice(GetBaseName(words));
	}

	public static void PlaySingleVoice(string name)
	{
		AudioPlayer.PlaySingleVOICE(name);
	}

	public static void PlaySingleVoice(Words words)
	{
		PlaySingleVoice(GetBaseName(words));
	}

	public static void PlayDelayedVoice(string name, float delayed)
	{
		AudioPlayer.PlayDelayedVOICE(name, delayed);
	}

	public static void RandomPlayVoice(Words words)
	{
		PlayVoice(GetRandomAudioName(words));
	}

	public static void RandomPlaySingleVoice(Words words)
	{
		PlaySingleVoice(GetRandomAudioName(words));
	}

	public static void RandomPlayDelayedVoice(Words words, float delayed)
	{
		PlayDelayedVoice(GetRandomAudioName(words), delayed);
	}

	/// <summary>
	/// 単語の候補から1つ選ぶ。候補が無ければ基本名を返す。
	/// </summary>
	public static string GetRandomAudioName(Words words)
	{
		List<string> names = GetGroup(words);
		if (names.Count == 0)
		{
			return GetBaseName(words);
		}
		// The upper bound of the int overload is exclusive, so the index runs from 0 to Count - 1.
		return names[Random.Range(0, names.Count)];
	}

	private static string GetBaseName(Words words)
	{
		string name;
		if (baseNames.TryGetValue(words, out name))
		{
			return name;
		}
		// 例: SayGohoubi → say_gohoubi
		return Regex.Replace(words.ToString(), "(?<=[a-z0-9])([A-Z])", "_$1").ToLower();
	}

	private static List<string> GetGroup(Words words)
	{
		if (groups == null)
		{
			groups = new Dictionary<Words, List<string>>();
		}
		List<string> names;
		if (groups.TryGetValue(words, out names))
		{
			return names;
		}

		names = new List<string>();
		// For "say_close" this matches "say_close", "say_close_a" and "say_close_12", but not
		// "say_close_ab" or "say_close_A".
		Regex pattern = new Regex("^" + Regex.Escape(GetBaseName(words)) + "(_([a-z]|[0-9]+))?$");
		AudioList audioList = Resources.Load<AudioList>("AudioXLS/AudioList");
		// With no "voice" sheet, the word caches an empty list, so GetRandomAudioName falls back
		// to the base name.
		AudioList.Sheet sheet = audioList.sheets.Find(s => s.name == "voice");
		if (sheet != null)
		{
			foreach (AudioList.Param param in sheet.list)
			{
				if (pattern.IsMatch(param.name))
				{
					names.Add(param.name);
				}
			}
		}
		groups[words] = names;
		return names;
	}
}
