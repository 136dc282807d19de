/*
 * Spinner for the target league position, filled from its children.
 */
using UnityEngine;

public class SimulationTargetSpin : UISpinSelect
{
    protected override void Awake()
    {
    }

    public void Setup()
    {
        FillWithChildren();
        OnPreShow();

        SetActiveRow(0);
    }
}
