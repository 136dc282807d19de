/// <summary>
/// Names of the analytics events' parameters
/// </summary>
public enum EAnalyticsParameters
{
	SCREEN_NAME,
	SHOP_ITEM_NAME,
	IAP_ITEM_NAME,
	PLAYER_LEVEL
}
