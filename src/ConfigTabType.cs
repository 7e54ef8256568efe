/// <summary>
/// Config screen tabs numbered from 0: Game, System, then Theme.
/// </summary>
public enum ConfigTabType
{
	Game = 0,
	System,
	Theme,
}
