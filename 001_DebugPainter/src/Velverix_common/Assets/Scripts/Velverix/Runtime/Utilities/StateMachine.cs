/*
 * Keeps states by key, each with optional enter, update and leave callbacks, plus one current
 * state. The immediate TriggerState leaves the old state, records the new one and its start time,
 * then enters it. The delayed overload only queues a key. Update is the only thing that enters a
 * queued state and runs the current state's update, so its owner must call it every frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Velverix.Utilities
{
    // States keyed by T, each with optional enter, update and leave delegates.
    public class StateMachine<T>
    {
        private class State
        {
            public System.Action Enter;
            public System.Action Update;
            public System.Action Leave;
        }

        private Dictionary<T, State> m_states = new Dictionary<T, State>();
        private State m_currentState = null;
        /// <summary>
        /// default(T) until the first switch. Check HasCurrentState before trusting it.
        /// </summary>
        private T m_currentStateType;
        private float m_stateStartTime = 0.0f;

        private bool m_hasQueuedState = false;
        private T m_queuedStateType;
        private float m_queuedStateTime = 0.0f;

        public bool HasCurrentState
        {
            get { return m_currentState != null; }
        }

        public T CurrentStateType
        {
            get { return m_currentStateType; }
        }

        public float TimeInState
        {
            get { return Time.time - m_stateStartTime; }
        }

        public void AddState(T stateType, System.Action enter = null, System.Action update = null, System.Action leave = null)
        {
            State state = new State();
            state.Enter = enter;
            state.Update = update;
            state.Leave = leave;
            // Adding an existing key replaces its callbacks.
            m_states[stateType] = state;
        }

        public void TriggerState(T stateType)
        {
            State state;
            // An unknown key leaves the current state unchanged.
            if (!m_states.TryGetValue(stateType, out state))
            {
                Debug.LogError("(Velverix) StateMachine - No state added for: " + stateType);
                return;
            }

            // An immediate switch cancels any delayed one still pending.
            m_hasQueuedState = false;
            // Leave runs before anything changes, so inside Leave CurrentStateType is still the
            // old key. Triggering the current key leaves it and enters it again, which resets its
            // time.
            if (m_currentState != null && m_currentState.Leave != null)
            {
                m_currentState.Leave();
            }

            m_currentState = state;
            m_currentStateType = stateType;
            // Set before Enter, so Enter sees a TimeInState of 0.
            m_stateStartTime = Time.time;

            if (state.Enter != null)
            {
                state.Enter();
            }
        }

        // The state is entered by the first Update after the delay.
        public void TriggerState(T stateType, float delay)
        {
            // A later delayed call replaces an earlier one. A delay of 0 switches on the next
            // Update.
            m_hasQueuedState = true;
            m_queuedStateType = stateType;
            m_queuedStateTime = Time.time + delay;
        }

        public void Update()
        {
            if (m_hasQueuedState && Time.time >= m_queuedStateTime)
            {
                TriggerState(m_queuedStateType);
            }

            // After a queued switch, the new state's update already runs in this same call.
            if (m_currentState != null && m_currentState.Update != null)
            {
                m_currentState.Update();
            }
        }
    }
}
