// Stand-in for Microsoft.AppCenter's AppCenter: remembers which services were started; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    /// <summary>
    /// Start records the app secret and the services; Analytics and Crashes write to the host's
    /// log (standard error) only once they were started, as the real services report nothing
    /// before Start.
    /// </summary>
    public static class AppCenter
    {
        static readonly object sync = new object();
        static readonly HashSet<Type> started = new HashSet<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            lock (sync)
            {
                foreach (var service in services ?? new Type[0])
                {
                    if (service != null)
                        started.Add(service);
                }
            }
            Console.Error.WriteLine("[AppCenter] started: " + string.Join(", ", (services ?? new Type[0]).Where(s => s != null).Select(s => s.Name)));
        }

        internal static bool IsStarted(Type service)
        {
            lock (sync)
            {
                return started.Contains(service);
            }
        }

        internal static string Format(IDictionary<string, string> properties)
        {
            if (properties == null || properties.Count == 0)
                return "";
            return " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}
