// Stand-in for Microsoft.AppCenter.Analytics: an event becomes one line in the host's log (standard error).
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        /// <summary>
        /// Writes "[Analytics] NAME {key=value, ...}" to standard error once Analytics was started.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            if (!AppCenter.IsStarted(typeof(Analytics)))
                return;
            Console.Error.WriteLine("[Analytics] " + name + AppCenter.Format(properties));
        }
    }
}
