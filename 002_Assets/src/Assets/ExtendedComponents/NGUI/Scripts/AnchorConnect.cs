/*
 * Anchors this object's UIWidget and UIPanel, whichever exist, to a target with fixed relative and
 * pixel offsets, once per enable or every frame. The target is m_target when set, otherwise the
 * object tagged MainUICamera; when neither is found, a coroutine waits frame by frame for a UI
 * camera before anchoring.
 */
using UnityEngine;
using System.Collections;

public class AnchorConnect : MonoBehaviour
{
    /// <summary>
    /// Describes what trigger to apply the anchor.
    /// </summary>
    public enum EWhen
    {
        OnEnable,
        OnUpdate
    }

    [System.Serializable]
    public class FillData
    {
        public float left = 0.0f;
        public float right = 0.0f;
        public float bottom = 0.0f;
        public float top = 0.0f;
    }

    public GameObject m_target = null;

    /// <summary>
    /// Relative values go to SetAnchor as fractions, while absolute values are rounded to whole
    /// pixels by Mathf.RoundToInt, so 2.6 becomes 3 and 2.5 becomes 2.
    /// </summary>
    public FillData m_relativeData = new FillData();
    public FillData m_absoluteData = new FillData();

    public EWhen m_when = EWhen.OnEnable;

	private UIWidget m_widget = null;
    private UIPanel m_panel   = null;

    private void Awake()
    {
		m_widget = GetComponent<UIWidget>();
        m_panel = GetComponent<UIPanel>();
    }

	private void OnEnable()
    {
        if(m_when == EWhen.OnEnable)
        {
            Attach();
        }
	}

    private void Update()
    {
        if(m_when == EWhen.OnUpdate)
        {
            Attach();
        }
    }

    private void Attach()
    {
        if(m_target != null)
        {
            Connect(m_target);
        }
		else
        {
            GameObject cameraObject = GetMainUICamera();

            if(cameraObject != null)
            {
                Connect(cameraObject);
            }
            else
            {
                // Earlier waits are cancelled before a new one starts, so in OnUpdate mode only
                // one wait routine runs even though Attach is called every frame.
                StopAllCoroutines();

                //Wait for the camera.
                StartCoroutine(WaitForCameraRoutine());
            }
        }
    }
	
	private void Connect(GameObject target)
	{
        if(target == null)
        {
            return;
        }

        if(m_widget != null)
        {
            // SetAnchor takes left, bottom, right, top, which is not the field order of FillData.
            m_widget.SetAnchor(
			    target,
				Mathf.RoundToInt(m_absoluteData.left),
				Mathf.RoundToInt(m_absoluteData.bottom),
				Mathf.RoundToInt(m_absoluteData.right),
				Mathf.RoundToInt(m_absoluteData.top),
		
				m_relativeData.left,
				m_relativeData.bottom,
				m_relativeData.right,
				m_relativeData.top);
        }

        if(m_panel != null)
        {
            m_panel.SetAnchor(
                target,
                Mathf.RoundToInt(m_absoluteData.left),
                Mathf.RoundToInt(m_absoluteData.bottom),
                Mathf.RoundToInt(m_absoluteData.right),
                Mathf.RoundToInt(m_absoluteData.top),

                m_relativeData.left,
                m_relativeData.bottom,
                m_relativeData.right,
                m_relativeData.top);
        }
    }

	private GameObject GetMainUICamera()
    {
        return GameObject.FindGameObjectWithTag("MainUICamera");
    }
	
	private IEnumerator WaitForCameraRoutine()
	{
        GameObject cameraObject = null;

		// The loop ends when UICamera.mainCamera is set and then anchors to the tagged object from
		// the last search. Connect does nothing if that object is null.
		while(UICamera.mainCamera == null)
		{
			yield return new WaitForEndOfFrame();
            cameraObject = GetMainUICamera();
		}

		Connect(cameraObject);
	}
}
