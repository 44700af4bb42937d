namespace brataVik.Models
{
    /// <summary>
    /// S3Settings
    /// </summary>
    public class S3Settings
    {
        /// <summary>
        /// Gets or sets the S3 Bucket.
        /// </summary>
        public string Bucket { get; set; }

        /// <summary>
        /// Gets or sets the S3 Region.
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// Gets or sets the S3 KeyPath.
        /// </summary>
        /// <value>The s3 key path.</value>
        public string KeyPath { get; set; }
    }
}
