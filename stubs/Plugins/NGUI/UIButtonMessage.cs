// Stand-in for NGUI's UIButtonMessage: a scene's button that calls a method by name; a tap (OnClick) sends
// functionName to the target object, with the button as its argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    private void OnClick()
    {
        if (enabled && target != null)
        {
            target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }
}
