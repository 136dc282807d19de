/*
 * Represents one team entry in the team selection grid. TeamSelectMenu calls Setup to give it a
 * name, a base colour and a locked state, and OnClick passes clicks back to that menu. The menu
 * then marks the entry with Select or Deselect and recolours it with FadeToColor. The selected and
 * player flags are stored here but only the menu changes them. Disabling the object restores the
 * base colours and hides the P/C marker; it does not clear the selected flag.
 */
using UnityEngine;

public class SelectTeamButton : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_playerOrCPULabel;
    public UISprite m_background;

    public float m_fadeColorDuration = 0.5f;
    public float m_blinkDuration = 1.0f;
    public Color m_lockedTeamColor = new Color( 0.144f, 0.144f, 0.144f );
    public Color m_lockedTextColor = new Color( 0.445f, 0.445f, 0.445f );
    public Color m_normalTextColor = new Color( 1.0f, 1.0f, 1.0f );
    
    private TeamSelectMenu m_selectMenu;
    private bool m_isSelected;
    private bool m_isPlayer;
    private bool m_isLocked;

    /// <summary>
    /// Background colour of an unlocked entry, reapplied by SetColors whenever the object is
    /// disabled.
    /// </summary>
    private Color m_startColor = Color.black;

    public string TeamName
    {
        get
        {
            return m_nameLabel.text;
        }
    }

    public bool IsSelected
    {
        get
        {
            return m_isSelected;
        }
    }

    public bool IsPlayer
    {
        get
        {
            return m_isPlayer;
        }
    }

    public bool IsLocked
    {
        get
        {
            return m_isLocked;
        }
    }

    /// <summary>
    /// Must run before OnClick, which relies on the menu reference stored here.
    /// </summary>
    public void Setup( TeamSelectMenu selectMenu, string name, Color startColor, bool isLocked )
    {
        m_selectMenu = selectMenu;
        m_nameLabel.text = name;
        m_startColor = startColor;
        m_isLocked = isLocked;

        DisableVisibleSprites();

        if( m_isLocked )
        {
            // Without an enabled collider the button receives no click events, so a locked entry
            // can never reach TeamSelectMenu.SelectTeam.
            GetComponent<BoxCollider>().enabled = false;
        }

        SetColors();
    }
    
    void SetColors()
    {
        m_nameLabel.color = m_isLocked ? m_lockedTextColor : m_normalTextColor;
        // The colour is set directly rather than faded, so it undoes any FadeToColor result at
        // once.
        m_background.color = m_isLocked ? m_lockedTeamColor : m_startColor;
    }

    void DisableVisibleSprites()
    {
        NGUITools.SetActive( m_playerOrCPULabel.gameObject, false );
    }

    void OnDisable()
    {
        SetColors();
        DisableVisibleSprites();
    }

    public void OnClick()
    {
        m_selectMenu.SelectTeam( m_nameLabel.text, this );
    }

    public void Select( bool isPlayer )
    {
        m_isSelected = true;
        m_isPlayer = isPlayer;

        // "P" marks the player's team and "C" the computer opponent.
        m_playerOrCPULabel.text = m_isPlayer ? "P" : "C";
        NGUITools.SetActive( m_playerOrCPULabel.gameObject, true );
    }

    public void Deselect()
    {
        m_isSelected = false;
        m_isPlayer = false;
        NGUITools.SetActive( m_playerOrCPULabel.gameObject, false ) ;
    }

    public void FadeToColor( Color color )
    {
        // Starts from the current background colour, so a fade that begins during another fade
        // continues from the in-between colour.
        VisualModifier.FadeColor( m_background.gameObject, m_background.color, color, m_fadeColorDuration );
    }
}
