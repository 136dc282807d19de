/*
 * Shows a hair sprite on a UI player and keeps it in step with that player. UIHair.Setup takes the
 * first attach point, makes sure it has a tk2dSprite, gives its renderer the hair material, and
 * shows or hides the hair by baldness. OnEnable and OnDisable toggle the hair object and subscribe
 * to the UI player's animation event, and each new animation ID is forwarded to UIHairAnimator.
 * Setup must run before forwarding starts, because OnAnimationChange ignores events until it has.
 */
using UnityEngine;

public class UIHair : MonoBehaviour
{
	public UIPlayer m_uiPlayer;
	public tk2dSpriteAttachPoint m_hairAttachPoint;

	public Material HairMaterial
	{
		get { return m_hairMaterial; }
		set { m_hairMaterial = value; }
	}

	public bool IsBald { get { return m_isBald; } }

	private Material m_hairMaterial;
	private Transform m_hairTransform;
	private UIHairAnimator m_hairAnimator;

	private bool m_isBald;

	private bool m_isInitialized;

	public void Setup(bool isBald, Material hairMaterial)
	{
		m_hairMaterial = hairMaterial;
		m_isBald = isBald;

		// The lookup, sprite and animator setup run only on the first call; later calls only
		// refresh the stored fields and visibility.
		if (!m_hairTransform)
		{
			m_hairTransform = m_hairAttachPoint.attachPoints[0];

			tk2dSprite sprite = m_hairTransform.GetComponent<tk2dSprite>();
			if (!sprite)
			{
				sprite = m_hairTransform.gameObject.AddComponent<tk2dSprite>();
			}

			sprite.DisregardMaterialUpdate = true;

			MeshRenderer renderer = m_hairTransform.GetComponent<MeshRenderer>();
			renderer.material = m_hairMaterial;
			
			m_hairAnimator = m_hairTransform.GetComponent<UIHairAnimator>();
			if(m_hairAnimator)
			{
				m_hairAnimator.Setup();
			}
		}

		// Hair is hidden while this object is inactive or the player is bald, and shown otherwise.
		if (m_hairTransform && !gameObject.activeSelf)
		{
			m_hairTransform.gameObject.SetActive(false);
		}
		else if (m_hairTransform && m_hairTransform.gameObject.activeSelf && m_isBald)
		{
			m_hairTransform.gameObject.SetActive(false);
		}
		else if (m_hairTransform && !m_hairTransform.gameObject.activeSelf && !m_isBald)
		{
			m_hairTransform.gameObject.SetActive(true);
		}
		
		m_isInitialized = true;
	}

	void OnEnable()
	{
		if (m_hairTransform && !m_isBald)
		{
			m_hairTransform.gameObject.SetActive(true);
		}

		m_uiPlayer.EventOnAnimationChanged += OnAnimationChange;
	}

	void OnDisable()
	{
		if (m_hairTransform && m_hairTransform.gameObject.activeSelf)
		{
			m_hairTransform.gameObject.SetActive(false);
		}

		m_uiPlayer.EventOnAnimationChanged -= OnAnimationChange;
	}

	private int m_lastAnimation = -1;
	private void OnAnimationChange()
	{
		if (m_isBald || !m_isInitialized)
		{
			return;
		}

		// Only a changed ID is played, so repeated events do not restart the hair animation.
		if (m_lastAnimation != m_uiPlayer.CurrentAnimationID)
		{
			m_lastAnimation = m_uiPlayer.CurrentAnimationID;
			m_hairAnimator.PlayAnimationID(m_lastAnimation);
		}
	}

	void LateUpdate()
	{
		if (m_hairTransform)
		{
			// While the hair's local z is 0, it is placed 0.05 below the UI player's z and its
			// rotation is reset.
			if (m_hairTransform.localPosition.z == 0)
			{
				Vector3 pos = m_hairTransform.position;
				pos.z = m_uiPlayer.transform.position.z - 0.05f;
				m_hairTransform.position = pos;
				m_hairTransform.localRotation = Quaternion.identity;
			}
		}
	}
}

public class UIHairAnimator : AnimationController
{
	public void Setup()
	{
		Initialize();

		// On first setup, clips are cached through UIPlayer's name-to-ID map; after that they are
		// only relinked.
		if (m_animations.Count == 0)
		{
			PrecacheAnimations(UIPlayer.AnimationNameToIdentifier);
		}
		else
		{
			RelinkAnimationClips();
		}
	}

	public void PlayAnimationID(int animationID)
	{
		PlayAnimation(animationID);
	}
}
