/*
 * Builds client requests to the web API and names the fields and failure codes of its responses.
 * Each RequestApi member's name is also the URL path of that request, Key holds response field
 * names, and FailedCode holds failure numbers. A caller gets an ApiBase from Factory, adds its own
 * values with SetHash, then reads SendUrl and SendParams. SendParams rebuilds its dictionary on
 * every call: device and version fields first, then the request's own values, which replace any
 * common field with the same key.
 */
using System.Collections.Generic;

/// <summary>
/// Web APIの定義
/// リクエストの種類、応答のキー、失敗コードと、送信するURL・パラメータの生成
/// </summary>
public static class Api
{
	// リクエストの種類（URLのパスはこの名前）
	public enum RequestApi
	{
		/// <summary>
		/// SendUrl appends the member's name, not its number, to the base URL. Renaming a member
		/// changes the endpoint it calls; reordering members does not.
		/// </summary>
		Login,
		GetMasterDataApart,
		Language,
		LocalizeDictionary,
		LocalizeTerms,
		NgWord,
		Register,
		TakeoverRalbenor,
		LoginCheck,
		InBoxInquiry,
		FriendInquiry,
		LoadingAnnounce,
		LoadingAnnounceList,
		MaintenanceStatus,
		CheckOverDate,
		UserInfoGet,
		UserEquipUpdate,
		DebugUpdate,
		PushStatus,
		MasterServer,
		ConsumeCoin,
		ConsumeMedal,
		ConsumeCoinMutate,
		ConsumeCoinSupporter,
		MutateKind,
		GetPackageDeal,
		BuyPackageDeal,
		GachaData,
		GachaMedal,
		GachaCoin,
		BargainCondition2,
		BargainGacha,
		BargainScoreMessage,
		GetPresent,
		PresentSend,
		PresentSendGift,
		FriendDetail,
		FriendRequest,
		FriendUpdate,
		FriendSearch,
		InviteCode,
		GetAuthorizationCode,
		EnterAuthorizationCode,
		TransferUser,
		GetSupporterCondition,
		GetSupporterLevel,
		SupporterLevel,
		YellSeatRelease,
		VideoRewardInfo,
		VideoRewardGet,
		RunVideoRewardInfo,
		RunVideoRewardGet,
		UserRunStart,
		RunDataUpdate,
		GetEffectParams,
		CharacterInfo,
		ScoreRegister,
		GalaxyData,
		GalaxyMasters,
		GalaxyScoreRegister,
		BattleCoupon,
		GetMission,
		BattleStart,
		BattlePartHistory,
		BattleFinalHistory,
		PaymentCoin,
	}

	// 応答のキー
	public static class Key
	{
		/// <summary>
		/// These strings are the exact field names, so changing a value stops that field from
		/// matching.
		/// </summary>
		public const string UserID = "user_id";
		public const string PlayerID = "player_id";
		public const string RalbenorID = "ralbenor_id";
		public const string Nickname = "nickname";
		public const string Level = "level";
		public const string Exp = "exp";
		public const string HP = "hp";
		public const string LastHealTime = "last_heal_time";
		public const string CoinPurchase = "coin_purchase";
		public const string CoinGive = "coin_give";
		public const string CoinSum = "coin_sum";
		public const string Medal = "medal";
		public const string EquipCardID = "equip_card_id";
		public const string EquipCardLevel = "equip_card_lv";
		public const string EquipCharacterID = "equip_character_id";
		public const string EquipCharacterLevel = "equip_character_lv";
		public const string MutateCardID = "mutate_card_id";
		public const string MutateCardLevel = "mutate_card_lv";
		public const string Mutated = "mutated";
		public const string Card = "card";
		public const string Character = "character";
		public const string Item = "item";
		public const string AdultCharacter = "adult_character";
		public const string HiPoint = "hi_point";
		public const string HiDistance = "hi_distance";
		public const string HiMedal = "hi_medal";
		public const string TotalPlay = "total_play";
		public const string TotalBattle = "total_battle";
		public const string BattleEnable = "battle_enable";
		public const string BattleOpen = "battle_open";
		public const string GachaPackEnable = "gacha_pack_enable";
		public const string GachaLastCountMedal = "gacha_last_count_medal";
		public const string GachaLastCountCoin = "gacha_last_count_coin";
		public const string GachaMasterData = "gacha_master_data";
		public const string InvitedAt = "invited_at";
		public const string BargainPoint = "bargain_point";
		public const string BargainPointBefore = "bargain_point_before";
		public const string BargainTotalPoint = "bargain_total_point";
		public const string BargainDailySwitchUnixTime = "bargain_daily_switch_unix_time";
		public const string BargainOpenDialog = "bargain_open_dialog";
		public const string BargainLimitOver = "bargain_limit_over";
		public const string Friend = "friend";
		public const string Receive = "receive";
		public const string Send = "send";
		public const string FriendMax = "friend_max";
		public const string Ranking = "ranking";
		public const string RankingResult = "ranking_result";
		public const string RankingStatus = "ranking_status";
		public const string UserLeague = "user_league";
		public const string IsUserLeague = "is_user_league";
		public const string AdultEnable = "adult_enable";
		public const string YellSeat = "yell_seat";
		public const string YellSeatReleaseInfo = "yell_seat_release_info";
		public const string YellSeatOpenDialog = "yell_seat_open_dialog";
		public const string YellSeat1AdultId = "yell_seat1_adult_id";
		public const string YellSeat1ItemId = "yell_seat1_item_id";
		public const string YellSeat1Level = "yell_seat1_level";
		public const string YellSeat2AdultId = "yell_seat2_adult_id";
		public const string YellSeat2ItemId = "yell_seat2_item_id";
		public const string YellSeat2Level = "yell_seat2_level";
		public const string YellSeat3AdultId = "yell_seat3_adult_id";
		public const string YellSeat3ItemId = "yell_seat3_item_id";
		public const string YellSeat3Level = "yell_seat3_level";
		public const string MissionKind = "mission_kind";
		public const string MissionNotice = "mission_notice";
		public const string MissionList = "mission_list";
		public const string UserMission = "user_mission";
		public const string CurrentMission = "current_mission";
		public const string MissionStartDate = "mission_start_at";
		public const string MissionEndDate = "mission_end_at";
		public const string MissionNextDate = "mission_next_at";
		public const string MissionClear = "mission_clear";
		public const string MissionResult = "mission_result";
		public const string MissionScoreCurrent = "mission_score_current";
		public const string MissionId = "mission_id";
		public const string MissionTypeId = "mission_type_id";
		public const string Rank = "rank";
		public const string Threshold = "threshold";
		public const string IsCleared = "is_clear";
		/// <summary>
		/// This holds the same string as DailyMissionTypeId, so the two constants read the same
		/// field.
		/// </summary>
		public const string DailyMissionSeriesId = "series_id";
		public const string DailyMissionWeekDayId = "weekday_id";
		/// <summary>
		/// Its string is the same as MissionTypeId's, and DailyMissionThreshold's is the same as
		/// Threshold's.
		/// </summary>
		public const string DailyMissionTypeId = "mission_type_id";
		public const string DailyMissionRank = "mission_rank";
		public const string DailyMissionThreshold = "threshold";
		public const string ExtraMissionTypeId = "extra_mission_type_id";
		public const string ExtraMissionRank = "extra_mission_rank";
		public const string ExtraMissionTheshold = "extra_mission_threshold";
		public const string MissionTitle = "mission_title";
		public const string MissionExtra = "mission_extra";
		public const string MissionData = "mission_data";
		public const string MissionCategoryCount = "category_count";
		public const string MissionBingoCount = "bingo_count";
		public const string MissionExtraData = "mission_extra_data";
		public const string MissionExtraCategory = "mission_extra_category";
		public const string MissionExtraOpen = "mission_extra_open";
	}

	// 失敗コード（NONEは成功）
	public enum FailedCode
	{
		/// <summary>
		/// The numbers are set explicitly and have gaps, for example from 6 to 11. Casting an int
		/// with no member, such as 7, gives an unnamed enum value and does not throw.
		/// </summary>
		NONE = 0,
		ServerMaintenacne = 1,
		AppVersionUp = 2,
		MasterVersionUp = 3,
		AccountBanned = 4,
		ApiDataMigrationError = 5,
		AppOverDate = 6,
		UndefinedUuId = 11,
		NgWordReject = 12,
		AuthCodeNotFound = 21,
		AuthCodeSamePlayer = 22,
		OwnerFriendMax = 31,
		SenderFriendMax = 32,
		GachaMedalMinus = 41,
		GachaMedalComplete = 42,
		GachaCoinMinus = 43,
		GachaCoinComplete = 44,
		GachaBargainComplete = 45,
		InviteCodeLimitOrAlwaysRegist = 51,
		InviteCodeCpOverLimit = 52,
		InviteCodeSerialAlwaysReceive = 53,
		InviteCodeCpAlwaysUse = 54,
		InviteCodeSerialAlwaysUse = 55,
		PresentNotFound = 61,
		PresentTensionDaliyLimit = 62,
		PresentSendUserNotFound = 63,
	}

	// ユーザデータのキー
	public struct DataKey
	{
		/// <summary>
		/// Both implicit conversions let a string be passed where a DataKey is expected and read
		/// back as one. default(DataKey) holds no key and converts to null.
		/// </summary>
		private string key;

		public static implicit operator DataKey(string key)
		{
			return new DataKey { key = key };
		}

		public static implicit operator string(DataKey dataKey)
		{
			return dataKey.key;
		}
	}

	// 走行で使うアイテム（additionalStoreのキー）
	public static class UseItem
	{
		public const string Rocket = "use_rocket";
		public const string Barrier = "use_barrier";
		public const string LastSpart = "use_last_spart";
		public const string RocketMoney = "use_rocket_money";
		public const string BarrierMoney = "use_barrier_money";
		public const string LastSpartMoney = "use_last_spart_money";
	}

	// additionalStoreのキー
	public static class AdditionalStoreKey
	{
		public const string MenuAccession = "menu_accession";
	}

	/// <summary>
	/// 1リクエスト分のURLとパラメータ
	/// </summary>
	public class ApiBase
	{
		private RequestApi api;
		/// <summary>
		/// Holds this request's own parameters until SendParams merges them. Nothing clears it, so
		/// values from every SetHash call stay.
		/// </summary>
		private Dictionary<string, object> hash = new Dictionary<string, object>();

		public ApiBase(RequestApi api)
		{
			this.api = api;
		}

		/// <summary>
		/// Each value is boxed into object, and a key already present takes the newer value. Calls
		/// add up, so two calls with disjoint keys send both sets. A null dictionary throws in the
		/// foreach.
		/// </summary>
		public void SetHash<T>(Dictionary<string, T> data)
		{
			foreach (var pair in data) {
				hash[pair.Key] = pair.Value;
			}
		}

		public string SendUrl()
		{
			// The enum is formatted by its name with no separator added, so any slash must already
			// end the configured value. For example, UserInfoGet gives the "Url"/"Api" setting
			// followed by "UserInfoGet".
			return Config.Get("Url", "Api") + api;
		}

		// 全リクエスト共通の端末情報に、リクエスト毎のパラメータを加える
		public object SendParams()
		{
			// A new dictionary on each call leaves hash unchanged, so SendParams can be called
			// again with the same result apart from the live fields.
			var param = new Dictionary<string, object>();
			param["uuid"] = Uuid.Get();
			param["app_player_id"] = GameData.appPlayerId;
			param["version"] = Config.Get("Application", "Version");
			// Sends 0 as the master version while GameData.masterData is null.
			param["master_version"] = GameData.masterData == null ? 0 : GameData.masterData.GetMasterVersion();
			// The language is sent as the enum's integer value, not its name.
			param["lang"] = (int)Util.L10nLangCode();
			// These are copied after the common fields, so a SetHash key such as "version" or
			// "uuid" replaces the common value.
			foreach (var pair in hash) {
				param[pair.Key] = pair.Value;
			}
			// The returned object is the Dictionary<string, object> built above.
			return param;
		}
	}

	/// <summary>
	/// Each call returns a separate ApiBase whose parameter table starts empty.
	/// </summary>
	public static ApiBase Factory(RequestApi api)
	{
		return new ApiBase(api);
	}
}
