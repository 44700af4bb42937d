using System;

namespace brataVik.Exceptions
{
    /// <summary>
    /// Push Notification Exception
    /// </summary>
    public class PushNotificationException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PushNotificationException"/> class.
        /// </summary>
        /// <param name="error">Error description.</param>
        public PushNotificationException(string error)
            : base(error)
        {
        }
    }
}
