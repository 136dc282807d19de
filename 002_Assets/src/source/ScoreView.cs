/*
 * Lays out a row of widgets from right to left, starting at x 0 and subtracting each gap and each
 * widget's width, and repeats the layout at the end of the frame after every goal event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoreView : MonoBehaviour
{
    public List<Transform> m_transforms = new List<Transform>();
    public float[] m_offsets;

    private bool IsInitialized { get { return m_offsets != null; } }

    private void Awake()
    {
        GameGlobals.BallOut.EventGoalMade += OnGoalMade;

        // Sorted by descending local x, so the rightmost transform is placed first.
        m_transforms.Sort((t1, t2) => t2.localPosition.x.CompareTo(t1.localPosition.x));

        NGUITools.SetActiveChildren(gameObject, true);
        gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        GameGlobals.BallOut.EventGoalMade -= OnGoalMade;
    }

    private void OnGoalMade(Team team, Player player)
    {
        StartCoroutine(UpdatePositioningRoutine(1));
    }

    public void UpdatePositioning()
    {
        Vector3 position = Vector3.zero;


        // Needs at least as many offsets as transforms. Example: offsets 0 and 5 with a first
        // width of 40 put the first transform at x 0 and the second at x -45.
        for (int i = 0; i < m_transforms.Count; i++)
        {
            // move the cumulative offset from first element
            position.x -= m_offsets[i];

            Transform t = m_transforms[i];
            t.localPosition = position;

            // move the cumulative amount from child element
            position.x -= NGUIMath.CalculateRelativeWidgetBounds(t, true).size.x;
        }
    }

    private System.Collections.IEnumerator UpdatePositioningRoutine(int frameDelay)
    {
        int count = 0;
        while (count < frameDelay)
        {
            yield return new WaitForEndOfFrame();
            count++;
        }

        UpdatePositioning();
    }
}
