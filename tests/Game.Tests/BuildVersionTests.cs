using UnityEngine;
using Velverix.Utilities;
using Xunit;

namespace Game.Tests
{
    public class BuildVersionTests
    {
        [Fact]
        public void IncrementRollsRevisionBuildAndMinorOver()
        {
            BuildVersion version = ScriptableObject.CreateInstance<BuildVersion>();
            Assert.Equal(HideFlags.NotEditable, version.hideFlags);

            version.ParseVersion("1.8.98.998");
            Assert.Equal("1.8.98.998", version.GetVersionNumber());
            version.IncrementVersionNumber();
            Assert.Equal("2.0.00.000", version.GetVersionNumber());
            version.IncrementVersionNumber();
            Assert.Equal("2.0.00.001", version.GetVersionNumber());

            // A part that is not a number still parses: "3.x" reads back as 3.0.01.001.
            version.ParseVersion("3.x");
            Assert.Equal("3.0.01.001", version.GetVersionNumber());
        }
    }
}
