/*
 * Lets IState<T> objects act as states: each one gets its key and this machine, and its enter,
 * leave and guarded update are registered as callbacks.
 */
namespace Velverix.Utilities
{
    // The state machine with IState<T> objects as its states.
    public class StateMachineClass<T> : StateMachine<T>
    {
        public void AddState(T stateType, IState<T> state)
        {
            state.StateType = stateType;
            state.SetStateMachine(this);
            AddState(stateType, state.StateEnter, delegate
            {
                if (state.ShouldRunStateUpdate())
                {
                    state.StateUpdate();
                }
            }, state.StateLeave);
        }
    }
}
