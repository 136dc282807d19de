/*
 * Edit-mode tool: ticking stepUp or stepDown in the inspector shifts the depth of every UIWidget
 * under this object, including inactive ones, by one on the next Update, then clears the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WidgetDepthStepper : MonoBehaviour
{
	public bool stepUp;

	public bool stepDown;

	private void Update()
	{
		if (stepUp)
		{
			StepWidgets(1);
			stepUp = false;
		}
		if (stepDown)
		{
			StepWidgets(-1);
			stepDown = false;
		}
	}

	private void StepWidgets(int steps)
	{
		UIWidget[] widgets = base.gameObject.GetComponentsInChildren<UIWidget>(true);
		foreach (UIWidget widget in widgets)
		{
			widget.depth += steps;
		}
	}
}
