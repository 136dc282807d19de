/*
 * Holds label and sprite references for showing a player to unlock; UIStorePopup passes the player
 * to Initialize.
 */
using UnityEngine;

public class UIUnlockPlayerContent : MonoBehaviour
{
	public UILabel m_skillLabel;
	public UILabel m_nameLabel;
	public UILabel m_positionLabel;
	public UILabel m_titleLabel;

	public UISprite m_characterSprite;

	[ThisMethodNeedsFixing]
	public void Initialize(PlayerData playerToUnlock, string titleText)
	{
	}
}
