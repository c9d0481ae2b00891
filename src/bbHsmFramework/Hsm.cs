/*
 * Runs a hierarchical state machine rooted in one State and feeds it events through a queue. Posts
 * are dropped while the root is inactive. Otherwise they are queued and, unless an event is
 * already being handled, drained one at a time: each event is set into the shared EventRegister,
 * dispatched through the root, then checked for recall and deferral. A post made from inside a
 * handler only queues, and the running loop picks it up later. Start activates the root and Stop
 * deactivates it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using bbHsmFrameworkInternals;

namespace bbHsmFramework
{
    public class Hsm
    {
        public Hsm()
            : this("_root")
        {
        }

        public Hsm(string name)
        {
            _root = new State(name);
            _eventRegister = new EventRegister(this);
        }

        public bool Active
        {
            get
            {
                return _root.Active;
            }
        }

        public IState Root
        {
            get
            {
                return _root;
            }
        }

        public HsmEvent CurrentEvent
        {
            get
            {
                return _eventRegister.Event;
            }
        }

        /// <summary>
        /// Post is the same as PostFiFo.
        /// </summary>
        public void Post(int signal)
        {
            PostFiFo(new HsmEvent(signal));
        }
        public void PostFiFo(int signal)
        {
            PostFiFo(new HsmEvent(signal));
        }
        public void PostLiFo(int signal)
        {
            PostLiFo(new HsmEvent(signal));
        }

        public void Post<TEventArg>(int signal, TEventArg eventArg)
        {
            PostFiFo(new HsmEvent<TEventArg>(signal, eventArg));
        }
        public void PostFiFo<TEventArg>(int signal, TEventArg eventArg)
        {
            PostFiFo(new HsmEvent<TEventArg>(signal, eventArg));
        }
        public void PostLiFo<TEventArg>(int signal, TEventArg eventArg)
        {
            PostLiFo(new HsmEvent<TEventArg>(signal, eventArg));
        }

        public void Post(HsmEvent hsmEvent)
        {
            PostFiFo(hsmEvent);
        }
        public void PostFiFo(HsmEvent hsmEvent)
        {
            if (!Active)
                return;

            _eventQueue.Add(hsmEvent);
            ProcessEventQueue();
        }
        public void PostLiFo(HsmEvent hsmEvent)
        {
            if (!Active)
                return;

            // While an event is being handled it stays at index 0, so a LIFO post goes right after
            // it and is handled next.
            if (_eventRegister.Event == null)
                _eventQueue.Insert(0, hsmEvent);
            else
                _eventQueue.Insert(1, hsmEvent);

            ProcessEventQueue();
        }

        public void SetVerbose()
        {
            SubscribeStateEnter(LogEnter);
            SubscribeStateExit(LogExit);
            SubscribeStateTransition(LogTransition);
        }

        public void Start()
        {
            // Posts are ignored until this has made the root active.
            _root.StartInactiveSubstates(_eventRegister);
        }

        public void Stop()
        {
            _root.Deactivate(_eventRegister);
        }

        public void SubscribeStateEnter(Action<IState> listener)
        {
            _eventRegister.stateEnterDelegate += listener;
        }
        public void SubscribeStateExit(Action<IState> listener)
        {
            _eventRegister.stateExitDelegate += listener;
        }
        public void SubscribeStateTransition(Action<IState, IState> listener)
        {
            _eventRegister.stateTransitionDelegate += listener;
        }

        public void UnsubscribeStateEnter(Action<IState> listener)
        {
            _eventRegister.stateEnterDelegate -= listener;
        }
        public void UnsubscribeStateExit(Action<IState> listener)
        {
            _eventRegister.stateExitDelegate -= listener;
        }
        public void UnsubscribeStateTransition(Action<IState, IState> listener)
        {
            _eventRegister.stateTransitionDelegate -= listener;
        }



        private void LogEnter(IState state)
        {
            UnityEngine.Debug.Log("Entering " + state.QualifiedName);
        }

        private void LogExit(IState state)
        {
            UnityEngine.Debug.Log("Exiting " + state.QualifiedName);
        }

        private void LogTransition(IState fromState, IState toState)
        {
            UnityEngine.Debug.Log(string.Format("Transitioning from {0} to {1}", fromState.QualifiedName, toState.QualifiedName));
        }

        private void ProcessEventQueue()
        {
            // A non-null register event means a drain is already running further up the stack, so
            // a reentrant call returns and leaves its event to that loop.
            if (_eventRegister.Event == null)
            {
                while (_eventQueue.Count > 0)
                {
                    _eventRegister.Set(_eventQueue[0]);

                    _root.ProcessEvent(_eventRegister);

                    ProcessResult();
                    // The current event is removed only after ProcessResult, which relies on it
                    // still being at index 0 when it inserts recalled events at index 1.
                    _eventQueue.RemoveAt(0);
                }
                // Clearing the event marks the machine idle for the next post.
                _eventRegister.Set(null);
            } 
        }

        private void ProcessResult()
        {
            // Recalled events run before anything posted later, in the order they were deferred.
            if (_eventRegister.RecallEvents)
            {
                _eventQueue.InsertRange(1, _eventQueueDeferred); // place them fifo into queue after the pending event
                _eventQueueDeferred.Clear();
            }

            // DeferMax caps how many events with this signal can wait: with DeferMax 2 and two
            // already held, the count reaches 0 and the new one is dropped; with one held, it is
            // added.
            if (_eventRegister.DeferMax > 0)
            {
                int deferCount = _eventRegister.DeferMax;
                int signal = _eventRegister.Event.Signal;
                foreach (HsmEvent e in _eventQueueDeferred)
                {
                    if (e.Signal == signal)
                    {
                        deferCount--;
                        if (deferCount <= 0)
                        {
                            return;
                        }
                    }
                }
                _eventQueueDeferred.Add(_eventRegister.Event);
            }

        }

        /// <summary>
        /// _eventQueue holds pending events, with the one in progress at index 0;
        /// _eventQueueDeferred holds events waiting for a recall.
        /// </summary>
        protected State _root;
        protected List<HsmEvent> _eventQueue = new List<HsmEvent>();
        protected List<HsmEvent> _eventQueueDeferred = new List<HsmEvent>();
        protected EventRegister _eventRegister;

        public class Signal : EventSignal
        {
            public static readonly int None = 0;
            /// <summary>
            /// The frame signals are defined with a defer maximum of 0, and None uses the reserved
            /// signal 0.
            /// </summary>
            public static readonly int FixedUpdate = EventSignal.Define("FixedUpdate", 0);
            public static readonly int LateUpdate = EventSignal.Define("LateUpdate", 0);
            public static readonly int Update = EventSignal.Define("Update", 0);
        }
        
        

    }
}
