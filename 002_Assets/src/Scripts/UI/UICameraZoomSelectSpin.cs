using UnityEngine;

/// <summary>
/// The camera zoom setting of the pause menu (one spin item a zoom of the game settings).
/// </summary>
public class UICameraZoomSelectSpin : UISpinSelect
{
	protected override void Start()
	{
		base.Start();
		// Opens on the zoom index already held in the game settings.
		SetActiveRow(GameSettings.Current.cameraSelectedZoomIndex);
	}

	protected override void OnSpinChange(GameObject go)
	{
		// The row index is stored as the zoom index, so the rows must follow the order of the
		// settings' zooms.
		GameSettings.Current.SetSelectedCameraZoom(Index);
	}
}
