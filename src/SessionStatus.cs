/// <summary>
/// Names the session stages in order, from before the session through lobby and round to the game
/// result.
/// </summary>
public enum SessionStatus
{
	BeforeSession,
	Standby,
	WaitConnect,
	InLobby,
	GamePrepare,
	WaitForReady,
	InRound,
	GameResult,
}
