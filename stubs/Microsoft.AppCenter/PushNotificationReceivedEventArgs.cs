// Stand-in for Microsoft.AppCenter.Push's PushNotificationReceivedEventArgs: an incoming push as the host builds it.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Push
{
    /// <summary>
    /// What a push carries: title, message and the custom key/value data.
    /// </summary>
    public class PushNotificationReceivedEventArgs : EventArgs
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public IDictionary<string, string> CustomData { get; set; }
    }
}
