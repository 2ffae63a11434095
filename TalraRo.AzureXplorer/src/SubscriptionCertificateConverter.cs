/*
 * Lets a property grid show a SubscriptionCertificate as one line of text and parse it back, and
 * ExpandableObjectConverter adds expandable sub-properties. A file-based certificate becomes its
 * Path. A store certificate becomes its location, store name and thumbprint joined by '|'. Parsing
 * reverses this: text without '|' is taken as a path, and otherwise the fields are read in that
 * order, with defaults for parts that are missing or not recognised.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Security.Cryptography.X509Certificates;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer {

    internal class SubscriptionCertificateConverter : ExpandableObjectConverter {

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            if (destinationType == typeof(SubscriptionCertificate)) {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {

            if (destinationType == typeof(string) && (value is SubscriptionCertificate)) {

                SubscriptionCertificate cert = (SubscriptionCertificate)value;

                if (!cert.IsStoreCertificate) {
                    return cert.Path;
                }

                // This produces text such as "LocalMachine|My|" followed by the thumbprint.
                return string.Join("|", cert.StoreLocation, cert.StoreName, cert.Thumbprint);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            if (sourceType == typeof(string)) {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {

            if (value.GetType() == typeof(string) && value != null) {

                var text = (string)value;
                SubscriptionCertificate cert = new SubscriptionCertificate();

                if (text.IndexOf('|') < 0) {
                    cert.Path = text;
                    return cert;
                }

                string[] parts = text.Split('|');
                if (parts.Length > 0) {

                    // Any first field other than LocalMachine, compared ignoring case, yields
                    // CurrentUser.
                    cert.StoreLocation = StoreLocation.CurrentUser;
                    if (parts[0].Equals(StoreLocation.LocalMachine.ToString(), StringComparison.OrdinalIgnoreCase)) {
                        cert.StoreLocation = StoreLocation.LocalMachine;
                    }

                    cert.StoreName = StoreName.My;
                    if (parts.Length > 1) {
                        // An unknown store name makes Enum.Parse throw ArgumentException, which is
                        // swallowed so that the My default stays.
                        try {
                            cert.StoreName = (StoreName)Enum.Parse(typeof(StoreName), parts[1], true);
                        }
                        catch (ArgumentException) {
                        }
                    }

                    // Without a third field, Thumbprint is left unset.
                    if (parts.Length > 2) {
                        cert.Thumbprint = parts[2];
                    }
                }
                return cert;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
