using System;
using System.Runtime.CompilerServices;

namespace meltetix
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Reports the exception through App.TrackError, naming the calling method.
        /// </summary>
        public static void TrackException(this Exception e, [CallerMemberName] string callerMethod = null)
        {
            App.TrackError(e, callerMethod);
        }
    }
}
