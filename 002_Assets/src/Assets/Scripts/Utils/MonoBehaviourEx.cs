/*
 * Caches the transform and the legacy rigidbody lookup on first access. A null rigidbody is looked
 * up again on every call.
 */
using UnityEngine;

public class MonoBehaviourEx : MonoBehaviour 
{
	private Transform m_transform;
	private Rigidbody m_rigidBody;

	public Transform Transform 
	{
		get
		{
			if(m_transform == null)	{ m_transform = transform; }
			return m_transform;
		}
	}

	public Rigidbody RigidBody 
	{
		get
		{
			if(m_rigidBody == null)	{ m_rigidBody = rigidbody; }
			return m_rigidBody;
		}
	}
} 
