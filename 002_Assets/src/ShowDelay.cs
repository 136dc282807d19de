/*
 * Keeps the target hidden and reveals it each time this component is enabled: after a frame count
 * if one is set, else after a time, else at once, with an optional alpha fade-in. Disabling hides
 * it again and cuts any fade.
 */
using UnityEngine;

public class ShowDelay : MonoBehaviour
{
	public int frames = -1;
	public float time = -1;
	public float fadeInTime = -1;

	public GameObject target = null;

	private bool isAboutToShow = false;
	private bool hasShown = false;

	void Awake()
	{
		target.SetActive(false);
	}

	void OnEnable()
	{
		// Stops a second delay from starting while one is still pending.
		if(isAboutToShow)
			return;
		isAboutToShow = true;

		if(frames > 0)
		{
			Delayer.Delay(frames, () => {
				Show();
			});
		}
		else if(time > 0)
		{
			Delayer.Delay(time, () => {
				Show();
			});
		}
		else
		{
			Show();
		}
	}

	void OnDisable()
	{
		if(hasShown)
		{
			TweenAlpha ta = TweenAlpha.Begin(target, 0, 0.0f);
			if(ta != null)
			{
				Destroy(ta);
			}
		}
		hasShown = false;
		target.SetActive(false);
	}

	void Show()
	{
		if(!hasShown)
		{
			target.SetActive(true);
			if(fadeInTime > 0)
			{
				TweenAlpha.Begin(target, fadeInTime, 0.0f, 1.0f);
			}
		}
		isAboutToShow = false;
		hasShown = true;
	}
}
