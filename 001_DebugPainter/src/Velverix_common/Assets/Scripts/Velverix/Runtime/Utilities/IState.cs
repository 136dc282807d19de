/*
 * Base class for one state of a generic state machine. It stores the state's key and keeps a
 * reference to the owning machine, set through SetStateMachine. It also exposes empty enter,
 * update and leave hooks for subclasses to override. Subclasses switch states through the
 * protected TriggerState helpers, which forward to the machine and only log an error when no
 * machine has been attached.
 */
using UnityEngine;

namespace Velverix.Utilities
{
    public class IState<T>
    {
        public T StateType;

        private StateMachineClass<T> m_stateMachine = null;
        public void SetStateMachine(StateMachineClass<T> stateMachine)
        {
            m_stateMachine = stateMachine;
        }

        /// <summary>
        /// Reads the elapsed time from the attached machine; it returns 0 until SetStateMachine has
        /// been called.
        /// </summary>
        protected float TimeInCurrentState
        {
            get
            {
                if (m_stateMachine == null)
                {
                    return 0.0f;
                }
                return m_stateMachine.TimeInState;
            }
        }

        public virtual void StateEnter()
        {
        
        }

        public virtual bool ShouldRunStateUpdate()
        {
            return true;
        }

        public virtual void StateUpdate()
        {

        }

        public virtual void StateLeave()
        {
        
        }

        protected void TriggerState(T newStateType)
        {
            if(m_stateMachine != null)
            {
                m_stateMachine.TriggerState(newStateType);
            }
            else
            {
                Debug.LogError("Cannot trigger state! State machine is null!");
            }
        }

        protected void TriggerState(T newStateType, float delay)
        {
            if (m_stateMachine != null)
            {
                m_stateMachine.TriggerState(newStateType, delay);
            }
            else
            {
                Debug.LogError("Cannot trigger state! State machine is null!");
            }
        }
    }
}
