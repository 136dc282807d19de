// Stand-in for NGUI's UIInput: a text field; no keyboard reaches it, the screens read their labels.
using UnityEngine;

public class UIInput : MonoBehaviour
{
}
