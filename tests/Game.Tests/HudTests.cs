/*
 * Drives the match HUD by sending OnClick to its button objects and stepping the engine. The pause
 * button toggles the pause menu and freezes the match clock. A substitution requested in play
 * opens at a hand-raised throw-in and swaps a starter with a bench player. At half time, the
 * scoreboard's tactics button opens a tactics screen whose done button leads into the second
 * period. Each test starts a match and runs it to open play through the SequenceTests helpers.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The match scene's HUD tapped as a player does, in a quick match started from the program.
    public class HudTests
    {
        private static float Clock(GameManager game)
        {
            // Minutes and seconds folded into seconds, so 2 minutes 30 seconds give 150.
            return game.GameTimeMinutes * 60f + game.GameTimeSeconds;
        }

        [Fact]
        public void ThePauseButtonStopsTheClockAndASecondTapResumesIt()
        {
            GameManager game = SequenceTests.StartMatch();
            SequenceTests.RunToOpenPlay(game);
            GameObject button = MainGUI.Instance.m_pauseMenu.m_pauseButton;

            button.SendMessage("OnClick");
            Assert.True(MainGUI.Instance.m_pauseMenu.gameObject.activeSelf);
            float paused = Clock(game);
            // 120 frames with the pause on must leave the clock exactly where it was.
            Engine.Run(120);
            Assert.Equal(paused, Clock(game));

            button.SendMessage("OnClick");
            Engine.Run(120);
            Assert.True(Clock(game) > paused);
            Assert.False(MainGUI.Instance.m_pauseMenu.gameObject.activeSelf);
        }

        [Fact]
        public void ASubstitutionMadeByTapsSwapsThePlayersAndPlayResumes()
        {
            GameManager game = SequenceTests.StartMatch();
            SequenceTests.RunToOpenPlay(game);
            SequenceOverseer overseer = game.GetSequenceOverseer;
            SubstitutionUI subs = MainGUI.Instance.m_substitutionUIScript;
            Team team = TeamManager.Instance.PlayerControlledTeam;

            // Requested in play, the substitution screen opens at the next stoppage.
            MainGUI.Instance.m_substitutionButton.gameObject.SendMessage("OnClick");
            // The throw-in is raised by hand at the centre of the lower touch line. It gives the
            // stoppage at which the requested substitution sequence takes over.
            SequenceTests.Raise(game, "OnThrowIn", team, new Vector2(GameGlobals.Pitch.CenterPoint.x, GameGlobals.Pitch.Bounds.yMin));
            Assert.IsType<SubstitutionSequence>(overseer.ActiveSequence);
            // The frame limit keeps the wait for the swap button from running forever if the
            // screen never opens.
            Assert.True(Engine.RunUntil(() => subs.m_swapButton.activeInHierarchy, 600));

            // The starter is a field-list button whose player is among the team's field players,
            // and the substitute is the first bench button.
            SubstitutionButton starter = subs.m_fieldPlayers.Find(b => team.FieldPlayers.Contains(b.Player));
            SubstitutionButton substitute = subs.m_benchedPlayers[0];
            Player fieldPlayer = starter.Player;
            Player benchPlayer = substitute.Player;
            // The index is taken before the swap so the bench player can be checked in that same
            // field slot afterwards.
            int index = team.FieldPlayers.IndexOf(fieldPlayer);
            // The taps go in order: starter, substitute, swap, then back to leave the screen,
            // after which play returns through the throw-in.
            starter.gameObject.SendMessage("OnClick");
            substitute.gameObject.SendMessage("OnClick");
            subs.m_swapButton.SendMessage("OnClick");
            subs.m_backButton.SendMessage("OnClick");
            Assert.True(Engine.RunUntil(() => overseer.ActiveSequence is ThrowInSequence, 20000));

            Assert.Same(benchPlayer, team.FieldPlayers[index]);
            Assert.Contains(fieldPlayer, team.BenchedPlayers);
        }

        [Fact]
        public void AtHalfTimeTheScoreboardsTacticsButtonOpensTheTacticsScreen()
        {
            GameManager game = SequenceTests.StartMatch();
            SequenceTests.RunToOpenPlay(game);
            game.GameTimeScale *= 20f;   // the game's own fast clock for development: half time in seconds
            MainGUI gui = MainGUI.Instance;
            Assert.True(Engine.RunUntil(() => gui.m_tacticsButton.activeInHierarchy, 20000));
            Assert.Equal("Half time", gui.m_scoreBoardObject.GetComponent<ScoreBoardMenu>().m_headerLabel.text);

            gui.m_tacticsButton.SendMessage("OnClick");
            TacticsScreenMenu tactics = Object.FindObjectOfType<TacticsScreenMenu>();
            Assert.True(TacticsScreenMenu.IsActive);
            // The tactics screen shows one player card per starting player on its pitch.
            Assert.Equal(11, tactics.m_pitchPositions.GetComponentsInChildren<UIPlayerCard>().Length);

            // Its done button closes it and the second half comes.
            tactics.transform.Find("DoneButton").gameObject.SendMessage("OnClick");
            Assert.False(TacticsScreenMenu.IsActive);
            Assert.True(Engine.RunUntil(() => game.State == GameManager.EGameState.SecondPeriodStarted, 20000));
        }
    }
}
