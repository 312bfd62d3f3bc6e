// Stands in for the phone platform: the phone's network activity indicator, so the host knows
// when the app still waits for an answer (HttpClient's diagnostic events).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace meltetix.Host
{
    /// <summary>
    /// Counts the HttpClient requests in flight in this process.
    /// </summary>
    public static class HttpWatch
    {
        static int inFlight;
        static bool started;

        public static int InFlight => Volatile.Read(ref inFlight);

        internal static void Start()
        {
            if (started)
                return;
            started = true;
            DiagnosticListener.AllListeners.Subscribe(new ListenerObserver());
        }

        class ListenerObserver : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new EventObserver(), (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        class EventObserver : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref inFlight);
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref inFlight);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
