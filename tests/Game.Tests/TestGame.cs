using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class TestGame
    {
        // A fresh world: no objects, time at zero, an empty save folder.
        public static void Reset()
        {
            if (CareerManager.InCareer)
            {
                CareerManager.LeaveCareer();   // into the last test's save, before its world goes
            }
            // Only roots are destroyed, and their children go with them. The null check skips an
            // entry already destroyed this way.
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
            {
                if (go != null && go.transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(go);   // its OnDisable/OnDestroy let go of the static events
                }
            }
            typeof(SaveManager).GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);   // a new process's saves
            // A new folder per reset, so no test sees an earlier test's saves.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Application.persistentDataPath);
            Application.dataPath = Host.Program.FindDataPath();
            Engine.Reset();
            DropHandlersOfDestroyedObjects();
        }

        // The game's static events keep the handlers of objects destroyed mid-sequence (IntroSequence's tap, say);
        // a new process starts without them.
        private static void DropHandlersOfDestroyedObjects()
        {
            foreach (Type type in typeof(CareerManager).Assembly.GetTypes())
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Static fields of open generic types are skipped: reading them through
                    // reflection throws.
                    Delegate handlers = typeof(Delegate).IsAssignableFrom(field.FieldType) && !type.ContainsGenericParameters ? (Delegate)field.GetValue(null) : null;
                    // The loop walks a snapshot of the invocation list, and each removal reads the
                    // field afresh.
                    foreach (Delegate handler in handlers != null ? handlers.GetInvocationList() : new Delegate[0])
                    {
                        // The cast makes the comparison use Unity's ==, under which a destroyed
                        // object equals null. Plain object == would not.
                        if (handler.Target is UnityEngine.Object && (UnityEngine.Object)handler.Target == null)
                        {
                            field.SetValue(null, Delegate.Remove((Delegate)field.GetValue(null), handler));
                        }
                    }
                }
            }
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }
    }

    // A small HTTP server on 127.0.0.1 standing in for the game's server and the mail service.
    public sealed class LocalServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        public readonly List<string> Bodies = new List<string>();
        public readonly List<string> Authorizations = new List<string>();
        public int Status = 200;
        public string Answer = "{}";

        public LocalServer()
        {
            // Port 0 lets the system pick a free port. The probe is stopped again so that
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            // A background thread doesn't keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string Url { get; private set; }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once the listener is closed, which ends the thread.
                    return;
                }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                string authorization = context.Request.Headers["Authorization"];
                try
                {
                    byte[] answer = Encoding.UTF8.GetBytes(Answer);
                    context.Response.StatusCode = Status;
                    context.Response.OutputStream.Write(answer, 0, answer.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // a client that went first: the test sees its request all the same
                }
                lock (Bodies)   // recorded after the answer, so a test that has seen it may close the server
                {
                    Authorizations.Add(authorization);
                    Bodies.Add(body);
                }
            }
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
