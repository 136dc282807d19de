using UnityEngine;

/// <summary>
/// The graphics effects setting (one spin item a type), kept in the player's prefs; the match's builders read SelectedType.
/// </summary>
public class UIGraphicsFXSpinSelect : UISpinSelect
{
	public enum EType
	{
		Normal,
		Reduced
	}

	private const string c_prefsKey = "graphics_fx_type";

	public static EType SelectedType
	{
		// Normal until a value has been stored.
		get { return (EType)PlayerPrefs.GetInt(c_prefsKey, (int)EType.Normal); }
		set { PlayerPrefs.SetInt(c_prefsKey, (int)value); }
	}

	protected override void OnPreShow()
	{
		base.OnPreShow();
		SetActiveRow((int)SelectedType);
	}

	protected override void OnSpinChange(GameObject go)
	{
		// The row index is cast straight to EType, so the rows must follow the enum's order.
		SelectedType = (EType)Index;
	}
}
