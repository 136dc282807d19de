/*
 * Tests the two state machines. StateMachine runs optional enter, update and leave delegates for
 * each state. StateMachineClass runs IState objects, which can trigger the next state themselves.
 * Both are advanced by calling Update by hand after Engine moves time forward, and the recorded
 * call lists check the order of the calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Velverix.Utilities;
using Xunit;

namespace Game.Tests
{
    public class StateMachineTests
    {
        public enum EState { Idle, Run }

        private class RunState : IState<EState>
        {
            /// <summary>
            /// Set by the test, so the state records its calls into the test's list.
            /// </summary>
            public List<string> Calls;

            public override void StateEnter() { Calls.Add("enter"); }
            public override void StateLeave() { Calls.Add("leave"); }

            public override void StateUpdate()
            {
                Calls.Add("update");
                // After half a second in Run, the state moves itself to Idle.
                if (TimeInCurrentState >= 0.5f)
                {
                    TriggerState(EState.Idle);
                }
            }
        }

        [Fact]
        public void DelegateStatesEnterUpdateAndLeaveAsTriggered()
        {
            TestGame.Reset();
            List<string> calls = new List<string>();
            StateMachine<EState> machine = new StateMachine<EState>();
            machine.AddState(EState.Idle, () => calls.Add("idle enter"), null, () => calls.Add("idle leave"));
            // Null delegates are allowed: Idle has no update, and Run has only an update.
            machine.AddState(EState.Run, null, () => calls.Add("run update"));
            Assert.False(machine.HasCurrentState);

            machine.TriggerState(EState.Idle);
            // Idle stays current until an Update after the 0.25 s delay. At 0.2 s Update still
            // shows Idle. At 0.3 s a single Update leaves Idle and runs Run's update.
            machine.TriggerState(EState.Run, 0.25f);
            Engine.RunSeconds(0.2f);
            machine.Update();
            Assert.Equal(EState.Idle, machine.CurrentStateType);
            Engine.RunSeconds(0.1f);
            machine.Update();
            Assert.Equal(new[] { "idle enter", "idle leave", "run update" }, calls);
            Engine.RunSeconds(1f);
            // TimeInState counts from the switch to Run, so one more second reads about 1.
            Assert.InRange(machine.TimeInState, 0.99f, 1.05f);
        }

        [Fact]
        public void StateObjectsTriggerTheirNextStateAfterTimeInState()
        {
            TestGame.Reset();
            List<string> calls = new List<string>();
            StateMachineClass<EState> machine = new StateMachineClass<EState>();
            machine.AddState(EState.Idle, new IState<EState>());
            machine.AddState(EState.Run, new RunState { Calls = calls });

            machine.TriggerState(EState.Run);
            // The first Update runs with almost no time in Run, so it stays. The second, after 0.6
            // s, triggers Idle from inside StateUpdate, so leave follows that second update.
            machine.Update();
            Engine.RunSeconds(0.6f);
            machine.Update();
            Assert.Equal(EState.Idle, machine.CurrentStateType);
            Assert.Equal(new[] { "enter", "update", "update", "leave" }, calls);
        }
    }
}
