using System;
using bbHsmFramework;

namespace bbHsmFrameworkInternals
{
    /// <summary>
    /// What the states report back to the machine while one event is processed, and the
    /// listeners for state changes.
    /// </summary>
    public class EventRegister
    {
        public Action<IState> stateEnterDelegate;
        public Action<IState> stateExitDelegate;
        public Action<IState, IState> stateTransitionDelegate;

        // The owning machine is not needed here.
        public EventRegister(Hsm hsm)
        {
        }

        /// <summary>
        /// The event being processed; null while the machine is idle.
        /// </summary>
        public HsmEvent Event
        {
            get;
            private set;
        }

        /// <summary>
        /// Set when the event changed state, so deferred events are recalled.
        /// </summary>
        public bool RecallEvents
        {
            get;
            set;
        }

        /// <summary>
        /// Above 0 when an active state defers the event and nothing handled it.
        /// </summary>
        public int DeferMax
        {
            get;
            set;
        }

        /// <summary>
        /// Starts a new event; the results of the previous one are cleared.
        /// </summary>
        public void Set(HsmEvent hsmEvent)
        {
            Event = hsmEvent;
            RecallEvents = false;
            DeferMax = 0;
        }
    }
}
