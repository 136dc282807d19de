/*
 * Gives code that is not a MonoBehaviour a way to start and stop Unity coroutines through static
 * calls. All calls go through one hidden host component that is created the first time it is
 * needed. Every routine runs on that host, so StopAllRoutines stops every routine started through
 * this class.
 */
using UnityEngine;
using System.Collections;

namespace Velverix.Utilities
{
    public class Coroutiner : MonoBehaviour
    {
        // =============================================================
        // INSTANCE
        // This makes calling this class easier.
        // =============================================================

        private static Coroutiner s_instance = null;
        private static Coroutiner Instance
        {
            get
            {
                // The host is not marked DontDestroyOnLoad, so a scene change destroys it and
                // stops its routines; Unity's null check then returns true, and the next call
                // creates a new host.
                if (s_instance == null)
                {
                    s_instance = new GameObject("Coroutiner").AddComponent<Coroutiner>();
                }
                return s_instance;
            }
        }

        // =============================================================
        // FUNCTIONS PUBLIC
        // =============================================================

        public static Coroutine StartRoutine(string methodName)
        {
            return Instance.StartCoroutine(methodName);
        }

        public static Coroutine StartRoutine(string methodName, object value)
        {
            return Instance.StartCoroutine(methodName, value);
        }

        public static Coroutine StartRoutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static void StopRoutine(string methodName)
        {
            Instance.StopCoroutine(methodName);
        }

        public static void StopAllRoutines()
        {
            Instance.StopAllCoroutines();
        }
    }
}
