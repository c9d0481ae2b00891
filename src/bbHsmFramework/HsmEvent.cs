/*
 * Events carry an integer signal, fixed at construction, whose name is looked up in the
 * EventSignal registry. The generic subclass adds one typed argument.
 */
using bbHsmFrameworkInternals;

namespace bbHsmFramework
{
    public class HsmEvent
    {
        protected HsmEvent() { }
        public HsmEvent(int signal)
        {
            Signal = signal;
        }

        public int Signal
        {
            get;
            private set;
        }

        public string SignalName
        {
            get
            {
                return EventSignal.Name(Signal);
            }
        }
    }

    public class HsmEvent<TEventArg> : HsmEvent
    {
        protected HsmEvent() { }
        public HsmEvent(int signal, TEventArg arg) : base(signal)
        {
            Arg = arg;
        }

        public TEventArg Arg
        {
            get;
            protected set;
        }
    }


}
