/// <summary>
/// Starts at 1, so 0 is not a valid state.
/// </summary>
public enum GameState
{
	Ready = 1,
	DealerInit,					// 덱에서 돌아왔을때	
	DealerCardSpread,
	DealerSetEnd,
	Start,
}

/// <summary>
/// None is 0, so an unset value reads as an unknown game.
/// </summary>
public enum GameType
{
	None = 0,		// 일반(unknown)
	Mission,		// 반드시 해야하는 게임
	HighScore,		// 출시예정인 기본 게임(High Score)
	TimeAttack,		// 출시예정인 기본 게임(Time Attack)
	Replay,			// 다시보기용
}

public enum GameSubType
{
	None = 0,
	Match,
}

/// <summary>
/// RT_COUNT must stay last so it equals the number of response states.
/// </summary>
public enum ResponseType
{
	RT_READY = 0,
	RT_CONNECT,
	RT_STAND_READY,
	
	RT_SUCCESS,
	RT_ERROR,
	
	RT_COUNT

}
