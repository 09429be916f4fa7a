using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Stateless;
using Stateless.Graph;
using UniRx.Async;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// A Stateless machine with one shared "any" state, whose permitted triggers lead into chosen
    /// states. The state is kept here so SetStateAsAny can set it; continuations stay on the
    /// caller's SynchronizationContext; each transition ends by running the new state's
    /// activation actions (after its entry actions).
    /// </summary>
    public class MyFsm<S, T> : StateMachine<S, T>
    {
        protected readonly Dictionary<T, S> anyToSet;
        protected FiringMode defaultMode;
        protected readonly S anyState;
        private readonly StateRef stateRef;

        private class StateRef { public S value; }

        public MyFsm(S anyState, S initialState, FiringMode firingMode = FiringMode.Queued)
            : this(new StateRef { value = initialState }, anyState, firingMode)
        {
        }

        private MyFsm(StateRef state, S anyState, FiringMode firingMode) : base(() => state.value, s => state.value = s, firingMode)
        {
            stateRef = state;
            this.anyState = anyState;
            defaultMode = firingMode;
            anyToSet = new Dictionary<T, S>();
            RetainSynchronizationContext = true;
            OnTransitionCompletedAsync(t => ActivateAsync());
        }

        /// <summary>
        /// Each trigger can be added only once, since Dictionary.Add throws on a duplicate.
        /// </summary>
        public void AddAnyTo(S state, T trigger)
        {
            anyToSet.Add(trigger, state);
            // Only transitions out of anyState are set up. SetStateAsAny moves the machine there
            // so these triggers apply.
            Configure(anyState).Permit(trigger, state);
        }

        protected void SetStateAsAny()
        {
            stateRef.value = anyState;
        }

        private Task pendingAny = Task.CompletedTask;

        /// <summary>
        /// For a trigger added with AddAnyTo, moves to the any state first, so it fires from
        /// whatever state the machine is in. Such a trigger waits for the ones fired before it and
        /// moves to the any state when its turn comes, so it still fires from there.
        /// </summary>
        public UniTask FireAnyAsync(T trigger)
        {
            if (!anyToSet.ContainsKey(trigger))
                return StateMachineEx.ToUniTask(FireAsync(trigger));
            var fire = FireFromAnyAsync(pendingAny, trigger);
            pendingAny = fire.ContinueWith(_ => { }, TaskContinuationOptions.ExecuteSynchronously);
            return StateMachineEx.ToUniTask(fire);
        }

        private async Task FireFromAnyAsync(Task before, T trigger)
        {
            await before;
            SetStateAsAny();
            await FireAsync(trigger);
        }
    }

    public static class StateMachineEx
    {
        /// <summary>
        /// Checking CanFire first avoids the exception Stateless throws for a trigger the current
        /// state does not permit.
        /// </summary>
        public static bool TryFire<T1, T2>(this StateMachine<T1, T2> fsm, T2 trigger)
        {
            if (fsm.CanFire(trigger))
            {
                fsm.Fire(trigger);
                return true;
            }
            return false;
        }

        public static UniTask TryFireAsync<T1, T2>(this StateMachine<T1, T2> fsm, T2 trigger)
        {
            if (fsm.CanFire(trigger))
            {
                return ToUniTask(fsm.FireAsync(trigger));
            }

            Log.Debug($"{trigger} : fire失败 ");
            // Returns a default UniTask, so awaiting callers carry on when the trigger is refused.
            return new UniTask();
        }

        public static StateMachine<T1, T2>.StateConfiguration OnActiveFireDefault<T1, T2>(this StateMachine<T1, T2>.StateConfiguration config)
        {
            // On activation this fires default(T2), which for an enum trigger is the member with
            // value 0, if the state permits it.
            return config.OnActivate(() => TryFire(config.Machine, default(T2)), null);
        }

        internal static async UniTask ToUniTask(Task task)
        {
            await task;
        }

        /// <summary>
        /// Hands UniTask-returning handlers to Stateless, which takes Func&lt;Task&gt;.
        /// </summary>
        public static StateMachine<S, T>.StateConfiguration OnEntryAsync<S, T>(this StateMachine<S, T>.StateConfiguration config, Func<UniTask> entryAction)
        {
            return config.OnEntryAsync(async () => await entryAction());
        }

        public static StateMachine<S, T>.StateConfiguration OnActivateAsync<S, T>(this StateMachine<S, T>.StateConfiguration config, Func<UniTask> activateAction)
        {
            return config.OnActivateAsync(async () => await activateAction());
        }

        public static string GetGraphString<T1, T2>(this StateMachine<T1, T2> fsm)
        {
            return UmlDotGraph.Format(fsm.GetInfo());
        }

        /// <summary>
        /// 他只能有一个any。不然 trigger重复报错
        /// </summary>
        public static StateMachine<S, T>.StateConfiguration Any<S, T>(this StateMachine<S, T>.StateConfiguration config, T trigger)
        {
            (config.Machine as MyFsm<S, T>).AddAnyTo(config.State, trigger);
            return config;
        }
    }
}
