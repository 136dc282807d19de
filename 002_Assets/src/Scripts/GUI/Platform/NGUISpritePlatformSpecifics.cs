using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

#if UNITY_EDITOR
[ExecuteInEditMode]
#endif

public class NGUISpritePlatformSpecifics : NGUIPlatformSpecificsBase
{
}
