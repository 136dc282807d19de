/*
 * Tests AskServer against a LocalServer. Each request is sent with callbacks, and Engine.RunUntil
 * pumps until a callback has fired. The tests then check the parsed answer, the Authorization
 * header and body the server recorded for each request, and the error text for an HTTP failure, a
 * non-JSON body and an answer with an error field. AskServer's settings are static, so each test
 * resets the game and sets BaseUrl before its requests.
 */
using System.Collections.Generic;
using UnityEngine;
using Velverix.Utilities;
using Xunit;

namespace Game.Tests
{
    public class AskServerTests
    {
        public class Score
        {
            public string team = "";
            public int goals;
        }

        /// <summary>
        /// Both callbacks set done, so RunUntil stops on success or failure; the assert fails if
        /// neither arrives within the 100000 bound. The method returns the error text, or null on
        /// success, with the parsed table in answer, which stays null when the error callback ran.
        /// </summary>
        private static string Ask(LocalServer server, bool includeLogin, out Dictionary<string, object> answer)
        {
            Dictionary<string, object> result = null;
            string error = null;
            bool done = false;
            AskServer.Request("scores/latest", includeLogin, delegate (Dictionary<string, object> d) { result = d; done = true; }, delegate (string e) { error = e; done = true; });
            Assert.True(Engine.RunUntil(() => done, 100000));
            answer = result;
            return error;
        }

        [Fact]
        public void JsonRequestReturnsTheParsedTableWithAndWithoutBasicAuth()
        {
            TestGame.Reset();
            using (LocalServer server = new LocalServer())
            {
                // BaseUrl has no trailing slash here; the other test keeps it, and its expected
                // message joins server.Url and the path with nothing between them.
                AskServer.BaseUrl = server.Url.TrimEnd('/');
                AskServer.Username = "coach";
                AskServer.Password = "secret";
                server.Answer = "{\"team\":\"Reds\",\"goals\":3}";

                Dictionary<string, object> answer;
                Assert.Null(Ask(server, false, out answer));
                Assert.Equal("Reds", answer["team"]);
                // Authorizations and Bodies are indexed by request order: index 0 is the first
                // Ask, sent without login, so no header was recorded for it.
                Assert.Null(server.Authorizations[0]);

                Assert.Null(Ask(server, true, out answer));
                // In the untyped table a JSON number comes back as a long (3L), not an int.
                Assert.Equal(3L, answer["goals"]);
                Assert.Equal("Basic Y29hY2g6c2VjcmV0", server.Authorizations[1]);
                Assert.StartsWith("cache=", server.Bodies[1]);

                Score score = null;
                // The typed overload fills a Score from the same JSON; it is given no error
                // callback, so the wait depends only on score being set.
                AskServer.Request<Score>("scores/latest", false, delegate (Score s) { score = s; });
                Assert.True(Engine.RunUntil(() => score != null, 100000));
                Assert.Equal(3, score.goals);
            }
        }

        [Fact]
        public void HttpErrorsNonJsonAndErrorAnswersReachOnError()
        {
            TestGame.Reset();
            using (LocalServer server = new LocalServer())
            {
                AskServer.BaseUrl = server.Url;
                Dictionary<string, object> answer;

                server.Status = 500;
                Assert.Contains("Error response from: " + server.Url + "scores/latest, error: 500", Ask(server, false, out answer));

                server.Status = 200;
                server.Answer = "<html>not json</html>";
                Assert.Contains("Invalid JSON", Ask(server, false, out answer));

                // A body with an error field reaches onError even with status 200, and no table is
                // handed back.
                server.Answer = "{\"error\":\"no such team\"}";
                Assert.EndsWith("error: no such team", Ask(server, false, out answer));
                Assert.Null(answer);
            }
        }
    }
}
