/// <summary>
/// キャラクター素データの区分
/// 景品データの kind / rare と比べる値。
/// </summary>
public class CharacterRaw
{
	/// <summary>
	/// 種別
	/// </summary>
	public enum CATEGORY
	{
		PAIR = 2,
	}

	/// <summary>
	/// レア度（最上位がプラチナ）
	/// </summary>
	public enum RARITY
	{
		PLATINUM = 4,
	}
}
