/*
 * Displays one player row on the substitution screen: name, position, skill total, card and injury
 * markers, and an energy bar, all filled by Setup from the player's static and in-match data. Rows
 * for substituted or banned players are drawn at half alpha and ignore clicks; other clicks pass
 * this button to the callback given to Setup. UpdateEnergyBar refreshes only the bar height for
 * the stored player.
 */
using System;
using UnityEngine;

public class SubstitutionButton : MonoBehaviour
{
    public UILabel m_playerNameLabel;
    public UILabel m_playerPositionLabel;
    public UISprite m_playerPositionBg;
    public UILabel m_playerSkillLabel;
    public UISprite m_background;
    public UISprite m_energyBar;
    public UISprite m_energyBarBg;
    public GameObject m_injuryMarker;
    public UISprite m_cardMarker;
    public GameObject m_iapPrefab;

    public float m_energyBarMax = 30;
    public Color m_healthLowColor = new Color(1f, 1f, 1f, 0.5f);
    public Color m_healthMidColor = new Color(1f, 1f, 1f, 0.5f);
    public Color m_healthHighColor = new Color(1f, 1f, 1f, 0.5f);

    private Player m_player;
    /// <summary>
    /// True when the player was already substituted or is banned; recomputed on every Setup.
    /// </summary>
    private bool m_notValid;
    private bool m_faded;

    private Action<SubstitutionButton> m_clickCallback;

    public Player Player
    {
        get { return m_player; }
    }

    private void OnEnable()
    {
    }

    private void OnDestroy()
    {
        m_clickCallback = null;
    }

    /// <summary>
    /// Stores the callback even when the row is hidden for a null player.
    /// </summary>
    public void Setup(Player player, Action<SubstitutionButton> clickCallback)
    {
        m_clickCallback = clickCallback;

        if (player == null)
        {
            // make the row invisible since there's no player at this position
            gameObject.SetActive(false);
        }
        else
        {
            Setup(player);
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Can be called without a callback, in which case the one stored earlier stays in use.
    /// </summary>
    public void Setup(Player player)
    {
        m_player = player;

        m_playerNameLabel.text = player.PlayerName;

        // Players on the pitch show their current position on a coloured background; benched
        // players show their best position in that colour over black, with a shadow.
        if (player.DynamicInfo.PitchIndex != EPitchIndex.Benched)
        {
            m_playerPositionLabel.text = player.DynamicInfo.CurrentPosition.ToString();
            m_playerPositionLabel.color = Color.black;
            m_playerPositionLabel.effectStyle = UILabel.Effect.None;
            m_playerPositionBg.color = FormationColors.GetColor(player.DynamicInfo.CurrentPosition);
        }
        else
        {
            m_playerPositionLabel.text = player.BestPosition.ToString();
            m_playerPositionLabel.color = FormationColors.GetColor(player.BestPosition);
            m_playerPositionLabel.effectStyle = UILabel.Effect.Shadow;
            m_playerPositionBg.color = Color.black;
        }


        m_playerSkillLabel.text = player.Info.GetSkillSum().ToString();

        switch (player.DynamicInfo.Card)
        {
            case FoulCheck.ECardType.YellowCard:
                m_cardMarker.gameObject.SetActive(true);
                m_cardMarker.color = Color.yellow;
                break;
            case FoulCheck.ECardType.RedCard:
                m_cardMarker.gameObject.SetActive(true);
                m_cardMarker.color = Color.red;
                break;
            default:
                m_cardMarker.gameObject.SetActive(false);
                break;
        }
        
        // An injured player shows the injury marker in place of the energy bar and its background.
        m_injuryMarker.SetActive(player.DynamicInfo.IsInjured);

        m_energyBar.gameObject.SetActive(!player.DynamicInfo.IsInjured);
        m_energyBarBg.gameObject.SetActive(!player.DynamicInfo.IsInjured);

        if (!player.DynamicInfo.IsInjured)
        {
            // The bar's vertical scale is the energy fraction with a floor of 0.01, so an
            // exhausted player still shows a sliver; a status other than LOW, MID or HIGH keeps
            // the previous colour.
            m_energyBar.transform.localScale = new Vector3(1, Mathf.Max(player.DynamicInfo.GetEnergyPercentage(), 0.01f), 1);

            if (player.DynamicInfo.EnergyStatus == PlayerDynamicInfo.EEnergyStatus.LOW)
            {
                m_energyBar.color = m_healthLowColor;
            }
            else if (player.DynamicInfo.EnergyStatus == PlayerDynamicInfo.EEnergyStatus.MID)
            {
                m_energyBar.color = m_healthMidColor;
            }
            else if (player.DynamicInfo.EnergyStatus == PlayerDynamicInfo.EEnergyStatus.HIGH)
            {
                m_energyBar.color = m_healthHighColor;
            }
        }

        // Example: a banned player who was never substituted still gets m_notValid true and a
        // faded row.
        m_notValid = SubstitutionManager.HasPlayerBeenSubstituted(player) || m_player.DynamicInfo.IsBanned;
        FadeRow(m_notValid);
    }

    public void UpdateEnergyBar()
    {
        if (m_player != null && m_player.IsInjured == false)
        {
            m_energyBar.transform.localScale = new Vector3(1, Mathf.Max(m_player.DynamicInfo.GetEnergyPercentage(), 0.01f), 1);

        }
    }

    public void FadeRow(bool fade)
    {
        if (fade)
        {
            FadeRow();
        }
        else
        {
            UnfadeRow();
        }
    }

    private void FadeRow()
    {
        // Includes inactive children, so hidden markers also carry the half alpha when they are
        // shown later.
        UIWidget[] widgetComponents = gameObject.GetComponentsInChildren<UIWidget>(true);

        foreach (UIWidget widget in widgetComponents)
        {
            widget.alpha = 0.5f;
        }

        m_faded = true;
    }

    private void UnfadeRow()
    {
        UIWidget[] widgetComponents = gameObject.GetComponentsInChildren<UIWidget>(true);

        foreach (UIWidget widget in widgetComponents)
        {
            widget.alpha = 1;
        }

        m_faded = false;
    }

    private void OnClick()
    {
        // Both flags are checked, so a row faded through the public FadeRow(true) also ignores
        // clicks even when the player is valid.
        if (!m_notValid && !m_faded)
        {
            m_clickCallback(this);
        }
    }
}
