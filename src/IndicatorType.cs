/// <summary>
/// Indicator periods: Daily is 0 and Weekly is 1.
/// </summary>
public enum IndicatorType
{
	Daily = 0,
	Weekly
}
