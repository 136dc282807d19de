// Helper of the service stand-ins (not a plug-in): runs their answers on the next frame, as a native plug-in's callbacks arrive through a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class NativeCallbacks : MonoBehaviour
{
    private static readonly List<Action> s_queue = new List<Action>();
    private static NativeCallbacks s_runner;

    static NativeCallbacks()
    {
        Engine.AfterReset += s_queue.Clear;
    }

    public static void Later(Action answer)
    {
        s_queue.Add(answer);
        if (s_runner == null)
        {
            GameObject go = new GameObject("NativeCallbacks");
            DontDestroyOnLoad(go);
            s_runner = go.AddComponent<NativeCallbacks>();
        }
    }

    private void Update()
    {
        Action[] due = s_queue.ToArray();
        s_queue.Clear();
        foreach (Action answer in due)
        {
            answer();
        }
    }
}
