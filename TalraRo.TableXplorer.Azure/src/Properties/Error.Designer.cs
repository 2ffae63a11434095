// The error strings of the Azure tables provider (its .resx was not in the tree; plain texts from the keys and callers).
namespace TalraRo.TableXplorer.Azure.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Error {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Error() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalraRo.TableXplorer.Azure.Properties.Error", typeof(Error).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot access backup path: {0}.
        /// </summary>
        internal static string CannotAccessBackupPath {
            get {
                return ResourceManager.GetString("CannotAccessBackupPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot retrieve table permissions: {0}.
        /// </summary>
        internal static string CannotRetrieveTablePermissions {
            get {
                return ResourceManager.GetString("CannotRetrieveTablePermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot save entity: {0}.
        /// </summary>
        internal static string CannotSaveEntity {
            get {
                return ResourceManager.GetString("CannotSaveEntity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot save properties: {0}.
        /// </summary>
        internal static string CannotSaveProperties {
            get {
                return ResourceManager.GetString("CannotSaveProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Duplicate property names found in: “{0}”.
        /// </summary>
        internal static string DuplicatePropertyNames {
            get {
                return ResourceManager.GetString("DuplicatePropertyNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to retrieve metadata.
        /// </summary>
        internal static string FailedToRetrieveMetadata {
            get {
                return ResourceManager.GetString("FailedToRetrieveMetadata", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter definition expected after WHERE.
        /// </summary>
        internal static string FilterDefinitionExpected {
            get {
                return ResourceManager.GetString("FilterDefinitionExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FROM expected.
        /// </summary>
        internal static string FromExpected {
            get {
                return ResourceManager.GetString("FromExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The account shared access signature must grant list and read permissions.
        /// </summary>
        internal static string InvalidAccSasPermissions {
            get {
                return ResourceManager.GetString("InvalidAccSasPermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid account key.
        /// </summary>
        internal static string InvalidAccountKey {
            get {
                return ResourceManager.GetString("InvalidAccountKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid backup path.
        /// </summary>
        internal static string InvalidBackupPath {
            get {
                return ResourceManager.GetString("InvalidBackupPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Boolean value.
        /// </summary>
        internal static string InvalidBooleanValue {
            get {
                return ResourceManager.GetString("InvalidBooleanValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid DateTime value.
        /// </summary>
        internal static string InvalidDateTimeValue {
            get {
                return ResourceManager.GetString("InvalidDateTimeValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid DateTime value in the query.
        /// </summary>
        internal static string InvalidDateTimeValue1 {
            get {
                return ResourceManager.GetString("InvalidDateTimeValue1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Double value.
        /// </summary>
        internal static string InvalidDoubleValue {
            get {
                return ResourceManager.GetString("InvalidDoubleValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid parameters.
        /// </summary>
        internal static string InvalidGeneratorParameters {
            get {
                return ResourceManager.GetString("InvalidGeneratorParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Guid value.
        /// </summary>
        internal static string InvalidGuidValue {
            get {
                return ResourceManager.GetString("InvalidGuidValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Guid value in the query.
        /// </summary>
        internal static string InvalidGuidValue1 {
            get {
                return ResourceManager.GetString("InvalidGuidValue1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Int32 value.
        /// </summary>
        internal static string InvalidInt32Value {
            get {
                return ResourceManager.GetString("InvalidInt32Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Int64 value.
        /// </summary>
        internal static string InvalidInt64Value {
            get {
                return ResourceManager.GetString("InvalidInt64Value", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid IP address.
        /// </summary>
        internal static string InvalidIpAddress {
            get {
                return ResourceManager.GetString("InvalidIpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid minimum value.
        /// </summary>
        internal static string InvalidMinDateTimeValue {
            get {
                return ResourceManager.GetString("InvalidMinDateTimeValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid query expression.
        /// </summary>
        internal static string InvalidQueryExpression {
            get {
                return ResourceManager.GetString("InvalidQueryExpression", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The shared access signature URL of an account must have the path “/”.
        /// </summary>
        internal static string InvalidSasPath {
            get {
                return ResourceManager.GetString("InvalidSasPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The shared access signature must grant read (query) permission or name a stored access policy.
        /// </summary>
        internal static string InvalidSasPermissions {
            get {
                return ResourceManager.GetString("InvalidSasPermissions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The shared access signature must name its table (tn).
        /// </summary>
        internal static string InvalidSasResource {
            get {
                return ResourceManager.GetString("InvalidSasResource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The account shared access signature must allow the service, container and object resource types.
        /// </summary>
        internal static string InvalidSasResourceType {
            get {
                return ResourceManager.GetString("InvalidSasResourceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The account shared access signature must include the table service.
        /// </summary>
        internal static string InvalidSasService {
            get {
                return ResourceManager.GetString("InvalidSasService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid shared access signature URL.
        /// </summary>
        internal static string InvalidSasUri {
            get {
                return ResourceManager.GetString("InvalidSasUri", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to List of columns expected.
        /// </summary>
        internal static string ListOfColumnsExpected {
            get {
                return ResourceManager.GetString("ListOfColumnsExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to High is greater than low.
        /// </summary>
        internal static string MinValueIsGreaterThanMaxValue {
            get {
                return ResourceManager.GetString("MinValueIsGreaterThanMaxValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to generate preview: {0}.
        /// </summary>
        internal static string PreviewFailed {
            get {
                return ResourceManager.GetString("PreviewFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains mismatched “{” and “}” characters.
        /// </summary>
        internal static string RegexpClosingCurlyBraceExpected {
            get {
                return ResourceManager.GetString("RegexpClosingCurlyBraceExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an unrecognized \ escape sequence.
        /// </summary>
        internal static string RegexpInvalidEscapeSequence {
            get {
                return ResourceManager.GetString("RegexpInvalidEscapeSequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an unrecognized file element.
        /// </summary>
        internal static string RegexpInvalidFileDefn {
            get {
                return ResourceManager.GetString("RegexpInvalidFileDefn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an unrecognized group element.
        /// </summary>
        internal static string RegexpInvalidGroupDefn {
            get {
                return ResourceManager.GetString("RegexpInvalidGroupDefn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an unrecognized quantifier.
        /// </summary>
        internal static string RegexpInvalidQuantifierDefn {
            get {
                return ResourceManager.GetString("RegexpInvalidQuantifierDefn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an unrecognized range values.
        /// </summary>
        internal static string RegexpInvalidQuantifierValues {
            get {
                return ResourceManager.GetString("RegexpInvalidQuantifierValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an unrecognized set element.
        /// </summary>
        internal static string RegexpInvalidSetDefn {
            get {
                return ResourceManager.GetString("RegexpInvalidSetDefn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an unexpected '{0}' character.
        /// </summary>
        internal static string RegexpInvalidUseOfReservedCharacter {
            get {
                return ResourceManager.GetString("RegexpInvalidUseOfReservedCharacter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains elements which are nested too deeply.
        /// </summary>
        internal static string RegexpNestingTooDeep {
            get {
                return ResourceManager.GetString("RegexpNestingTooDeep", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains mismatched '{0}' characters.
        /// </summary>
        internal static string RegexpQuoteCharExpected {
            get {
                return ResourceManager.GetString("RegexpQuoteCharExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression unexpectedly ended/completed.
        /// </summary>
        internal static string RegexpUnexpectedEndOfString {
            get {
                return ResourceManager.GetString("RegexpUnexpectedEndOfString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Expression contains an incorrect hex character format.
        /// </summary>
        internal static string RegexpWrongHexCharFormat {
            get {
                return ResourceManager.GetString("RegexpWrongHexCharFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table name expected.
        /// </summary>
        internal static string TableNameExpected {
            get {
                return ResourceManager.GetString("TableNameExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TOP or list of columns expected.
        /// </summary>
        internal static string TopExpected {
            get {
                return ResourceManager.GetString("TopExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of rows expected after TOP.
        /// </summary>
        internal static string TopNumberExpected {
            get {
                return ResourceManager.GetString("TopNumberExpected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to WHERE expected.
        /// </summary>
        internal static string WhereExpected {
            get {
                return ResourceManager.GetString("WhereExpected", resourceCulture);
            }
        }
    }
}
