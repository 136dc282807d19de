/*
 * Points the follow camera at a bench during a substitution. At the start it places a temporary
 * GameObject at the home bench when the player's team is substituting (the away bench otherwise)
 * and makes it the CameraFollowTarget target. At the end it clears the target and destroys the
 * object. Event subscriptions follow OnEnable and OnDisable.
 */
using UnityEngine;

public class SubstitutionCamera : MonoBehaviour
{
	CameraFollowTarget m_camera;
	GameObject m_cameraTarget = null;

	void Awake()
	{
		m_camera = GetComponent<CameraFollowTarget>();

		// Without a CameraFollowTarget, the whole GameObject is destroyed.
		if (m_camera == null)
		{
			Debug.LogError("Error! No Camera Script found for substitution camera! - removing substitution script");
            Object.Destroy(gameObject);
			return;
		}
	}

	void OnEnable()
	{
		SubstitutionManager.EventSubstitutionStart += OnSubstitutionStart;
		SubstitutionManager.EventSubstitutionDone += OnSubstitutionDone;
	}

	void OnDisable()
	{

		SubstitutionManager.EventSubstitutionStart -= OnSubstitutionStart;
		SubstitutionManager.EventSubstitutionDone -= OnSubstitutionDone;
	}

	void OnSubstitutionStart(Team team)
	{
		Vector3 targetPosition;
		if (team == TeamManager.Instance.PlayerControlledTeam)
		{
			targetPosition = GameGlobals.Pitch.HomeTeamBenchPosition;
		}
		else
		{
			targetPosition = GameGlobals.Pitch.AwayTeamBenchPosition;
		}

		m_cameraTarget = new GameObject();
		m_cameraTarget.name = "cameraTarget";
		m_cameraTarget.transform.localPosition = MathHelper.ConvertWorldPosToScreen(targetPosition);

		m_camera.TargetTransform = m_cameraTarget.transform;
	}

	void OnSubstitutionDone(Team team)
	{
		m_camera.TargetTransform = null;
		Object.Destroy(m_cameraTarget);
	}
}
