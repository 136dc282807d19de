/*
 * Spawns short-lived injury, card or offside markers above a player through a single shared
 * instance. ShowMarker instantiates the chosen prefab as a child and starts a coroutine that waits
 * for the player to stop moving. The coroutine then blinks the marker for m_timeToShowMarker
 * seconds and destroys it. DisableMarkerFor ends a marker early through a per-player flag in
 * m_activeMarkers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// UIPlayerMarkers instantiates markers which fade out after a certain time
public class UIPlayerMarkers : UIPlayerIndicatorBase
{
	public enum EType
	{
		Injury,
		YellowCard,
		RedCard,
        Offside
	}

    public tk2dCamera m_camera;
    public UISprite m_injuryMarkerPrefab;
	public UISprite m_yellowCardMarkerPrefab;
	public UISprite m_redCardMarkerPrefab;
    public UISprite m_offsideMarkerPrefab;
	public float m_timeToShowMarker = 2.0f;
	public float m_markerBlinkInterval = 0.2f;
	/// <summary>
	/// One flag per player shared by all of that player's markers. The first routine to finish
	/// removes the entry, which also stops any other routine still running for that player.
	/// </summary>
	private Dictionary<Player, bool> m_activeMarkers = new Dictionary<Player, bool>();
	
	static public UIPlayerMarkers Instance = null;
	/// <summary>
	/// A second instance destroys its own game object and leaves the first as Instance.
	/// </summary>
	void Awake()
    {
		if (Instance != null)
		{
			Debug.LogError("Can only have one PlayerMarkers!");
			Destroy(gameObject);
			return;
		}

		Instance = this;
    }
	
	public void ShowMarker(EType type, Player player)
	{
		GameObject obj = null;
		switch (type)
		{
			case EType.Injury:
				obj = NGUITools.AddChild<UISprite>(gameObject, m_injuryMarkerPrefab).gameObject;
				break;
				
			case EType.YellowCard:
				obj = NGUITools.AddChild<UISprite>(gameObject, m_yellowCardMarkerPrefab).gameObject;
				break;
				
			case EType.RedCard:
				obj = NGUITools.AddChild<UISprite>(gameObject, m_redCardMarkerPrefab).gameObject;
				break;
                
            case EType.Offside:
                obj = NGUITools.AddChild<UISprite>(gameObject, m_offsideMarkerPrefab).gameObject;
                break;
		}

		// An EType without a case leaves obj null, so nothing is shown.
		if (obj != null)
		{
			HUDAdaptToCameraZoom adaptToCameraZoom = obj.GetComponent<HUDAdaptToCameraZoom>();
			if (adaptToCameraZoom != null)
			{
				adaptToCameraZoom.m_camera = m_camera;
			}

			StartCoroutine(ShowMarkerRoutine(obj, player));	
		}
	}
	
	public void DisableMarkerFor(Player player)
	{
		if (player != null && m_activeMarkers.ContainsKey(player))
		{
			m_activeMarkers[player] = false;
		}
	}
	
	IEnumerator ShowMarkerRoutine(GameObject marker, Player player)
	{
		if (m_activeMarkers.ContainsKey(player))
		{
			m_activeMarkers[player] = true;
		}
		else
		{
			m_activeMarkers.Add(player, true);
		}
		
		float routineTimer = 0.0f;
		float blinkTimer = 0.0f;
			
		PositionObjectAtPlayer(marker, player, m_aboveOffsetPercentage);
		marker.SetActive(false);
		
		// The marker stays hidden until the player's velocity is exactly zero.
		while (player.Physics.Velocity != Vector2.zero)
		{
			yield return null;
		}
		
		marker.SetActive(true);
		
		while (routineTimer < m_timeToShowMarker)
		{
			if (!m_activeMarkers.ContainsKey(player) || 
			    m_activeMarkers[player] == false)
			{
				break;
			}
			
			// Toggles visibility every m_markerBlinkInterval seconds; with 0.2 and 2.0 that is
			// about ten toggles before removal.
			if (blinkTimer >= m_markerBlinkInterval)
			{
				marker.SetActive(!marker.activeSelf);
				blinkTimer = 0.0f;
			}
			
			if (marker.activeSelf)
			{
				PositionObjectAtPlayer(marker, player, m_aboveOffsetPercentage);
			}

			routineTimer += Time.deltaTime;
			blinkTimer += Time.deltaTime;
			
			yield return new WaitForEndOfFrame();
		}
		
		Destroy(marker);
		m_activeMarkers.Remove(player);
	}
}
