/*
 * Opens m_url through Application.OpenURL when NGUI sends the OnClick message.
 */
using UnityEngine;

public class URLOpener : MonoBehaviour 
{
    public string m_url = string.Empty;

    private void Open()
    {
        Application.OpenURL(m_url);
    }

    private void OnClick()
    {
        Open();
    }
}
