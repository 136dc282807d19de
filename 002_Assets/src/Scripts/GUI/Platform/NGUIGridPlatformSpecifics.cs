using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[RequireComponent(typeof(UIGrid))]
#if UNITY_EDITOR
[ExecuteInEditMode]
#endif

public class NGUIGridPlatformSpecifics : MonoBehaviour
{
	[System.Serializable]
	public class GridCellSizePerPlatform
	{
		public Platform platform;
		public Vector2 cellSize;
		
		public GridCellSizePerPlatform(Platform _platform, Vector2 _cellSize)
		{
			platform = _platform;
			cellSize = _cellSize;
		}
	}
	
	[System.Serializable]
	public class GridCellSizePerAspectRatio
	{
		public AspectRatio aspectRatio;
		public Vector2 cellSize;
		
		public GridCellSizePerAspectRatio(AspectRatio _aspect, Vector2 _cellSize)
		{
			aspectRatio = _aspect;
			cellSize = _cellSize;
		}
	}
	
	public Platform[] restrictPlatform;
	public bool dontResizeWhenGuessing;
	public GridCellSizePerPlatform[] gridCellSizePerPlatform;
	public GridCellSizePerAspectRatio[] gridCellSizePerAspectRatio;
	
	protected virtual void Awake()
	{
		Init();
		ApplySpecifics(Platforms.platform);
	}
	
	public void Init()
	{
		if (restrictPlatform == null)
		{
			restrictPlatform = new Platform[0];
		}
		
		if (gridCellSizePerPlatform == null)
		{
			gridCellSizePerPlatform = new GridCellSizePerPlatform[0];
		}
		
		if (gridCellSizePerAspectRatio == null)
		{
			gridCellSizePerAspectRatio = new GridCellSizePerAspectRatio[0];
		}
	}
	
	public void ApplySpecifics(Platform platform)
	{
		ApplySpecifics(platform, true);
	}
	
	public void ApplySpecifics(Platform platform, bool applyPlatformRestriction)
	{
		if (applyPlatformRestriction)
		{
			bool platformRestrictionResult = ApplyRestrictPlatform(platform);
			if (!platformRestrictionResult)
			{
				return;
			}
		}
		
		ApplyUIGrid(platform);
	}
	
	public virtual bool ApplyRestrictPlatform(Platform platform)
	{
		// Restrict
		if (restrictPlatform != null && restrictPlatform.Length > 0)
		{
			bool valid = false;
			for (int i = 0; i < restrictPlatform.Length; ++i)
			{
				if (platform == restrictPlatform[i])
				{
					valid = true;
					break;
				}
			}

			if (!valid)
			{
				if (!Application.isPlaying)
				{
					return false;
				}
				
				if (Application.isEditor)
				{
					DestroyImmediate(gameObject, true);
				}
				else
				{
					Destroy(gameObject);
				}
				
				return false;
			}
			
			return true;
		}
		
		return true;
	}
	
	public virtual void ApplyUIGrid(Platform platform)
	{
		if (gridCellSizePerPlatform != null)
		{
			bool validResult = false;
			foreach (GridCellSizePerPlatform validation in gridCellSizePerPlatform)
			{
				if (platform == validation.platform)
				{
					validResult = true;
					
					UIGrid grid = GetComponent<UIGrid>();
					if (grid != null)
					{
						grid.cellWidth = validation.cellSize.x;
						grid.cellHeight = validation.cellSize.y;
						grid.repositionNow = true;
					}
					
					break;
				}
			}
			
			if (Platforms.IsPlatformAspectBased(platform.ToString()) || !validResult)
			{
				if (gridCellSizePerAspectRatio != null)
				{
					foreach (GridCellSizePerAspectRatio validation in gridCellSizePerAspectRatio)
					{
						if (AspectRatios.GetAspectRatio() == validation.aspectRatio)
						{
							UIGrid grid = GetComponent<UIGrid>();
							if (grid != null)
							{
								grid.cellWidth = validation.cellSize.x;
								grid.cellHeight = validation.cellSize.y;
								grid.repositionNow = true;
							}
							
							break;
						}
					}
				}
			}
		}
	}
}
