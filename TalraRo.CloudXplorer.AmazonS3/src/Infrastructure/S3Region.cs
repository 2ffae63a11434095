using System;
using System.Configuration;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// The region a bucket lives in and the host name of its endpoint.
    /// </summary>
    [Serializable]
    public class S3Region : IEquatable<S3Region>
    {
        /// <summary>
        /// The app setting that points every client at another S3 service, e.g. http://127.0.0.1:10090.
        /// </summary>
        public const string EndpointSetting = "AmazonS3Endpoint";

        public static readonly S3Region USStandard = new S3Region(string.Empty);

        public S3Region(string name)
        {
            Name = name ?? string.Empty;
        }

        /// <summary>
        /// The region's system name, e.g. eu-west-1; empty for US Standard.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The configured service URL, or null when the real service is used.
        /// </summary>
        internal static Uri ServiceUrl
        {
            get
            {
                var value = ConfigurationManager.AppSettings[EndpointSetting];
                return string.IsNullOrEmpty(value) ? null : new Uri(value);
            }
        }

        /// <summary>
        /// The host name of the region's endpoint.
        /// </summary>
        public string Endpoint
        {
            get
            {
                var serviceUrl = ServiceUrl;
                if (serviceUrl != null)
                {
                    return serviceUrl.Authority;
                }
                if (SystemName == "us-east-1")
                {
                    return "s3.amazonaws.com";
                }
                return "s3." + SystemName + ".amazonaws.com";
            }
        }

        /// <summary>
        /// The name the SDK knows the region by.
        /// </summary>
        internal string SystemName
        {
            get
            {
                switch (Name)
                {
                    case "":
                    case "US":
                        return "us-east-1";
                    case "EU":
                        return "eu-west-1";
                    default:
                        return Name;
                }
            }
        }

        public static explicit operator S3Region(Amazon.S3.S3Region region)
        {
            return region == null ? null : new S3Region(region.Value);
        }

        public bool Equals(S3Region other)
        {
            return other != null && SystemName == other.SystemName;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as S3Region);
        }

        public override int GetHashCode()
        {
            return SystemName.GetHashCode();
        }

        public override string ToString()
        {
            return SystemName;
        }
    }
}
