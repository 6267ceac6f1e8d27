using System;

namespace oz.util
{
    /// <summary>
    /// Raised by the util classes on a failure that the caller cannot recover from, such as a
    /// missing or unreadable properties file.
    /// </summary>
    public class UnexpectedException : Exception
    {
        public UnexpectedException(string message)
            : base(message)
        {
        }
    }
}
