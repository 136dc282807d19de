using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class NGUIPlatformSpecificsBase : PlatformSpecifics
{
	private Vector2 m_originalBoxSize = Vector2.zero;
	
	protected override void Awake()
	{
		base.Awake();
		
		BoxCollider boxc = GetComponent<BoxCollider>();
		if (boxc != null)
		{
			m_originalBoxSize = boxc.size;
		}
	}
	
	public void MakePixelPerfect()
	{
		ApplySpecifics(Platforms.platform);
	}
	
	public void ApplyBoxColliderScaling()
	{
		ApplyBoxColliderScaling(Vector2.zero);
	}
	
	public virtual void ApplyBoxColliderScaling(Vector2 overrideSize)
	{
		if (scaleBoundingBox.sqrMagnitude > 0f)
		{
			BoxCollider boxc = GetComponent<BoxCollider>();
			if (boxc != null)
			{
				Vector2 originalValue = (overrideSize.sqrMagnitude > 0f ? overrideSize : m_originalBoxSize);
				
				originalValue.x *= 1f + scaleBoundingBox.x;
				originalValue.y *= 1f + scaleBoundingBox.y;
				boxc.size = originalValue;
			}
		}
	}
}
