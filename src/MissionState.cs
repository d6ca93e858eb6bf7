/// <summary>
/// ミッションのクリア状態（ミッション情報の is_clear の値）
/// </summary>
public static class MissionState
{
	public const string IsClear = "1";
}
