/*
 * Runs an in-match button for requesting a substitution, whose look and clickability follow the
 * substitution flow. Start caches the bounce, scale and collider components, subscribes to
 * substitution and sequence events, and calls Fade to leave the button faded but clickable. A
 * successful request switches to the normal color, disables the collider and bounces if the
 * substitution has not started yet; the substitution-start event fades it back. The button hides
 * whenever a sequence starts and returns afterwards while substitutions remain.
 */
using UnityEngine;

public class UIRequestSubsButton : MonoBehaviour
{
	public UISprite m_buttonSprite;
	public string m_subsButtonKey = "Ingame.Subs";
    public Color m_normalColor = Color.white;
    public Color m_transColor = Color.white;

	private UIPingPongTweener m_tweener;
	private UIButtonScaleOnClick m_scaler;
	private BoxCollider m_collider;
	private DelayedButtonSend m_sendComponent;

	private void Start()
	{
		m_tweener = GetComponent<UIPingPongTweener>( );
		m_scaler = GetComponent<UIButtonScaleOnClick>( );
		m_collider = GetComponent<BoxCollider>( ); //Not the player collider
		UpdateButtonText( );

        if (GameGlobals.BallOut != null)
        {
            GameGlobals.BallOut.EventChecksTurnedOnOff += OnBallOutChecksToggled;
        }

		SubstitutionManager.EventSubstitutionStart += OnSubstitutionStart;
		SubstitutionManager.EventSubstitutionDone += OnSubstitutionDone;

		if( GameManager.HasInstance )
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated += HandleOnSequenceActivated;
			GameManager.Instance.GetSequenceOverseer.OnSequenceDeactivated += HandleOnSequenceDeactivated;
		}

        Fade();
	}

	void OnDestroy()
	{
		if (GameGlobals.BallOut != null)
		{
			GameGlobals.BallOut.EventChecksTurnedOnOff -= OnBallOutChecksToggled;
		}

		SubstitutionManager.EventSubstitutionStart -= OnSubstitutionStart;
		SubstitutionManager.EventSubstitutionDone -= OnSubstitutionDone;

		if( GameManager.HasInstance )
		{
			GameManager.Instance.GetSequenceOverseer.OnSequenceActivated -= HandleOnSequenceActivated;
			GameManager.Instance.GetSequenceOverseer.OnSequenceDeactivated -= HandleOnSequenceDeactivated;
		}
	}

	/// <summary>
	/// Registration with DelayedButtonSend follows activation, so deactivations done by the
	/// sequence handlers also unregister the button.
	/// </summary>
	void OnEnable()
	{
		if( m_sendComponent == null )
		{
			m_sendComponent = GetComponent<DelayedButtonSend>( );
		}

		if( m_sendComponent != null )
		{
			m_sendComponent.Register( gameObject );
		}
	}

	void OnDisable()
	{
		if( m_sendComponent != null )
		{
			m_sendComponent.Unregister( gameObject );
		}
	}

	private void UpdateButtonText()
	{
	}

	private void OnClick()
	{
		if( m_sendComponent != null )
		{
			// When a DelayedButtonSend is present, the action runs through its callback instead of
			// immediately.
			m_sendComponent.ReadyForSend( gameObject, () => {DoClickAction();} );
		} else
		{
			DoClickAction();
		}
	}

	private void DoClickAction()
	{
		MenuSounds.Play( MenuSounds.ESound.Click );
		if( SubstitutionManager.RequestSubstitution() )
		{
			if( !SubstitutionManager.IsSubstitutionStarted )
			{
				ActivateBounce( );
			}
            m_buttonSprite.color = m_normalColor;
            // Disabling the collider blocks repeated requests until Fade turns it back on.
            m_collider.enabled = false;
		}
	}

	private void ActivateBounce()
	{
		if( m_scaler != null )
		{
			m_scaler.enabled = false;
		} else
		{
			Debug.LogWarning( "RequestSubsButton - Scaler not found" );
		}

		if( m_tweener != null )
		{
			m_tweener.StartBouncing( );
		} else
		{
			Debug.LogWarning( "RequestSubsButton - Tweener not found" );
		}
	}

	private void DeactivateBounce()
	{
		if( m_tweener != null )
		{
			m_tweener.StopBouncing( );
		}
		if( m_scaler != null )
		{
			m_scaler.enabled = true;
		}
	}

	private void Fade()
	{
		DeactivateBounce();
        m_buttonSprite.color = m_transColor;
		m_collider.enabled = true;
	}

	public bool CanMakeSubstitutions()
	{
		// Passes whether the player's team is the home team, so the check concerns the player's
		// own side.
		return SubstitutionManager.TeamHasSubstitutionLeft( TeamManager.Instance.PlayerControlledTeam == TeamManager.Instance.HomeTeam );
	}

	#region Event handler callbacks

	private void OnSubstitutionStart( Team obj )
	{
		Fade( );
	}

	private void OnSubstitutionDone( Team obj )
	{
		//If substitutions are no longer available, hide the button
		if( !CanMakeSubstitutions() )
		{
			gameObject.SetActive( false );
		} 
	}

	private void OnBallOutChecksToggled( bool on )
	{
	}

    private void HandleOnSequenceDeactivated( ESequenceType seq )
    {
		// After these three sequence types the button stays hidden, because the activation handler
		// already deactivated it.
		if( seq == ESequenceType.Outro || seq == ESequenceType.Intro || seq == ESequenceType.HalfTime )
		{
			// Hide substitutions during these sequences
			return;
		}

		if( CanMakeSubstitutions( ) )
		{
            gameObject.SetActive( true );
        }
    }
    
    private void HandleOnSequenceActivated( ESequenceType seq )
    {
        // The object is switched off directly; its sequence subscriptions stay in place because
        // they are removed only in OnDestroy.
        gameObject.SetActive( false );
    }
	#endregion //Event handler callbacks
}
