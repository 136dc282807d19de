/*
 * Fades its widget in each time the object is enabled, setting alpha to zero and tweening it to
 * targetAlpha over duration seconds.
 */
using UnityEngine;
using Velverix.Utilities;
using Core.Career;
[RequireComponent(typeof(UIWidget))]
public class UIFader : MonoBehaviour
{
    private UIWidget widget;
    public float targetAlpha = 1;
    public float duration = 0.25f;

    private void Awake()
    {
        widget = GetComponent<UIWidget>();
        if (widget == null) {
            Debug.LogError("Need widget to fade in!");
            Destroy(this);
        }
    }
    private void OnEnable()
    {
        widget.alpha = 0;
        TweenAlpha.Begin(widget.gameObject, duration, targetAlpha);
    }
}
