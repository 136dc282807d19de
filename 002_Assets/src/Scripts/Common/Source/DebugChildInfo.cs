/*
 * Draws a red gizmo sphere of radius size at each leaf transform under this object; a transform
 * that has children is only recursed into and gets no sphere itself.
 */
using UnityEngine;

public class DebugChildInfo : MonoBehaviour
{
	public float size = 1f;

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		DrawItem(base.transform);
	}

	private void DrawItem(Transform t)
	{
		if (t.childCount > 0)
		{
			for (int i = 0; i < t.childCount; i++)
			{
				DrawItem(t.GetChild(i));
			}
		}
		else
		{
			Gizmos.DrawSphere(t.position, size);
		}
	}
}
