using System.Collections.Generic;

namespace brataVik.Models
{
    /// <summary>
    /// AppSettings
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Gets or sets the Environment.
        /// </summary>
        public string Environment { get; set; }

        /// <summary>
        /// Gets or sets the Dev User Emails.
        /// </summary>
        public IEnumerable<string> DevEmails { get; set; }
        
        /// <summary>
        /// Gets or sets the API Token for Edge.
        /// </summary>
        public string EdgeToken { get; set; }

        /// <summary>
        /// Gets or sets the Hub Endpoint (Android).
        /// </summary>
        public string HubEndpointForAndroid { get; set; }

        /// <summary>
        /// Gets or sets the Hub Endpoint (iOS).
        /// </summary>
        public string HubEndpointForIos { get; set; }

        /// <summary>
        /// Gets or sets the Hub Endpoint (Canada).
        /// </summary>
        public string HubEndpointCanada { get; set; }

        /// <summary>
        /// Gets or sets the Hub Endpoint (US).
        /// </summary>
        public string HubEndpointUs { get; set; }

        /// <summary>
        /// Gets or sets the Database Debug Tracing status.
        /// </summary>
        public bool DatabaseDebugTracing { get; set; }

        /// <summary>
        /// Gets or sets the AWS S3 settings.
        /// </summary>
        public S3Settings S3Settings { get; set; }
    }
}
