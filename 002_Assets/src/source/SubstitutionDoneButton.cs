/*
 * On click, plays the back sound and asks the main GUI to leave substitution.
 */
using UnityEngine;

public class SubstitutionDoneButton : MonoBehaviour
{
    private void OnClick()
    {
        MenuSounds.Play(MenuSounds.ESound.ClickBack);
        MainGUI.Instance.SubstitutionGoBack();
    }
}
