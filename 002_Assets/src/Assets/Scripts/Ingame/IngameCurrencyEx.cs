/*
 * Static helpers that format currency as grouped whole numbers, parse such strings back into
 * integers, and compute prices. One price helper applies an accountant discount, and the other
 * scales the current career competition's match earnings and rounds the result up to coarse steps.
 */
using UnityEngine;
using System;

public static class IngameCurrencyEx
{
	/// <summary>
	/// "N0" gives group separators and no decimals, and follows the current culture.
	/// </summary>
	public static string GetFormattedCurrency(int value, bool dotsOnly = false)
	{
		return value.ToString("N0");
	}

	public static int ConvertFormattedCurrency(string formattedCurrency)
	{
		// Commas are stripped first so that output such as "1,234" parses as 1234.
		formattedCurrency = formattedCurrency.Replace(",", string.Empty);

		int value = 0;
		if (int.TryParse(formattedCurrency, out value))
		{
			return value;
		}

		// Any other input is treated as a number followed by a one-character suffix.
		// Convert.ToInt32 throws if the remaining text is not numeric, and an unrecognised suffix
		// returns the number unchanged.
		int lastCharIndex  = formattedCurrency.Length - 1;
		string lastChar    = formattedCurrency.Substring(lastCharIndex);
		int truncedValue   = Convert.ToInt32(formattedCurrency.Substring(0, lastCharIndex));

		if (lastChar == "K")
		{
			truncedValue *= 100;
		}
		else if (lastChar == "M")
		{
			truncedValue *= 100000;
		}

		return truncedValue;
	}

	/// <summary>
	/// For example, a cost of 1000 with a PlayerPriceDiscount of 0.1 gives 900. With no accountant,
	/// the cost is returned unchanged.
	/// </summary>
	public static int GetManagerDependentCost(int cost, int managerLevel, AccountantCoach accountant)
	{
		float levelAdd 		  = 1.0f;
		return Mathf.FloorToInt(cost * levelAdd - (accountant == null ? 0 : accountant.PlayerPriceDiscount * cost));
	}

	public static int GetEarningsDependentCost(float factor)
	{
		if (!CareerManager.InCareer)
		{
			Debug.LogError("Can't use this function out of career!");
			return 1337;
		}

		int maxCost = CareerManager.GetCurrentCompetition().CurrencyEarnings.matchEarnings;
		int roundTo = 1000;
		if (maxCost * factor >= 100000.0f)
		{
			roundTo *= 10;
		}
		// The cost is ceiled, integer-divided into steps of roundTo, and then rounded up to a
		// multiple of five steps. For example, 12345 becomes 12 steps, 12 × 0.2 = 2.4 ceils to 3,
		// and 3 × 5 × 1000 = 15000. Results from 100000 upward use steps of 10000.
		int cost = Mathf.CeilToInt(Mathf.CeilToInt(maxCost * factor) / roundTo * 0.2f) * 5 * roundTo;
		return cost;
	}
}
