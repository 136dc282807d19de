/*
 * Base for a menu screen whose Show and Hide run virtual hooks around its MenuComponents and
 * report back through a callback. Show acts at once: it activates the object and moves the layer's
 * camera onto the menu. It then runs OnPreShow, each component's ShowInstant, OnShow and the
 * callback. Hide runs as a coroutine that waits the seconds OnPreHide returns, hides the
 * components, and calls OnHide and the callback before deactivating the object.
 */
using System;
using System.Collections;
using UnityEngine;

public class Menu : MonoBehaviour
{
    public MenuComponent[] m_components;
    public MenuComponent[] m_extraHideComponents;

    protected bool m_preShowDone = true;

    private Camera m_camera;

    private Action m_onHideDone;
    private Action<Menu> m_onShowDone;

    public virtual bool HasTopContent
    {
        get { return false; }
    }

    public virtual string BackgroundSpriteName
    {
        get { return "background"; }
    }

    /// <summary>
    /// Caches the camera that draws this object's layer; Show moves that camera, so Awake must have
    /// run before the first Show.
    /// </summary>
    public virtual void Awake()
    {
        m_camera = NGUITools.FindCameraForLayer(gameObject.layer);
    }

    public virtual IEnumerator SetupRoutine()
    {
        yield break;
    }

    public void Show(Action<Menu> onDone)
    {
        NGUITools.SetActive(gameObject, true);

        m_onShowDone = onDone;

        ShowInstant();
    }

    /// <summary>
    /// Hide starts a coroutine, so the menu must still be active when it is called.
    /// </summary>
    public void Hide(Action onDone)
    {
        m_onHideDone = onDone;

        HideInstant();
    }

    private void ShowInstant()
    {
        MoveCameraIntoPosition();

        m_preShowDone = true;
        OnPreShow();

        foreach (MenuComponent component in m_components)
        {
            component.ShowInstant();
        }

        OnShow();

        if (m_onShowDone != null)
        {
            m_onShowDone(this);
        }
    }

    private void HideInstant()
    {
        StartCoroutine(HideRoutine());
    }

    private IEnumerator HideRoutine()
    {
        float delay = OnPreHide();

        yield return new WaitForSeconds(delay);

        if (m_components != null || m_extraHideComponents != null)
        {
            foreach (MenuComponent component in m_components)
            {
                component.HideInstant();
            }

            foreach (MenuComponent component in m_extraHideComponents)
            {
                component.HideInstant();
            }
        }

        OnHide();

        // The hide callback runs while the object is still active, one step before it is switched
        // off.
        if (m_onHideDone != null)
        {
            m_onHideDone();
        }

        NGUITools.SetActive(gameObject, false);
    }

    private IEnumerator DelayedDeactivateRoutine()
    {
        yield return new WaitForEndOfFrame();

        NGUITools.SetActive(gameObject, false);
    }

    private void MoveCameraIntoPosition()
    {
        m_camera.transform.position = transform.position;
    }

    protected virtual void OnPreShow()
    {

    }

    protected virtual void OnShow()
    {

    }

    protected virtual float OnPreHide()
    {
        return 0;
    }

    protected virtual void OnHide()
    {

    }
}
