/*
 * Static helpers that send career-menu analytics events through StaticAnalyticsHandler, and do
 * nothing when no handler instance exists. Each event carries one named parameter (a screen, shop
 * item or IAP item name) plus context values such as matches played, player level or cash balance.
 * All keys are enum values turned into strings with ToString.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Wrapper class for all analytics events registered in the game
/// </summary>
public static class CareerMenuAnalytics
{
	/// <summary>
	/// Matches played is passed as a direct key/value pair here, not in a Hashtable.
	/// </summary>
	public static void RegisterScreenVisited(string screenName) {
		
		if (StaticAnalyticsHandler.HasInstance) 
			StaticAnalyticsHandler.RegisterEvent
					(
						EAnalyticsEvents.SCREEN_VISITED.ToString(), 
						EAnalyticsParameters.SCREEN_NAME.ToString(), screenName,
						EAnalyticsVariables.MATCHES_PLAYED.ToString(), DatabaseManager.Instance.GetTotalMatchesPlayed()
					);
	}
	
	public static void RegisterStatisticsShopItem(string shopItemName) {
		
		if (StaticAnalyticsHandler.HasInstance) {
			Hashtable evemtVars = new Hashtable();
			evemtVars.Add(EAnalyticsVariables.MATCHES_PLAYED.ToString(), DatabaseManager.Instance.GetTotalMatchesPlayed());
			evemtVars.Add(EAnalyticsVariables.CASH_BALANCE.ToString() ,CareerManager.PlayerData.ManagerData.money);
						
			StaticAnalyticsHandler.RegisterEvent
					(EAnalyticsEvents.SHOP_ITEM_PURCHASED.ToString(), 
						EAnalyticsParameters.SHOP_ITEM_NAME.ToString(), shopItemName, 
						evemtVars
					);
		}
	}
	
	public static void RegisterStatisticsIAPItem(string shopItemName) {
		
		if (StaticAnalyticsHandler.HasInstance) {
			Hashtable eventVars = new Hashtable();
			// The level key comes from EAnalyticsParameters, while cash uses EAnalyticsVariables.
			eventVars.Add(EAnalyticsParameters.PLAYER_LEVEL.ToString(), CareerManager.PlayerData.ManagerData.level);
			eventVars.Add(EAnalyticsVariables.CASH_BALANCE.ToString() ,CareerManager.PlayerData.ManagerData.money);
			
			StaticAnalyticsHandler.RegisterEvent
					(
						EAnalyticsEvents.IAP_COMPLETE.ToString(), 
						EAnalyticsParameters.IAP_ITEM_NAME.ToString(), shopItemName, 
						eventVars
					);
		}
	}
}
