namespace Bralerio.AppServices.Exception
{
    /// <summary>
    /// An error raised by a report class.
    /// </summary>
    public class Exception : System.Exception
    {
        /// <summary>
        /// Creates the error with its message.
        /// </summary>
        public Exception(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates the error with its message and the error that caused it.
        /// </summary>
        public Exception(string message, System.Exception innerException) : base(message, innerException)
        {
        }
    }
}
