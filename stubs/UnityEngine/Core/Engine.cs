// The stand-in's public entry (not a Unity API): the frame loop that calls the MonoBehaviour messages, runs
// coroutines and deferred Destroy, and the scenes (a builder per scene name). Host and tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly List<string> s_sceneNames = new List<string>();
        private static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, MethodInfo[]> s_methodCache = new Dictionary<string, MethodInfo[]>();
        private static string s_pendingScene;

        public static bool QuitRequested { get; private set; }
        public static string LoadedSceneName { get; private set; }

        // ---- driving the loop ----

        public static void Step()
        {
            if (s_pendingScene != null)
            {
                string scene = s_pendingScene;
                s_pendingScene = null;
                LoadScene(scene);
            }
            Time.s_frameCount++;
            Time.s_time += Time.deltaTime;
            Time.s_unscaledTime += Time.FrameStep;

            // New behaviours only get FixedUpdate after RunStarts has run Start for them, so a
            // behaviour created before this frame gets no FixedUpdate until the next frame. In
            // Unity, Start comes before the first FixedUpdate.
            while (Time.s_fixedTime + Time.fixedDeltaTime <= Time.s_time)
            {
                Time.s_fixedTime += Time.fixedDeltaTime;
                Time.s_inFixedUpdate = true;
                try
                {
                    CallAll("FixedUpdate");
                }
                finally
                {
                    Time.s_inFixedUpdate = false;
                }
            }

            RunStarts();
            CallAll("Update");
            ResumeCoroutines(null);
            CallAll("LateUpdate");
            foreach (Camera camera in Object.FindObjectsOfType<Camera>())
            {
                if (camera.enabled)
                {
                    foreach (MonoBehaviour mb in camera.GetComponents<MonoBehaviour>())
                    {
                        if (mb.isActiveAndEnabled)
                        {
                            Call(mb, "OnPostRender", null, false);
                        }
                    }
                }
            }
            ResumeCoroutines(typeof(WaitForEndOfFrame));

            // Queued destructions happen here, after OnPostRender and end-of-frame coroutines.
            // Unity does them after the Update loop and before rendering, so here a destroyed
            // object still gets OnPostRender and WaitForEndOfFrame resumes in its last frame.
            foreach (KeyValuePair<Object, float> entry in s_destroyQueue.ToArray())
            {
                if (entry.Value <= Time.s_time)
                {
                    s_destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        public static void RunSeconds(float seconds)
        {
            float end = Time.s_unscaledTime + seconds;
            while (Time.s_unscaledTime < end && !QuitRequested)
            {
                Step();
            }
        }

        // Forgets every object, coroutine and pending call without sending messages, as a new process would.
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
            {
                go.m_destroyed = true;
                foreach (Component c in go.m_components)
                {
                    c.m_destroyed = true;
                }
            }
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            s_pendingScene = null;
            QuitRequested = false;
            LoadedSceneName = null;
            Time.s_time = Time.s_unscaledTime = Time.s_fixedTime = Time.s_levelLoadTime = 0f;
            Time.s_frameCount = 0;
            Time.timeScale = 1f;
            Application.ClearLogCallbacks();
            PlayerPrefs.Reload();
            Random.InitState(0);
            if (AfterReset != null)
            {
                AfterReset();
            }
        }

        // Raised at the end of Reset, for stand-ins that keep static state (their services' answers and events).
        public static event Action AfterReset;

        // ---- scenes ----

        public static void RegisterScene(string sceneName, Action builder)
        {
            if (!s_sceneNames.Contains(sceneName))
            {
                s_sceneNames.Add(sceneName);
            }
            s_sceneBuilders[sceneName] = builder;
        }

        public static void LoadScene(string sceneName)
        {
            Action builder;
            if (!s_sceneBuilders.TryGetValue(sceneName, out builder))
            {
                Debug.LogError("Level '" + sceneName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in s_objects.ToArray())
            {
                if (!go.m_destroyed && go.transform.m_parent == null && !go.m_keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            LoadedSceneName = sceneName;
            Time.s_levelLoadTime = Time.s_time;
            builder();
            int level = s_sceneNames.IndexOf(sceneName);
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.isActiveAndEnabled)
                {
                    Call(mb, "OnLevelWasLoaded", level, true);
                }
            }
        }

        internal static void RequestLoad(string sceneName)
        {
            s_pendingScene = sceneName;
        }

        internal static void Quit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.isActiveAndEnabled)
                {
                    Call(mb, "OnApplicationQuit", null, false);
                }
            }
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        // ---- objects ----

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return s_objects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            if (s_objects.Contains(go))
            {
                return;
            }
            RegisterHierarchy(go);
            if (go.activeInHierarchy)
            {
                Activate(go);
            }
        }

        private static void RegisterHierarchy(GameObject go)
        {
            s_objects.Add(go);
            foreach (Component c in go.m_components)
            {
                if (c is MonoBehaviour)
                {
                    s_behaviours.Add((MonoBehaviour)c);
                }
            }
            foreach (Transform child in go.transform.m_children)
            {
                RegisterHierarchy(child.gameObject);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null)
            {
                s_behaviours.Add(mb);
                if (mb.gameObject.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
        }

        private static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake", null, false);
            }
            if (mb.m_enabled && !mb.m_onEnableCalled && mb.isActiveAndEnabled)
            {
                mb.m_onEnableCalled = true;
                Call(mb, "OnEnable", null, false);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour && !c.m_destroyed && go.activeInHierarchy)
                {
                    Wake((MonoBehaviour)c);
                }
                else if (c is AudioSource && ((AudioSource)c).playOnAwake && ((AudioSource)c).clip != null)
                {
                    ((AudioSource)c).Play(); // a playOnAwake source starts as its object becomes active
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    StopCoroutines(mb, co => true);
                    if (mb.m_onEnableCalled)
                    {
                        mb.m_onEnableCalled = false;
                        Call(mb, "OnDisable", null, false);
                    }
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!s_objects.Contains(go) || go.activeInHierarchy == wasActive)
            {
                return;
            }
            if (wasActive)
            {
                Deactivate(go);
            }
            else
            {
                Activate(go);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || mb.gameObject == null || !mb.gameObject.activeInHierarchy || !s_behaviours.Contains(mb))
            {
                return;
            }
            if (mb.m_enabled)
            {
                Wake(mb);
            }
            else if (mb.m_onEnableCalled)
            {
                mb.m_onEnableCalled = false;
                Call(mb, "OnDisable", null, false);
            }
        }

        internal static void QueueDestroy(Object obj, float time)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                DestroyGameObject(go);
            }
            else if (component is Transform)
            {
                DestroyGameObject(component.gameObject);
            }
            else if (component != null)
            {
                DestroyComponent(component);
                if (component.gameObject != null)
                {
                    component.gameObject.m_components.Remove(component);
                }
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed)
            {
                return;
            }
            Disable(go);   // as Unity: the whole hierarchy is disabled before any of it is destroyed
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component c in go.m_components.ToArray())
            {
                DestroyComponent(c);
            }
            if (go.transform.m_parent != null)
            {
                go.transform.m_parent.m_children.Remove(go.transform);
            }
            go.m_destroyed = true;
            s_objects.Remove(go);
        }

        private static void Disable(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.m_onEnableCalled && !mb.m_destroyed)
                {
                    mb.m_onEnableCalled = false;
                    Call(mb, "OnDisable", null, false);
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                Disable(child.gameObject);
            }
        }

        private static void DestroyComponent(Component component)
        {
            if (component.m_destroyed)
            {
                return;
            }
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null)
            {
                if (mb.m_onEnableCalled)
                {
                    mb.m_onEnableCalled = false;
                    Call(mb, "OnDisable", null, false);
                }
                StopCoroutines(mb, co => true);
                if (mb.m_awoken)
                {
                    Call(mb, "OnDestroy", null, false);
                }
                s_behaviours.Remove(mb);
            }
            component.m_destroyed = true;
        }

        // ---- messages ----

        private static void RunStarts()
        {
            for (int i = 0; i < s_behaviours.Count; i++)
            {
                MonoBehaviour mb = s_behaviours[i];
                if (!mb.m_started && mb.isActiveAndEnabled && mb.m_awoken)
                {
                    mb.m_started = true;
                    Call(mb, "Start", null, false);
                }
            }
        }

        private static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (mb.m_started && mb.isActiveAndEnabled)
                {
                    Call(mb, message, null, false);
                }
            }
        }

        // Calls a message on a behaviour as Unity does; a coroutine message (IEnumerator Start) is started.
        internal static bool Call(MonoBehaviour mb, string methodName, object value, bool passValue)
        {
            MethodInfo method = FindMethod(mb.GetType(), methodName, passValue);
            if (method == null)
            {
                return false;
            }
            object result = InvokeMethod(mb, method, value);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.m_destroyed)
            {
                StartCoroutine(mb, routine, methodName);
            }
            return true;
        }

        internal static object Invoke(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo method = FindMethod(mb.GetType(), methodName, value != null);
            return method != null ? InvokeMethod(mb, method, value) : null;
        }

        private static object InvokeMethod(MonoBehaviour mb, MethodInfo method, object value)
        {
            try
            {
                return method.Invoke(mb, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        private static MethodInfo FindMethod(Type type, string methodName, bool withValue)
        {
            string key = type.FullName + ":" + methodName;
            MethodInfo[] methods;
            if (!s_methodCache.TryGetValue(key, out methods))
            {
                methods = new MethodInfo[2];
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        int count = m.GetParameters().Length;
                        if (m.Name == methodName && count < 2 && methods[count] == null && !m.IsGenericMethodDefinition)
                        {
                            methods[count] = m;
                        }
                    }
                }
                s_methodCache[key] = methods;
            }
            if (withValue)
            {
                return methods[1] ?? methods[0];
            }
            return methods[0] ?? methods[1];
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine();
            coroutine.m_owner = owner;
            coroutine.m_routine = routine;
            coroutine.m_methodName = methodName;
            coroutine.m_stack.Push(routine);
            s_coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_owner == owner && match(c))
                {
                    Finish(c);
                }
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.m_finished = true;
            coroutine.m_stack.Clear();
            s_coroutines.Remove(coroutine);
        }

        private static void Advance(Coroutine coroutine)
        {
            coroutine.m_waitingOn = null;
            coroutine.m_resumeTime = Time.frameCount;
            while (!coroutine.m_finished)
            {
                if (coroutine.m_stack.Count == 0)
                {
                    Finish(coroutine);
                    return;
                }
                IEnumerator top = coroutine.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(coroutine);
                    return;
                }
                if (coroutine.m_finished)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.m_stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator)
                {
                    coroutine.m_stack.Push((IEnumerator)yielded);
                    continue;
                }
                coroutine.m_waitingOn = yielded;
                WaitForSeconds wait = yielded as WaitForSeconds;
                coroutine.m_resumeTime = wait != null ? Time.time + wait.m_Seconds : Time.frameCount;
                return;
            }
        }

        private static void ResumeCoroutines(Type phase)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
            {
                if (c.m_finished)
                {
                    continue;
                }
                if (c.m_owner.m_destroyed || !c.m_owner.gameObject.activeInHierarchy)
                {
                    Finish(c);
                    continue;
                }
                object waiting = c.m_waitingOn;
                bool ready;
                if (phase != null)
                {
                    ready = waiting != null && waiting.GetType() == phase;
                }
                else if (waiting is WaitForEndOfFrame)
                {
                    ready = false;
                }
                else if (waiting is WaitForSeconds)
                {
                    ready = Time.time >= c.m_resumeTime;
                }
                else if (waiting is Coroutine)
                {
                    ready = ((Coroutine)waiting).m_finished;
                }
                else
                {
                    // Any yielded value not handled above resumes after the next frame's Update,
                    // as yield return null does. In Unity, a yielded WaitForFixedUpdate resumes
                    // after a FixedUpdate instead.
                    ready = c.m_resumeTime < Time.frameCount;
                }
                if (ready)
                {
                    Advance(c);
                }
            }
        }
    }
}
