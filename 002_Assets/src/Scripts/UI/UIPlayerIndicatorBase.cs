using UnityEngine;

public class UIPlayerIndicatorBase : MonoBehaviour
{
    #region Public properties    // Public properties

    // The corners of the button that will be position at the player position
    public Vector2 m_aboveOffsetPercentage = Vector2.one;
    public Vector2 m_sideOffsetPercentage = Vector2.one;
   
    #endregion

    #region Protected Methods    // Protected methods

    /// <summary>
    /// Static, so the last InitializeOffsets call sets the size for every indicator.
    /// </summary>
    static Vector3 s_spriteSize = Vector2.zero;

    protected virtual void Start()
    {
        
    }

    // Initializes the offset positions for the indicator
    protected void InitializeOffsets(Player player)
    {
        s_spriteSize = player.GetComponent<tk2dSprite>().GetBounds().size;
        // z is zeroed so only width and height feed the offsets.
        s_spriteSize.z = 0;
    }

    // Positions an object at the players current position with the specified offset
    protected void PositionObjectAtPlayer(GameObject gameObject, Player controlledPlayer, Vector2? offsetPercentage = null)
    {
        // Activates the object if needed, then repositions it on every call.
        if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		Vector3 newPosition = controlledPlayer.transform.position;
        // Offsets are fractions of the sprite size: 0.5 on a width of 2 moves 1 unit right. With
        // no offset the player's position is used as is; the public offset fields are not applied
        // here.
        if (offsetPercentage.HasValue)
        {
            newPosition.x += s_spriteSize.x * offsetPercentage.Value.x;
            newPosition.y += s_spriteSize.y * offsetPercentage.Value.y;
        }

		// Converted into the target's parent space, so the object must have a parent.
		gameObject.transform.localPosition = MathHelper.tk2dToNGUILocalPosition(newPosition, gameObject.transform.parent);
	}
    
    /// <summary>
    /// Same as PositionObjectAtPlayer, but for a given point with no offset.
    /// </summary>
    protected void PositionObjectAtPosition(GameObject gameObject, Vector2 position)
    {
        if (!gameObject.activeSelf) {
            gameObject.SetActive(true);
        }
    
        gameObject.transform.localPosition = MathHelper.tk2dToNGUILocalPosition(position, gameObject.transform.parent);
    }

    #endregion
}
