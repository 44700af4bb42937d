using System;

namespace brataVik.Models
{
    /// <summary>
    /// DebugInfo to send to debug overlay.
    /// </summary>
    public class DebugInfo
    {
        /// <summary>
        /// Gets or sets the app version.
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the user's full name.
        /// </summary>
        public string UserFullName { get; set; }

        /// <summary>
        /// Gets or sets the login time.
        /// </summary>
        public string LoginTime { get; set; }
    }
}
