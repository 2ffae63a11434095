/*
 * Holds one subscription's identifier, display name and authentication certificate, with
 * attributes that let a PropertyGrid group, label and describe them and edit the certificate
 * through the custom converter and modal editor. Identity rests on the subscription identifier:
 * Equals compares it ignoring case under the invariant culture, and GetHashCode and ToString use
 * it. Clone copies the object and gives the copy its own certificate.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer {

    [DefaultProperty("SubscriptionId")]
    [Obfuscation(Feature = "properties renaming")]
    public class SubscriptionProperties : ISubscriptionProperties, ICloneable {

        [DisplayName("Subscription ID")]
        [Category("General")]
        [Description("Please specify the subscription identifier.")]
        public string SubscriptionId { get; set; }

        [Description("The subscription display name.")]
        [DisplayName("Display Name")]
        [Category("General")]
        public string DisplayName { get; set; }

        [TypeConverter(typeof(SubscriptionCertificateConverter))]
        [DisplayName("Certificate")]
        [Editor(typeof(SubscriptionCertificateTypeEditor), typeof(UITypeEditor))]
        [Description("The certificate used to authenticate requests.")]
        [Category("Authentication")]
        public SubscriptionCertificate Certificate { get; set; }

        public override bool Equals(object obj) {
            if (obj is SubscriptionProperties) {
                var other = (SubscriptionProperties) obj;
                return SubscriptionId.Equals(other.SubscriptionId, StringComparison.InvariantCultureIgnoreCase);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            // A null or empty ID falls back to the reference-based hash.
            if (!string.IsNullOrEmpty(SubscriptionId)) {
                return SubscriptionId.GetHashCode();
            }
            return base.GetHashCode();
        }

        public override string ToString() {
            return SubscriptionId;
        }

        public object Clone() {

            // MemberwiseClone shares the immutable strings; only the certificate is copied
            // separately, so edits to the clone's certificate leave the original alone.
            SubscriptionProperties clone = (SubscriptionProperties)MemberwiseClone();

            if (clone.Certificate != null) {
                // deep clone
                clone.Certificate = (SubscriptionCertificate)clone.Certificate.Clone();
            }
            return clone;
        }
    }
}
