/*
 * Lays the lineup out on the pitch. Setup destroys the previous cards, then builds a card for each
 * player whose current position is not SUB and places it using the two position tables. m_cards
 * keeps those cards between calls, so Select, Deselect and UpdateEnergyOnCards act only on the
 * cards from the latest Setup.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pitch of the formation screens: a card for each player in the lineup, placed where his position is played.
/// </summary>
public class UIPitchPositions : MenuComponent
{
    public UIPlayerCard m_cardPrefab;
    public Vector2 m_pitchSize = new Vector2(400f, 500f);

    private List<UIPlayerCard> m_cards = new List<UIPlayerCard>();

    // Across (-1 left, 1 right) and up the pitch (0 own goal, 1 opponents' goal), by EFormationPosition.
    private static readonly float[] s_across = { 0f, 0f, 0f, -0.8f, -0.35f, 0f, 0.35f, 0.8f, -0.85f, 0.85f, -0.4f, 0f, 0.4f, -0.8f, -0.35f, 0f, 0.35f, 0.8f, -0.4f, 0f, 0.4f, -0.8f, 0.8f, -0.3f, 0f, 0.3f, -0.6f, -0.3f, 0f, 0.3f, 0.6f };
    /// <summary>
    /// Both tables have 31 entries and are read by the position's integer value. Their order must
    /// match the enum, and a position value of 31 or more would throw an index exception.
    /// </summary>
    private static readonly float[] s_up = { 0f, 0.05f, 0.15f, 0.25f, 0.22f, 0.22f, 0.22f, 0.25f, 0.38f, 0.38f, 0.38f, 0.38f, 0.38f, 0.55f, 0.52f, 0.52f, 0.52f, 0.55f, 0.68f, 0.68f, 0.68f, 0.78f, 0.78f, 0.82f, 0.82f, 0.82f, 0.92f, 0.92f, 0.92f, 0.92f, 0.92f };

    public void Setup(Team team)
    {
        Setup(team, false);
    }

    public void Setup(Team team, bool notInteractable)
    {
        foreach (UIPlayerCard card in m_cards)
        {
            Destroy(card.gameObject);
        }
        m_cards.Clear();

        foreach (PlayerData player in team.Info.Players)
        {
            EFormationPosition position = player.DynamicInfo.CurrentPosition;
            if (position == EFormationPosition.SUB)
            {
                continue;
            }

            UIPlayerCard card = NGUITools.AddChild<UIPlayerCard>(gameObject, m_cardPrefab.gameObject);
            // The card is activated explicitly, so it shows even when the prefab itself is
            // inactive.
            card.gameObject.SetActive(true);
            // The pitch centre is the origin. For example, with a 400x500 pitch, across 0.35 and
            // up 0.22 give x = 0.35*400*0.5 = 70 and y = (0.22-0.5)*500 = -140.
            card.transform.localPosition = new Vector3(s_across[(int)position] * m_pitchSize.x * 0.5f, (s_up[(int)position] - 0.5f) * m_pitchSize.y);
            card.IsInteractable = !notInteractable;
            card.Setup(player, team.Info);
            m_cards.Add(card);
        }
    }

    public void Select(PlayerData player)
    {
        foreach (UIPlayerCard card in m_cards)
        {
            // Deselect passes null, which matches no card that holds a player, so every such card
            // is unselected.
            card.SetSelected(card.PlayerData == player);
        }
    }

    public void Deselect()
    {
        Select(null);
    }

    public void UpdateEnergyOnCards(bool animate)
    {
        foreach (UIPlayerCard card in m_cards)
        {
            card.UpdateEnergy(animate);
        }
    }
}
