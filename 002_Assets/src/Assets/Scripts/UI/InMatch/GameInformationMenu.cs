/*
 * Drives the in-match HUD: elapsed game minutes, the name of the player holding the ball, team
 * names and the score. It subscribes to ball-out, goal, sequence and substitution events once the
 * managers and both teams' info exist, and Update retries until that succeeds. A goal flashes the
 * scoring side's score tweens; StopScoreFlash then waits for them to settle near full alpha, and
 * ShowScoreNormalRoutine hands alpha back to HUDAlpha. Substitutions hide and reshow the panels
 * with timed fades.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Velverix.Utilities;

public class GameInformationMenu : MonoBehaviour
{
	public UILabel m_controlledUserLabel;
	public UILabel m_elapsedGameMinutesLabel;

	public UILabel m_homeTeamNameLabel;
	public UILabel m_awayTeamNameLabel;
	public UILabel m_homeTeamScoreLabel;
	public UILabel m_awayTeamScoreLabel;
	public ScoreView m_scoreView;
	/// <summary>
	/// Used both for panel fades and as the delay before FadeOutRoutine deactivates the faded
	/// panel, so a panel turns off as its fade ends.
	/// </summary>
	public float m_fadeTime = 1.0f;
	public TweenAlpha[] m_homeScoreTween;
	public TweenAlpha[] m_awayScoreTween;

	public UIPanel m_currentScorePanel; 
	public UIPanel m_timeAndPlayerPanel; 
	public UIGoalPopup m_goalPopup;

	public bool m_showControlledPlayer = true;
	public bool m_showTime = true;
	public float m_goalPopupDuration = 5.0f;
	public float m_showControlledPlayerTime = 2.0f;
	public string m_minutesKey = "Ingame.Minutes";
	private string m_minutes = string.Empty;
	private string m_homeTeamName = "NO TEAM NAME";
	private string m_awayTeamName = "NO TEAM NAME";
	
	public BoxCollider m_pauseButtonCollider = null;

	private Ball m_ball;
    /// <summary>
    /// Set only after a full subscription; it prevents double subscription and tells Update to keep
    /// retrying.
    /// </summary>
    private bool m_eventsRegistered;

	void Start()
	{
		m_ball = Ball.Instance;
    }

	void OnEnable()
	{
		m_minutes = LanguageManager.Instance.GetTextValue(m_minutesKey);
		RegisterToEvents();
	}

	void OnDisable()
	{
		UnregisterToEvents();
		m_controlledUserLabel.text = string.Empty;
	}

	void Update()
	{
		Player player = m_ball.PlayerInPossession;
		if(m_controlledUserLabel != null && m_elapsedGameMinutesLabel != null)
		{
			m_elapsedGameMinutesLabel.text = GameManager.Instance.GameTimeMinutes.ToString() + " " + m_minutes;
			// While someone has the ball, their number and name are shown and any pending clear is
			// cancelled; StopCoroutine by name stops every running copy.
			if(player != null && m_showControlledPlayer)
			{
				m_controlledUserLabel.text = player.PlayerNr + ". " + player.Info.GetFullName(true, true);
				StopCoroutine("ClearControlledPlayerTextRoutine");
			}
			else
			{
				// A new delayed clear starts on each frame without possession; with the default 2
				// seconds, the label empties about 2 seconds after the ball is lost unless it is
				// regained first.
				StartCoroutine("ClearControlledPlayerTextRoutine", m_showControlledPlayerTime);
			}
		}

		if(!m_eventsRegistered)
		{
			RegisterToEvents();
		}
	}

	/// <summary>
	/// Possession is checked again after the delay, so a name set during the wait is kept.
	/// </summary>
	IEnumerator ClearControlledPlayerTextRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(m_ball.PlayerInPossession == null)
		{
			m_controlledUserLabel.text = string.Empty;
		}
	}

	public void ShowTimeAndControlledPlayer()
	{
		if(m_pauseButtonCollider != null)
		{
			m_pauseButtonCollider.enabled = true;
		}

		if(!m_timeAndPlayerPanel.gameObject.activeSelf && m_showTime)
		{
			m_timeAndPlayerPanel.gameObject.SetActive(true);
			PanelTools.Fade(m_timeAndPlayerPanel, 0.0f, 1.0f, m_fadeTime);
		}

		ShowScore();
	}

	public void HideTimeAndControlledPlayer()
	{
		if(m_pauseButtonCollider != null)
		{
			m_pauseButtonCollider.enabled = false;
		}

		if(m_timeAndPlayerPanel.gameObject.activeSelf)
		{
			PanelTools.Fade(m_timeAndPlayerPanel, 1.0f, 0.0f, m_fadeTime);
			StartCoroutine(FadeOutRoutine(m_timeAndPlayerPanel.gameObject));
		}

		HideScore(false);
	}

	/// <summary>
	/// Goals are kept per player-controlled and opponent side, so they are mapped to home and away
	/// here: if the player controls the away team leading 2 to 1, the away label shows 2 and the
	/// home label 1.
	/// </summary>
	void UpdateScoreLabels()
	{
		if(TeamManager.Instance.HomeTeam == TeamManager.Instance.PlayerControlledTeam)
		{
			m_homeTeamScoreLabel.text = GameManager.Instance.PlayerControlledTeamGoals.ToString();
			m_awayTeamScoreLabel.text = GameManager.Instance.OpponentControlledTeamGoals.ToString();
		}
		else
		{
			m_awayTeamScoreLabel.text = GameManager.Instance.PlayerControlledTeamGoals.ToString();
			m_homeTeamScoreLabel.text = GameManager.Instance.OpponentControlledTeamGoals.ToString();
		}
	}

	void ShowScore()
	{
		// Names are refreshed on every call, while the fade-in, alpha reset and restore happen
		// only when the panel was inactive.
		m_awayTeamNameLabel.text = m_awayTeamName;
		m_homeTeamNameLabel.text = m_homeTeamName;
		m_scoreView.UpdatePositioning();

		if(!m_currentScorePanel.gameObject.activeSelf)
		{
			m_currentScorePanel.gameObject.SetActive(true);
			PanelTools.Fade(m_currentScorePanel, 0.0f, 1.0f, m_fadeTime);
			m_awayTeamScoreLabel.alpha = 1.0f;
			m_homeTeamScoreLabel.alpha = 1.0f;
			StartCoroutine(ShowScoreNormalRoutine(true, true));
		}
	}

	public void FlashScore(bool flashHome, bool flashAway, float time)
	{
		StartCoroutine(FlashInformationScoreRoutine(flashHome, flashAway, time));
	}

	IEnumerator FlashInformationScoreRoutine(bool flashHomeTeam, bool flashAwayTeam, float time)
	{
		FlashScore(flashHomeTeam, flashAwayTeam);
		yield return new WaitForSeconds(time);
		StopScoreFlash(flashHomeTeam, flashAwayTeam);
	}

	/// <summary>
	/// Each tween restarts at full alpha and ping-pongs between 1 and 0; HUDAlpha on the same
	/// object is turned off for the flash and turned back on by ShowScoreNormalRoutine.
	/// </summary>
	void FlashScore(bool flashHome, bool flashAway)
	{
		if(flashHome)
		{
			foreach(TweenAlpha tween in m_homeScoreTween)
			{
				tween.value = 1.0f;
				tween.from = 1.0f;
				tween.to = 0.0f;
				tween.style = UITweener.Style.PingPong;
				tween.enabled = flashHome;
				HUDAlpha hudAlpha = tween.GetComponent<HUDAlpha>();
				if(hudAlpha != null)
				{
					hudAlpha.enabled = false;
				}
			}
		}

		if(flashAway)
		{
			foreach(TweenAlpha tween in m_awayScoreTween)
			{
				tween.value = 1.0f;
				tween.from = 1.0f;
				tween.to = 0.0f;
				tween.style = UITweener.Style.PingPong;
				tween.enabled = flashAway;
				HUDAlpha hudAlpha = tween.GetComponent<HUDAlpha>();
				if(hudAlpha != null)
				{
					hudAlpha.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Runs through Coroutiner rather than this component, first letting the tweens settle and then
	/// restoring normal alpha for the flashed sides.
	/// </summary>
	public void StopScoreFlash(bool flashHomeTeam, bool flashAwayTeam)
	{
		Coroutiner.StartRoutine(StopScoreFlashRoutine(() =>
		{
			Coroutiner.StartRoutine(ShowScoreNormalRoutine(flashHomeTeam, flashAwayTeam));
		}));
	}

	/// <summary>
	/// Each listed tween gets a one-shot 0.5-second TweenAlpha using the HUDAlpha's GetAlpha value,
	/// or 0.5 when there is no HUDAlpha; the collected HUDAlpha components are re-enabled after the
	/// same 0.5 seconds.
	/// </summary>
	IEnumerator ShowScoreNormalRoutine(bool homeTeamFade, bool awayTeamFade)
	{
		List<HUDAlpha> hudAlphaList = new List<HUDAlpha>();

		if(homeTeamFade)
		{
			foreach(TweenAlpha tween in m_homeScoreTween)
			{
				if(tween == null)
				{
					break;
				}

				HUDAlpha hudAlpha = tween.GetComponent<HUDAlpha>();
				if(hudAlpha != null)
				{
					hudAlphaList.Add(hudAlpha);
				}

				TweenAlpha t = TweenAlpha.Begin(tween.gameObject, 0.5f, 1.0f, hudAlpha != null ? hudAlpha.GetAlpha() : 0.5f);
				t.style = UITweener.Style.Once;
			}
		}

		if(awayTeamFade)
		{
			foreach(TweenAlpha tween in m_awayScoreTween)
			{
				if(tween == null)
				{
					break;
				}

				HUDAlpha hudAlpha = tween.GetComponent<HUDAlpha>();
				if(hudAlpha != null)
				{
					hudAlphaList.Add(hudAlpha);
				}

				TweenAlpha t = TweenAlpha.Begin(tween.gameObject, 0.5f, 1.0f, hudAlpha != null ? hudAlpha.GetAlpha() : 0.5f);
				t.style = UITweener.Style.Once;
			}
		}

		if(hudAlphaList.Count > 0)
		{
			yield return new WaitForSeconds(0.5f);
			foreach(HUDAlpha hudAlpha in hudAlphaList)
			{
				hudAlpha.enabled = true;
			}
		}
	}

	/// <summary>
	/// Polls each frame over both sides' tweens. An enabled tween is snapped to 1 and disabled once
	/// its value passes 0.9, so the flash stops near full alpha. Disabled tweens count as finished,
	/// and onDone runs when no enabled tween is left.
	/// </summary>
	IEnumerator StopScoreFlashRoutine(System.Action onDone)
	{
		List<TweenAlpha> tweens = new List<TweenAlpha>();
		tweens.AddRange(m_homeScoreTween);
		tweens.AddRange(m_awayScoreTween);

		bool done = false;
		while(true)
		{
			done = true;
			foreach(TweenAlpha tween in tweens)
			{
				if(tween == null)
				{
					break;
				}

				if(tween.enabled)
				{
					if(tween.value > 0.9f)
					{
						tween.value = 1.0f;
						tween.enabled = false;
					}
					else
					{
						done = false;
					}
				}
			}

			if(done)
			{
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		onDone();
	}

	void HideScore(bool instant = false)
	{
		if(instant)
		{
			// The instant path cancels any running fade and hides the panel at zero alpha without
			// waiting.
			PanelTools.StopFade(m_currentScorePanel);
			m_currentScorePanel.gameObject.SetActive(false);
			m_currentScorePanel.alpha = 0.0f;
			return;
		}

		if(m_currentScorePanel.gameObject.activeSelf)
		{
			PanelTools.Fade(m_currentScorePanel, 1.0f, 0.0f, m_fadeTime);
			StartCoroutine(FadeOutRoutine(m_currentScorePanel.gameObject));
		}
	}

	IEnumerator FadeOutRoutine(GameObject objectToDisable)
	{
		yield return new WaitForSeconds(m_fadeTime);
		objectToDisable.SetActive(false);
	}

	void RegisterToEvents()
	{
		// Any missing prerequisite leaves m_eventsRegistered false, so Update calls this again
		// next frame; team names are copied only on success.
		if(!m_eventsRegistered && GameGlobals.BallOut != null && GameManager.HasInstance && TeamManager.HasInstance)
		{
			GameManager gameManager = GameManager.Instance;
			Team homeTeam = TeamManager.Instance.HomeTeam;
			Team awayTeam = TeamManager.Instance.AwayTeam;

			if(homeTeam.Info != null && awayTeam.Info != null)
			{
				GameGlobals.BallOut.EventBallOut += OnBallOut;
				GameGlobals.BallOut.EventGoalMade += OnGoalMade;
				GameGlobals.BallOut.EventCornerKick += OnCornerKick;
				GameGlobals.BallOut.EventGoalKick += OnGoalKick;
				GameGlobals.BallOut.EventThrowIn += OnThrowIn;
				gameManager.GetSequenceOverseer.OnSequenceActivated += OnSequenceActivated;

				m_homeTeamName = homeTeam.TeamName;
				m_awayTeamName = awayTeam.TeamName;

				SubstitutionManager.EventSubstitutionStart += OnSubstitutionStart;
				SubstitutionManager.EventSubstitutionDone += OnSubstitutionDone;

				m_eventsRegistered = true;
			}
		}
	}

	void UnregisterToEvents()
	{
		if(m_eventsRegistered && GameGlobals.BallOut != null)
		{
			GameGlobals.BallOut.EventBallOut -= OnBallOut;
			GameGlobals.BallOut.EventGoalMade -= OnGoalMade;
			GameGlobals.BallOut.EventCornerKick -= OnCornerKick;
			GameGlobals.BallOut.EventGoalKick -= OnGoalKick;
			GameGlobals.BallOut.EventThrowIn -= OnThrowIn;

			if(GameManager.HasInstance)
			{
				GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= OnSequenceActivated;
			}

			m_eventsRegistered = false;
		}

		// The substitution events are static and are removed even when the rest was never
		// registered; removing a handler that is not attached does nothing.
		SubstitutionManager.EventSubstitutionStart -= OnSubstitutionStart;
		SubstitutionManager.EventSubstitutionDone -= OnSubstitutionDone;
	}

	void OnBallOut(BallOut.EBallOutType outType)
	{
	}

	void OnGoalMade(Team team, Player player)
	{
		// No flash during a penalty shootout; the labels are updated either way.
		if(!(GameManager.Instance.GetSequenceOverseer.ActiveSequence is PenaltyShootoutSequence))
		{
			bool isHomeTeam = team == TeamManager.Instance.HomeTeam;
			FlashScore(isHomeTeam, !isHomeTeam, 5.0f);
		}

		UpdateScoreLabels();

		// The goal popup is placed at the screen position of the pitch centre and names the scorer
		// and the ball's last passing player.
		Vector2 screenPos = MathHelper.ConvertWorldPosToScreen(GameGlobals.Pitch.CenterPoint);
		m_goalPopup.StartPopup(screenPos, player, Ball.Instance.LastPassingPlayer, m_goalPopupDuration);
	}

	void OnCornerKick(Team team, Vector2 position)
	{
	}

	void OnGoalKick(Team team, Vector2 position, Rect rectangle)
	{
	}

	void OnThrowIn(Team team, Vector2 position)
	{
	}

	void OnSequenceActivated(ESequenceType type)
	{
		UpdateScoreLabels();
	}

	/// <summary>
	/// A substitution hides the time, player name and score with a fade, and its completion shows
	/// them again.
	/// </summary>
	void OnSubstitutionStart(Team team)
	{
		HideTimeAndControlledPlayer();
	}

	void OnSubstitutionDone(Team team)
	{
		ShowTimeAndControlledPlayer();
	}
}
