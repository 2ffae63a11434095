/*
 * Concrete parameter classes, one per generator kind, each naming its generator type and designer
 * type and setting its defaults in the constructor. Defaults go through the notifying setters, so
 * each stored default passes the same change check as a user edit. Text properties compare with
 * String.Compare, which treats two nulls as equal and null as different from any string, so the
 * first non-null assignment always notifies. The file also holds the constant generator, which
 * returns the configured string for any property type, and table-level settings that have no
 * generator type of their own.
 */
using System;

namespace TalraRo.AzureXplorer.Gen
{
    public class Int32GeneratorParameters : MinMaxGeneratorParameters<int>
    {
        /// <summary>
        /// The default range is 1 to 9999999; the step of 1 comes from the base constructor, which
        /// runs first.
        /// </summary>
        public Int32GeneratorParameters()
        {
            Low = 1;
            High = 9999999;
        }

        public override Type GetGeneratorType()
        {
            return typeof (Int32Generator);
        }

        public override Type GetDesignerType()
        {
            return typeof (Int32Designer);
        }
    }

    public class Int64GeneratorParameters : MinMaxGeneratorParameters<long>
    {
        public Int64GeneratorParameters()
        {
            Low = 1;
            // 9999999999 does not fit in an int, so the literal is a long, and this default range
            // needs 64-bit values.
            High = 9999999999;
        }

        public override Type GetGeneratorType()
        {
            return typeof (Int64Generator);
        }

        public override Type GetDesignerType()
        {
            return typeof (Int64Designer);
        }
    }

    /// <summary>
    /// Has no settings beyond the inherited seed.
    /// </summary>
    public class BooleanGeneratorParameters : GeneratorParameters
    {
        public override Type GetGeneratorType()
        {
            return typeof (BooleanGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (BooleanDesigner);
        }
    }

    /// <summary>
    /// Adds nothing to the sequential flag; GuidGenerator reads IsSequential to choose between
    /// sequential and random values.
    /// </summary>
    public class GuidGeneratorParameters : SeqGeneratorParameters
    {
        public override Type GetGeneratorType()
        {
            return typeof (GuidGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (GuidDesigner);
        }
    }

    public class BinaryGeneratorParameters : VariableLengthGeneratorParameters
    {
        public override Type GetGeneratorType()
        {
            return typeof (BinaryGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (BinaryDesigner);
        }
    }

    public class DateTimeGeneratorParameters : MinMaxGeneratorParameters<DateTime>
    {
        public DateTimeGeneratorParameters()
        {
            // High is today's local date at midnight and Low is the same calendar date one year
            // earlier; Low is computed from High, so High must be set first.
            High = DateTime.Now.Date;
            Low = High.AddYears(-1);
        }

        public override Type GetGeneratorType()
        {
            return typeof (DateTimeGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (DateTimeDesigner);
        }
    }

    /// <summary>
    /// Has no constructor, so Low and High both start at 0.0; setting either to 0.0 raises no
    /// notification.
    /// </summary>
    public class DoubleGeneratorParameters : MinMaxGeneratorParameters<double>
    {
        public override Type GetGeneratorType()
        {
            return typeof (DoubleGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (DoubleDesigner);
        }
    }

    public class StringGeneratorParameters : VariableLengthGeneratorParameters
    {
        public override Type GetGeneratorType()
        {
            return typeof (StringGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (StringDesigner);
        }
    }

    public class TextLinesGeneratorParameters : SeqGeneratorParameters
    {
        private string _FileName;

        public string FileName
        {
            get { return _FileName; }
            set
            {
                // The comparison ignores case, so changing only the letter case of the file name
                // keeps the stored value and raises no event.
                if (String.Compare(_FileName, value, StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    _FileName = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public override Type GetGeneratorType()
        {
            return typeof (TextLinesGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (TextLinesDesigner);
        }
    }

    public class TextShuffleGeneratorParameters : VariableLengthGeneratorParameters
    {
        private string _Text;

        public string Text
        {
            get { return _Text; }
            set
            {
                if (String.Compare(_Text, value, StringComparison.CurrentCulture) != 0)
                {
                    _Text = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public TextShuffleGeneratorParameters()
        {
            // Loads the default text from a resource embedded in this assembly; if the resource is
            // missing, the stream is null and the StreamReader constructor throws, so construction
            // fails.
            var sr =
                new System.IO.StreamReader(
                    System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(
                        "TalraRo.AzureXplorer.Gen.TextShuffleDefaultText.txt"));
            Text = sr.ReadToEnd();
        }

        public override Type GetGeneratorType()
        {
            return typeof (TextShuffleGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (TextShuffleDesigner);
        }
    }

    public class RegexpGeneratorParameters : VariableLengthGeneratorParameters
    {
        /// <summary>
        /// Matches one to 255 characters drawn from letters, digits and underscore.
        /// </summary>
        private const string DefaultExpression = "[A-Za-z0-9_]{1,255}";

        private string _Expression;

        public string Expression
        {
            get { return _Expression; }
            set
            {
                if (String.Compare(_Expression, value, StringComparison.CurrentCulture) != 0)
                {
                    _Expression = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public RegexpGeneratorParameters()
        {
            Expression = DefaultExpression;
        }

        public override Type GetGeneratorType()
        {
            return typeof (RegexpGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (RegexpDesigner);
        }
    }

    /// <summary>
    /// Applies to all property types and returns the configured string unchanged, whatever the
    /// target type.
    /// </summary>
    [GeneratorDescription(Guid = "{59F0D423-4755-4276-AE76-DAC3D47DEE28}", ResourceName = "ConstantGeneratorName",
        ParametersType = typeof (ConstantGeneratorParameters),
        AppliesTo = Services.TableService.EntityPropertyType.All
        )]
    class ConstantGenerator : BaseGenerator
    {
        public override bool IsValid()
        {
            return true;
        }

        public override object Next()
        {
            // Every call returns the same Value; no sequence or seed is involved.
            var generatorParameters = Parameters.As<ConstantGeneratorParameters>();
            return generatorParameters.Value;
        }
    }

    public class ConstantGeneratorParameters : GeneratorParameters
    {
        private string _Value;

        public string Value
        {
            get { return _Value; }
            set
            {
                if (String.Compare(_Value, value, StringComparison.CurrentCulture) != 0)
                {
                    _Value = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public ConstantGeneratorParameters()
        {
            // The default constant is the string "1".
            Value = "1";
        }

        public override Type GetGeneratorType()
        {
            return typeof (ConstantGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (ConstantDesigner);
        }
    }

    /// <summary>
    /// Derives from the binary parameters, so it also carries MaxLength with its 8192 default; it
    /// declares its own long range and int step rather than using MinMaxGeneratorParameters.
    /// </summary>
    public class IdentityGeneratorParameters : BinaryGeneratorParameters
    {
        private bool _UseGuid;
        private string _Format;
        private long _High;
        private long _Low;
        private int _Increment;

        public bool UseGuid
        {
            get { return _UseGuid; }
            set
            {
                if (_UseGuid != value)
                {
                    _UseGuid = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string Format
        {
            get { return _Format; }
            set
            {
                if (String.Compare(_Format, value, StringComparison.CurrentCulture) != 0)
                {
                    _Format = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public long High
        {
            get { return _High; }
            set
            {
                if (_High != value)
                {
                    _High = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public long Low
        {
            get { return _Low; }
            set
            {
                if (_Low != value)
                {
                    _Low = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public int Increment
        {
            get { return _Increment; }
            set
            {
                if (_Increment != value)
                {
                    _Increment = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public IdentityGeneratorParameters()
        {
            Low = 1;
            High = Int32.MaxValue;
            Increment = 1;
            // D10 pads to ten digits, so 42 becomes 0000000042; the default High, Int32.MaxValue
            // (2147483647), has exactly ten digits, so every value in the default range formats to
            // the same width.
            Format = "D10";
        }

        public override Type GetGeneratorType()
        {
            return typeof (IdentityGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof (IdentityDesigner);
        }
    }

    public class FormattedInt32GeneratorParameters : Int32GeneratorParameters
    {
        /// <summary>
        /// Ten digits cover every value up to Int32.MaxValue (2147483647) without lengthening the
        /// string.
        /// </summary>
        private const string DefaultFormat = "D10";

        private string _Format;

        public string Format
        {
            get { return _Format; }
            set
            {
                if (String.Compare(_Format, value, StringComparison.CurrentCulture) != 0)
                {
                    _Format = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public FormattedInt32GeneratorParameters()
        {
            Format = DefaultFormat;
        }

        public override Type GetDesignerType()
        {
            return typeof (FormattedInt32Designer);
        }

        /// <summary>
        /// Reuses the range inherited from Int32GeneratorParameters but points to its own generator
        /// and designer.
        /// </summary>
        public override Type GetGeneratorType()
        {
            return typeof(FormattedInt32Generator);
        }
    }

    public class FormattedInt64GeneratorParameters : Int64GeneratorParameters
    {
        /// <summary>
        /// Nineteen digits cover Int64.MaxValue (9223372036854775807), so non-negative long values
        /// format at a fixed width; 5 becomes eighteen zeros followed by 5.
        /// </summary>
        private const string DefaultFormat = "D19";

        private string _Format;

        public string Format
        {
            get { return _Format; }
            set
            {
                if (String.Compare(_Format, value, StringComparison.CurrentCulture) != 0)
                {
                    _Format = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public FormattedInt64GeneratorParameters()
        {
            Format = DefaultFormat;
        }

        public override Type GetDesignerType()
        {
            return typeof(FormattedInt64Designer);
        }

        public override Type GetGeneratorType()
        {
            return typeof(FormattedInt64Generator);
        }
    }

    public class TableGeneratorParameters : GeneratorParameters
    {
        private const int DefaultRowCount = 1000;

        /// <summary>
        /// RowCount and DeleteExistingData are plain auto-properties, so unlike the other settings
        /// they raise no PropertyChanged when edited.
        /// </summary>
        public bool DeleteExistingData { get; set; }

        public int RowCount { get; set; }

        public TableGeneratorParameters()
        { 
            // A new table setting asks for 1000 rows.
            RowCount = DefaultRowCount;
        }

        public override Type GetGeneratorType()
        {
            // There is no table generator type; asking for one throws NotSupportedException.
            throw new NotSupportedException();
        }

        public override Type GetDesignerType()
        {
            return typeof (TableDesigner);
        }
    }
}
