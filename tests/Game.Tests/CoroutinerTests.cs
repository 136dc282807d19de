/*
 * Runs a coroutine across the engine's simulated frames and clock. Outer logs the frame number,
 * yields one frame, then waits on a nested routine that Coroutiner starts. That nested routine
 * waits 1 second and then 0.5 seconds before Outer logs its last entry. The test checks the shared
 * step list after each engine call. It then checks that stopping all routines right after a start
 * leaves only the entry written before the first yield.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Velverix.Utilities;
using Xunit;

namespace Game.Tests
{
    public class CoroutinerTests
    {
        private static readonly List<string> s_steps = new List<string>();

        private static IEnumerator Outer()
        {
            // The code before the first yield runs inside StartRoutine, so this entry exists
            // before any engine step, at frame 0.
            s_steps.Add("start " + Time.frameCount);
            yield return null;
            s_steps.Add("next frame " + Time.frameCount);
            yield return Coroutiner.StartRoutine(Inner());
            // Inner waits 1 + 0.5 seconds in all, so Outer only gets here once the clock has
            // passed 1.5.
            s_steps.Add("after inner " + (Time.time >= 1.5f));
        }

        private static IEnumerator Inner()
        {
            yield return new WaitForSeconds(1f);
            s_steps.Add("inner waited " + (Time.time >= 1f));
            yield return new WaitForSeconds(0.5f);
        }

        [Fact]
        public void RunsAcrossFramesWithWaitsAndNestedRoutines()
        {
            TestGame.Reset();
            s_steps.Clear();
            Coroutiner.StartRoutine(Outer());
            Assert.Equal(new[] { "start 0" }, s_steps);

            Engine.Step();
            Assert.Equal("next frame 1", s_steps[1]);
            // 0.9 seconds does not finish Inner's 1-second wait, so the list still holds just two
            // entries.
            Engine.RunSeconds(0.9f);
            Assert.Equal(2, s_steps.Count);
            Engine.RunSeconds(1f);
            Assert.Equal(new[] { "start 0", "next frame 1", "inner waited True", "after inner True" }, s_steps);

            s_steps.Clear();
            Coroutiner.StartRoutine(Outer());
            // The routine is stopped before any frame runs, so the five frames that follow add
            // nothing to the entry it wrote on start.
            Coroutiner.StopAllRoutines();
            Engine.Run(5);
            Assert.Single(s_steps);
        }
    }
}
