using System;
using System.Net.Http;
using Newtonsoft.Json;

namespace meltetix
{
    /// <summary>
    /// Failure of a check list, report or slept-out call.
    /// </summary>
    public class DataException : Exception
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
        public DataException(Types type, string message = null, Exception exception = null) : base(message, exception)
        {
            Type = type;
        }

        /// <summary>
        /// Maps a remote error: 401 and 403 give authFailed, every other status gives generic; the
        /// remote message and the remote exception are kept.
        /// </summary>
        public static DataException FromRemoteException(RemoteException exception)
        {
            switch (exception.StatusCode)
            {
                case 401:
                case 403:
                    return new DataException(Types.authFailed, exception.Message, exception);
                default:
                    return new DataException(Types.generic, exception.Message, exception);
            }
        }
    }

    /// <summary>
    /// Turns an exception caught in a remote call into the error outcome of that call.
    /// </summary>
    public static class DataExceptionExtensions
    {
        /// <summary>
        /// A network failure gives nointernet, a remote error goes through FromRemoteException,
        /// missing or unreadable data gives invalidData, anything else generic.
        /// </summary>
        public static Outcome<T, DataException> ReturnDataException<T>(this Exception ex)
        {
            if (ex is HttpRequestException)
            {
                InternetConnectionException internetException = new InternetConnectionException(GenericExceptionErrors.DeviceInternetConnectionErrorMessage);
                return new Outcome<T, DataException>(new DataException(DataException.Types.nointernet,
                                                                       GenericExceptionErrors.DeviceInternetConnectionErrorTitle + internetException.Message, internetException));
            }
            if (ex is RemoteException remoteException)
            {
                return new Outcome<T, DataException>(DataException.FromRemoteException(remoteException));
            }
            if (ex is NullReferenceException || ex is JsonException)
            {
                return new Outcome<T, DataException>(new DataException(DataException.Types.invalidData, ex.Message));
            }
            return new Outcome<T, DataException>(new DataException(DataException.Types.generic, ex.Message));
        }
    }
}
