using UnityEngine;

/**
 * BACKGROUND DIMMER
 * 
 * World: 2D
 * Player: 2D menu
 * 
 */

public class BackgroundDimmer : MonoBehaviour
{
    private static BackgroundDimmer instance = null;

    private bool cancelDispose = false;

    private void Awake()
    {
        // The latest Awake becomes the instance, and it starts hidden.
        instance = this;
        gameObject.SetActive(false);
    }

    public static void Request(Transform parent)
    {
        if(instance == null)
        {
            Debug.LogError("No dim instance!");
            return;
        }

        // If dimmer object already is active, we cancel any outstanding dispose
        // call for it.

        if(instance.gameObject.activeSelf)
        {
            instance.cancelDispose = true;
        }
        else
        {
            instance.gameObject.SetActive(true);
        }

        // Moves under every requester; passing false keeps the local position, rotation and scale
        // unchanged.
        instance.gameObject.transform.SetParent(parent, false);
    }

    public static void Dispose()
    {
        if(instance == null)
        {
            Debug.LogError("No dim instance!");
            return;
        }

        // Might get called when part of a stack that only disposes the dimmer
        // in the last pop call. We cancel that if an item is pushed on top in
        // same frame. 

        Velverix.Utilities.Coroutiner.StartRoutine(DisposeRoutine());
    }

    private static System.Collections.IEnumerator DisposeRoutine()
    {
        // Waits three end-of-frame points so a Request in that window can cancel the hide. The
        // flag is cleared after each routine, so one cancel covers only the first routine to
        // finish.
        for(int i = 0; i < 3; i++)
        {
            yield return new WaitForEndOfFrame();
        }

        if(!instance.cancelDispose)
        {
            instance.gameObject.SetActive(false);
        }

        instance.cancelDispose = false;
    }
}
