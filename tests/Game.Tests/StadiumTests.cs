/*
 * Builds a match stadium on top of the booted menu scene, and checks its seat tiers, billboards,
 * reduced graphics, kit colours, crowd sprites and weather. BootMatch loads colour settings and
 * sets up both TeamManager teams from the static data. It also turns on stadium overrides with a
 * height of 2 and a crowd fullness of 0.5. Each test changes further fields, such as banner
 * fullness or the graphics type, before calling BuildArena, which reads them. The graphics type
 * and the weather's force flag are static, so each test sets them back right after use.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StadiumTests
    {
        /// <summary>
        /// Centred on the origin, the rect spans x from -500 to 500 and y from -300 to 300. The
        /// arena bounds must contain both corners.
        /// </summary>
        private static readonly Rect PitchRect = new Rect(-500f, -300f, 1000f, 600f);

        // The menu scene's databases and colours, then a match's TeamManager with the two teams from the static data.
        private static TeamManager BootMatch(int homeId, int awayId)
        {
            TestGame.Reset();
            // The static graphics type is reset to Normal here, because a test may have switched
            // it to Reduced.
            UIGraphicsFXSpinSelect.SelectedType = UIGraphicsFXSpinSelect.EType.Normal;
            Host.SceneBuilders.BuildMenus();
            Engine.Step();
            // The assertion in the callback fails the test if the colour settings don't load.
            new GameObject("ColorSettings").AddComponent<ColorSettings>().LoadSettings(ok => Assert.True(ok));
            TeamManager teams = TeamManager.Instance;   // the menu scene's, kept across scenes
            teams.m_team1.Setup(DatabaseManager.Instance.GetFullTeamData(homeId));
            teams.m_team2.Setup(DatabaseManager.Instance.GetFullTeamData(awayId));
            teams.m_useStadiumOverrides = true;
            teams.m_stadiumHeight = 2;
            teams.m_crowdFullness = 0.5f;
            return teams;
        }

        private static List<StadiumBillboardSection> Billboards(ArenaBuilder arena)
        {
            List<StadiumBillboardSection> boards = new List<StadiumBillboardSection>();
            // Billboard sections are collected from every stand builder, in stand order.
            arena.m_stadiumBuilders.ForEach(stand => boards.AddRange(stand.GetBillboardSections()));
            return boards;
        }

        [Fact]
        public void ArenaBuildsTheStadiumDataTiersAroundThePitch()
        {
            TeamManager teams = BootMatch(1, 2);
            // With banner fullness 1, every billboard is active and shows a stadium_billboard_
            // sprite. With 0, the sections still exist but every billboard is inactive.
            teams.m_bannerFullness = 1f;
            ArenaBuilder arena = Host.SceneBuilders.BuildArena(new GameObject("Pitch").AddComponent<UIPitch>(), PitchRect);

            // Two seat tiers of three sections on a side; the entry stand's centre tier stands for its first.
            Assert.Equal(6, arena.m_stadiumBuilders[0].GetSeatSections().Count);
            Assert.True(arena.m_arenaBounds.Contains(new Vector3(PitchRect.xMin, PitchRect.yMin)) && arena.m_arenaBounds.Contains(new Vector3(PitchRect.xMax, PitchRect.yMax)));
            Assert.All(Billboards(arena), board => Assert.All(board.m_billboards, b => Assert.True(b.sprite.gameObject.activeSelf && b.sprite.CurrentSprite.name.StartsWith("stadium_billboard_"))));

            teams = BootMatch(1, 2);
            teams.m_bannerFullness = 0f;
            arena = Host.SceneBuilders.BuildArena(new GameObject("Pitch").AddComponent<UIPitch>(), PitchRect);
            Assert.NotEmpty(Billboards(arena));
            Assert.All(Billboards(arena), board => Assert.All(board.m_billboards, b => Assert.False(b.sprite.gameObject.activeSelf)));

            // Reduced graphics: no tiers but the west stand's one, its billboards removed, no crowd.
            BootMatch(1, 2);
            // Reduced is set only for this one build and then set back, so the asserts below see
            // its results and later code sees Normal.
            UIGraphicsFXSpinSelect.SelectedType = UIGraphicsFXSpinSelect.EType.Reduced;
            arena = Host.SceneBuilders.BuildArena(new GameObject("Pitch").AddComponent<UIPitch>(), PitchRect);
            UIGraphicsFXSpinSelect.SelectedType = UIGraphicsFXSpinSelect.EType.Normal;
            // Stand 0 gets no seat tiers, and stand 3 keeps one tier of three sections. The
            // billboards are removed and no spectators are counted.
            Assert.Empty(arena.m_stadiumBuilders[0].GetSeatSections());
            Assert.Equal(3, arena.m_stadiumBuilders[3].GetSeatSections().Count);
            Assert.All(Billboards(arena), board => Assert.Empty(board.m_billboards));
            Assert.Equal(0, arena.NumSpectators);
        }

        [Fact]
        public void KitColoursFollowTheTeamsAndNeverClash()
        {
            TeamManager teams = BootMatch(1, 6);
            Color color = new Color(0.2f, 0.6f, 0.4f);
            Color back = new HSBColor(color).ToColor();
            // The HSB round trip must land within 0.01 on each channel, because the palette is
            // classified and recoloured in HSB.
            Assert.True(Mathf.Abs(back.r - color.r) < 0.01f && Mathf.Abs(back.g - color.g) < 0.01f && Mathf.Abs(back.b - color.b) < 0.01f);

            // The home kit's palette, a pixel of each part's key colour: the shirt's and the skin's take the kit's colours.
            Texture2D palette = teams.GetSpriteKitData(teams.HomeTeam.Info, true).Palette;
            Dictionary<ESpriteKitColorType, ColorDefinition> colors = new Dictionary<ESpriteKitColorType, ColorDefinition>();
            teams.GetSpriteKitTeamColors(teams.HomeTeam.Info, true, false, colors);
            // The shirt colour is replaced with the "blue" colour definition before the palette is
            // rebuilt. The recoloured shirt pixel is expected at a hue of 260 degrees and the skin
            // pixel at 240, each within one degree.
            colors[ESpriteKitColorType.Shirt] = ColorSettings.Current.GetShirtColor("blue");
            Color[] keys = palette.GetPixels();
            Color[] recoloured = PaletteColorizer.CreatePalette(palette, colors).GetPixels();
            // FindIndex takes the first palette pixel whose key colour classifies as the given
            // part.
            int shirt = System.Array.FindIndex(keys, c => PaletteColorizer.GetColorType(new HSBColor(c)) == ESpriteKitColorType.Shirt);
            int skin = System.Array.FindIndex(keys, c => PaletteColorizer.GetColorType(new HSBColor(c)) == ESpriteKitColorType.Skin);
            Assert.Equal(260, new HSBColor(recoloured[shirt]).HueDegree, 1f);
            Assert.Equal(240, new HSBColor(recoloured[skin]).HueDegree, 1f);

            // The away team plays in red as the home team does: it gets another shirt colour in a plain kit.
            Dictionary<ESpriteKitColorType, ColorDefinition> away = new Dictionary<ESpriteKitColorType, ColorDefinition>();
            // Teams 1 and 6 both play in red. The away team's shirt must therefore be its
            // awayKitShirt, and DoesColorMatch must treat it as different from red.
            teams.GetSpriteKitTeamColors(teams.AwayTeam.Info, false, true, away);
            Assert.NotEqual("red", away[ESpriteKitColorType.Shirt].name);
            Assert.Equal(away[ESpriteKitColorType.Shirt].name, teams.AwayTeam.Info.awayKitShirt);
            Assert.False(teams.m_spriteKitManager.DoesColorMatch(away[ESpriteKitColorType.Shirt], ColorSettings.Current.GetShirtColor("red")));
        }

        [Fact]
        public void CrowdFillsHomeAwayAndCentreSectionsByFullness()
        {
            BootMatch(1, 2);
            ArenaBuilder arena = Host.SceneBuilders.BuildArena(new GameObject("Pitch").AddComponent<UIPitch>(), PitchRect);

            // The generator, before its destroy, with four sections a team: nine in three rows of three, five the home side's.
            int[] layout = null;
            // The callback captures rows, columns and the count of home sections. With four
            // sections a team and these indices, the expected layout is 3 by 3 with 5 home
            // sections.
            arena.m_crowdGenerator.Generate(TeamManager.Instance.HomeTeam.Info, TeamManager.Instance.AwayTeam.Info, 4, 8, 15, true, 10, 0.5f, true, Color.white,
                new int[] { 0, 2, 6, 8 }, (texture, rows, columns, homeSections) => layout = new[] { rows, columns, homeSections });
            Assert.Equal(new[] { 3, 3, 5 }, layout);

            List<StadiumSection> seats = new List<StadiumSection>();
            arena.m_stadiumBuilders.ForEach(stand => seats.AddRange(stand.GetSeatSections()));
            // Every seat section is expected to count 60 spectators at this fullness.
            Assert.Equal(seats.Count * 60, arena.NumSpectators);
            Dictionary<StadiumSection.ESide, List<int>> crowds = new Dictionary<StadiumSection.ESide, List<int>>();
            foreach (StadiumSection seat in seats)
            {
                tk2dSprite crowd = seat.m_seatParent.GetComponentInChildren<tk2dSprite>();
                // Six sections cut from the generated atlas: the centre, three home and two away crowds.
                Assert.Equal(6, crowd.Collection.spriteDefinitions.Count);
                // The entry section always shows crowd_0 and is left out of the per-side grouping.
                if (seat.IsEntry)
                {
                    Assert.Equal("crowd_0", crowd.CurrentSprite.name);
                    continue;
                }
                if (!crowds.ContainsKey(seat.Side))
                {
                    crowds[seat.Side] = new List<int>();
                }
                crowds[seat.Side].Add(crowd.spriteId);
            }
            Assert.All(crowds[StadiumSection.ESide.North], id => Assert.InRange(id, 1, 3));
            // Because != acts as exclusive or here, exactly one of the west and east stands shows
            // only sprites 4 and up. The away crowd thus sits on one side.
            Assert.True(crowds[StadiumSection.ESide.West].TrueForAll(id => id >= 4) != crowds[StadiumSection.ESide.East].TrueForAll(id => id >= 4));
        }

        [Fact]
        public void WeatherSpawnsItsEffectAndItsSoundPausesWithTheGame()
        {
            BootMatch(1, 2);
            Host.SceneBuilders.CreateWeatherManager();
            // Without forcing, Setup(1) leaves friction at 1 and spawns no rain.
            WeatherManager.Setup(1);
            Assert.Equal(1f, WeatherManager.FrictionFactor);
            Assert.Null(GameObject.Find("Rain(Clone)"));

            // The flag is static and is cleared right after Setup, so only this call forces the
            // weather. It spawns rain, sets friction to 1.3 and starts a sound that stops and
            // restarts with Pause.OnPause.
            WeatherManager.ForceWeatherOn = true;
            WeatherManager.Setup(1);
            WeatherManager.ForceWeatherOn = false;
            AudioSource rain = GameObject.Find("Rain(Clone)").GetComponentInChildren<AudioSource>();
            Assert.Equal(1.3f, WeatherManager.FrictionFactor, 3);
            Assert.True(rain.isPlaying);
            Pause.OnPause(true);
            Assert.False(rain.isPlaying);
            Pause.OnPause(false);
            Assert.True(rain.isPlaying);
        }
    }
}
