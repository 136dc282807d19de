using UnityEngine;

/// <summary>
/// The team news popup shown on the career hub after a match; the next button or the background closes it.
/// </summary>
public class UIWeeklyTeamNews : UIClickableBackground
{
    public static bool IsShowing { get; private set; }

    public GameObject m_nextButton;

    protected override void OnEnable()
    {
        IsShowing = true;
        base.OnEnable();
        UIEventListener.Get(m_nextButton).onClick += OnNextClick;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        UIEventListener.Get(m_nextButton).onClick -= OnNextClick;
    }

    private void OnNextClick(GameObject button)
    {
        Close();
    }

    protected override void OnBackgroundClick(GameObject background)
    {
        Close();
    }

    private void Close()
    {
        // IsShowing is cleared only here, not in OnDisable, so it stays set until the popup is
        // closed by the next button or the background.
        IsShowing = false;
        Destroy(gameObject);
    }
}
