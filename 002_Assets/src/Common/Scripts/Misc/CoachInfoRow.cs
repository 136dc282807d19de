/*
 * Fills one UI row with a coach's type, a localized description, a one-to-three star rating and a
 * picture, all based on the coach's level. A null coach shows localized no-coach text, three empty
 * stars and the no-coach picture instead. All sprite names are editable fields, and the row keeps
 * no other state it reads back. Setup is the only entry point; the star and picture helpers each
 * switch on the same level value.
 */
using UnityEngine;

public class CoachInfoRow : MonoBehaviour
{
    public string m_filledStarSpriteName = "CAREER_OVERVIEW_star";
    public string m_emptyStarSpriteName = "CAREER_OVERVIEW_star_black";
    public string m_noCoachSpriteName = "CAREER_OVERVIEW_coach_none";
    public string m_amateurCoachSpriteName = "CAREER_OVERVIEW_coach_skills";
    public string m_proCoachSpriteName = "CAREER_OVERVIEW_coach_fitness";
    public string m_expertCoachSpriteName = "CAREER_OVERVIEW_coach_accountant";

    // EDITOR
    public UILabel m_typeLabel;
    public UILabel m_descriptionLabel;
    public UISprite m_star1Sprite;
    public UISprite m_star2Sprite;
    public UISprite m_star3Sprite;
    public UISprite m_coachSprite;

    private CoachViewModel m_coach;

    // PUBLIC
    public void Setup(CoachViewModel coach, string noCoachDescriptionKey)
    {
        // The null case leaves the type label untouched, so it keeps whatever text it had before.
        if (coach == null)
        {
            SetupEmptyCoach(noCoachDescriptionKey);
            return;
        }

        m_coach = coach;

        // setup description
        m_typeLabel.text = Coach.GetTranslatedTypeName(coach.CoachType);
        // The format string gets the bonus text, the number of games hired and the localized word
        // for games that matches that number.
        m_descriptionLabel.text = string.Format(LanguageManager.Instance.GetTextValue("Career.Overview.Coach.Description"),
                                                coach.GetBonusDescription(), coach.GamesHired,
                                                LanguageManager.Instance.GetGamesValue(coach.GamesHired));

        // setup category
        SetupStars(coach.CoachLevel);

        // setup picture
        SetupCoachSprite(coach.CoachLevel);
    }

    private void SetupEmptyCoach(string noCoachDescriptionKey)
    {
        // setup description
        m_descriptionLabel.text = LanguageManager.Instance.GetTextValue(noCoachDescriptionKey);

        // setup category
        m_star1Sprite.spriteName = m_emptyStarSpriteName;
        m_star2Sprite.spriteName = m_emptyStarSpriteName;
        m_star3Sprite.spriteName = m_emptyStarSpriteName;
        m_star1Sprite.gameObject.SetActive(true);
        m_star2Sprite.gameObject.SetActive(true);
        m_star3Sprite.gameObject.SetActive(true);

        // setup picture
        m_coachSprite.spriteName = m_noCoachSpriteName;
    }

    /// <summary>
    /// The first star is always filled: Amateur shows one filled star, Pro two and Expert three.
    /// Any other level leaves stars two and three with the sprite names they had before.
    /// </summary>
    private void SetupStars(Coach.ECoachLevel coachLevel)
    {
        // setup category
        m_star1Sprite.spriteName = m_filledStarSpriteName;
        switch (coachLevel)
        {
            case Coach.ECoachLevel.Amateur:
                m_star2Sprite.spriteName = m_emptyStarSpriteName;
                m_star3Sprite.spriteName = m_emptyStarSpriteName;
                break;
            case Coach.ECoachLevel.Pro:
                m_star2Sprite.spriteName = m_filledStarSpriteName;
                m_star3Sprite.spriteName = m_emptyStarSpriteName;
                break;
            case Coach.ECoachLevel.Expert:
                m_star2Sprite.spriteName = m_filledStarSpriteName;
                m_star3Sprite.spriteName = m_filledStarSpriteName;
                break;
            default:
                break;
        }
        m_star1Sprite.gameObject.SetActive(true);
        m_star2Sprite.gameObject.SetActive(true);
        m_star3Sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Any other level keeps the previous picture. MakePixelPerfect resizes the sprite to its
    /// native size after the name changes.
    /// </summary>
    private void SetupCoachSprite(Coach.ECoachLevel coachLevel)
    {
        // setup picture
        switch (coachLevel)
        {
            case Coach.ECoachLevel.Amateur:
                m_coachSprite.spriteName = m_amateurCoachSpriteName;
                break;
            case Coach.ECoachLevel.Pro:
                m_coachSprite.spriteName = m_proCoachSpriteName;
                break;
            case Coach.ECoachLevel.Expert:
                m_coachSprite.spriteName = m_expertCoachSpriteName;
                break;
            default:
                break;
        }
        m_coachSprite.MakePixelPerfect();
    }
}
