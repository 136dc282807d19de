/*
 * Recolours the gradient sprite's left side every frame from the career team's shirt colour. The
 * sprite is disabled whenever career, team, colour settings or home-team data are missing.
 */
using UnityEngine;

[RequireComponent(typeof(UIGradientSprite))]
public class BarGradient : MonoBehaviour
{
    private UIGradientSprite sprite;
    private bool hasSetup;

    private void Awake()
    {
        sprite = GetComponent<UIGradientSprite>();
    }

    private void Update()
    {
        Setup();
    }

    private void Setup()
    {
        if(sprite == null)
        {
            sprite = GetComponent<UIGradientSprite>();
        }

        TeamManager tm = TeamManager.HasInstance ? TeamManager.Instance : null;
        if(!CareerManager.InCareer || CareerManager.PlayerData == null || CareerManager.PlayerData.Team == null || ColorSettings.Current == null || tm == null || tm.HomeTeam == null || tm.HomeTeam.Info == null)
        {
            sprite.enabled = false;
            return;
        }

        PlayerTeam team = CareerManager.PlayerData.Team;
        // If the player's team is the home side, the away kit shirt is used, otherwise the home
        // kit shirt. The fixed orange is then shifted by that kit's colour offset.
        bool isHome = tm.HomeTeam.Info.id == team.id;
        ColorDefinition colorDef = ColorSettings.Current.GetShirtColor(isHome ? team.awayKitShirt : team.homeKitShirt);
        sprite.SetLeftSideColors(colorDef.colorOffset.OffsetColor(new Color(255, 170, 0))); // Orange default color
        sprite.enabled = true;
        hasSetup = true;
    }
}
