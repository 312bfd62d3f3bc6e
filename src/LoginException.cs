using System;

namespace meltetix
{
    /// <summary>
    /// Failure of the login.
    /// </summary>
    public class LoginException : Exception
    {
        /// <summary>
        /// Kinds of failure the callers tell apart.
        /// </summary>
        public enum Types { generic, invalidData, invalidUser, authFailed, nointernet }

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
        public LoginException(Types type, string message = null, Exception exception = null) : base(message, exception)
        {
            Type = type;
        }

        /// <summary>
        /// Failure with a name that tells generic failures apart (see LoginRouter).
        /// </summary>
        /// <param name="type">Kind of failure.</param>
        /// <param name="message">Message string.</param>
        /// <param name="name">Name of the failure.</param>
        public LoginException(Types type, string message, string name) : base(message)
        {
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Name of the failure; null unless given.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Maps a remote error: 401 and 403 give authFailed, every other status gives generic; the
        /// remote message and the remote exception are kept.
        /// </summary>
        public static LoginException FromRemoteException(RemoteException exception)
        {
            switch (exception.StatusCode)
            {
                case 401:
                case 403:
                    return new LoginException(Types.authFailed, exception.Message, exception);
                default:
                    return new LoginException(Types.generic, exception.Message, exception);
            }
        }
    }
}
