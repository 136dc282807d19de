/*
 * Runs the host program for one simulated second against the test's data directory. It checks that
 * the program returns 0, leaves the menu scene loaded with a main camera, and runs 60 or 61
 * frames.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartsTheMenuSceneRunsItsFramesAndExits()
        {
            TestGame.Reset();
            Assert.Equal(0, Host.Program.Main(new[] { "--seconds", "1", "--data", Application.persistentDataPath }));
            Assert.Equal(Scenes.MenuSceneName, Application.loadedLevelName);
            Assert.InRange(Time.frameCount, 60, 61);
            Assert.NotNull(Camera.main);
        }
    }
}
