/// <summary>
/// ガチャ結果のレア度（結果データの "rare" の値）
/// </summary>
public enum GachaResultRare
{
	N = 1,
	R = 2,
	SR = 3,
	SSR = 4,
	SP = 9,
}
