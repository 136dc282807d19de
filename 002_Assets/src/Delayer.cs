using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Calls an action after a number of frames or seconds (of game time). The delays belong to the scene: loading
/// another scene drops them.
/// </summary>
public class Delayer : MonoBehaviour
{
	private static Delayer s_instance							= null;

	private static Delayer Instance
	{
		get
		{
			if (s_instance == null)
			{
				// Made on first use; the object is not kept through scene loads, so a later
				// scene's first delay makes a new one.
				s_instance = new GameObject("Delayer").AddComponent<Delayer>();
			}

			return s_instance;
		}
	}

	public static void Delay(int frames, Action action)
	{
		Instance.StartCoroutine(DelayRoutine(frames, action));
	}

	public static void Delay(float seconds, Action action)
	{
		Instance.StartCoroutine(DelayRoutine(seconds, action));
	}

	private static IEnumerator DelayRoutine(int frames, Action action)
	{
		// With zero or fewer frames the action runs at once, inside StartCoroutine.
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}

		action();
	}

	private static IEnumerator DelayRoutine(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);

		action();
	}
}
