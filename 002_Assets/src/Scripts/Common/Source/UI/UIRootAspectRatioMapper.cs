/*
 * Sizes the UI to the reference resolution for the current aspect ratio: UIRoot is set to fixed
 * size, with the manual, minimum and maximum heights all equal to the table's height, such as 768
 * for 16:9 or 1024 for 5:4.
 */
using UnityEngine;

[RequireComponent(typeof(UIRoot))]
public class UIRootAspectRatioMapper : MonoBehaviour
{
	private UIRoot m_uiRoot;

	private void Awake()
	{
		OnApplicationPause(false);
		m_uiRoot = GetComponent<UIRoot>();
		AspectRatio aspectRatio = AspectRatios.GetAspectRatio();
		Debug.Log("Current AspectRatio:" + aspectRatio);
		AspectRatioResolution aspectResolution = AspectRatioResolution.GetAspectResolution(aspectRatio);
		m_uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
		m_uiRoot.manualHeight = (int)aspectResolution.m_aspectHeight;
		m_uiRoot.minimumHeight = (int)aspectResolution.m_aspectHeight;
		m_uiRoot.maximumHeight = (int)aspectResolution.m_aspectHeight;
	}

	private void OnApplicationPause(bool pauseStatus)
	{
	}
}
