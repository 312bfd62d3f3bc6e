using System;

namespace meltetix
{
    /// <summary>
    /// Failure of a mission call or of a mission update.
    /// </summary>
    public class MissionException : Exception
    {
        /// <summary>
        /// Kinds of failure the callers tell apart.
        /// </summary>
        public enum Types { generic, invalidData, invalidUser, authFailed, noConnection, undefined, canceled, queuedRequests }

        /// <summary>
        /// Kind of this failure.
        /// </summary>
        public Types Type { get; private set; }

        /// <summary>
        /// Constructor of the exception.
        /// </summary>
        /// <param name="type">Kind of failure.</param>
        /// <param name="message">Message string.</param>
        /// <param name="exception">Inner exception raised in the code.</param>
        public MissionException(Types type, string message = null, Exception exception = null) : base(message, exception)
        {
            Type = type;
        }

        /// <summary>
        /// Generic failure wrapping the exception caught in the code.
        /// </summary>
        /// <param name="message">Message string.</param>
        /// <param name="exception">Inner exception raised in the code.</param>
        public MissionException(string message, Exception exception) : base(message, exception)
        {
            Type = Types.generic;
        }

        /// <summary>
        /// Maps a remote error: 401 and 403 give authFailed, every other status gives generic; the
        /// remote message and the remote exception are kept.
        /// </summary>
        public static MissionException FromRemoteException(RemoteException exception)
        {
            switch (exception.StatusCode)
            {
                case 401:
                case 403:
                    return new MissionException(Types.authFailed, exception.Message, exception);
                default:
                    return new MissionException(Types.generic, exception.Message, exception);
            }
        }
    }
}
