/*
 * Maps integer identifiers to clips in a tk2dSpriteAnimator's library so subclasses can play
 * animations by id. PrecacheAnimations builds the list by asking a delegate to turn each clip name
 * into an id. RelinkAnimationClips refreshes clip references by position, and PlayAnimation looks
 * up an id and starts the clip only if it is not already playing. Members that use m_animator need
 * Initialize (run from Awake) or PrecacheAnimations to have set it.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class AnimationController : MonoBehaviour {

	/// <summary>
	/// Return false when a name can't be mapped; return true with -1 to skip a clip without an
	/// error.
	/// </summary>
	public delegate bool AnimationNameToIntDelegate(string name, AnimationController controller, out int identifier);

	[System.Serializable]
	public class AnimationMapping {
		public int						identifier;
		public tk2dSpriteAnimationClip	clip;

		public AnimationMapping (int id, tk2dSpriteAnimationClip c) {
			identifier = id;
			clip       = c;
		}
	}


	protected tk2dSpriteAnimator	m_animator 		= null;

	/// <summary>
	/// Public, so Unity serializes it, but hidden from the inspector.
	/// </summary>
	[HideInInspector]
	public List<AnimationMapping>	m_animations 	= new List<AnimationMapping>();

	public string CurrentAnimationName {
		get {
			if (m_animator.CurrentClip != null) {
				return m_animator.CurrentClip.name;
			} else {
				return string.Empty;
			}
		}
	}

	protected virtual void Awake () {
		Initialize();
	}

	public void Initialize () {
		if (m_animator == null) {
			m_animator		= GetComponent<tk2dSpriteAnimator>();
		}
	}

	public int GetNumAnimations () {
		return m_animations == null ? 0 : m_animations.Count;
	}

	public tk2dBaseSprite GetSprite () {
		return m_animator.Sprite;
	}

	/// <summary>
	/// Linear search where the first matching entry wins; returns null when no entry has the id.
	/// </summary>
	tk2dSpriteAnimationClip FindClip (int identifier) {
		for (int i = 0; i < m_animations.Count; i++) {
			AnimationMapping mapping = m_animations[i];

			if (mapping.identifier == identifier) {
				return mapping.clip;
			}
		}

		return null;
	}

	public void SetAnimationLibrary (tk2dSpriteAnimation library) {
		m_animator.Library = library;
	}

	/// <summary>
	/// Rebuilds the list from scratch in library order. If two clips map to the same id, the first
	/// is kept and the later one is logged and dropped.
	/// </summary>
	public void PrecacheAnimations (AnimationNameToIntDelegate nameToInt) {
		if (m_animator == null) {
			m_animator  = GetComponent<tk2dSpriteAnimator>();
		}

		m_animations.Clear();
		
		for (int i = 0; i < m_animator.Library.clips.Length; i++) {
			tk2dSpriteAnimationClip clip = m_animator.Library.clips[i];
			
			int identifier	= 0;

			if (nameToInt(clip.name, this, out identifier)) {
				if (identifier != -1) {
					if (FindClip (identifier) == null) {
						m_animations.Add (new AnimationMapping (identifier, clip));
					} else {
						Debug.LogError (string.Format ("Clip: {0} matched to ID: {1}, ID already taken!", clip.name, identifier));
					}
				}
			} else {
				Debug.LogError ("Failed to precache animation: " + clip.name);
			}
		}
	}

	/// <summary>
	/// Precache adds entries in library order, so equal counts mean no clip was skipped and entry i
	/// belongs to clip i.
	/// </summary>
	public bool RelinkAnimationClips () {
		if (m_animations.Count != m_animator.Library.clips.Length) {
			Debug.LogError ("Can not relink animations that does not match the library animations! Use precache first!");
			return false;
		}

		for (int i = 0; i < m_animations.Count; i++) {
			AnimationMapping mapping = m_animations[i];

			mapping.clip = m_animator.Library.clips[i];
		}

		return true;
	}

	protected bool PlayAnimation (int animationId) {
		tk2dSpriteAnimationClip clip	= FindClip (animationId);

		if (clip == null) {
			Debug.LogError ("No animation clip found for: " + animationId);
			return false;
		}

		// Comparing names means replaying the current clip does not restart it.
		if (m_animator.CurrentClip == null || m_animator.CurrentClip.name != clip.name) {
			m_animator.Play (clip);
		}
		
		return true;
	}
}
