/*
 * Holds low- and high-resolution sprite collection references on an object that requires a
 * tk2dSpriteAnimator.
 */
using UnityEngine;

[ConsiderRemovingClass]
[RequireComponent (typeof (tk2dSpriteAnimator))]
public class SpriteAnimationSwitcher : MonoBehaviour 
{
	public tk2dSpriteCollection m_lowResCollection;
	public tk2dSpriteCollection m_highResCollection;
	
	void Awake ()
	{
		
	}
}
