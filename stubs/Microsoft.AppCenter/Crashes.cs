// Stand-in for Microsoft.AppCenter.Crashes: a handled error becomes one line in the host's log (standard error).
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        /// <summary>
        /// Writes "[Crashes] TYPE: MESSAGE {key=value, ...}" to standard error once Crashes was started.
        /// </summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            if (exception == null || !AppCenter.IsStarted(typeof(Crashes)))
                return;
            Console.Error.WriteLine("[Crashes] " + exception.GetType().FullName + ": " + exception.Message.Replace(Environment.NewLine, " ") + AppCenter.Format(properties));
        }
    }
}
