/// <summary>
/// Kinds of error popup, implicitly numbered 0 to 2 in declared order.
/// </summary>
public enum ErrorPopupType
{
	GameEnd,
	RetryAndGameEnd,
	Advice
}
