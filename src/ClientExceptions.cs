using System;

namespace meltetix
{
    /// <summary>
    /// Generic exception error to be shoved to the user in a Toast form.
    /// </summary>
    public static class GenericExceptionErrors
    {
        /// <summary>
        /// Device internet connection error title.
        /// </summary>
        public static string DeviceInternetConnectionErrorTitle = "Ops! ";

        /// <summary>
        /// Device internet connection error message.
        /// </summary>
        public static string DeviceInternetConnectionErrorMessage = "La connessione ad internet non sembra essere attiva sul tuo dispositivo.";
    }

    /// <summary>
    /// Remote exception.
    /// </summary>
    public class RemoteException : Exception
    {
        /// <summary>
        /// HTTP status code returned by the remote call.
        /// </summary>
        public int StatusCodeException;

        /// <summary>
        /// Default constructor. Prevents external instantiation.
        /// </summary>
        protected RemoteException() { }

        /// <summary>
        /// Constructor of the exceptions.
        /// </summary>
        /// <param name="code">Code HTTP.</param>
        public RemoteException(int code) : base(string.Format("Error code {0}", code))
        {
            // The message defaults to the code, so a RemoteException built from 404 reads "Error
            // code 404".
            StatusCodeException = code;
        }

        /// <summary>
        /// Constructor of the exceptions.
        /// </summary>
        /// <param name="code">Code HTTP.</param>
        /// <param name="message">Message string.</param>
        public RemoteException(int code, string message) : base(message)
        {
            // The message is usually the response body or reason phrase, so it may be empty when
            // the server sends nothing.
            StatusCodeException = code;
        }

        /// <summary>
        /// Constructor of the exceptions.
        /// </summary>
        /// <param name="code">Code HTTP.</param>
        /// <param name="message">Message string.</param>
        /// <param name="innerException">Inner exception raised in the code.</param>
        public RemoteException(int code, string message, Exception innerException) : base(message, innerException)
        {
            // The inner exception is kept so the original network or parsing error stays available
            // for logging.
            StatusCodeException = code;
        }

		/// <summary>
		/// Gets the status code.
		/// </summary>
		/// <value>The status code.</value>
        public int StatusCode => StatusCodeException;
    }
}
