/*
 * Forwards a prepared message to the Facebook, Twitter or LINE plugin and returns that plugin's
 * bool result.
 */
using UnityEngine;

/// <summary>
/// SNSにwebviewで用意したURLを投稿する汎用クラス
/// サムネイルやタイトルなどの情報はサーバー側で取得してコンテンツを作る必要あり。
/// OGP（Open Graph Protocol）の設置が必要
/// </summary>
public class SnsPlugin {
	/// <summary>
	/// Tweet intent URL with {0} for the text.
	/// </summary>
	public static string twitterURL = "https://twitter.com/intent/tweet?&text={0}";
	public static bool FacebookStart(string message) {
		return FacebookPlugin.FacebookStart(message);
	}
	public static bool TwitterStart(string message) {
		return TwitterPlugin.TwitterStart(message);
	}
	public static bool LineStart(string message) {
		return LinePlugin.LineStart(message);
	}
}
