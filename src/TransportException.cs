using System;

namespace meltetix
{
    /// <summary>
    /// Failure of a transport call.
    /// </summary>
    public class TransportException : Exception
    {
        /// <summary>
        /// Kinds of failure the callers tell apart.
        /// </summary>
        public enum Types { generic, invalidData, invalidUser, authFailed, noConnection, undefined }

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
        public TransportException(Types type, string message = null, Exception exception = null) : base(message, exception)
        {
            Type = type;
        }

        /// <summary>
        /// Maps a remote error: 401 and 403 give authFailed, every other status gives generic; the
        /// remote message and the remote exception are kept.
        /// </summary>
        public static TransportException FromRemoteException(RemoteException exception)
        {
            switch (exception.StatusCode)
            {
                case 401:
                case 403:
                    return new TransportException(Types.authFailed, exception.Message, exception);
                default:
                    return new TransportException(Types.generic, exception.Message, exception);
            }
        }
    }
}
