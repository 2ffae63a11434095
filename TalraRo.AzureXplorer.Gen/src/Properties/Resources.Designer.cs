namespace TalraRo.AzureXplorer.Gen.Properties
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TalraRo.AzureXplorer.Gen.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Aborted
        {
            get
            {
                return ResourceManager.GetString("Aborted", resourceCulture);
            }
        }

        internal static string BinaryGeneratorName
        {
            get
            {
                return ResourceManager.GetString("BinaryGeneratorName", resourceCulture);
            }
        }

        internal static string BooleanGeneratorName
        {
            get
            {
                return ResourceManager.GetString("BooleanGeneratorName", resourceCulture);
            }
        }

        internal static string Cancelling
        {
            get
            {
                return ResourceManager.GetString("Cancelling", resourceCulture);
            }
        }

        internal static string ConstantGeneratorName
        {
            get
            {
                return ResourceManager.GetString("ConstantGeneratorName", resourceCulture);
            }
        }

        internal static string DateTimeGeneratorName
        {
            get
            {
                return ResourceManager.GetString("DateTimeGeneratorName", resourceCulture);
            }
        }

        internal static string DeletingExistingData
        {
            get
            {
                return ResourceManager.GetString("DeletingExistingData", resourceCulture);
            }
        }

        internal static string DoubleGeneratorName
        {
            get
            {
                return ResourceManager.GetString("DoubleGeneratorName", resourceCulture);
            }
        }

        internal static string DuplicatePropertyNames
        {
            get
            {
                return ResourceManager.GetString("DuplicatePropertyNames", resourceCulture);
            }
        }

        internal static string Expired
        {
            get
            {
                return ResourceManager.GetString("Expired", resourceCulture);
            }
        }

        internal static string Finishing
        {
            get
            {
                return ResourceManager.GetString("Finishing", resourceCulture);
            }
        }

        internal static string FormattedInt32GeneratorName
        {
            get
            {
                return ResourceManager.GetString("FormattedInt32GeneratorName", resourceCulture);
            }
        }

        internal static string FormattedInt64GeneratorName
        {
            get
            {
                return ResourceManager.GetString("FormattedInt64GeneratorName", resourceCulture);
            }
        }

        internal static string GeneratingData
        {
            get
            {
                return ResourceManager.GetString("GeneratingData", resourceCulture);
            }
        }

        internal static string GeneratingDataRows
        {
            get
            {
                return ResourceManager.GetString("GeneratingDataRows", resourceCulture);
            }
        }

        internal static string GuidGeneratorName
        {
            get
            {
                return ResourceManager.GetString("GuidGeneratorName", resourceCulture);
            }
        }

        internal static string IdentityGeneratorName
        {
            get
            {
                return ResourceManager.GetString("IdentityGeneratorName", resourceCulture);
            }
        }

        internal static string Int32GeneratorName
        {
            get
            {
                return ResourceManager.GetString("Int32GeneratorName", resourceCulture);
            }
        }

        internal static string Int64GeneratorName
        {
            get
            {
                return ResourceManager.GetString("Int64GeneratorName", resourceCulture);
            }
        }

        internal static string InvalidGeneratorParameters
        {
            get
            {
                return ResourceManager.GetString("InvalidGeneratorParameters", resourceCulture);
            }
        }

        internal static string InvalidMinDateTimeValue
        {
            get
            {
                return ResourceManager.GetString("InvalidMinDateTimeValue", resourceCulture);
            }
        }

        internal static string InvalidPrimaryKey
        {
            get
            {
                return ResourceManager.GetString("InvalidPrimaryKey", resourceCulture);
            }
        }

        internal static string MinValueIsGreaterThanMaxValue
        {
            get
            {
                return ResourceManager.GetString("MinValueIsGreaterThanMaxValue", resourceCulture);
            }
        }

        internal static string NewProperty
        {
            get
            {
                return ResourceManager.GetString("NewProperty", resourceCulture);
            }
        }

        internal static string PartitionKey
        {
            get
            {
                return ResourceManager.GetString("PartitionKey", resourceCulture);
            }
        }

        internal static string RegexpClosingCurlyBraceExpected
        {
            get
            {
                return ResourceManager.GetString("RegexpClosingCurlyBraceExpected", resourceCulture);
            }
        }

        internal static string RegexpGeneratorName
        {
            get
            {
                return ResourceManager.GetString("RegexpGeneratorName", resourceCulture);
            }
        }

        internal static string RegexpInvalidEscapeSequence
        {
            get
            {
                return ResourceManager.GetString("RegexpInvalidEscapeSequence", resourceCulture);
            }
        }

        internal static string RegexpInvalidFileDefn
        {
            get
            {
                return ResourceManager.GetString("RegexpInvalidFileDefn", resourceCulture);
            }
        }

        internal static string RegexpInvalidGroupDefn
        {
            get
            {
                return ResourceManager.GetString("RegexpInvalidGroupDefn", resourceCulture);
            }
        }

        internal static string RegexpInvalidQuantifierDefn
        {
            get
            {
                return ResourceManager.GetString("RegexpInvalidQuantifierDefn", resourceCulture);
            }
        }

        internal static string RegexpInvalidQuantifierValues
        {
            get
            {
                return ResourceManager.GetString("RegexpInvalidQuantifierValues", resourceCulture);
            }
        }

        internal static string RegexpInvalidSetDefn
        {
            get
            {
                return ResourceManager.GetString("RegexpInvalidSetDefn", resourceCulture);
            }
        }

        internal static string RegexpInvalidUseOfReservedCharacter
        {
            get
            {
                return ResourceManager.GetString("RegexpInvalidUseOfReservedCharacter", resourceCulture);
            }
        }

        internal static string RegexpNestingTooDeep
        {
            get
            {
                return ResourceManager.GetString("RegexpNestingTooDeep", resourceCulture);
            }
        }

        internal static string RegexpQuoteCharExpected
        {
            get
            {
                return ResourceManager.GetString("RegexpQuoteCharExpected", resourceCulture);
            }
        }

        internal static string RegexpUnexpectedEndOfString
        {
            get
            {
                return ResourceManager.GetString("RegexpUnexpectedEndOfString", resourceCulture);
            }
        }

        internal static string RegexpWrongHexCharFormat
        {
            get
            {
                return ResourceManager.GetString("RegexpWrongHexCharFormat", resourceCulture);
            }
        }

        internal static string RowKey
        {
            get
            {
                return ResourceManager.GetString("RowKey", resourceCulture);
            }
        }

        internal static string SpecifiedFileDoesNotExist
        {
            get
            {
                return ResourceManager.GetString("SpecifiedFileDoesNotExist", resourceCulture);
            }
        }

        internal static string StringGeneratorName
        {
            get
            {
                return ResourceManager.GetString("StringGeneratorName", resourceCulture);
            }
        }

        internal static string Success
        {
            get
            {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }

        internal static string Table
        {
            get
            {
                return ResourceManager.GetString("Table", resourceCulture);
            }
        }

        internal static string TextLinesGeneratorName
        {
            get
            {
                return ResourceManager.GetString("TextLinesGeneratorName", resourceCulture);
            }
        }

        internal static string TextShuffleGeneratorName
        {
            get
            {
                return ResourceManager.GetString("TextShuffleGeneratorName", resourceCulture);
            }
        }

        internal static string TimestampCannotBeUserDefined
        {
            get
            {
                return ResourceManager.GetString("TimestampCannotBeUserDefined", resourceCulture);
            }
        }
    }
}
