/*
 * Declares a hierarchical state: read-only activity, depth, names and history, plus child-state
 * creation by region and signal-driven transitions. Transitions take optional actions, guards and
 * scopes, and the interface also covers event deferral and per-region initial transitions.
 */
using System;

namespace bbHsmFramework
{
    public interface IState
    {
        bool Active { get; }

        int Depth { get; }

        string Name { get; }
        string QualifiedName { get; }

        IState DeepHistory { get; }

        IState ShallowHistory { get; }

        IState CreateState(string name, Action entryAction = null, Action exitAction = null);

        IState CreateState(int region, string name, Action entryAction = null, Action exitAction = null);

        /// <summary>
        /// Unlike the next overload, this one names no target state, only an action and an optional
        /// guard.
        /// </summary>
        void CreateTransition(int signal, Action transitionAction, Func<bool> guardCondition = null);

        void CreateTransition(int signal, IState target, Action transitionAction = null, IState transitionScope = null, Func<bool> guardCondition = null);

        void DeferEvent(int signal);

        void SetInitialTransition(int region, IState target, Action transitionAction = null);
    }
}
