using System;
using System.Collections.Generic;

namespace bbHsmFrameworkInternals
{
    /// <summary>
    /// A state with one region of substates; the first substate created is the initial one.
    /// Active is set before the entry action runs and cleared after the exit action.
    /// </summary>
    public class State : bbHsmFramework.IState
    {
        private enum Restore
        {
            Initial,
            Shallow,
            Deep
        }

        private State _parent;
        private Action _entryAction;
        private Action _exitAction;
        private State _initial;
        private Action _initialAction;
        private State _activeChild;
        // The substate that was active when it last exited.
        private State _history;
        // Set by the history pseudostates, used by the next ActivateInParentRegions.
        private Restore _restore;
        private StateDeepHistory _deepHistory;
        private StateShallowHistory _shallowHistory;
        private List<IStateTransition> _transitions = new List<IStateTransition>();
        private List<int> _deferredSignals = new List<int>();

        public State(string name)
            : this(name, null, null, null)
        {
        }

        private State(string name, State parent, Action entryAction, Action exitAction)
        {
            Name = name;
            QualifiedName = parent == null ? name : parent.QualifiedName + "." + name;
            Depth = parent == null ? 0 : parent.Depth + 1;
            _parent = parent;
            _entryAction = entryAction;
            _exitAction = exitAction;
        }

        public bool Active
        {
            get;
            private set;
        }

        public int Depth
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public string QualifiedName
        {
            get;
            private set;
        }

        /// <summary>
        /// A transition target that restores the last active configuration below this state.
        /// </summary>
        public bbHsmFramework.IState DeepHistory
        {
            get
            {
                if (_deepHistory == null)
                    _deepHistory = new StateDeepHistory(this);
                return _deepHistory;
            }
        }

        /// <summary>
        /// A transition target that restores the last active substate, then its initial states.
        /// </summary>
        public bbHsmFramework.IState ShallowHistory
        {
            get
            {
                if (_shallowHistory == null)
                    _shallowHistory = new StateShallowHistory(this);
                return _shallowHistory;
            }
        }

        public bbHsmFramework.IState CreateState(string name, Action entryAction = null, Action exitAction = null)
        {
            return CreateState(0, name, entryAction, exitAction);
        }

        public bbHsmFramework.IState CreateState(int region, string name, Action entryAction = null, Action exitAction = null)
        {
            CheckRegion(region);
            State state = new State(name, this, entryAction, exitAction);
            if (_initial == null)
                _initial = state;
            return state;
        }

        public void CreateTransition(int signal, Action transitionAction, Func<bool> guardCondition = null)
        {
            _transitions.Add(new LocalTransition(signal, transitionAction, guardCondition));
        }

        public void CreateTransition(int signal, bbHsmFramework.IState target, Action transitionAction = null, bbHsmFramework.IState transitionScope = null, Func<bool> guardCondition = null)
        {
            _transitions.Add(new StateTransition(signal, target, transitionAction, transitionScope, guardCondition));
        }

        public void DeferEvent(int signal)
        {
            _deferredSignals.Add(signal);
        }

        public void SetInitialTransition(int region, bbHsmFramework.IState target, Action transitionAction = null)
        {
            CheckRegion(region);
            _initial = (State)target;
            _initialAction = transitionAction;
        }

        /// <summary>
        /// Activates this state if needed and enters the initial configuration below the active
        /// path. Calling it again changes nothing.
        /// </summary>
        public void StartInactiveSubstates(EventRegister register)
        {
            if (!Active)
                Enter(register);
            if (_activeChild != null)
                _activeChild.StartInactiveSubstates(register);
            else
                EnterSubstates(register, Restore.Initial);
        }

        /// <summary>
        /// Exits the active substates innermost first, then this state. This state goes inactive
        /// first, so the machine drops what exit actions post while it stops.
        /// </summary>
        public void Deactivate(EventRegister register)
        {
            if (!Active)
                return;
            Active = false;
            Exit(register);
        }

        /// <summary>
        /// The deepest active state tries the event first, and an unhandled event bubbles up. A
        /// state tries its transitions in creation order; the first that applies fires and
        /// consumes the event. Returns whether it was consumed.
        /// </summary>
        public bool ProcessEvent(EventRegister register)
        {
            if (!Active)
                return false;
            if (_activeChild != null && _activeChild.ProcessEvent(register))
                return true;

            foreach (IStateTransition transition in _transitions)
            {
                if (!transition.Validate(register))
                    continue;

                // A deferral by a substate does not hold back an event that is handled here.
                register.DeferMax = 0;
                StateTransition stateTransition = transition as StateTransition;
                if (stateTransition != null)
                {
                    Transit(stateTransition, register);
                }
                else
                {
                    Action transitionAction = ((LocalTransition)transition).TransitionAction;
                    if (transitionAction != null)
                        transitionAction();
                }
                return true;
            }

            int signal = register.Event.Signal;
            if (_deferredSignals.Contains(signal))
                register.DeferMax = EventSignal.DeferMax(signal);
            return false;
        }

        public void ActivateDeepHistory(EventRegister register)
        {
            // Only noted here: ActivateInParentRegions enters the parents before the substates.
            _restore = Restore.Deep;
        }

        public void ActivateShallowHistory(EventRegister register)
        {
            _restore = Restore.Shallow;
        }

        /// <summary>
        /// Enters this state and its inactive ancestors, outermost first, exiting any active
        /// sibling on the way; then enters the substates, from history when that was asked for.
        /// </summary>
        public void ActivateInParentRegions(EventRegister register)
        {
            EnterFromParent(register);
            Restore restore = _restore;
            _restore = Restore.Initial;
            if (_activeChild == null)
                EnterSubstates(register, restore);
        }

        private void CheckRegion(int region)
        {
            if (region != 0)
                throw new NotSupportedException("Only region 0 is supported in " + Safe.Name(this));
        }

        private bool Contains(State state)
        {
            for (State s = state; s != null; s = s._parent)
            {
                if (s == this)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Exits below the innermost state that holds both source and target, runs the action,
        /// then enters down to the target. A target inside the source makes the transition local,
        /// so the root is never exited.
        /// </summary>
        private void Transit(StateTransition transition, EventRegister register)
        {
            PseudoState pseudoTarget = transition.Target as PseudoState;
            State target = transition.Target as State;

            // A history pseudostate lies inside its context state, so that state stays entered.
            State ancestor = transition.TransitionScope as State;
            if (ancestor == null)
                ancestor = pseudoTarget != null ? pseudoTarget.ScopeTargetContext : target._parent;
            if (ancestor == null)
                ancestor = target;
            while (!ancestor.Contains(this))
                ancestor = ancestor._parent;

            if (ancestor._activeChild != null)
                ancestor._activeChild.Exit(register);

            if (transition.TransitionAction != null)
                transition.TransitionAction();
            if (register.stateTransitionDelegate != null)
                register.stateTransitionDelegate(this, transition.Target);

            if (pseudoTarget != null)
                pseudoTarget.ApplyActivation(register);
            else
                target.ActivateInParentRegions(register);
            register.RecallEvents = true;
        }

        private void EnterFromParent(EventRegister register)
        {
            if (Active)
                return;
            if (_parent != null)
            {
                _parent.EnterFromParent(register);
                if (_parent._activeChild != null)
                    _parent._activeChild.Exit(register);
            }
            Enter(register);
        }

        /// <summary>
        /// Enters the initial substate, or the last active one when restoring history, and so on
        /// down. Shallow restores only the direct substate; with no history, the initial one.
        /// </summary>
        private void EnterSubstates(EventRegister register, Restore restore)
        {
            State substate = restore == Restore.Initial ? null : _history;
            if (substate == null)
            {
                substate = _initial;
                restore = Restore.Initial;
                if (substate == null)
                    return;
                if (_initialAction != null)
                    _initialAction();
            }
            substate.Enter(register);
            substate.EnterSubstates(register, restore == Restore.Deep ? Restore.Deep : Restore.Initial);
        }

        private void Enter(EventRegister register)
        {
            Active = true;
            if (_parent != null)
                _parent._activeChild = this;
            if (register.stateEnterDelegate != null)
                register.stateEnterDelegate(this);
            if (_entryAction != null)
                _entryAction();
        }

        private void Exit(EventRegister register)
        {
            if (_activeChild != null)
                _activeChild.Exit(register);
            if (register.stateExitDelegate != null)
                register.stateExitDelegate(this);
            if (_exitAction != null)
                _exitAction();
            Active = false;
            if (_parent != null)
            {
                _parent._activeChild = null;
                _parent._history = this;
            }
        }
    }
}
