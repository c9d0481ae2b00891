using System;

namespace bbHsmFrameworkInternals
{
    /// <summary>
    /// A transition with no target. Firing it runs only its action: no state is exited or entered.
    /// </summary>
    public class LocalTransition : IStateTransition
    {
        private Func<bool> _guardCondition;

        public LocalTransition(int signal, Action transitionAction, Func<bool> guardCondition)
        {
            Signal = signal;
            TransitionAction = transitionAction;
            _guardCondition = guardCondition;
        }

        public int Signal
        {
            get;
            private set;
        }

        public Action TransitionAction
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
