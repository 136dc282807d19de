/*
 * Round-trips a nested object through DataFiller. A MiniJSON document fills a Team with a string,
 * an enum given by name, a float, a nested Player, a list of Players and a list of enums.
 * DoesClassMatchData is then checked against that data, with and without a key for the ignored
 * field. Finally the Team is written back to a dictionary, and that dictionary fills a fresh Team.
 */
using System.Collections.Generic;
using Velverix.Utilities;
using Velverix.Utilities.MiniJSON;
using Xunit;

namespace Game.Tests
{
    public class DataFillerTests
    {
        public enum EKit { Home, Away }

        public class Player
        {
            public string name = "";
            public int number;
        }

        public class Team
        {
            public string name = "";
            public EKit kit;
            public float rating;
            public Player captain = new Player();
            public List<Player> squad = new List<Player>();
            public List<EKit> kits = new List<EKit>();
            /// <summary>
            /// DataFiller skips this member, so data carrying a "cache" key asks for something the
            /// class does not offer and stops matching.
            /// </summary>
            [DataFiller.Ignore]
            public string cache = "";
        }

        [Fact]
        public void FillsNestedClassesListsAndEnumsAndWritesThemBack()
        {
            Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(
                "{\"name\":\"Reds\",\"kit\":\"Away\",\"rating\":2.5,\"captain\":{\"name\":\"Ann\",\"number\":9}," +
                "\"squad\":[{\"name\":\"Bo\",\"number\":1},{\"name\":\"Cy\",\"number\":4}],\"kits\":[1,\"Home\"]}");

            Team team = new Team();
            Assert.True(DataFiller.Fill(team, data));
            Assert.Equal("Reds", team.name);
            Assert.Equal(EKit.Away, team.kit);
            Assert.Equal(2.5f, team.rating);
            Assert.Equal(9, team.captain.number);
            Assert.Equal(new[] { "Bo", "Cy" }, team.squad.ConvertAll(p => p.name));
            // The JSON list holds 1 and "Home". The number is read as the enum's index (1 is Away)
            // and the string as its name.
            Assert.Equal(new[] { EKit.Away, EKit.Home }, team.kits);
            Assert.True(DataFiller.DoesClassMatchData(team, data));   // the [Ignore] member is not asked for
            data["cache"] = "x";
            Assert.False(DataFiller.DoesClassMatchData(team, data));

            Dictionary<string, object> back;
            // The written dictionary holds the enum as its name, as the check on back["kit"]
            // shows, and it fills a new Team just as the JSON did.
            Assert.True(DataFiller.ToDictionary(team, out back, true));
            Team copy = new Team();
            DataFiller.Fill(copy, back);
            Assert.Equal("Away", back["kit"]);
            Assert.Equal("Ann", copy.captain.name);
            Assert.Equal(4, copy.squad[1].number);
        }
    }
}
