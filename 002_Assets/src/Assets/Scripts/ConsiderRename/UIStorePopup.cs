/*
 * Purchase popup for a single non-consumable product, driven by Shop events that are subscribed in
 * OnEnable. ShowPopup stores the success callback, registers m_nonConsumeProductID and starts shop
 * initialization. Successful initialization requests product data, and product data fills in the
 * price message and switches from the loading view to the store view. A purchase result shows
 * either the success texts and runs the callback, or a failure text with a retry label; errors
 * show the failed message and the back button. The popup destroys its own GameObject when it
 * receives the shop's close event or a null callback, and also when back is pressed in any state
 * other than ReadyToUse.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ConsiderRemovingClass]
public class UIStorePopup : MonoBehaviour
{
    public UISprite m_inputBlocker;
    public UILabel m_loadingLabel;
    public UILabel m_messageLabel;
    public UILabel m_titleLabel;
    public UILabel m_successLabel;
    public UILabel m_unlockLabel;
    public UILabel m_buyButtonLabel;
    public string m_originalTitleKey = "StorePopup.Title";
    public string m_playerUnlockedTitle = "StorePopup.StarPlayerUnlocked";
    public string m_failedToInitializeKey = "StorePopup.Failed";
    public string m_loadingKey = "StorePopup.Loading";
    public string m_unlockKey = "StorePopup.Unlock";
    public string m_messageFormatKey = "StorePopup.MessageFormat";
    public string m_purchaseFailedKey = "StorePopup.PurchaseFailed";
    public string m_purchaseSuccessKey = "StorePopup.PurchaseSuccess";
    public string m_purchaseSuccessTitleKey = "StorePopup.PurchaseSuccessTitle";
    public string m_buyKey = "StorePopup.Buy";
    public string m_retryKey = "StorePopup.Retry";
    public GameObject m_backButton;
    public GameObject m_buyButton;
    public UIUnlockPlayerContent m_unlockPlayerContent;

    public Shop m_shop;
    public string m_nonConsumeProductID;

    private Action m_onPurchaseSuccess;

    private List<IAPProductDesc> m_availableProducts = new List<IAPProductDesc>();
    private void OnEnable()
    {
        // Stretched to twice the screen's pixel width and height; for example, a 1280×720 screen
        // gives a scale of 2560×1440.
        m_inputBlocker.transform.localScale = new Vector3( Screen.width * 2, Screen.height * 2, 1 );
        // The popup starts in the loading view and stays there until product data arrives.
        DisableAllNonStoreObjects();

        m_loadingLabel.text = LanguageManager.Instance.GetTextValue( m_loadingKey );

        m_unlockLabel.text = LanguageManager.Instance.GetTextValue( m_unlockKey );
        m_buyButtonLabel.text = LanguageManager.Instance.GetTextValue( m_buyKey );
        // Each subscription is undone in OnDisable, so a disabled popup ignores Shop events.
        m_shop.PurchaseNonConsumableCompleteEvent += OnPurchase;
        m_shop.InitializedEvent += OnShopInitialized;
        m_shop.GotProductDataEvent += OnGotProductData;
        m_shop.UnexpectedErrorEvent += OnUnexpectedError;
        m_shop.CloseEvent += OnShopClosed;
        UIEventListener.Get( m_buyButton ).onClick += OnBuyClick;
        UIEventListener.Get( m_backButton ).onClick += OnCancelClick;
    }

    private void OnDisable()
    {
        m_shop.PurchaseNonConsumableCompleteEvent -= OnPurchase;
        m_shop.InitializedEvent -= OnShopInitialized;
        m_shop.GotProductDataEvent -= OnGotProductData;
        m_shop.UnexpectedErrorEvent -= OnUnexpectedError;
        m_shop.CloseEvent -= OnShopClosed;
        UIEventListener.Get( m_buyButton ).onClick -= OnBuyClick;
        UIEventListener.Get( m_backButton ).onClick -= OnCancelClick;

        // Cleared so that a success reported after re-enabling runs no callback unless ShowPopup
        // is called again.
        m_onPurchaseSuccess = null;
    }

    public void ShowPopup( Action onPurchaseSuccess, PlayerData selectedPlayer)
    {
        // With a null callback, Initialize has already called Destroy, which Unity defers to the
        // end of the frame, so the failure view is still set up first.
        if( false == Initialize( onPurchaseSuccess ) )
        {
            OnShopInitialized( false );
            return;
        }

		// A null title text is passed.
		m_unlockPlayerContent.Initialize ( selectedPlayer , null );

        m_titleLabel.text = LanguageManager.Instance.GetTextValue( m_originalTitleKey );
    }

    private bool Initialize( Action onPurchaseSuccess )
    {
        if( null == onPurchaseSuccess )
        {
            Debug.LogError( "Cannot have a store popup without a valid handler!" );
            Destroy( gameObject );
            return false;
        }

        m_onPurchaseSuccess = onPurchaseSuccess;

		// The product ID is registered before Initialize is called.
		m_shop.AddAvailableProductID( m_nonConsumeProductID );
		m_shop.Initialize();
        return true;
    }

    private void OnShopInitialized( bool success )
    {
        if( success )
        {
            m_backButton.SetActive( true );
            // The requested data comes back through OnGotProductData.
            m_shop.RetriveProductData();
        }
        else
        {
            m_successLabel.gameObject.SetActive( true );
            m_successLabel.text = LanguageManager.Instance.GetTextValue( m_failedToInitializeKey );
            m_loadingLabel.gameObject.SetActive( false );
            m_backButton.gameObject.SetActive( true );
        }
    }

    private void OnShopClosed( bool success )
    {
        Destroy( gameObject );
    }

    void OnGotProductData()
    {
        // An empty product list is handled like an unexpected error and shows the failed message.
        if( m_shop.AvailableProducts.Count == 0 )
        {
            OnUnexpectedError( "No Products available!" );
            return;
        }

        m_availableProducts.Clear();
        foreach (IAPProductDesc desc in m_shop.AvailableProducts)
        {
            m_availableProducts.Add( desc );
        }

        EnableAllStoreObjects();

        // Only the first product is used. For example, a Price of 0.99 with CurrencyCode "USD"
        // inserts "0.99 USD" into the localized format.
        m_messageLabel.text = string.Format(LanguageManager.Instance.GetTextValue(m_messageFormatKey), m_availableProducts[ 0 ].Price.ToString() + " " + m_availableProducts[ 0 ].CurrencyCode );
    }

    private void OnPurchase( bool success, IAPTransaction transaction )
    {
        // In both outcomes the loading label is hidden, the back button is shown and the unlock
        // content is removed.
        m_loadingLabel.gameObject.SetActive( false );
        m_backButton.gameObject.SetActive( true );

        m_unlockPlayerContent.gameObject.SetActive( false );
        m_successLabel.gameObject.SetActive( true );
        if ( success )
        {
            m_titleLabel.gameObject.SetActive( true );
            m_titleLabel.text = LanguageManager.Instance.GetTextValue( m_purchaseSuccessTitleKey );
            m_successLabel.text = LanguageManager.Instance.GetTextValue( m_purchaseSuccessKey );

            if( null != m_onPurchaseSuccess )
            {
                m_onPurchaseSuccess();
            }
            return;
        }

        // On failure the buy button reappears with the retry text as its label.
        m_successLabel.text = LanguageManager.Instance.GetTextValue( m_purchaseFailedKey );
        m_buyButton.SetActive( true );
        m_buyButtonLabel.text = LanguageManager.Instance.GetTextValue( m_retryKey );
    }

    void OnUnexpectedError( string error )
    {
        Debug.LogError( "Unexpected store error: " + error );
        DisableAllNonStoreObjects();
        m_successLabel.gameObject.SetActive( true );
        m_successLabel.text = LanguageManager.Instance.GetTextValue( m_failedToInitializeKey );
    	m_loadingLabel.gameObject.SetActive( false );
        m_backButton.gameObject.SetActive( true );
    }

    void OnBuyClick( GameObject go )
    {
        throw new UnityException( "NO LONGER IN USE!" );
    }

    void OnCancelClick( GameObject go )
    {
        ClosePopup();
    }

    void ClosePopup()
    {
        // ReadyToUse asks the shop to close with false and returns to the loading view.
        // Initializing destroys the popup at once without calling Close. Any other state calls
        // Close(true) and then destroys the popup.
        if( m_shop.CurrentState == EShopState.ReadyToUse )
        {
            m_shop.Close( false );
            DisableAllNonStoreObjects();
        }
        else if( EShopState.Initializing == m_shop.CurrentState )
        {
            OnShopClosed( true );
        }
        else
        {
            m_shop.Close( true );
            OnShopClosed( true );
        }
    }

    void DisableAllNonStoreObjects()
    {
        // Switches to the loading view, in which the loading label is the only widget turned on.
        m_loadingLabel.gameObject.SetActive( true );
        m_messageLabel.gameObject.SetActive( false );
        m_titleLabel.gameObject.SetActive( false );
        m_backButton.SetActive( false );
        m_buyButton.SetActive( false );
        m_unlockPlayerContent.gameObject.SetActive( false );
        m_successLabel.gameObject.SetActive( false );
        m_unlockLabel.gameObject.SetActive( false );
    }

    void EnableAllStoreObjects()
    {
        // Leaves the success label as it is, so any success or failure text from earlier stays in
        // its current state.
        m_loadingLabel.gameObject.SetActive( false );
        m_messageLabel.gameObject.SetActive( true );
        m_titleLabel.gameObject.SetActive( true );
        m_backButton.SetActive( true );
        m_buyButton.SetActive( true );
        m_unlockPlayerContent.gameObject.SetActive( true );
        m_unlockLabel.gameObject.SetActive( true );
    }
}
