// ShopView under Tab
public enum ShopTabType
{
	Gem = 0,
	Medal,
	Theme,
}
