/// <summary>
/// Names of the analytics events
/// </summary>
public enum EAnalyticsEvents
{
	SCREEN_VISITED,
	SHOP_ITEM_PURCHASED,
	IAP_COMPLETE,
	MATCH_COMPLETED
}
