using UnityEngine;

/// <summary>
/// Debug output with extras: an error with the stack that led to it when asked.
/// </summary>
public static class DebugEx
{
	public static void Error( string message, bool withStackTrace = false )
	{
		// Appends the current call stack on a new line only when asked.
		Debug.LogError( withStackTrace ? message + "\n" + System.Environment.StackTrace : message );
	}
}
