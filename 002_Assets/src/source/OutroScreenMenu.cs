/*
 * Shows the end-of-match statistics panel. On enable it fades in, fills two columns of labels from
 * the game's statistics, sends a match-completed analytics event and hooks up the next, Twitter
 * and Facebook buttons. The columns follow the match's home and away sides, so when the
 * player-controlled team is not the home team the player and opponent data are swapped before
 * display. Dismissing, by the next button or a background click, either opens the post-career
 * popup or ends the game. The two social buttons share one message built from player and opponent
 * scores, and FadeOutAndDisable fades the panel out before deactivating it.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class OutroScreenMenu : UIClickableBackground
{
    /// <summary>
    /// Speed passed to PanelTools.Fade for the fade-in started in OnEnable.
    /// </summary>
    public float m_fadeInSpeed = 1.0f;
    /// <summary>
    /// Used both for the fade-out and as the number of seconds FadeOutRoutine waits before
    /// deactivating the object.
    /// </summary>
    public float m_fadeOutSpeed = 2.0f;

    public Transform m_content;
    public GameObject m_nextButton;
    /// <summary>
    /// Optional; when set and a career is running, Dismiss shows it instead of ending the game.
    /// </summary>
    public GameObject m_postCareerPopup;
    public GameObject m_twitterButton;
    public GameObject m_facebookButton;

    // statistics
    public UILabel m_homeTeamLabel;
    public UILabel m_homeGoals;
    public UILabel m_homePenaltyGoals;
    public UILabel m_homePossession;
    public UILabel m_homeAttempts;
    public UILabel m_homeOnTarget;
    public UILabel m_homeCorners;
    public UILabel m_homeFouls;
    public UILabel m_homeBookings;
    public UILabel m_homeSendingsOff;

    public UILabel m_awayTeamLabel;
    public UILabel m_awayGoals;
    public UILabel m_awayPenaltyGoals;
    public UILabel m_awayPossession;
    public UILabel m_awayAttempts;
    public UILabel m_awayOnTarget;
    public UILabel m_awayCorners;
    public UILabel m_awayFouls;
    public UILabel m_awayBookings;
    public UILabel m_awaySendingsOff;

    public UILabel m_headerPenaltyGoals;

    /// <summary>
    /// Cached in Awake, which Unity runs before this component's first OnEnable, so the fade there
    /// has a panel; RequireComponent keeps the UIPanel present.
    /// </summary>
    private UIPanel m_panel;

    /// <summary>
    /// Filled in OnEnable in home/away order, not player/opponent order.
    /// </summary>
    private GameStatistics m_homeTeamStats;
    private GameStatistics m_awayTeamStats;


    private void Awake()
    {
        m_panel = GetComponent<UIPanel>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        PanelTools.Fade(m_panel, 0, 1, m_fadeInSpeed);

        Team homeTeam = TeamManager.Instance.PlayerControlledTeam;
        Team awayTeam = TeamManager.Instance.OpponentControlledTeam;

        // Example: if the player controls the away side, homeTeam starts as the player's team and
        // fails this test, so both the teams and the statistics are swapped and the left column
        // still shows the home side.
        if (homeTeam != TeamManager.Instance.HomeTeam)
        {
            // switch the order
            Team tmp = homeTeam;
            homeTeam = awayTeam;
            awayTeam = tmp;

            m_homeTeamStats = GameManager.Instance.OpponentControlledTeamStatistics;
            m_awayTeamStats = GameManager.Instance.PlayerControlledTeamStatistics;
        }
        else
        {
            m_homeTeamStats = GameManager.Instance.PlayerControlledTeamStatistics;
            m_awayTeamStats = GameManager.Instance.OpponentControlledTeamStatistics;
        }

        m_homeTeamLabel.text = homeTeam.TeamName;
        m_homeGoals.text = m_homeTeamStats.Goals.ToString();
        // Possession is shown as its raw value with a percent sign appended, with no number
        // formatting.
        m_homePossession.text = m_homeTeamStats.Possession + "%";
        m_homeAttempts.text = m_homeTeamStats.Attempts.ToString();
        m_homeOnTarget.text = m_homeTeamStats.OnTarget.ToString();
        m_homeCorners.text = m_homeTeamStats.Corners.ToString();
        m_homeFouls.text = m_homeTeamStats.FoulsConceded.ToString();
        m_homeBookings.text = m_homeTeamStats.Bookings.ToString();
        m_homeSendingsOff.text = m_homeTeamStats.SendingsOff.ToString();

        m_awayTeamLabel.text = awayTeam.TeamName;
        m_awayGoals.text = m_awayTeamStats.Goals.ToString();
        m_awayPossession.text = m_awayTeamStats.Possession + "%";
        m_awayAttempts.text = m_awayTeamStats.Attempts.ToString();
        m_awayOnTarget.text = m_awayTeamStats.OnTarget.ToString();
        m_awayCorners.text = m_awayTeamStats.Corners.ToString();
        m_awayFouls.text = m_awayTeamStats.FoulsConceded.ToString();
        m_awayBookings.text = m_awayTeamStats.Bookings.ToString();
        m_awaySendingsOff.text = m_awayTeamStats.SendingsOff.ToString();


        // The penalty row is switched on only when a shoot-out gave at least one penalty goal to
        // either side.
        if (m_homeTeamStats.PenaltyGoals > 0 || m_awayTeamStats.PenaltyGoals > 0)
        {
            m_headerPenaltyGoals.gameObject.SetActive(true);
            m_homePenaltyGoals.gameObject.SetActive(true);
            m_awayPenaltyGoals.gameObject.SetActive(true);
            m_homePenaltyGoals.text = m_homeTeamStats.PenaltyGoals.ToString();
            m_awayPenaltyGoals.text = m_awayTeamStats.PenaltyGoals.ToString();

            // Adds 20 units to the content's current local y when the extra row appears, rather
            // than setting a fixed position.
            m_content.localPosition += new Vector3(0, 20);
        }

        // Shown again here because Dismiss hides it.
        m_nextButton.SetActive(true);

        // Analytics
        if (StaticAnalyticsHandler.HasInstance)
        {
            // Analytics read the player and opponent statistics directly, not the home/away order
            // used for the labels. Example: player 3, opponent 1 gives LOSE_DRAW_WIN 2,
            // GOALS_SCORED 3 and GOALS_CONCEDED 1.
            Hashtable eventParams = new Hashtable();

            eventParams.Add(EAnalyticsVariables.MATCHES_PLAYED.ToString(), DatabaseManager.Instance.GetTotalMatchesPlayed());

            GameStatistics playerStats = GameManager.Instance.PlayerControlledTeamStatistics;
            GameStatistics opponentStats = GameManager.Instance.OpponentControlledTeamStatistics;

            if (playerStats.Goals < opponentStats.Goals)
                eventParams.Add(EAnalyticsVariables.LOSE_DRAW_WIN.ToString(), 0); // lose
            else if (playerStats.Goals == opponentStats.Goals)
                eventParams.Add(EAnalyticsVariables.LOSE_DRAW_WIN.ToString(), 1); // draw
            else
                eventParams.Add(EAnalyticsVariables.LOSE_DRAW_WIN.ToString(), 2); // win

            eventParams.Add(EAnalyticsVariables.GOALS_SCORED.ToString(), playerStats.Goals);
            eventParams.Add(EAnalyticsVariables.GOALS_CONCEDED.ToString(), opponentStats.Goals);

            // The level stays 0 outside a career.
            int playerLevel = 0;
            if (CareerManager.InCareer)
            {
                playerLevel = CareerManager.PlayerData.ManagerData.level;
            }

            StaticAnalyticsHandler.RegisterEvent(EAnalyticsEvents.MATCH_COMPLETED.ToString(), EAnalyticsParameters.PLAYER_LEVEL.ToString(), playerLevel.ToString(), eventParams);
            // End Analytics
        }
        // Handlers are added on every enable and removed in OnDisable, so repeated enable/disable
        // cycles do not stack them.
        UIEventListener.Get(m_nextButton).onClick += OnNextButtonClick;
        UIEventListener.Get(m_twitterButton).onClick += OnTwitterButtonClick;
        UIEventListener.Get(m_facebookButton).onClick += OnFacebookButtonClick;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        UIEventListener.Get(m_nextButton).onClick -= OnNextButtonClick;
        UIEventListener.Get(m_twitterButton).onClick -= OnTwitterButtonClick;
        UIEventListener.Get(m_facebookButton).onClick -= OnFacebookButtonClick;
    }

    /// <summary>
    /// A click anywhere on the background counts the same as pressing next.
    /// </summary>
    protected override void OnBackgroundClick(GameObject background)
    {
        Dismiss();
    }

    private void OnNextButtonClick(GameObject go)
    {
        Dismiss();
    }

    /// <summary>
    /// The next button is hidden first in both branches. In a career with a popup assigned, control
    /// passes to the popup and this panel deactivates itself, which also runs OnDisable and drops
    /// the button handlers; otherwise GameManager.EndGame is called with false.
    /// </summary>
    private void Dismiss()
    {
        m_nextButton.SetActive(false);

        if (CareerManager.InCareer && m_postCareerPopup != null)
        {
            m_postCareerPopup.SetActive(true);
            gameObject.SetActive(false);
        }
        else
        {
            GameManager.Instance.EndGame(false);
        }
    }

    private void OnTwitterButtonClick(GameObject button)
    {
        // Posts the same message text the Facebook post uses, passing the parent transform; the
        // null argument is passed as it stands.
        StaticTwitterHandler.PostStatus(GenerateSocialBodyMessage(), null, transform.parent);
    }

    private void OnFacebookButtonClick(GameObject button)
    {
        // All five localized strings are read before any login so the login callback can capture
        // them.
        string name = LanguageManager.Instance.GetTextValue("Social.Facebook.PostGameStats.Title");
        string caption = LanguageManager.Instance.GetTextValue("Social.Facebook.PostGameStats.Caption");
        string gameUrl = LanguageManager.Instance.GetTextValue("Social.Facebook.PostGameStats.GameURL");
        string imageURL = LanguageManager.Instance.GetTextValue("Social.Facebook.PostGameStats.ImageURL");
        string actionName = LanguageManager.Instance.GetTextValue("Social.Facebook.PostGameStats.ActionName");

        if (FB.IsLoggedIn)
        {
            PostToFeed(name, caption, gameUrl, imageURL, actionName);
        }
        else
        {
            // Logs in with an empty permission string; the callback posts only if login actually
            // succeeded, so a cancelled login posts nothing.
            FB.Login(string.Empty, delegate(FBResult result)
            {
                if (FB.IsLoggedIn)
                {
                    PostToFeed(name, caption, gameUrl, imageURL, actionName);
                }
            });
        }
    }

    private void PostToFeed(string name, string caption, string gameUrl, string imageURL, string actionName)
    {
        // Both the main link and the action link point at the localized game URL.
        string linkURL = gameUrl;
        string actionLinkURL = gameUrl;

        // The response is only logged.
        FB.Feed(string.Empty, linkURL, name, caption, GenerateSocialBodyMessage(), imageURL, string.Empty, actionName, actionLinkURL, "outro", null, LogCallback);
    }

    private void LogCallback(FBResult response)
    {
        Debug.Log(response.Text);
    }

    /// <summary>
    /// Fills the localized MessageBodyFormat with seven values in this order: player team name,
    /// won/lost/drew word, opponent team name (held in homeTeamName), score, competition name,
    /// hashtag and game URL; a fixed handle is then appended. The score always puts the player's
    /// goals first, so player 1, opponent 2 gives "1-2" with the Lost word.
    /// </summary>
    private string GenerateSocialBodyMessage()
    {
        string teamName = TeamManager.Instance.PlayerControlledTeam.TeamName;
        string homeTeamName = TeamManager.Instance.OpponentControlledTeam.TeamName;
        // Used when no career is running or the career has no current competition.
        string competitionName = "QUICK MATCH";
        string hashtag = LanguageManager.Instance.GetTextValue("Social.Twitter.PostGameStats.Hashtag");
        string gameURL = LanguageManager.Instance.GetTextValue("Social.Facebook.PostGameStats.GameURL");
        // Defaults to the Won text and is replaced only on a loss or a draw.
        string wonLostOrDraw = LanguageManager.Instance.GetTextValue("Social.PostGameStats.Won");

        if (CareerManager.InCareer)
        {
            Competition competition = CareerManager.GetCurrentCompetition();
            if (competition != null)
            {
                competitionName = competition.Name;
            }
        }

        GameStatistics playerStats = GameManager.Instance.PlayerControlledTeamStatistics;
        GameStatistics opponentStats = GameManager.Instance.OpponentControlledTeamStatistics;

        // if the player lost or drew
        if (playerStats.Goals < opponentStats.Goals)
            wonLostOrDraw = LanguageManager.Instance.GetTextValue("Social.PostGameStats.Lost");
        else if (playerStats.Goals == opponentStats.Goals)
            wonLostOrDraw = LanguageManager.Instance.GetTextValue("Social.PostGameStats.Drew");

        string score = playerStats.Goals + "-" + opponentStats.Goals;

        string format = LanguageManager.Instance.GetTextValue("Social.PostGameStats.MessageBodyFormat");

        string message = String.Format(format, teamName, wonLostOrDraw, homeTeamName, score, competitionName, hashtag, gameURL) + " @tikitakasoccer";

        return message;
    }

    public void FadeOutAndDisable()
    {
        // StartCoroutine cannot run on an inactive object, so a panel that is already hidden is
        // left alone.
        if (gameObject.activeSelf)
        {
            PanelTools.Fade(m_panel, 1, 0, m_fadeOutSpeed);
            StartCoroutine(FadeOutRoutine());
        }
    }

    private IEnumerator FadeOutRoutine()
    {
        // Waits as many seconds as the fade-out value before hiding the object.
        yield return new WaitForSeconds(m_fadeOutSpeed);
        gameObject.SetActive(false);
    }
}
