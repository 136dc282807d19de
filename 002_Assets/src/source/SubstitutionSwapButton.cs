/*
 * On click, plays the click sound and forwards the swap to the linked substitution UI.
 */
using UnityEngine;

public class SubstitutionSwapButton : MonoBehaviour {
    public SubstitutionUI m_substitutionUI;
    
    private void OnClick()
    {
        MenuSounds.Play(MenuSounds.ESound.Click);
        m_substitutionUI.OnSwapClick();
    }
}
