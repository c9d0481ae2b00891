/*
 * Base for states that stand in for another state, such as the history markers. It implements
 * IState with defaults: Active is false, history and scope context are null, and Depth is -1.
 * Every building operation, including ApplyActivation, throws InvalidOperationException.
 * Subclasses set Active, Name and QualifiedName through the protected setters and override only
 * the members they support.
 */
using System;

namespace bbHsmFrameworkInternals
{
    public class PseudoState : bbHsmFramework.IState
    {
        /// <summary>
        /// The protected constructor means instances come only from subclasses.
        /// </summary>
        protected PseudoState() { }

        public bool Active
        {
            get;
            protected set;
        }

        // Depth is only relevant to the targeted context state
        public virtual int Depth
        {
            get
            {
                return -1;
            }
        }

        public string Name
        {
            get;
            protected set;
        }

        public string QualifiedName
        {
            get;
            protected set;
        }

        /// <summary>
        /// Null means the pseudo state has no history of its own to resume.
        /// </summary>
        public virtual bbHsmFramework.IState DeepHistory
        {
            get
            {
                return null;
            }
        }

        public virtual bbHsmFramework.IState ShallowHistory
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Subclasses return the real state they target; null means there is none.
        /// </summary>
        public virtual bbHsmFrameworkInternals.State ScopeTargetContext
        {
            get
            {
                return null;
            }
        }


        /// <summary>
        /// Defaults to region 0, and still throws through the virtual overload unless a subclass
        /// overrides it.
        /// </summary>
        public bbHsmFramework.IState CreateState(string name, Action entryAction = null, Action exitAction = null)
        {
            return CreateState(0, name, entryAction, exitAction);
        }

        public virtual bbHsmFramework.IState CreateState(int region, string name, Action entryAction = null, Action exitAction = null)
        {
            throw new InvalidOperationException("Cannot create a substate in " + Safe.Name(this));
        }

        public virtual void CreateTransition(int signal, Action transitionAction, Func<bool> guardCondition = null)
        {
            throw new InvalidOperationException("Cannot create a local transision in " + Safe.Name(this));
        }
        public virtual void CreateTransition(int signal, bbHsmFramework.IState target, Action transitionAction = null, bbHsmFramework.IState transitionScope = null, Func<bool> guardCondition = null)
        {
            throw new InvalidOperationException("Cannot create a state transition in " + Safe.Name(this));
        }

        public virtual void DeferEvent(int signal)
        {
            throw new InvalidOperationException("Cannot defer events in " + Safe.Name(this));
        }

        public virtual void SetInitialTransition(int region, bbHsmFramework.IState target, Action transitionAction = null)
        {
            throw new InvalidOperationException("Cannot set initial transition for " + Safe.Name(this));
        }

        /// <summary>
        /// The history subclasses override this to activate their target; the base has nothing to
        /// activate.
        /// </summary>
        public virtual void ApplyActivation(EventRegister eventRegister)
        {
            throw new InvalidOperationException("Cannot apply activation for " + Safe.Name(this));
        }
    }
}
