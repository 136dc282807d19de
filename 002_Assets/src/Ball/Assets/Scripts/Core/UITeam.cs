/*
 * An empty component; RequireComponent makes Unity add a Team alongside it.
 */
using UnityEngine;

[RequireComponent( typeof( Team ) )]
public class UITeam : MonoBehaviour {
}
