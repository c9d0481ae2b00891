using System;

namespace bbHsmFrameworkInternals
{
    /// <summary>
    /// A transition to a target state or history pseudostate. The scope, when given, is the state
    /// that is not exited.
    /// </summary>
    public class StateTransition : IStateTransition
    {
        private Func<bool> _guardCondition;

        public StateTransition(int signal, bbHsmFramework.IState target, Action transitionAction, bbHsmFramework.IState transitionScope, Func<bool> guardCondition)
        {
            Signal = signal;
            Target = target;
            TransitionAction = transitionAction;
            TransitionScope = transitionScope;
            _guardCondition = guardCondition;
        }

        public int Signal
        {
            get;
            private set;
        }

        public bbHsmFramework.IState Target
        {
            get;
            private set;
        }

        public Action TransitionAction
        {
            get;
            private set;
        }

        public bbHsmFramework.IState TransitionScope
        {
            get;
            private set;
        }

        /// <summary>
        /// Applies when the signal matches and the guard, if any, passes.
        /// </summary>
        public bool Validate(EventRegister handle)
        {
            return handle.Event.Signal == Signal && (_guardCondition == null || _guardCondition());
        }
    }
}
