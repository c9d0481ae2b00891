/*
 * Keeps a static registry that maps integer signals to their name and defer maximum. Define
 * derives each signal from the hash of the name joined with its defer maximum, so the same name
 * with a different maximum gives a different signal. Defining an existing pair again returns the
 * existing signal unchanged. Lookups of unknown signals fall back to null, DefaultDeferMax or a
 * descriptive name.
 */
using System.Collections.Generic;

namespace bbHsmFrameworkInternals
{
    public class EventSignal
    {
        public const int DefaultDeferMax = 1;

        public class SignalData
        {
            public SignalData(string name, int deferMax, int signal)
            {
                Name = name;
                // Negative defer maximums are stored as 0.
                DeferMax = deferMax < 0 ? 0 : deferMax;
                Signal = signal;
            }

            public string Name
            {
                get;
                private set;
            }

            public int DeferMax
            {
                get;
                private set;
            }

            public int Signal
            {
                get;
                private set;
            }
        }

        private static Dictionary<int, SignalData> _signalData = new Dictionary<int, SignalData>();

        public static SignalData Data(int signal)
        {
            SignalData data;
            if (_signalData.TryGetValue(signal, out data))
                return data;
            return null;
        }

        public static int DeferMax(int signal)
        {
            SignalData data;
            if (_signalData.TryGetValue(signal, out data))
                return data.DeferMax;
            return DefaultDeferMax;
        }

        public static int Define(string name, int deferMax = DefaultDeferMax)
        {
            // For example, Define("Update", 0) hashes the string "Update0".
            int sig = (name + deferMax.ToString()).GetHashCode();
            if (!_signalData.ContainsKey(sig))
                _signalData[sig] = new SignalData(name, deferMax, sig);
            return sig;
        }

        public static string Name(int signal)
        {
            // Signal 0 is named None without a registry lookup.
            if (signal == 0)
                return "None";

            SignalData data;
            if (_signalData.TryGetValue(signal, out data))
                return data.Name;
            return "Unknown signal (" + signal + ")";
        }
    }
}
