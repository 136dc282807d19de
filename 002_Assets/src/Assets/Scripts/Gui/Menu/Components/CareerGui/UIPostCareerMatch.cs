/*
 * Shows the summary after a career match: the result title, a breakdown of cash earned and the
 * experience gained, with an animated level bar. OnEnable fades the panel in, hooks up the next
 * button, fills each label from CareerMatchEnd and starts the animator. The next button and a
 * background click both go through Dismiss. Dismiss first finishes any running animations, and
 * only a later click once nothing is playing ends the game.
 */
using UnityEngine;

public class UIPostCareerMatch : UIClickableBackground
{
	public UILabel m_titleLabel;
	public UILabel m_cashEarningsLabel;
	public UILabel m_cashWinBonusLabel;
	public UILabel m_cashSponsorLabel;
	public UILabel m_accountantBonusTextLabel;
	public UILabel m_managerLevelBonusLabel;
	public UILabel m_managerLevelBonusTextLabel;
	public UILabel m_totalEarnings;
	public UILabel m_cashWinBonusTextLabel;
	
	public UILabel m_expIncreaseLabel;
	public UILabel m_expCleanSheetLabel;
	public UILabel m_expGoalBonusLabel;
	public UILabel m_goalBonusTextLabel;
	
	public float m_fadeInSpeed = 1.0f;
	
	public UILevelBar m_experienceBar;	
	public GameObject m_nextButton;
	
	private UIPanel m_panel;
	public UIAnimator m_animator;
	
	private int m_startLevel = 0;
	
	void Awake()
	{
		// Cached in Awake because OnEnable, which Unity calls after Awake, fades this panel.
		m_panel = GetComponent<UIPanel>();
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		// Sets the time scale back to 1 before the fade and animations start.
		TimeHandler.SetTimeScale(1.0f);		
		PanelTools.Fade(m_panel, 0,1,m_fadeInSpeed);
		
		UIEventListener.Get(m_nextButton).onClick += OnNextButtonClick;
		m_startLevel = CareerManager.PlayerData.ManagerData != null ? CareerManager.PlayerData.ManagerData.level : 0;
		UpdateStrings();
		
		m_animator.StartAnimations();
	}
	
	void UpdateStrings()
	{
		// Refreshes CareerMatchEnd first, because every label below reads its fields.
		CareerMatchEnd.Update();
		
		if (CareerMatchEnd.didWin)
		{
			m_titleLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.Won");
		}
		else if(CareerMatchEnd.didDraw)
		{
			m_titleLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.Draw");
		}
		else
		{
			m_titleLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.Lost");
		}

		m_cashEarningsLabel.text = "+" + IngameCurrencyEx.GetFormattedCurrency(CareerMatchEnd.playMatchCash);
		
		if(CareerMatchEnd.didWin)
		{
			m_cashWinBonusLabel.text = "+" + IngameCurrencyEx.GetFormattedCurrency(CareerMatchEnd.winMatchCash);
			m_cashWinBonusTextLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.WinBonus");
		}
		else if(CareerMatchEnd.didDraw)
		{
			m_cashWinBonusLabel.text = "+" + IngameCurrencyEx.GetFormattedCurrency(CareerMatchEnd.drawMatchCash);
			m_cashWinBonusTextLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.DrawBonus");
		}
		else
		{
			// A loss earns no bonus, so a literal +0 is shown instead of a formatted amount.
			m_cashWinBonusLabel.text = "+0";
			m_cashWinBonusTextLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.NoBonus");
		}
		
		// The percentage is appended as a raw number, e.g. an accountant bonus of 10 reads (+10%).
		m_accountantBonusTextLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.AccountantBonus") + "(+" + CareerMatchEnd.accountantBonus + "%)";
		
		m_cashSponsorLabel.text = "+" + IngameCurrencyEx.GetFormattedCurrency(CareerMatchEnd.totalSponsorCash);
		
		m_managerLevelBonusLabel.text = "+" + IngameCurrencyEx.GetFormattedCurrency(CareerMatchEnd.managerLevelCash);		
		m_totalEarnings.text = "+" + IngameCurrencyEx.GetFormattedCurrency(CareerMatchEnd.totalCash);
		
		// Without manager data, the manager bonus text, the experience labels and the level bar
		// keep whatever they showed before.
		if (CareerManager.PlayerData.ManagerData != null)
		{
			// The manager level is shown as the bonus percentage, e.g. level 3 reads (+3%).
			m_managerLevelBonusTextLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.ManagerBonus") + "(+" + CareerManager.PlayerData.ManagerData.level + "%)";

			if (!CareerManager.PlayerData.ManagerData.IsMaxLevel())
			{
				m_expIncreaseLabel.text = "+" + CareerMatchEnd.playMatchExp + "pts";
				m_expCleanSheetLabel.text = "+" + CareerMatchEnd.cleanSheetExp + "pts";
				
				GameStatistics stats = GameManager.Instance.PlayerControlledTeamStatistics;
				// Goal experience is the per-goal bonus times the player team's goals: 3 goals at
				// 10 points each show +30pts and (3x10pts).
				m_expGoalBonusLabel.text = "+" + (CareerMatchEnd.singleGoalBonus * stats.Goals) + "pts";
				
				m_goalBonusTextLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.GoalBonus") + "(" + stats.Goals +  "x" + CareerMatchEnd.singleGoalBonus + "pts)";			
			}
			else 
			{
				// At max level the three experience labels show MAX instead of points.
				m_expIncreaseLabel.text = "MAX";
				m_expCleanSheetLabel.text = "MAX";
				m_expGoalBonusLabel.text = "MAX";
				m_goalBonusTextLabel.text = LanguageManager.Instance.GetTextValue("PostCareerMatch.GoalBonus");
			}
			
			//Setup the level bar to auto update to the correct experience value.
			m_experienceBar.Setup(CareerManager.PlayerData.ManagerData, CareerMatchEnd.previousExperience, false, CareerMatchEnd.levelChanged, 
				()=>
				{
					MenuSounds.Play(CareerMatchEnd.levelChanged ? MenuSounds.ESound.LevelUp : MenuSounds.ESound.LevelBarUpdate);
				});
		}
	}
	
	void Update()
	{
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		UIEventListener.Get(m_nextButton).onClick -= OnNextButtonClick;
	}
	
	void OnNextButtonClick(GameObject go)
	{
		Dismiss();
	}
	
	protected override void OnBackgroundClick (GameObject background)
	{
		Dismiss();
	}
	
	void Dismiss()
	{			
		// A dismiss while animations are playing only finishes them; EndGame runs only on a
		// dismiss once nothing is playing.
		if (m_animator.IsPlaying)
		{
			m_animator.FinishAnimations();
		}
		else
		{
		    GameManager.Instance.EndGame(true);
		}
	}
	
}
