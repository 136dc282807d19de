using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Times a piece of work: Begin(name) ... End() logs how long it took (nested pairs allowed).
/// </summary>
public static class Metrics
{
    private static Stack<KeyValuePair<string, Stopwatch>> s_running = new Stack<KeyValuePair<string, Stopwatch>>();

    public static void Begin(string name)
    {
        s_running.Push(new KeyValuePair<string, Stopwatch>(name, Stopwatch.StartNew()));
    }

    public static void End()
    {
        // Each End closes the latest Begin; an End without a Begin throws
        // InvalidOperationException on the empty stack.
        KeyValuePair<string, Stopwatch> metric = s_running.Pop();
        UnityEngine.Debug.Log("Metrics: " + metric.Key + " took " + metric.Value.ElapsedMilliseconds + " ms");
    }
}
