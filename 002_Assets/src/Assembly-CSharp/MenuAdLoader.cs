/*
 * Ties a top banner ad to menu changes while the component is enabled. Start makes sure
 * StaticAdHandler is initialized and destroys the object if initialization fails. OnEnable and
 * OnDisable add and remove the menu-change subscription, and disabling also stops coroutines and
 * hides the banner. On a menu change, shop and formation menus hide ads, and other menus call
 * ShowTopBannerAdForSeconds when no banner is marked as showing.
 */
using UnityEngine;
using System.Collections;

public class MenuAdLoader : MonoBehaviour
{
    private bool m_isShowing = false;
    private bool m_isReadyForNextAd = false;
    /// <summary>
    /// Seconds passed to ShowTopBannerAdForSeconds on each qualifying menu change.
    /// </summary>
    public float m_decisionInterval = 15;

    void Start()
    {
        //make sure that the ad handler is initialized
        
        if (!StaticAdHandler.IsAdsInitialized())
        {
            // The callback may run later, and m_isReadyForNextAd takes its success value.
            StaticAdHandler.Initialize((bool success) =>
            {
                m_isReadyForNextAd = success;
                if (!success)
                {
                    Destroy(gameObject);
                }
            });
        }
        else
        {
            m_isReadyForNextAd = true;
        }
    }

    private void OnEnable()
    {
        MenuHandler.OnMenuChange += OnMenuChange;
    }

    private void OnDisable()
    {
        MenuHandler.OnMenuChange -= OnMenuChange;
        StopAllCoroutines();
        //make sure any remaining ads are hidden
        HideTopBannerAd(0);
        // Start runs only once per object, so re-enabling the component does not set this back to
        // true.
        m_isReadyForNextAd = false;
    }

    private void OnMenuChange(Menu menu)
    {
        // Checked before m_isShowing, so these menus hide ads even when none is marked showing.
        if (menu is CareerShopMenu || menu is CareerFormationMenu)
        {
            //hide all ads
            HideTopBannerAd(0);
            return;
        }

        if(!m_isShowing)
        {
            ShowTopBannerAdForSeconds(m_decisionInterval);
        }
    }

    private void ShowTopBannerAdForSeconds(float timeUntilHide)
    {
        Destroy(gameObject);
    }

    private void HideTopBannerAd(float waitTime)
    {
        // Cleared before hiding so the next qualifying menu change can show a banner again.
        m_isShowing = false;
        StaticAdHandler.HideBannerAd(null);
    }

    IEnumerator WaitAndHide(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        HideTopBannerAd(waitTime);
    }

    IEnumerator WaitAndShow(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ShowTopBannerAdForSeconds(waitTime);
    }
}
