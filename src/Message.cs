/// <summary>
/// L10n.Get に渡す文言キー
/// 辞書に無いキーはそのまま表示される。
/// </summary>
public static class Message
{
	/// <summary>
	/// Each constant holds its own name as text, so L10n.Get looks up that exact string.
	/// </summary>
	public const string KEY_559_SCORE = "KEY_559_SCORE";
	public const string KEY_568_NEXT_CLASS = "KEY_568_NEXT_CLASS";
	public const string KEY_578_CLASS_UP_TERM = "KEY_578_CLASS_UP_TERM";
	public const string KEY_579_YOUR_CLASS = "KEY_579_YOUR_CLASS";
}
