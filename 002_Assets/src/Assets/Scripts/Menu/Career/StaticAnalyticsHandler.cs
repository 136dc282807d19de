/*
 * Keeps one instance alive across scene loads and passes each event, with its parameter and
 * variables, straight to FuseSDK. The static RegisterEvent calls do not use the instance.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Hands the game's analytics events to Fuse
/// </summary>
public class StaticAnalyticsHandler : MonoBehaviour
{
	private static StaticAnalyticsHandler s_instance;

	public static bool HasInstance { get { return s_instance != null; } }

	private void Awake()
	{
		// A later copy destroys its own object, so the first instance stays.
		if (s_instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			s_instance = this;
			DontDestroyOnLoad(s_instance);
		}
	}

	public static void RegisterEvent(string eventName, string paramName, string paramValue, Hashtable variables)
	{
		FuseSDK.RegisterEvent(eventName, paramName, paramValue, variables);
	}

	public static void RegisterEvent(string eventName, string paramName, string paramValue, string variableName, double variableValue)
	{
		FuseSDK.RegisterEvent(eventName, paramName, paramValue, variableName, variableValue);
	}
}
