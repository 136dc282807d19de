/*
 * Start shows the first incident, and each button answer passes its response to that incident and
 * moves on to the next, skipping any incident whose Setup fails. Incidents come from the career
 * manager, either in its own order or, when a custom cycle is set, by asking the cycle for a type
 * each time until it returns false. When none is left, the popup clears IsShowing, reports the
 * count shown and the last answered incident to onDone, and destroys itself.
 */
using System;
using UnityEngine;

/// <summary>
/// The career's incident popup: shows the queued incidents one after another (or those a custom cycle names) and
/// records each answer (yes/no, or ok for news); when none is left it calls its onDone with the number shown and the last.
/// </summary>
public class UIIncidentPopup : UIClickableBackground
{
    /// <summary>
    /// Returning false ends the cycle, and the type it gives out is then ignored.
    /// </summary>
    public delegate bool CustomCycle(out IncidentData.EIncidentType type);

    /// <summary>
    /// Static: true from OnEnable until Close; OnDisable leaves it set.
    /// </summary>
    public static bool IsShowing { get; private set; }

    public UILabel m_headerLabel;
    public UILabel m_descriptionLabel;
    public GameObject m_okButton;
    public GameObject m_yesButton;
    public GameObject m_noButton;

    private Action<int, Incident> m_onDone;
    private CustomCycle m_customCycle;
    private Incident m_incident;
    private Incident m_lastIncident;
    /// <summary>
    /// Only incidents that were actually displayed are counted; those whose Setup failed are not.
    /// </summary>
    private int m_numShown;

    public void SetOnDone(Action<int, Incident> onDone)
    {
        m_onDone = onDone;
    }

    // The incidents shown are those of the types the cycle names, until it names none.
    public void DoCustomCycle(CustomCycle cycle)
    {
        m_customCycle = cycle;
    }

    #region Mono
    protected override void OnEnable()
    {
        IsShowing = true;
        base.OnEnable();
        UIEventListener.Get(m_okButton).onClick += OnOkClick;
        UIEventListener.Get(m_yesButton).onClick += OnYesClick;
        UIEventListener.Get(m_noButton).onClick += OnNoClick;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        UIEventListener.Get(m_okButton).onClick -= OnOkClick;
        UIEventListener.Get(m_yesButton).onClick -= OnYesClick;
        UIEventListener.Get(m_noButton).onClick -= OnNoClick;
    }

    /// <summary>
    /// Start runs once, so SetOnDone and DoCustomCycle must be called before the first frame to
    /// affect the first incident.
    /// </summary>
    private void Start()
    {
        ShowNext();
    }
    #endregion

    #region Cycle
    private void ShowNext()
    {
        m_incident = GetNextIncident();
        // Each failed Setup draws a fresh incident until one succeeds or none is left.
        while (m_incident != null && !m_incident.Setup())
        {
            m_incident = GetNextIncident();
        }

        if (m_incident == null)
        {
            Close();
            return;
        }

        IncidentData data = m_incident.IncidentData;
        // Without a translation key, the header falls back to the data's own text.
        m_headerLabel.text = string.IsNullOrEmpty(data.headerTranslationKey) ? data.GetHeaderText() : DatabaseTranslation.GetIncidentTranslation(data.headerTranslationKey);
        m_descriptionLabel.text = m_incident.GetParsedDescriptionString();
        // Shows either the single ok button or the yes and no pair, never both.
        m_okButton.SetActive(!data.yesNoPrompt);
        m_yesButton.SetActive(data.yesNoPrompt);
        m_noButton.SetActive(data.yesNoPrompt);
        m_numShown++;
    }

    private Incident GetNextIncident()
    {
        if (m_customCycle == null)
        {
            return CareerManager.GetNextIncident();
        }

        IncidentData.EIncidentType type;
        return m_customCycle(out type) ? CareerManager.GetNextIncident(type) : null;
    }

    private void Answer(IncidentData.EIncidentResponse response)
    {
        if (m_incident == null)
        {
            return;
        }

        m_lastIncident = m_incident;
        // Cleared before the response is applied, so the guard above rejects a second click until
        // ShowNext sets the next incident.
        m_incident = null;
        m_lastIncident.GotResponse(response);
        ShowNext();
    }

    private void Close()
    {
        IsShowing = false;
        if (m_onDone != null)
        {
            // The last incident is null if nothing was answered before closing.
            m_onDone(m_numShown, m_lastIncident);
        }
        Destroy(gameObject);
    }
    #endregion

    #region UI events
    private void OnOkClick(GameObject button)
    {
        Answer(IncidentData.EIncidentResponse.POSITIVE);
    }

    private void OnYesClick(GameObject button)
    {
        Answer(IncidentData.EIncidentResponse.Yes);
    }

    private void OnNoClick(GameObject button)
    {
        Answer(IncidentData.EIncidentResponse.No);
    }
    #endregion
}
