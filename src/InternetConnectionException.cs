using System;

namespace meltetix
{
    /// <summary>
    /// The device has no working internet connection.
    /// </summary>
    public class InternetConnectionException : Exception
    {
        /// <summary>
        /// Constructor of the exception.
        /// </summary>
        /// <param name="message">Message string.</param>
        public InternetConnectionException(string message) : base(message)
        {
        }
    }
}
