/*
 * Tests Logger's hook on Unity's log. After Initialize, warnings, errors, its own logs and
 * exceptions are kept with prefixes, capped by MaxMessages. The second test writes a continuous
 * session log, then resets the engine as a crash would. On the next start it mails that log to a
 * local server, whose form-encoded body is decoded and searched.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Logger = Velverix.Utilities.Logger;

namespace Game.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void WarningsErrorsAndOwnLogsReachMessagesCappedAtMaxMessages()
        {
            TestGame.Reset();
            Logger.Initialize(saveCompleteLog: false);
            // Under a cap of 3 only the three newest kept messages remain, so the warning falls
            // out although warnings are kept.
            Logger.MaxMessages = 3;

            Debug.Log("plain unity log");
            Debug.LogWarning("careful");
            Debug.LogError("broken");
            Logger.Log("own");
            Logger.LogException(new InvalidOperationException("thrown"));

            Assert.Equal(new[] { "ERROR:broken", "own", "EXCEPTION:thrown" }, Logger.GetLog().Select(m => m.Message));
            // MaxMessages is static and outlives this test, so it is set back.
            Logger.MaxMessages = 100;
        }

        [Fact]
        public void ContinuousLogIsFoundAfterACrashAndMailedToTheMailService()
        {
            TestGame.Reset();
            Logger.Initialize(continuousLogging: true);
            Debug.LogError("before the crash");
            string logFile = Directory.GetFiles(Application.persistentDataPath, "Continuous_Logging_Session_*").Single();
            Assert.Contains("ERROR:before the crash", File.ReadAllText(logFile));

            Engine.Reset();   // the process dies: no OnDestroy, no quit
            using (LocalServer mail = new LocalServer())
            {
                Logger.Initialize();
                Assert.True(Logger.InitializeEMail(mail.Url, "game@example.com", "dev@example.com"));
                Logger.Instance.SendLogAsMail(true);
                // The mail goes out asynchronously, so frames are run until the server has seen a
                // body.
                Assert.True(Engine.RunUntil(() => mail.Bodies.Count > 0, 100000));

                // The body is form-encoded: plus signs become spaces before percent-decoding.
                string body = Uri.UnescapeDataString(mail.Bodies[0].Replace('+', ' '));
                Assert.Contains("subject=UNITY_CRASH_LOG - CRASH_log_", body);
                Assert.Contains("ERROR:before the crash", body);
            }
        }
    }
}
