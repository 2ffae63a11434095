/*
 * String constants holding the two shared-key authorization scheme names.
 */
namespace TalraRo.AzureXplorer.Services
{
    internal static class AuthenticationSchemes
    {
        internal const string SharedKeyAuthSchemeName = "SharedKey";
        internal const string SharedKeyLiteAuthSchemeName = "SharedKeyLite";
    }
}
