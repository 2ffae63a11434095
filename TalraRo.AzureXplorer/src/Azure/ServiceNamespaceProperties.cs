/*
 * Holds the connection settings for one service namespace (name, service path, issuer name and
 * issuer secret) as editable properties grouped into categories for a property grid. The issuer
 * name starts as "owner". Two instances are equal when their names match ignoring case, and the
 * loader relies on this to drop duplicate entries. Clone makes a shallow memberwise copy.
 */
using System;
using System.Data.Services.Client;
using System.ComponentModel;
using Microsoft.ServiceBus;

namespace TalraRo.AzureXplorer.Azure
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    [DefaultProperty("SubscriptionId")]
    public class ServiceNamespaceProperties : IServiceNamespaceProperties, ICloneable
    {
        [Category("General")]
        [Description("Please specify the namespace name.")]
        [DisplayName("Namespace")]
        public string Name { get; set; }


        [Description("The namespace service path.")]
        [DisplayName("Service Path")]
        [Category("General")]
        public string ServicePath { get; set; }


        [Category("Authentication")]
        [Description("The issuer.")]
        [DisplayName("Issuer name")]
        public string IssuerName { get; set; }


        [Description("The issuer shared key.")]
        [Category("Authentication")]
        [DisplayName("Issuer secret")]
        public string IssuerSecret { get; set; }


        public ServiceNamespaceProperties()
        {
            IssuerName = "owner";
        }

        /// <summary>
        /// Equality looks only at Name, compared case-insensitively with the invariant culture, so
        /// "Sales" and "SALES" are the same namespace whatever their paths or secrets.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is ServiceNamespaceProperties)
            {
                ServiceNamespaceProperties other = (ServiceNamespaceProperties)obj;

                return string.Equals(Name, other.Name, StringComparison.InvariantCultureIgnoreCase);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the name with the same case-insensitive comparer that Equals uses, so names
        /// differing only in case get equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(Name);
            }

            return base.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        #region ICloneable

        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion
    }
}
