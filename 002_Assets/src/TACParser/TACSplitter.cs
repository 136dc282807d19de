/*
 * An empty MonoBehaviour; attached to a GameObject, it adds no behaviour.
 */
using UnityEngine;

public class TACSplitter : MonoBehaviour
{
}
