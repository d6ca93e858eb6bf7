/*
 * Builds the text posted to an SNS for several game events, each method reading the player ID or
 * nickname from GameData.userData and formatting a localized message through L10n. Each method
 * assembles its result the same way by SNS type: Twitter gets message, official URL and hashtag
 * line; Line gets message and URL; Facebook, or any other value, gets the message alone. The URL
 * comes from the Url/Official config entry, and the hashtag line is localized through L10n.Get.
 */
using UnityEngine;

/// <summary>
/// SNSで使用するメッセージ文言の取得クラス
/// </summary>
public class SNSMessage {
	public enum SNSType {
		Facebook,
		Twitter,
		Line,
	}

	/// <summary>
	/// 招待のメッセージを取得
	/// </summary>
	/// <param name="snsType"></param>
	/// <returns></returns>
	public static string GetInviteSNSMessage(SNSType snsType) {
		// The invite text embeds the player ID, while the other messages use the nickname.
		var playerID = GameData.userData.GetString(Api.Key.PlayerID);
		var message = L10n.Format("『クレヨンしんちゃん』の誰でもカンタンに遊べるジャンプアクションゲームだゾ！【プレイヤーID：{0}】入力できんのたまをゲットだゾ！" , playerID);
		// The leading newline puts the URL on its own line after the message; the hashtag string
		// starts with a newline for the same reason.
		var url = string.Format("\n{0}", Config.Get("Url", "Official"));
		var tag = L10n.Get("\n#カスカベランナー #クレヨンしんちゃん");

		// Facebook is listed explicitly here but gets the same result as the default branch.
		switch (snsType) {
		case SNSType.Facebook:
			return message;
		case SNSType.Line:
			return string.Format("{0}{1}", message, url);
		case SNSType.Twitter:
			return string.Format("{0}{1}{2}", message, url, tag);
		default:
			return message;
		}
	}
	
	/// <summary>
	/// 最高記録更新時のメッセージを取得
	/// </summary>
	/// <param name="snsType"></param>
	/// <returns></returns>
	public static string GetRecordUpdateSNSMessage(SNSType snsType) {
		var name = GameData.userData.GetString(Api.Key.Nickname);
		var message = L10n.Format("{0}さんが、さいこうきろくを更新したゾ！！すぐ確認してみれば～" , name);
		var url = string.Format("\n{0}", Config.Get("Url", "Official"));
		var tag = L10n.Get("\n#カスカベランナー #クレヨンしんちゃん");

		// Facebook falls to the default branch and receives only the message.
		switch (snsType) {
		case SNSType.Line:
			return string.Format("{0}{1}", message, url);
		case SNSType.Twitter:
			return string.Format("{0}{1}{2}", message, url, tag);
		default:
			return message;
		}
	}
	
	/// <summary>
	/// 最高記録挑戦開始時のメッセージを取得
	/// </summary>
	/// <param name="snsType"></param>
	/// <returns></returns>
	public static string GetRecordStaySNSMessage(SNSType snsType) {
		var name = GameData.userData.GetString(Api.Key.Nickname);
		var message = L10n.Format("{0}さんが、さいこうきろくに挑戦中だゾ！！じゃ、そゆことで～" , name);
		var url = string.Format("\n{0}", Config.Get("Url", "Official"));
		var tag = L10n.Get("\n#カスカベランナー #クレヨンしんちゃん");

		switch (snsType) {
		case SNSType.Line:
			return string.Format("{0}{1}", message, url);
		case SNSType.Twitter:
			return string.Format("{0}{1}{2}", message, url, tag);
		default:
			return message;
		}
	}
	
	/// <summary>
	/// ランキング更新時のメッセージを取得
	/// </summary>
	/// <param name="snsType"></param>
	/// <param name="rankStr"></param>
	/// <returns></returns>
	public static string GetRankingUpSNSMessage(SNSType snsType, string rankStr = "", string rankingClassName = "") {
		// rankStr and rankingClassName default to empty strings, so omitting them leaves blanks in
		// the sentence.
		var name = GameData.userData.GetString(Api.Key.Nickname);
		// Arguments fill {0} nickname, {1} class name, {2} rank, in that order.
		var message = L10n.Format("{0}さんが、{1}クラスのごきんじょランキング{2}位に上がったゾ！！やりましたな～！" , name, rankingClassName, rankStr);
		var url = string.Format("\n{0}", Config.Get("Url", "Official"));
		var tag = L10n.Get("\n#カスカベランナー #クレヨンしんちゃん");

		switch (snsType) {
		case SNSType.Line:
			return string.Format("{0}{1}", message, url);
		case SNSType.Twitter:
			return string.Format("{0}{1}{2}", message, url, tag);
		default:
			return message;
		}
	}
	
	/// <summary>
	/// ランキングレベルアップ時のメッセージを取得
	/// </summary>
	/// <param name="snsType"></param>
	/// <returns></returns>
	public static string GetRankUpSNSMessage(SNSType snsType) {
		var name = GameData.userData.GetString(Api.Key.Nickname);
		var message = L10n.Format("{0}さんが、ランクアップしたゾ！！うほほ～い！" , name);
		var url = string.Format("\n{0}", Config.Get("Url", "Official"));
		var tag = L10n.Get("\n#カスカベランナー #クレヨンしんちゃん");

		switch (snsType) {
		case SNSType.Line:
			return string.Format("{0}{1}", message, url);
		case SNSType.Twitter:
			return string.Format("{0}{1}{2}", message, url, tag);
		default:
			return message;
		}
	}
	
	/// <summary>
	/// ランキング結果時のメッセージを取得
	/// </summary>
	/// <param name="snsType"></param>
	/// <param name="rankStr"></param>
	/// <returns></returns>
	public static string GetRankingResultSNSMessage(SNSType snsType, string rankStr = "", string rankingClassName = "") {
		var name = GameData.userData.GetString(Api.Key.Nickname);
		var message = L10n.Format("{0}さんは、{1}のごきんじょランキング{2}位だゾ！次もがんばれば～？" , name, rankingClassName, rankStr);
		var url = string.Format("\n{0}", Config.Get("Url", "Official"));
		var tag = L10n.Get("\n#カスカベランナー #クレヨンしんちゃん");

		switch (snsType) {
		case SNSType.Line:
			return string.Format("{0}{1}", message, url);
		case SNSType.Twitter:
			return string.Format("{0}{1}{2}", message, url, tag);
		default:
			return message;
		}
	}
}
