/// <summary>
/// ガチャ結果のレア度（結果データの "rare" の値）
/// </summary>
public enum GachaResultRare
{
	R = 2,
}
