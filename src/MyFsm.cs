using System.Collections.Generic;
using Stateless;
using Stateless.Graph;
using UniRx.Async;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// A Stateless machine with one shared "any" state, whose permitted triggers lead into chosen
    /// states.
    /// </summary>
    public class MyFsm<S, T> : StateMachine<S, T>
    {
        protected readonly Dictionary<T, S> anyToSet;
        protected FiringMode defaultMode;
        protected readonly S anyState;
        public MyFsm(S anyState, S initialState, FiringMode firingMode) : base(initialState, firingMode)
        {
            this.anyState = anyState;
            defaultMode = firingMode;
            anyToSet = new Dictionary<T, S>();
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

        public MyFsm<S, T> ChangeFiringMode(FiringMode mode)
        {
            _firingMode = mode;
            // Returns this so it can be chained.
            return this;
        }

        protected void SetStateAsAny()
        {
            State = anyState;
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
                return fsm.FireAsync(trigger);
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
