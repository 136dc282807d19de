/*
 * Holds static, writable global settings, with a native reference resolution of 1024 by 768.
 */
using UnityEngine;

public class Settings 
{
	public static string BaseURL			= "http://projects.studio.example/clients/project";
	public static string Version			= "0.1";
	public static Vector2 NativeResolution	= new Vector2(1024, 768);
	public static string WebUsername		= string.Empty;
	public static string WebPassword		= string.Empty;
}
