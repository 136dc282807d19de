using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Runs actions queued from any thread (plug-in callbacks) on the main thread, on the frame after they were queued.
/// </summary>
public class Threader : MonoBehaviour {

    private static Threader s_instance;
    private static readonly List<KeyValuePair<int, Action>> s_queue = new List<KeyValuePair<int, Action>>();

    // Creates the instance; call it on the main thread before anything is queued from another.
    public static void ForceInitialize() {
        if (s_instance == null) {
            GameObject go = new GameObject("Threader");
            DontDestroyOnLoad(go);
            s_instance = go.AddComponent<Threader>();
        }
    }

    public static void QueueOnMainThread(Action action) {
        lock (s_queue) {
            // Stamped with the frame it was queued on.
            s_queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
        }
    }

    private void Update() {
        List<Action> actions = new List<Action>();
        lock (s_queue) {
            for (int i = 0; i < s_queue.Count; i++) {
                // Only actions queued before this frame run, so one queued during this frame waits
                // a frame. RemoveAt(i--) keeps i on the next item.
                if (s_queue[i].Key < Time.frameCount) {
                    actions.Add(s_queue[i].Value);
                    s_queue.RemoveAt(i--);
                }
            }
        }
        // Run outside the lock, so other threads aren't held up and an action that queues another
        // doesn't change the list being walked.
        foreach (Action action in actions) {
            action();
        }
    }
}
