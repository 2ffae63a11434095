/*
 * Carries an error code, a message and extra name/value details, all settable only inside this
 * assembly, and is serializable.
 */
using System;
using System.Collections.Specialized;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    [Serializable]
    [System.Reflection.Obfuscation(Feature = "properties renaming", Exclude = true)]
    public class ExtendedErrorInformation
    {
        public string ErrorCode { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public NameValueCollection AdditionalDetails { get; internal set; }
    }
}
